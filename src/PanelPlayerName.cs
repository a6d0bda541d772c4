/*
 * Nickname entry dialog. OK rejects names that CheckNickname refuses with a hint, otherwise it
 * saves the name to PlayerPrefs, closes the dialog and continues into multiplayer.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelPlayerName : PanelControl
{
    public Button btnOK;
    public Button btnCancel;
    public InputField inputField;
    public Text msg;

    void Start()
    {
        btnOK.onClick.AddListener(OnOkClick);
        btnCancel.onClick.AddListener(Close);
    }

    void OnOkClick()
    {
        if (!CheckNickname(inputField.text))
        {
            msg.text = LocalizationManager.instance.GetLocalizedValue("t_InputAnotherName");
            return;
        }

        PlayerPrefs.SetString(Key.playerName, inputField.text);
        Close();
        GameManager.instance.mainMenuPanel.OnMultiplayerClick();
    }

    /// <summary>
    /// Rejects empty text and the two fixed default names. The match is exact and case-sensitive,
    /// so "player" passes.
    /// </summary>
    public bool CheckNickname(string nickname)
    {
        if (nickname == string.Empty || nickname == "Игрок" || nickname == "Player")
        {
            return false;
        }
        return true;
    }
}
