using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks before joining a listed table: shows its name and rule differences, and its password
/// field for a private table.
/// </summary>
public class PanelJoinTable : PanelControl
{
    public Text tableName;
    public Text compareText;
    public InputField password;
    public Button btnJoin;
    public Button btnClose;

    ListedTableControl table;

    void Start()
    {
        btnJoin.onClick.AddListener(OnJoinClick);
        btnClose.onClick.AddListener(Close);
    }

    public void Show(ListedTableControl _table)
    {
        table = _table;
        tableName.text = table.tableName;
        compareText.text = table.compareText;
        password.text = string.Empty;
        password.gameObject.SetActive(table.password != string.Empty);
        Open();
    }

    void OnJoinClick()
    {
        if (password.text != table.password)
        {
            return;
        }
        Close();
        table.Join();
    }
}
