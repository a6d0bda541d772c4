/*
 * Builds the whole game scene in code under a root that stays inactive until the end, so each
 * component wakes only after Build has filled in its fields. Small helpers make named nodes
 * carrying Text, buttons, toggles, inputs, dropdowns and panels. Build creates the managers and
 * templates first, then the gameboard, the menu, statistics, name and report panels, the settings
 * and lobby parts and the exit confirmation, and then activates the root. The node names given
 * here are the ones that typed commands find and Show prints.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The scene that the engine would load, built in code: inactive first, fields set, then activated.
public static partial class Scene
{
    /// <summary>
    /// These two parts are implemented in Scene.Settings.cs and Scene.Lobby.cs; as partial methods,
    /// their calls would compile away if no body existed.
    /// </summary>
    static partial void BuildSettings(GameManager gm, Transform canvas);
    static partial void BuildLobby(GameManager gm, Transform canvas);

    public static GameObject Node(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the node's local position as set, instead of adjusting it to hold a
        // world position.
        go.transform.SetParent(parent, false);
        return go;
    }

    public static Text AddText(string name, Transform parent, string text = "")
    {
        Text t = Node(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static LocalizedText AddLocText(string name, Transform parent, string key)
    {
        // LocalizedText sits on the same object as the Text it fills, and its key is set before
        // the root wakes.
        LocalizedText t = AddText(name, parent).gameObject.AddComponent<LocalizedText>();
        t.key = key;
        return t;
    }

    /// <summary>
    /// Every button gets a child named Text, localized when a key is given and blank otherwise,
    /// which Describe reads as the button's label.
    /// </summary>
    public static Button AddButton(string name, Transform parent, string labelKey = null)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        if (labelKey != null)
        {
            AddLocText("Text", go.transform, labelKey);
        }
        else
        {
            AddText("Text", go.transform);
        }
        return b;
    }

    public static Toggle AddToggle(string name, Transform parent)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        return go.AddComponent<Toggle>();
    }

    public static InputField AddInput(string name, Transform parent)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        return go.AddComponent<InputField>();
    }

    public static Dropdown AddDropdown(string name, Transform parent, string[] options)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        Dropdown d = go.AddComponent<Dropdown>();
        foreach (string option in options)
        {
            d.options.Add(new Dropdown.OptionData(option));
        }
        return d;
    }

    /// <summary>
    /// The panel's object gets a CanvasGroup and its control, and its first child, "content", is
    /// where callers add widgets through GetChild(0).
    /// </summary>
    public static T AddPanel<T>(string name, Transform parent) where T : PanelControl
    {
        GameObject go = Node(name, parent);
        go.AddComponent<CanvasGroup>();
        T panel = go.AddComponent<T>();
        Node("content", go.transform);
        return panel;
    }

    static Sprite NewSprite(string name)
    {
        // Each sprite carries only a name, which is enough for reference comparisons such as the
        // face check in Commands.
        return new Sprite { name = name };
    }

    /// <summary>
    /// A hidden dialog with a localized text and yes and no buttons; no just hides it, and yes is
    /// handed back for the caller to wire up.
    /// </summary>
    static GameObject Confirm(string name, Transform parent, string textKey, out Button yes)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<Image>();
        AddLocText(name + "Text", go.transform, textKey);
        yes = AddButton(name + "Yes", go.transform, "yes");
        AddButton(name + "No", go.transform, "no").onClick.AddListener(() => go.SetActive(false));
        go.SetActive(false);
        return go;
    }

    public static GameObject Build()
    {
        GameObject root = new GameObject("Scene");
        root.SetActive(false);

        GameObject g = Node("GameManager", root.transform);
        GameManager gm = g.AddComponent<GameManager>();
        g.AddComponent<EventManager>();
        // The localization JSON is read whole from an embedded resource into a TextAsset for the
        // LocalizationManager.
        using (Stream s = typeof(GameManager).Assembly.GetManifestResourceStream("Localization.json"))
        {
            g.AddComponent<LocalizationManager>().file = new TextAsset(new StreamReader(s).ReadToEnd());
        }
        SoundManager sound = g.AddComponent<SoundManager>();
        sound.source = g.AddComponent<AudioSource>();
        sound.deal = new AudioClip();
        sound.pass = new AudioClip();
        sound.win = new AudioClip();
        sound.lose = new AudioClip();

        gm.singleTable = Node("SingleTable", root.transform).AddComponent<SingleTable>();

        // Templates sit under an inactive holder, so their copies come out active.
        GameObject prefabs = Node("Prefabs", root.transform);
        prefabs.SetActive(false);
        GameObject card = Node("Card", prefabs.transform);
        card.AddComponent<Image>();
        card.AddComponent<CardControl>().rectTranform = (RectTransform)card.transform;
        // CardFace becomes the card's first child, which Commands.IsFaceUp reads.
        Node("CardFace", card.transform).AddComponent<Image>();
        gm.prefabClearCard = card;
        // Array lengths are the highest constant plus one, so each index from 0 through
        // Const.BACK_GREEN_NO gets a sprite named back0, back1 and so on.
        gm.backs = new Sprite[Const.BACK_GREEN_NO + 1];
        for (int i = 0; i < gm.backs.Length; i++)
        {
            gm.backs[i] = NewSprite("back" + i);
        }
        gm.decks = new DeckItem[Const.DECK_MODERN_NO + 1];
        for (int i = 0; i < gm.decks.Length; i++)
        {
            gm.decks[i] = new DeckItem();
            // Every public field of DeckItem is given a new sprite named after that field.
            foreach (FieldInfo f in typeof(DeckItem).GetFields())
            {
                f.SetValue(gm.decks[i], NewSprite(f.Name));
            }
        }

        Transform canvas = Node("Canvas", root.transform).transform;
        BuildGameboard(gm, canvas);

        PanelMainMenu menu = AddPanel<PanelMainMenu>("MainMenu", canvas);
        Transform c = menu.transform.GetChild(0);
        menu.btnSinglePlay = AddButton("btnSinglePlay", c, "mm_single").gameObject;
        menu.btnMultiplayer = AddButton("btnMultiplayer", c, "mm_multiplayer").gameObject;
        menu.btnSettings = AddButton("btnSettings", c, "mm_settings").gameObject;
        menu.btnShop = AddButton("btnShop", c, "mm_shop").gameObject;
        menu.btnStatistics = AddButton("btnStatistics", c, "mm_statistics").gameObject;
        menu.btnErrorReport = AddButton("btnErrorReport", c, "mm_report");
        menu.btnAppReview = AddButton("btnAppReview", c, "mm_review").gameObject;
        AddText("Version", c).gameObject.AddComponent<Version>();
        gm.mainMenuPanel = menu;

        PanelStatistics stat = AddPanel<PanelStatistics>("Statistics", canvas);
        c = stat.transform.GetChild(0);
        AddLocText("StatisticsTitle", c, "mm_statistics");
        // Each mode gets three rows, named Stat{mode}2 to Stat{mode}4, whose Players cell holds 2,
        // 3 or 4; the other cells start blank.
        stat.singleStats = new GameObject[3];
        stat.multiStats = new GameObject[3];
        foreach (string type in new[] { "Single", "Multi" })
        {
            AddLocText("Stat" + type, c, type == "Single" ? "mm_single" : "mm_multiplayer");
            GameObject head = Node("Stat" + type + "Head", c);
            foreach (string key in new[] { "stat_players", "stat_wins", "stat_games", "stat_percent" })
            {
                AddLocText(key, head.transform, key);
            }
            for (int i = 0; i < 3; i++)
            {
                GameObject row = Node("Stat" + type + (i + 2), c);
                AddText("Players", row.transform, (i + 2).ToString());
                AddText("Wins", row.transform);
                AddText("Games", row.transform);
                AddText("Percent", row.transform);
                (type == "Single" ? stat.singleStats : stat.multiStats)[i] = row;
            }
        }
        AddButton("btnResetStatistics", c, "stat_reset").onClick.AddListener(stat.Reset);
        AddButton("btnCloseStatistics", c, "close").onClick.AddListener(stat.Close);
        gm.statistics = stat;

        PanelPlayerName name = AddPanel<PanelPlayerName>("PlayerName", canvas);
        c = name.transform.GetChild(0);
        AddLocText("PlayerNameTitle", c, "pn_title");
        name.inputField = AddInput("inputName", c);
        name.msg = AddText("PlayerNameMsg", c);
        name.btnOK = AddButton("btnNameOk", c, "ok");
        name.btnCancel = AddButton("btnNameCancel", c, Key.cancel);
        gm.playerNamePanel = name;

        ReportPanel report = AddPanel<ReportPanel>("Report", canvas);
        c = report.transform.GetChild(0);
        AddLocText("ReportTitle", c, "mm_report");
        AddButton("btnCloseReport", c, "close").onClick.AddListener(report.Close);
        menu.reportPanel = report;

        // Settings and lobby are built after the menu, still under the inactive root.
        BuildSettings(gm, canvas);
        BuildLobby(gm, canvas);

        // The exit confirmation is a plain object rather than a panel, which is why Show checks it
        // separately; its yes button quits.
        gm.exitConfirmationPanel = Confirm("ExitConfirmation", canvas, "ec_text", out Button exitYes);
        exitYes.onClick.AddListener(Application.Quit);

        // Activating the root wakes every component at once, now that all references are set.
        root.SetActive(true);
        return root;
    }

    static void BuildGameboard(GameManager gm, Transform canvas)
    {
        PanelGameboard board = AddPanel<PanelGameboard>("Gameboard", canvas);
        // Shown unseen for a moment at start, so the hands and piles on it wake up.
        board.initializeOnStart = true;
        Transform c = board.transform.GetChild(0);

        gm.hands = new Hand[4];
        // Hand 0 belongs to the human and sits below the centre; hands 1 to 3 go to the left, top
        // and right.
        Vector3[] places = { new Vector3(0, -600, 0), new Vector3(-400, 0, 0), new Vector3(0, 600, 0), new Vector3(400, 0, 0) };
        for (int i = 0; i < 4; i++)
        {
            GameObject go = Node("Hand" + i, c);
            go.transform.localPosition = places[i];
            Hand hand = go.AddComponent<Hand>();
            // The human hand gets a larger radius, a lower circle centre and a smaller angle step
            // than the others: 1000, -1050 and 12 against 300, -300 and 20.
            hand.isHuman = i == 0;
            hand.radius = i == 0 ? 1000 : 300;
            hand.yCircle = i == 0 ? -1050 : -300;
            hand.baseAngle = 90;
            hand.deltaAngle = i == 0 ? 12 : 20;
            // Cards{i} is the hand's first child and Seat{i} its second; the seat's back holds the
            // name, state and score texts.
            Node("Cards" + i, go.transform);
            hand.seat = Node("Seat" + i, go.transform);
            hand.seat.AddComponent<Image>();
            Transform back = Node("SeatBack" + i, hand.seat.transform).transform;
            back.gameObject.AddComponent<Image>();
            AddText("SeatName" + i, back);
            Node("Semafor" + i, back).AddComponent<Image>();
            Node("QueueState" + i, back).AddComponent<Image>();
            AddText("SeatState" + i, back);
            AddText("SeatScore" + i, back);
            hand.bubbleScore = Node("Bubble" + i, go.transform);
            hand.bubbleScore.AddComponent<CanvasGroup>();
            AddText("BubbleText" + i, hand.bubbleScore.transform);
            gm.hands[i] = hand;
        }

        gm.playPile = Node("PlayPile", c).AddComponent<Stack>();
        // Only the play pile is flagged as the play pile, and only the trump pile is face up.
        gm.playPile.isPlayPile = true;
        gm.discardPile = Node("DiscardPile", c).AddComponent<Stack>();
        gm.trumpPile = Node("TrumpPile", c).AddComponent<Stack>();
        gm.trumpPile.isFaceUp = true;
        gm.atackPile = Node("AtackPile", c).AddComponent<AtackPile>();
        gm.defPile = Node("DefPile", c).AddComponent<DefPile>();

        board.antiClickPanel = Node("AntiClick", c);
        board.clockwiseDirection = Node("Clockwise", c);
        board.counterclockwiseDirection = Node("Counterclockwise", c);
        board.clockwiseDirection.SetActive(false);
        board.counterclockwiseDirection.SetActive(false);
        board.trumpImage = Node("TrumpSuit", c).AddComponent<Image>();
        board.nCardsInDeck = Node("DeckCount", c);
        AddText("DeckCountText", board.nCardsInDeck.transform);
        board.nCardsInDeck.SetActive(false);
        board.btnMainMenu = AddButton("btnBoardMenu", c, "gb_menu");
        board.btnRestart = AddButton("btnRestart", c, "gb_restart");
        board.buttonPlay = AddButton("btnPlay", c);
        board.buttonPlay.gameObject.AddComponent<CanvasGroup>();
        // The play button starts non-interactable, so a click on btnPlay is reported as disabled.
        board.buttonPlay.interactable = false;
        // The yes buttons of both confirmations are written straight into the board's fields
        // through out.
        board.exitConfirm = Confirm("BoardMenuConfirm", c, "gb_exitconfirm", out board.btnMainMenuConfirm);
        board.restartConfirm = Confirm("RestartConfirm", c, "gb_restartconfirm", out board.btnRestartConfirm);
        board.dialogWindow = Node("Dialog", c);
        board.btnDialogFirst = AddButton("btnDialogFirst", board.dialogWindow.transform);
        board.btnDialogSecond = AddButton("btnDialogSecond", board.dialogWindow.transform);
        board.dialogWindow.SetActive(false);
        board.clubs = NewSprite("clubs");
        board.diamonds = NewSprite("diamonds");
        board.hearts = NewSprite("hearts");
        board.spades = NewSprite("spades");
        board.sword = NewSprite("sword");
        board.shield = NewSprite("shield");

        GameObject end = Node("MessageEndGame", c);
        MessageEndGame msg = end.AddComponent<MessageEndGame>();
        msg.canvasGroup = end.AddComponent<CanvasGroup>();
        // The end message and the status line start at alpha 0, so Describe skips them until their
        // alpha changes.
        msg.canvasGroup.alpha = 0;
        msg.imageCup = Node("Cup", end.transform);
        msg.imageCup.AddComponent<Image>();
        msg.text = AddText("EndText", end.transform);
        msg.btnWatchMatch = AddButton("btnWatch", end.transform, "gbf_watch");
        msg.btnNext = AddButton("btnNext", end.transform, "gbf_next");
        msg.btnMainMenu = AddButton("btnEndMenu", end.transform, "gbf_mainmenu");
        end.SetActive(false);
        gm.msgEndGame = msg;

        GameObject line = Node("StatusLine", c);
        StatusLine status = line.AddComponent<StatusLine>();
        status.canvasGroup = line.AddComponent<CanvasGroup>();
        status.canvasGroup.alpha = 0;
        AddText("StatusText", line.transform);
        gm.statusLine = status;

        gm.gameBoardPanel = board;
    }
}
