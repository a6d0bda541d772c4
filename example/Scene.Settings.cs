/*
 * Builds the settings panel with a visible preferences page and a hidden rules page, adds a
 * RuleControl to the panel's own object, and hands both to the GameManager. Every toggle and
 * dropdown gets a localized label as its child.
 */
using UnityEngine;
using UnityEngine.UI;

// The settings' part of the scene: the preferences page and the rules page with the RuleControl.
public static partial class Scene
{
    static partial void BuildSettings(GameManager gm, Transform canvas)
    {
        PanelSettings settings = AddPanel<PanelSettings>("SettingsPanel", canvas);
        Transform content = settings.transform.GetChild(0);
        AddLocText("SettingsTitle", content, "st_title");
        settings.btnClose = AddButton("btnSettingsClose", content, "close");

        // Both pages sit under the panel's content node, and only the preferences page is visible
        // at the start.
        Transform page = Node("PreferencesPage", content).transform;
        settings.preferencesPage = page.gameObject;
        settings.tglSound = LabeledToggle("tglSound", page, "st_sound");
        settings.tglPowerSaving = LabeledToggle("tglPowerSaving", page, "st_powersaving");
        settings.tglAutoTurn = LabeledToggle("tglAutoTurn", page, "st_autoturn");
        settings.tglLandscape = LabeledToggle("tglLandscape", page, "st_landscape");
        // Option order matters: a dropdown's value is an index into these options, so value 0 is
        // st_sort0.
        settings.ddSort = LabeledDropdown("ddSort", page, "st_sort", "st_sort0", "st_sort1", "st_sort2", "st_sort3");
        settings.ddAnimationSpeed = LabeledDropdown("ddAnimationSpeed", page, "st_speed", "st_speed0", "st_speed1", "st_speed2");
        settings.btnRules = AddButton("btnRules", page, "st_rules");

        page = Node("RulesPage", content).transform;
        settings.rulesPage = page.gameObject;
        // RuleControl shares the settings panel's GameObject, not the rules page's.
        RuleControl rules = settings.gameObject.AddComponent<RuleControl>();
        // These options are literal numbers, so index 0 means "2" and index 2 means "4".
        rules.ddPlayers = LabeledDropdown("ddPlayers", page, "st_players", "2", "3", "4");
        rules.ddDeckSize = LabeledDropdown("ddDeckSize", page, "st_decksize", "36", "52");
        rules.tglTransfer = LabeledToggle("tglTransfer", page, "st_transfer");
        rules.tglSpadesBySpades = LabeledToggle("tglSpadesBySpades", page, "st_spadesbyspades");
        rules.tglTrumpDiamonds = LabeledToggle("tglTrumpDiamonds", page, "st_trumpdiamonds");
        rules.tglReshuffleSameSuit = LabeledToggle("tglReshuffleSameSuit", page, "st_reshufflesamesuit");
        rules.tglFirstDefendFiveCards = LabeledToggle("tglFirstDefendFiveCards", page, "st_firstdefendfivecards");
        rules.tglFirstTurnNotTransfer = LabeledToggle("tglFirstTurnNotTransfer", page, "st_firstturnnottransfer");
        rules.tglAttackOnlyNeighbors = LabeledToggle("tglAttackOnlyNeighbors", page, "st_attackonlyneighbors");
        rules.tglJokers = LabeledToggle("tglJokers", page, "st_jokers");
        settings.btnPreferences = AddButton("btnPreferences", page, "st_preferences");
        page.gameObject.SetActive(false);

        gm.settingsPanel = settings;
        gm.ruleControl = rules;
    }

    /// <summary>
    /// The label is a child of the toggle, so Describe prints the mark and the toggle's name,
    /// followed by the label's text.
    /// </summary>
    static Toggle LabeledToggle(string name, Transform parent, string key)
    {
        Toggle toggle = AddToggle(name, parent);
        AddLocText(name + "Label", toggle.transform, key);
        return toggle;
    }

    // Option texts: numbers, or localization keys that PanelSettings translates.
    static Dropdown LabeledDropdown(string name, Transform parent, string key, params string[] options)
    {
        // The label is a child of the dropdown; Describe stops at a dropdown, so only its selected
        // option is shown.
        Dropdown dropdown = AddDropdown(name, parent, options);
        AddLocText(name + "Label", dropdown.transform, key);
        return dropdown;
    }
}
