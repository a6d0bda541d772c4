/*
 * Checks the settings and rules pages through the scene's command interface. Each toggle or
 * dropdown click changes a preference, the change shows on the board and in the next single game,
 * and it survives a restart that keeps PlayerPrefs. The last test connects to a local Server to
 * see that closing the rules page after a change raises rulesClosedAndChanged and refills the
 * lobby.
 */
using System;
using System.Collections.Generic;
using GameServer;
using UnityEngine;
using Xunit;
using static TestScene;

[Collection("engine")]
public class SettingsTests
{
    static GameManager GM => GameManager.instance;

    /// <summary>
    /// Cards of hand 0, the human's, in their on-screen order.
    /// </summary>
    static List<CardControl> HumanCards => GM.hands[0].cardControls;

    [Fact]
    public void PreferencesTakeEffectAndAreKept()
    {
        TestScene.Start();
        float radius = GM.hands[0].radius;
        TestScene.Cmd("click btnSettings");
        // One click on a dropdown moves it to its next option; the later show output has ddSort on
        // "By rank" and ddAnimationSpeed on "Normal".
        TestScene.Cmd("click ddSort");
        TestScene.Cmd("click ddAnimationSpeed");
        TestScene.Cmd("click tglSound");
        TestScene.Cmd("click tglPowerSaving");
        TestScene.Cmd("click tglAutoTurn");
        TestScene.Cmd("click tglLandscape");
        Assert.True(GM.isLandscapeOrientation);
        // Landscape mode widens the human's hand arc by 2000 over the portrait radius.
        Assert.Equal(radius + 2000, GM.hands[0].radius);
        TestScene.Cmd("click btnSettingsClose");

        TestScene.Cmd("click btnSinglePlay");
        TestScene.Cmd("wait 3");
        Assert.True(HumanCards.Count >= 6);
        for (int i = 1; i < HumanCards.Count; i++)
        {
            // Sorting by rank keeps each card's position in Const.RANKS no lower than the one
            // before it.
            Assert.True(Array.IndexOf(Const.RANKS, HumanCards[i - 1].card.rank) <= Array.IndexOf(Const.RANKS, HumanCards[i].card.rank));
        }
        Assert.Equal(2, GM.playPile.cardControls.FindAll(c => c.gameObject.activeSelf).Count);
        // Sound was switched off, so nothing plays.
        Assert.False(SoundManager.instance.source.isPlaying);

        // Start(true) reloads the saved preferences instead of deleting them, so every choice must
        // come back.
        TestScene.Start(true);
        Assert.True(GM.isLandscapeOrientation);
        Assert.Equal(radius + 2000, GM.hands[0].radius);
        TestScene.Cmd("click btnSettings");
        string s = TestScene.Cmd("show");
        Assert.Contains("[ ] tglSound", s);
        Assert.Contains("[x] tglPowerSaving", s);
        Assert.Contains("[x] tglAutoTurn", s);
        Assert.Contains("[x] tglLandscape", s);
        Assert.Contains("ddSort: By rank", s);
        Assert.Contains("ddAnimationSpeed: Normal", s);
        TestScene.Cmd("click tglLandscape");
        // Switching landscape off restores the original radius at once, and switching sound back
        // on lets PlayPass play.
        Assert.Equal(radius, GM.hands[0].radius);
        TestScene.Cmd("click tglSound");
        SoundManager.instance.PlayPass();
        Assert.True(SoundManager.instance.source.isPlaying);
    }

    [Fact]
    public void RulesPageSetsTheNextSingleGame()
    {
        TestScene.Start();
        // On fresh preferences the rule control returns the default rule set, compared as JSON.
        Assert.Equal(JsonUtility.ToJson(DefaultRules.Get()), JsonUtility.ToJson(GM.ruleControl.GetRuleSet()));
        TestScene.Cmd("click btnSettings");
        TestScene.Cmd("click btnRules");
        Assert.Contains("ddPlayers: 4", TestScene.Cmd("show"));
        // Each click advances one option: players go from 4 to 2, the deck size preference goes to
        // 1, jokers turn on and transfer turns off.
        TestScene.Cmd("click ddPlayers");
        TestScene.Cmd("click ddDeckSize");
        TestScene.Cmd("click tglJokers");
        TestScene.Cmd("click tglTransfer");
        Assert.Equal(2, PlayerPrefs.GetInt(Key.nPlayers));
        Assert.Equal(1, PlayerPrefs.GetInt(Key.deckSize));
        TestScene.Cmd("click btnSettingsClose");

        TestScene.Cmd("click btnSinglePlay");
        TestScene.Cmd("wait 3");
        // The next single game takes these rules: two players and 56 card controls on the board.
        Rules rules = GM.Table().rules;
        Assert.Equal(2, rules.nPlayers);
        Assert.True(rules.isJokers);
        Assert.False(rules.isTransfer);
        Assert.True(rules.attackOnlyNeighbors);
        Assert.Equal(2, GM.singleTable.gameEngine.startPlayers.Count);
        Assert.Equal(56, GM.Table().cardControlArray.Length);
    }

    [Fact]
    public void ClosingAfterARuleChangeAsksTheLobbyAgain()
    {
        Server server = new Server(0, 30);
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", server.Start(0).ToString());
        try
        {
            TestScene.Start();
            int raised = 0;
            // Counts how often the event fires.
            EventManager.instance.rulesClosedAndChanged.AddListener(() => raised++);
            PlayerPrefs.SetString(Key.playerName, "Tester");
            TestScene.Cmd("click btnMultiplayer");
            Until(() => GM.lobbyPanel.tables.Count == 1);
            ListedTableControl row = GM.lobbyPanel.tables[0];

            TestScene.Cmd("click LobbyRules");
            Assert.Contains("tglJokers", TestScene.Cmd("show"));
            TestScene.Cmd("click btnSettingsClose");
            // Closing without a change raises nothing, and the lobby row object survives.
            TestScene.Cmd("wait 1");
            Assert.Equal(0, raised);
            Assert.True(row != null);

            TestScene.Cmd("click LobbyRules");
            TestScene.Cmd("click tglJokers");
            TestScene.Cmd("click btnSettingsClose");
            // After a change the event fires at once on close; the old row then compares equal to
            // null and the lobby refills with one row.
            Assert.Equal(1, raised);
            Until(() => row == null && GM.lobbyPanel.tables.Count == 1);

            TestScene.Cmd("click LobbyRules");
            // Escape closes the rules page without raising the event and leaves the lobby open.
            TestScene.Cmd("key escape");
            Assert.Equal(1, raised);
            Assert.True(GM.lobbyPanel.isActive());
        }
        finally
        {
            // The server is started here directly, so finally stops it and clears the variable
            // even when an assertion fails.
            server.Stop();
            Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
        }
    }
}
