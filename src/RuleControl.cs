/*
 * Each control stores its value under its Key as soon as it changes, through Store, which also
 * tells EventManager that the rules changed. GetRuleSet reads every key back and falls back to
 * DefaultRules.Get() key by key, so a partly stored set mixes stored and default values. Show
 * copies that merged set into the controls without notifying them, so showing the rules never
 * stores anything or raises a change.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rules of the next single game, kept in PlayerPrefs (DefaultRules.Get() where none is
/// stored), and the controls that show and store them.
/// </summary>
public class RuleControl : MonoBehaviour
{
    public Dropdown ddPlayers;
    public Dropdown ddDeckSize;
    public Toggle tglTransfer;
    public Toggle tglSpadesBySpades;
    public Toggle tglTrumpDiamonds;
    public Toggle tglReshuffleSameSuit;
    public Toggle tglFirstDefendFiveCards;
    public Toggle tglFirstTurnNotTransfer;
    public Toggle tglAttackOnlyNeighbors;
    public Toggle tglJokers;

    void Awake()
    {
        // The first dropdown option means two players: index 0 stores 2 and index 2 stores 4, and
        // Show subtracts 2 again.
        ddPlayers.onValueChanged.AddListener(value => Store(Key.nPlayers, value + 2));
        // The deck size stores the option index unchanged.
        ddDeckSize.onValueChanged.AddListener(value => Store(Key.deckSize, value));
        Listen(tglTransfer, Key.isTransfer);
        Listen(tglSpadesBySpades, Key.isSpadesBySpades);
        Listen(tglTrumpDiamonds, Key.isTrumpDiamonds);
        Listen(tglReshuffleSameSuit, Key.reshuffleSameSuit);
        Listen(tglFirstDefendFiveCards, Key.firstDefendFiveCards);
        Listen(tglFirstTurnNotTransfer, Key.firstTurnNotTransfer);
        Listen(tglAttackOnlyNeighbors, Key.attackOnlyNeighbors);
        Listen(tglJokers, Key.useJokers);
    }

    void Listen(Toggle toggle, string key)
    {
        // Booleans are stored as 1 or 0, the form Tools.GetBoolPlayerPref reads.
        toggle.onValueChanged.AddListener(isOn => Store(key, isOn ? 1 : 0));
    }

    void Store(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        // Every stored change raises the event, even one that restores the earlier value.
        EventManager.instance.OnRulesChanged();
    }

    public Rules GetRuleSet()
    {
        // Defaults apply key by key: a stored player count with no stored deck size takes
        // d.deckSise.
        Rules d = DefaultRules.Get();
        return new Rules
        {
            nPlayers = PlayerPrefs.GetInt(Key.nPlayers, d.nPlayers),
            deckSise = PlayerPrefs.GetInt(Key.deckSize, d.deckSise),
            isTransfer = GetBool(Key.isTransfer, d.isTransfer),
            isSpadesBySpades = GetBool(Key.isSpadesBySpades, d.isSpadesBySpades),
            isTrumpDiamonds = GetBool(Key.isTrumpDiamonds, d.isTrumpDiamonds),
            reshuffleSameSuit = GetBool(Key.reshuffleSameSuit, d.reshuffleSameSuit),
            firstDefendFiveCards = GetBool(Key.firstDefendFiveCards, d.firstDefendFiveCards),
            firstTurnNotTransfer = GetBool(Key.firstTurnNotTransfer, d.firstTurnNotTransfer),
            attackOnlyNeighbors = GetBool(Key.attackOnlyNeighbors, d.attackOnlyNeighbors),
            isJokers = GetBool(Key.useJokers, d.isJokers),
        };
    }

    static bool GetBool(string key, bool defaultValue)
    {
        // HasKey is needed because GetBoolPlayerPref reads a missing key as false, which would
        // hide a default of true.
        return PlayerPrefs.HasKey(key) ? Tools.GetBoolPlayerPref(key) : defaultValue;
    }

    /// <summary>
    /// Shows the rules of the next game without storing them.
    /// </summary>
    public void Show()
    {
        Rules rules = GetRuleSet();
        ddPlayers.SetValueWithoutNotify(rules.nPlayers - 2);
        ddDeckSize.SetValueWithoutNotify(rules.deckSise);
        tglTransfer.SetIsOnWithoutNotify(rules.isTransfer);
        tglSpadesBySpades.SetIsOnWithoutNotify(rules.isSpadesBySpades);
        tglTrumpDiamonds.SetIsOnWithoutNotify(rules.isTrumpDiamonds);
        tglReshuffleSameSuit.SetIsOnWithoutNotify(rules.reshuffleSameSuit);
        tglFirstDefendFiveCards.SetIsOnWithoutNotify(rules.firstDefendFiveCards);
        tglFirstTurnNotTransfer.SetIsOnWithoutNotify(rules.firstTurnNotTransfer);
        tglAttackOnlyNeighbors.SetIsOnWithoutNotify(rules.attackOnlyNeighbors);
        tglJokers.SetIsOnWithoutNotify(rules.isJokers);
    }
}
