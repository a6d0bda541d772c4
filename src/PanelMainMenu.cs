/*
 * Main menu panel. Start wires each button to a handler that opens another panel through
 * GameManager, starts single play, opens the review page or opens the report panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelMainMenu : PanelControl
{
    public GameObject btnSinglePlay;
    public GameObject btnMultiplayer;
    public GameObject btnSettings;
    public GameObject btnShop;
    public GameObject btnStatistics;
    public Button btnErrorReport;
    public GameObject btnAppReview;
    public ReportPanel reportPanel;
    
    void Start()
    {
        btnMultiplayer.GetComponent<Button>().onClick.AddListener(OnMultiplayerClick);
        btnSinglePlay.GetComponent<Button>().onClick.AddListener(OnSinglePlayClick);
        btnSettings.GetComponent<Button>().onClick.AddListener(OnSettingsClick);
        btnShop.GetComponent<Button>().onClick.AddListener(OnShopClick);
        btnStatistics.GetComponent<Button>().onClick.AddListener(OnStatisticsClick);
        btnErrorReport.onClick.AddListener(OnErrorReportClick);
        btnAppReview.GetComponent<Button>().onClick.AddListener(OnAppReviewClick);

        // The report button starts hidden even though its click handler is wired above.
        btnErrorReport.gameObject.SetActive(false);
    }

    public override void Activate()
    {
        // Unlike the base Activate, this makes no frame rate change and registers itself through
        // SetPanelTree only when GameManager.activePanels is empty.
        panel.SetActive(true);

        if(GameManager.instance.activePanels.Count == 0)
        {
            GameManager.instance.SetPanelTree(true, this);
        }
            
    }

    public void OnMultiplayerClick()
    {
        // Multiplayer needs a stored nickname that passes CheckNickname. If it passes, the lobby
        // opens before the server connection starts; otherwise the name panel opens instead.
        if (GameManager.instance.playerNamePanel.CheckNickname(PlayerPrefs.GetString(Key.playerName)))
        {
            GameManager.instance.lobbyPanel.Open();
            ClientManager.instance.ConnectToServer();
        }
        else
        {
            GameManager.instance.playerNamePanel.Open();
        }
    }
    public void OnSettingsClick()
    {
        GameManager.instance.settingsPanel.Open();
    }

    private void OnAppReviewClick()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.zenronia.durak");
    }

    public void OnSinglePlayClick()
    {
        GameManager.instance.PlaySingle();
    }

    public void OnStatisticsClick()
    {
        GameManager.instance.statistics.Open();
    }

    private void OnShopClick()
    {
    }

    private void OnErrorReportClick()
    {
        reportPanel.Open();
    }

}
