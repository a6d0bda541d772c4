/*
 * Holds the scene's shared references in a static instance set in Awake, so other scripts reach
 * the table, panels and managers through GameManager.instance. Start seeds first-run preferences,
 * applies the stored orientation and power-saving choice, and opens the main menu. SetPanelTree
 * keeps activePanels as a stack whose last entry is the panel shown. Escape goes to the waiting
 * panel, then to the top panel, and asks to exit when at most one panel is open. Starting a game
 * or returning to the menu first stops the running engine and closes every panel.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-wide singleton: links to the table's objects and panels, the stack of open panels and the
/// back key.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public Hand[] hands;
    public Stack playPile, discardPile, trumpPile;
    public AtackPile atackPile;
    public DefPile defPile;
    public PanelGameboard gameBoardPanel;
    public MessageEndGame msgEndGame;
    public StatusLine statusLine;
    public GameObject prefabClearCard;
    public Sprite[] backs;
    public DeckItem[] decks;
    public RuleControl ruleControl;
    public bool isLandscapeOrientation;
    public List<PanelControl> activePanels = new List<PanelControl>();
    public PanelMainMenu mainMenuPanel;
    public PanelLobby lobbyPanel;
    public PanelSettings settingsPanel;
    public PanelPlayerName playerNamePanel;
    public PanelStatistics statistics;
    public PanelJoinTable joinTablePanel;
    public PanelWaiting waitingPanel;
    public GameObject exitConfirmationPanel;
    public SingleTable singleTable;

    void Awake()
    {
        // Set in Awake so the Start methods of other objects, which run later, find it assigned.
        instance = this;
    }

    void Start()
    {
        // First run: default deck, card back and names.
        if (!PlayerPrefs.HasKey(Pref.deck))
        {
            // Only Pref.deck is tested, so all of these defaults are written together, once, on
            // first run.
            PlayerPrefs.SetInt(Pref.deck, Const.DECK_MODERN_NO);
            PlayerPrefs.SetInt(Pref.back, Const.BACK_RED_NO);
            Tools.SetBoolPlayerPref(Key.sound, true);
            // The language is read only here, so the default names keep the language of the first
            // run.
            bool isRussian = Application.systemLanguage == SystemLanguage.Russian;
            PlayerPrefs.SetString(Key.playerName, isRussian ? "Игрок" : "Player");
            PlayerPrefs.SetString(Key.botName1, isRussian ? "Анна" : "Anna");
            PlayerPrefs.SetString(Key.botName2, isRussian ? "Борис" : "Boris");
            PlayerPrefs.SetString(Key.botName3, isRussian ? "Виктор" : "Victor");
        }

        // Subscribed before ApplyOrientation raises the event, so the hands lay out for the stored
        // orientation at start.
        EventManager.instance.orientationChanged.AddListener(OnOrientationChanged);
        ApplyOrientation();
        // Waits until the board's Start has read its button colours.
        Invoke("ApplyPowerSaving", 0f);
        OpenMainMenu();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (waitingPanel.isActive())
            {
                waitingPanel.EscapePressed();
            }
            else if (activePanels.Count > 1)
            {
                // With two or more panels the top one handles Escape; with one or none, the exit
                // confirmation shows instead, so the bottom panel is never left this way.
                activePanels[activePanels.Count - 1].EscapePressed();
            }
            else
            {
                exitConfirmationPanel.SetActive(true);
            }
        }
    }

    public Table Table()
    {
        return singleTable;
    }

    public bool isMultiplayer()
    {
        // A client object that exists but is not connected still counts as single play.
        return ClientManager.instance.client != null && ClientManager.instance.client.isConnected;
    }

    public void ApplyOrientation()
    {
        // Reads the stored choice, then broadcasts it; OnOrientationChanged is one listener and
        // re-lays out each hand.
        isLandscapeOrientation = Tools.GetBoolPlayerPref(Key.isLandscape);
        EventManager.instance.OrientationChanged();
    }

    void OnOrientationChanged()
    {
        foreach (Hand hand in hands)
        {
            hand.OnOrientationChanged();
        }
    }

    public void ApplyPowerSaving()
    {
        bool isLow = Tools.GetBoolPlayerPref(Key.powerSaving);
        foreach (Hand hand in hands)
        {
            hand.SetPerfomance(isLow);
        }
        gameBoardPanel.SetPerfomance(isLow);
    }

    public void OpenMainMenu()
    {
        // The game is stopped before the panels close, and the menu is activated onto an empty
        // stack.
        StopGame();
        CloseAllPanels();
        mainMenuPanel.Activate();
    }

    /// <summary>
    /// Resumes the saved round if there is one.
    /// </summary>
    public void PlaySingle()
    {
        StartSingle(Tools.GetBoolPlayerPref(Pref.isSave));
    }

    public void PlayNewSingle()
    {
        StartSingle(false);
    }

    void StartSingle(bool isLoad)
    {
        StopGame();
        CloseAllPanels();
        gameBoardPanel.Activate();
        singleTable.PrepareHands(isLoad);
    }

    /// <summary>
    /// The running engine and the bots' coroutines on the table make no more moves.
    /// </summary>
    void StopGame()
    {
        // There is no engine before the first game. Destroy takes effect later in the frame, so
        // the coroutines are stopped first and make no moves in the meantime.
        if (singleTable.gameEngine != null)
        {
            singleTable.gameEngine.StopAllCoroutines();
            Destroy(singleTable.gameEngine);
        }
        singleTable.StopAllCoroutines();
    }

    void CloseAllPanels()
    {
        // A copy is iterated, so changes to activePanels during Deactivate cannot break the loop;
        // isOpen is cleared on each panel before it is hidden.
        foreach (PanelControl panel in activePanels.ToArray())
        {
            panel.isOpen = false;
            panel.Deactivate();
        }
        activePanels.Clear();
        gameBoardPanel.Deactivate();
    }

    /// <summary>
    /// Opening hides the panel below and shows the new top; closing shows the one below again.
    /// </summary>
    public void SetPanelTree(bool isOpen, PanelControl panel)
    {
        // Example: with [menu, settings], opening join hides settings and gives [menu, settings,
        // join]; closing join removes it and activates settings again only if it is inactive.
        if (isOpen)
        {
            if (activePanels.Count > 0)
            {
                activePanels[activePanels.Count - 1].Deactivate();
            }
            activePanels.Add(panel);
            panel.Activate();
        }
        else
        {
            // Remove takes the panel from any position, so closing one below the top leaves the
            // top panel as it is.
            activePanels.Remove(panel);
            if (activePanels.Count > 0 && !activePanels[activePanels.Count - 1].isActive())
            {
                activePanels[activePanels.Count - 1].Activate();
            }
        }
    }

    public void SwitchOnGoodFramerate()
    {
        Application.targetFrameRate = 60;
    }
}
