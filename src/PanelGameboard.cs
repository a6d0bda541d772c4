/*
 * In-game board panel. It handles the exit and restart buttons, each behind a confirmation box,
 * the trump icon, the deck counter and a low/high performance look. It reuses one two-button
 * dialog for two questions: dialogType 0 asks whether to transfer or defend with a card, and
 * dialogType 1 asks whether to reshuffle. The Show methods must set the type and its context
 * before the buttons route the choice back.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelGameboard : PanelControl
{
    [Header("Links")]
    public GameObject antiClickPanel;
    public GameObject clockwiseDirection;
    public GameObject counterclockwiseDirection;
    public Button btnMainMenu;
    public GameObject exitConfirm;
    public Button btnMainMenuConfirm;
    public Button btnRestart;
    public GameObject restartConfirm;
    public Button btnRestartConfirm;
    public Button buttonPlay;
    public Image trumpImage;
    public Sprite clubs;
    public Sprite diamonds;
    public Sprite hearts;
    public Sprite spades;
    public GameObject dialogWindow;
    public Button btnDialogFirst;
    public Button btnDialogSecond;
    public GameObject nCardsInDeck;

    [Header("Recources")]
    public Sprite sword;
    public Sprite shield;

    [Header("Properties")]
    int dialogType;
    CardControl transferOrDefendCardControl;
    Table table;

    Color btnColorSD;
    Color btnColorHD;

    #region MAIN

    void Start()
    {
        btnMainMenu.onClick.AddListener(OnMainMenuClick);
        btnMainMenuConfirm.onClick.AddListener(OnMainMenuConfirm);
        btnRestart.onClick.AddListener(OnRestartClick);
        btnRestartConfirm.onClick.AddListener(OnRestartConfirm);
        btnDialogFirst.onClick.AddListener(SelectFirstDialogOption);
        btnDialogSecond.onClick.AddListener(SelectSecondDialogOption);
        // The two looks are taken from the buttons' initial colours: the main menu button supplies
        // the high setting and the restart button the low one. Both are then applied to both
        // buttons.
        btnColorHD = btnMainMenu.GetComponent<Image>().color;
        btnColorSD = btnRestart.GetComponent<Image>().color;
    }

    public override void Activate()
    {
        // Restart is hidden in multiplayer. The panel tree is set up only when no other panel is
        // active.
        GameManager.instance.SwitchOnGoodFramerate();
        if (GameManager.instance.isMultiplayer())
        {
            btnRestart.gameObject.SetActive(false);
        }
        else
        {
            btnRestart.gameObject.SetActive(true);
        }
        panel.SetActive(true);
        if (GameManager.instance.activePanels.Count == 0)
        {
            GameManager.instance.SetPanelTree(true, this);
        }
    }

    public override void Deactivate()
    {
        // Restores the default frame rate raised in Activate and hides the click-blocking overlay.
        Application.targetFrameRate = Const.defaultFramerate;
        panel.SetActive(false);
        antiClickPanel.SetActive(false);
    }

    void OnMainMenuClick()
    {
        exitConfirm.SetActive(true);
    }

    void OnMainMenuConfirm()
    {
        exitConfirm.SetActive(false);
        if (GameManager.instance.isMultiplayer())
        {
            // Only multiplayer notifies the server before returning to the menu.
            ClientManager.instance.SendLeaveTable(true);
        }
        GameManager.instance.OpenMainMenu();
    }

    void OnRestartClick()
    {
        restartConfirm.SetActive(true);
    }

    void OnRestartConfirm()
    {
        restartConfirm.SetActive(false);
        GameManager.instance.PlayNewSingle();
    }

    public void ShowSuit(string suit)
    {
        // Any code other than C, D, H or S makes the trump icon transparent.
        trumpImage.color = Color.white;
        if (suit == "C")
        {
            trumpImage.overrideSprite = clubs;
        }
        else if (suit == "D")
        {
            trumpImage.overrideSprite = diamonds;
        }
        else if (suit == "H")
        {
            trumpImage.overrideSprite = hearts;
        }
        else if (suit == "S")
        {
            trumpImage.overrideSprite = spades;
        }
        else
        {
            trumpImage.color = Color.clear;
        }
    }

    public void ShowTransferOrDefend(CardControl cardControl)
    {
        dialogType = 0;
        transferOrDefendCardControl = cardControl;
        btnDialogFirst.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("gb_transfer");
        btnDialogSecond.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("gb_defend");
        dialogWindow.SetActive(true);
    }

    public void ShowReshuffleDialog(Table _table)
    {
        dialogType = 1;
        table = _table;
        btnDialogFirst.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("gb_reshuffle");
        btnDialogSecond.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("gb_keep");
        dialogWindow.SetActive(true);
    }

    public void CloseDialogWindow()
    {
        dialogWindow.SetActive(false);
    }

    void SelectFirstDialogOption()
    {
        CloseDialogWindow();
        if (dialogType == 0)
            transferOrDefendCardControl.ChoiceResult(true);
        else if (dialogType == 1)
        {
            table.PlayerDemandReshuflle();
        }
    }

    /// <summary>
    /// For the reshuffle dialog, the second option (keep) only closes the window.
    /// </summary>
    void SelectSecondDialogOption()
    {
        CloseDialogWindow();
        if (dialogType == 0)
            transferOrDefendCardControl.ChoiceResult(false);
    }

    #endregion

    public void SetPerfomance(bool isLow)
    {
        if (isLow == true)
        {
            btnMainMenu.GetComponent<Image>().color = btnColorSD;
            btnRestart.GetComponent<Image>().color = btnColorSD;
            buttonPlay.GetComponent<CanvasGroup>().alpha = 1.0f;
        }
        else
        {
            btnMainMenu.GetComponent<Image>().color = btnColorHD;
            btnRestart.GetComponent<Image>().color = btnColorHD;
            buttonPlay.GetComponent<CanvasGroup>().alpha = 0.8f;
        }
    }

    /// <summary>
    /// A count of 0 hides the deck counter. Any other value, negative included, shows it with that
    /// number.
    /// </summary>
    public void SetNCardsInDeck(int n)
    {
        if (n == 0)
        {
            nCardsInDeck.SetActive(false);
        }
        else
        {
            if (!nCardsInDeck.activeSelf)
            {
                nCardsInDeck.SetActive(true);
            }
            nCardsInDeck.GetComponentInChildren<Text>().text = n.ToString();
        }
    }
}
