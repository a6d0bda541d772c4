/*
 * Binds each toggle and dropdown to a PlayerPrefs key once in Start, so every change is stored at
 * once; power saving and orientation are also applied again through GameManager. Activate loads
 * the stored values without firing those listeners and opens on the preferences page. Each
 * rulesChanged event sets a flag, and EscapePressed, which the close button also uses, turns that
 * flag into a single RulesClosedAndChanged when the panel closes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings: the preferences page and the rules page (the RuleControl's controls). Closing it
/// after a rule changed raises EventManager.RulesClosedAndChanged.
/// </summary>
public class PanelSettings : PanelControl
{
    public Toggle tglSound;
    public Toggle tglPowerSaving;
    public Toggle tglAutoTurn;
    public Toggle tglLandscape;
    public Dropdown ddSort;
    public Dropdown ddAnimationSpeed;
    public GameObject preferencesPage;
    public GameObject rulesPage;
    public Button btnClose;
    public Button btnRules;
    public Button btnPreferences;

    bool isRulesChanged;

    void Start()
    {
        Listen(tglSound, Key.sound);
        Listen(tglPowerSaving, Key.powerSaving);
        Listen(tglAutoTurn, Key.isAutoTurn);
        Listen(tglLandscape, Key.isLandscape);
        // Added after Listen, so the new value is already stored when ApplyPowerSaving reads it
        // back; the same holds for orientation below.
        tglPowerSaving.onValueChanged.AddListener(isOn => GameManager.instance.ApplyPowerSaving());
        tglLandscape.onValueChanged.AddListener(isOn => GameManager.instance.ApplyOrientation());
        Listen(ddSort, Key.sort);
        Listen(ddAnimationSpeed, Key.animationSpeed);

        btnClose.onClick.AddListener(EscapePressed);
        btnRules.onClick.AddListener(OnButtonMainRulesClick);
        btnPreferences.onClick.AddListener(() => ShowRules(false));
        EventManager.instance.rulesChanged.AddListener(() => isRulesChanged = true);
    }

    void Listen(Toggle toggle, string key)
    {
        toggle.onValueChanged.AddListener(isOn => Tools.SetBoolPlayerPref(key, isOn));
    }

    // Option texts are localization keys until the panel starts.
    void Listen(Dropdown dropdown, string key)
    {
        foreach (Dropdown.OptionData option in dropdown.options)
        {
            // Runs once per panel start, so each text is translated only once.
            option.text = LocalizationManager.instance.GetLocalizedValue(option.text);
        }
        // The stored value is the option index, not its text, so option order must stay fixed.
        dropdown.onValueChanged.AddListener(value => PlayerPrefs.SetInt(key, value));
    }

    /// <summary>
    /// Shows the stored values, on the preferences page, with no rule changed yet.
    /// </summary>
    public override void Activate()
    {
        // Cleared on each opening, so only rule changes made while this panel is open count.
        isRulesChanged = false;
        // The WithoutNotify setters keep these loads from storing values again or re-applying
        // orientation and power saving.
        tglSound.SetIsOnWithoutNotify(Tools.GetBoolPlayerPref(Key.sound));
        tglPowerSaving.SetIsOnWithoutNotify(Tools.GetBoolPlayerPref(Key.powerSaving));
        tglAutoTurn.SetIsOnWithoutNotify(Tools.GetBoolPlayerPref(Key.isAutoTurn));
        tglLandscape.SetIsOnWithoutNotify(Tools.GetBoolPlayerPref(Key.isLandscape));
        ddSort.SetValueWithoutNotify(PlayerPrefs.GetInt(Key.sort));
        ddAnimationSpeed.SetValueWithoutNotify(PlayerPrefs.GetInt(Key.animationSpeed));
        GameManager.instance.ruleControl.Show();
        ShowRules(false);
        base.Activate();
    }

    public void OnButtonMainRulesClick()
    {
        ShowRules(true);
    }

    void ShowRules(bool isRules)
    {
        preferencesPage.SetActive(!isRules);
        rulesPage.SetActive(isRules);
    }

    public override void EscapePressed()
    {
        Close();
        if (isRulesChanged)
        {
            // Cleared before the event is raised, so a later Escape cannot raise it a second time.
            isRulesChanged = false;
            EventManager.instance.RulesClosedAndChanged();
        }
    }
}
