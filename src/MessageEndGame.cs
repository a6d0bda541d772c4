/*
 * End-of-game popup. ShowResult or ShowDisconnectByTimeout fills in the text and starts
 * ShowMessage, which after a short wait picks the visible buttons, plays a win or lose sound and
 * shows the panel. ShowResult also records per-mode, per-player-count game and win counts in
 * PlayerPrefs. The button handlers hide the popup and then return to the lobby, start the next
 * single game or open the main menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MessageEndGame : MessageControl
{
    [Header("Links")]
    public GameObject imageCup;
    public Text text;
    public Button btnWatchMatch;
    public Button btnNext;
    public Button btnMainMenu;
    public bool isActive;

    bool isGameContinue;
    Table table;

    void Start()
    {
        btnWatchMatch.onClick.AddListener(OnWatchMatchClick);
        btnNext.onClick.AddListener(OnButtonNextClick);
        btnMainMenu.onClick.AddListener(OnMainMenuClick);
    }

    /// <summary>
    /// Result 1 counts as a loss. Result 0 names the loser and counts as a win, as does any other
    /// value (a draw). The epaulettes suffix is appended after the coroutine starts, which is still
    /// before its body runs past the wait.
    /// </summary>
    public void ShowResult(int result, State state, Table _table, string durak, bool isEpaulettes)
    {
        gameObject.SetActive(true);
        imageCup.SetActive(true);
        table = _table;
        if (result == 1)
        {
            text.text = LocalizationManager.instance.GetLocalizedValue("gbf_gameover");
            StartCoroutine(ShowMessage(false));
            SaveStatistics(table, false);
        }
        else if (result == 0)
        {
            text.text = durak + " " + LocalizationManager.instance.GetLocalizedValue("gbf_loser");
            StartCoroutine(ShowMessage(true));
            SaveStatistics(table, true);
        }
        else
        {
            text.text = LocalizationManager.instance.GetLocalizedValue("gbf_draw");
            StartCoroutine(ShowMessage(true));
            SaveStatistics(table, true);
        }

        if (isEpaulettes)
        {
            text.text += " " + LocalizationManager.instance.GetLocalizedValue("gbf_withepaulettes");
        }
    }

    public void ShowDisconnectByTimeout()
    {
        gameObject.SetActive(true);
        isGameContinue = false;
        text.text = LocalizationManager.instance.GetLocalizedValue("gbf_disconnectbytimeout");
        // The timeout path writes no statistics and hides the cup.
        GameOver();
    }

    void GameOver()
    {
        imageCup.SetActive(false);
        StartCoroutine(ShowMessage(false));
    }

    /// <summary>
    /// Runs after a 0.01 second wait. The Watch button appears only while isGameContinue is set,
    /// and the Next button is hidden in multiplayer unless the client is in its default mode.
    /// </summary>
    IEnumerator ShowMessage(bool isWin)
    {
        yield return new WaitForSeconds(0.01f);
        if (isGameContinue)
        {
            btnWatchMatch.gameObject.SetActive(true);
        }
        else
        {
            btnWatchMatch.gameObject.SetActive(false);
        }
        isActive = true;

        if (GameManager.instance.isMultiplayer() && ClientManager.instance.isDefault == false)
        {
            btnNext.gameObject.SetActive(false);
        }
        else
        {
            btnNext.gameObject.SetActive(true);
        }

        if (isWin)
        {
            SoundManager.instance.PlayWinSound();
        }
        else
        {
            SoundManager.instance.PlayLoseSound();
        }
        Show();
    }

    void SaveStatistics(Table table, bool isWin)
    {
        string tableType;
        if (table is SingleTable)
        {
            tableType = "Single";
        }
        else
        {
            tableType = "Multi";
        }
        // The key is built from mode and player count, e.g. a two-player single-table win
        // increments statSingleWins2 and statSingleGames2. Every call increments the games
        // counter.
        string wins = "stat" + tableType + "Wins" + table.rules.nPlayers;
        string games = "stat" + tableType + "Games" + table.rules.nPlayers;

        if (isWin)
        {
            if (!PlayerPrefs.HasKey(wins))
            {
                PlayerPrefs.SetInt(wins, 0);
            }
            PlayerPrefs.SetInt(wins, PlayerPrefs.GetInt(wins) + 1);
        }
        if (!PlayerPrefs.HasKey(games))
        {
            PlayerPrefs.SetInt(games, 0);
        }
        PlayerPrefs.SetInt(games, PlayerPrefs.GetInt(games) + 1);
    }

    void OnWatchMatchClick()
    {
        Hide();
    }

    void OnButtonNextClick()
    {
        Hide();
        // In multiplayer the player leaves the table if the game is still running and then joins
        // the default lobby table. In single play the table is assumed to be a SingleTable and the
        // next game starts directly.
        if (GameManager.instance.isMultiplayer())
        {
            GameManager.instance.OpenMainMenu();
            if (isGameContinue)
            {
                ClientManager.instance.SendLeaveTable(false);
            }
            GameManager.instance.lobbyPanel.OpenAndJoinDefault();
        }
        else
        {
            SingleTable t = table as SingleTable;
            t.gameEngine.StartNextGameNotCoroutine();
        }
    }

    public void OnMainMenuClick()
    {
        Hide();
        GameManager.instance.OpenMainMenu();
        if (GameManager.instance.isMultiplayer())
        {
            if (isGameContinue)
            {
                ClientManager.instance.SendLeaveTable(false);
            }
            GameManager.instance.mainMenuPanel.OnMultiplayerClick();
        }
    }

    /// <summary>
    /// Makes the popup transparent and non-interactive and clears isActive, so later calls see it
    /// as closed.
    /// </summary>
    public override void Hide()
    {
        isChangeColor = false;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0.0f;
        isActive = false;
        gameObject.SetActive(false);
    }
}
