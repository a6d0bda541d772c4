/*
 * Tests the single-player table, mostly by writing a saved round into PlayerPrefs and pressing
 * btnSinglePlay so the game resumes from that exact position. Play then goes through scene
 * commands, and results are read from the text of show. Save lays out the keys the game's own save
 * uses; Resume clears the preferences by starting a fresh scene before saving, then continues.
 * Other tests fix the deal with Random.InitState so a known hand comes up. Engine and Cards read
 * the running GameEngine and its starting players' cards.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class SingleTableTests
{
    static GameEngine Engine => GameManager.instance.singleTable.gameEngine;

    /// <summary>
    /// A player's cards as card indices separated by spaces; tests count suit letters in it and
    /// compare it before and after a reshuffle.
    /// </summary>
    static string Cards(int i) => string.Join(" ", Engine.startPlayers[i].cards.ConvertAll(c => c.index));

    // A round saved as SingleTable.SaveGame writes it (trump S, deck over). Hands in seat order
    // (seats 0, 2 or 0, 1, 3); "-" is a player who is out.
    static void Save(Rules rules, State state, int queue, int defender, string attack, string def, params string[] hands)
    {
        // Two hands sit at seats 0 and 2, three at seats 0, 1 and 3; hand i is also stored under
        // savePlayer i, and the show output names seat n as Hand n.
        int[] seats = hands.Length == 2 ? new[] { 0, 2 } : new[] { 0, 1, 3 };
        rules.nPlayers = hands.Length;
        for (int i = 0; i < hands.Length; i++)
        {
            // Ids count up from Const.PLAYER_ID_START_NUMBER; a "-" hand marks the player as out
            // and is saved as an empty card string.
            Player p = new Player(Const.PLAYER_ID_START_NUMBER + i, "P" + i, null) { isGameOver = hands[i] == "-" };
            Tools.SetBoolPlayerPref("isSaveHand" + seats[i], true);
            PlayerPrefs.SetString("saveHand" + seats[i], JsonUtility.ToJson(p));
            PlayerPrefs.SetString("savePlayer" + i, hands[i].Replace(" ", "").Replace("-", ""));
        }
        PlayerPrefs.SetString("saveAtackPile", attack);
        PlayerPrefs.SetString("saveDefPile", def);
        PlayerPrefs.SetInt("saveQueue", queue);
        PlayerPrefs.SetInt("saveDefender", defender);
        PlayerPrefs.SetInt("saveState", (int)state);
        Tools.SetBoolPlayerPref("isSaveFirstAttacker", true);
        // The first attacker is the player in queue.
        PlayerPrefs.SetInt("saveFirstAttacker", queue);
        PlayerPrefs.SetString("saveTrump", "S");
        PlayerPrefs.SetString("saveRules", JsonUtility.ToJson(rules));
        // With Pref.isSave set, btnSinglePlay resumes this round instead of dealing a new one.
        Tools.SetBoolPlayerPref(Pref.isSave, true);
    }

    static void Resume(Rules rules, State state, int queue, int defender, string attack, string def, params string[] hands)
    {
        TestScene.Start();
        Save(rules, state, queue, defender, attack, def, hands);
        TestScene.Cmd("click btnSinglePlay");
    }

    [Fact]
    public void SingleTableTransfersByCardOrByTheDialog()
    {
        // The human defends 6H from P2: 6C only passes it on to P1, the trump 6S could also beat.
        string[] ways = { "6C", "btnDialogFirst", "btnDialogSecond" };
        string[] tables = { "6H 6C", "6H 6S", "6H/6S" };
        for (int i = 0; i < 3; i++)
        {
            // Each pass restarts from the same save: P2 (queue 2) attacks the human (defender 0)
            // with 6H, and transfer is allowed.
            Resume(new Rules { isTransfer = true }, State.Defence, 2, 0, "6H", "", "6C 6S 9D", "7D 8D KH", "7C 8C");
            if (i == 0)
            {
                // Dragging the plain six can only transfer it.
                TestScene.Cmd("drag 6C");
            }
            else
            {
                // Two clicks on the trump six play it, and because it can either transfer or beat,
                // a dialog offers both.
                TestScene.Cmd("click 6S");
                TestScene.Cmd("click 6S");
                Assert.Contains("[btnDialogFirst] Transfer\n[btnDialogSecond] Beat\n", TestScene.Cmd("show"));
                TestScene.Cmd("click " + ways[i]);
            }
            string s = TestScene.Cmd("show");
            // A transfer leaves two attack cards ("6H 6C" or "6H 6S") and makes P1 at Hand1 the
            // defender; beating shows the pair as "6H/6S" and hands the attack to P2 at Hand3.
            Assert.Contains("table: " + tables[i] + "\n", s);
            Assert.Contains(i < 2 ? "Hand1 P1 defender:" : "Hand3 P2 attacker:", s);
            Assert.DoesNotContain("btnDialog", s);
        }
        // The last pass beat the card, so the engine waits for a further attack.
        Assert.Equal(State.NextAtack, Engine.state);
    }

    [Fact]
    public void SingleTableAsksTheHumanToReshuffleFiveOfASuit()
    {
        foreach (string answer in new[] { "btnDialogFirst", "btnDialogSecond" })
        {
            // Seed 205 deals the human five clubs.
            TestScene.Start();
            // The seed is set after Start and before the deal, so the dealt hands repeat.
            Random.InitState(205);
            TestScene.Cmd("click btnSinglePlay");
            TestScene.Cmd("wait 2.5");
            string hand = Cards(0);
            Assert.Equal(5, hand.Count(c => c == 'C'));
            Assert.Contains("[btnDialogFirst] Reshuffle\n[btnDialogSecond] Keep\n", TestScene.Cmd("show"));
            // Reshuffle changes the human's hand and Keep leaves it unchanged; either way the
            // dialog closes and the deck ends at 11.
            TestScene.Cmd("click " + answer);
            Assert.DoesNotContain("btnDialog", TestScene.Cmd("show"));
            TestScene.Cmd("wait 4");
            Assert.Equal(answer == "btnDialogSecond", hand == Cards(0));
            Assert.Contains(", deck: 11, ", TestScene.Cmd("show"));
        }
    }

    [Fact]
    public void SingleTableLetsAComputerPlayerReshuffleFiveOfANonTrumpSuit()
    {
        // Seed 17 deals Anna five spades; diamonds are trump.
        TestScene.Start();
        Random.InitState(17);
        TestScene.Cmd("click btnSinglePlay");
        TestScene.Cmd("wait 2.5");
        string s = TestScene.Cmd("show"), hand = Cards(1);
        Assert.Contains("trump: D", s);
        // While deciding, Anna's line carries "(Reshuffle)" after her name and shows six cards.
        Assert.Matches("Hand1 Anna[^:]*\\(Reshuffle\\): (\\w\\w ){5}\\w\\w\n", s);
        Assert.Equal(5, hand.Count(c => c == 'S'));
        TestScene.Cmd("wait 4");
        s = TestScene.Cmd("show");
        Assert.DoesNotContain("(Reshuffle)", s);
        // After the reshuffle the marker is gone and her hand differs.
        Assert.NotEqual(hand, Cards(1));
        Assert.Contains(", deck: 11, ", s);
    }

    [Fact]
    public void SingleTablePassesForTheHumanWithAutoTurnAndNoCardThatFits()
    {
        // The human attacks P1, who has beaten 6H with 7H: with a six the human is asked, without
        // one the human passes and the cards go to the discard pile.
        foreach (string hand in new[] { "9C 6C", "9C TC" })
        {
            TestScene.Start();
            // Auto-turn is on; the save puts the human (queue 0) against defender P1, with 6H
            // beaten by 7H.
            Tools.SetBoolPlayerPref(Key.isAutoTurn, true);
            Save(new Rules(), State.NextAtack, 0, 1, "6H", "7H", hand, "8S 9S");
            TestScene.Cmd("click btnSinglePlay");
            TestScene.Cmd("wait 1");
            string s = TestScene.Cmd("show");
            bool fits = hand == "9C 6C";
            // With 6C a card fits the table, so the human still decides and sees Discard; with no
            // fitting card the turn passes on its own, both table cards go to the discard pile and
            // P1, at Hand2, attacks.
            Assert.Contains(fits ? "[btnPlay] Discard\n" : "Hand2 P1 attacker", s);
            Assert.Contains(fits ? "table: 6H/7H\n" : "table: \n", s);
            Assert.Equal(fits ? 0 : 2, Engine.discardPile.cards.Count);
        }
    }

    [Fact]
    public void SingleTableDealsANewGameAfterAFinishedRound()
    {
        // The human leads a last six and is out; P1 beats it and is the durak, with epaulettes.
        Resume(new Rules(), State.FirstAtack, 0, 1, "", "", "6H", "7H 8C");
        TestScene.Cmd("click 6H");
        TestScene.Cmd("click 6H");
        TestScene.Cmd("wait 2");
        Assert.Contains("P1 is the fool! With epaulettes!", TestScene.Cmd("show"));
        // The end of the round clears the save flag and counts one single-player game and one win
        // under the suffix 2, the number of players.
        Assert.False(Tools.GetBoolPlayerPref(Pref.isSave));
        Assert.Equal(1, PlayerPrefs.GetInt("statSingleWins2"));
        Assert.Equal(1, PlayerPrefs.GetInt("statSingleGames2"));

        // Turning the same-suit reshuffle off keeps a dialog from holding up the next deal.
        PlayerPrefs.SetInt(Key.reshuffleSameSuit, 0);
        TestScene.Cmd("click btnEndMenu");
        TestScene.Cmd("click btnSinglePlay");
        TestScene.Cmd("wait 3");
        string s = TestScene.Cmd("show");
        Assert.Contains(", deck: 11, ", s);
        // The new game does not use the saved two-player rules: Victor sits at Hand3.
        Assert.Contains("Hand3 Victor", s);
        Assert.DoesNotContain("fool", s);
    }

    [Fact]
    public void SingleTableRestartsOnTheBoardAndStopsTheOldEngine()
    {
        TestScene.Start();
        PlayerPrefs.SetInt(Key.reshuffleSameSuit, 0);
        TestScene.Cmd("click btnSinglePlay");
        // Kept to check that the replaced engine stops.
        GameEngine old = Engine;
        TestScene.Cmd("click btnRestart");
        Assert.Contains("Start a new game?", TestScene.Cmd("show"));
        TestScene.Cmd("click RestartConfirmYes");
        // Right after the confirmation the old deck is partly dealt, holding between 12 and 35
        // cards.
        int deck = old.playPile.cards.Count;
        Assert.InRange(deck, 12, 35);
        TestScene.Cmd("wait 3");
        string s = TestScene.Cmd("show");
        // Three seconds later the old engine compares equal to null while its pile keeps the same
        // count, so it drew nothing more; the new board holds 24 cards in hands and piles and 11
        // in the deck.
        Assert.True(old == null);
        Assert.Equal(deck, old.playPile.cards.Count);
        Assert.Contains(", deck: 11, ", s);
        Table t = GameManager.instance.Table();
        Assert.Equal(24, t.hands.Sum(h => h.cardControls.Count) + t.atackPile.cardControls.Count + t.defPile.cardControls.Count);
    }

    [Fact]
    public void SingleTableFinishesAtOnceWhenTheHumanIsOut()
    {
        // The human is out; P2 defends 6H from P1, and both have cards for a few bouts more.
        Resume(new Rules(), State.Defence, 1, 2, "6H", "", "-", "7C 8D 9H", "7H 8C 9D TC");
        // With the human out, the play button offers Finish; pressing it drops the pause to 0, so
        // the remaining players play out and a fool is named within a second.
        Assert.Contains("[btnPlay] Finish\n", TestScene.Cmd("show"));
        TestScene.Cmd("click btnPlay");
        Assert.Equal(0, Engine.pauseTime);
        TestScene.Cmd("wait 1");
        Assert.Matches("P[12] is the fool!", TestScene.Cmd("show"));
    }

    [Fact]
    public void StatusLineKeepsANewerMessageForItsOwnTwoSeconds()
    {
        TestScene.Start();
        TestScene.Cmd("click btnSinglePlay");
        StatusLine line = GameManager.instance.statusLine;
        // Each message holds for two seconds from its own Show: at 2.5 s "second" is still fully
        // visible although the first message's time is over, and by 4.5 s it has faded.
        line.Show(true, "first");
        EngineLoop.Run(1.5f);
        line.Show(true, "second");
        EngineLoop.Run(1f);
        Assert.Equal(1f, line.canvasGroup.alpha);
        EngineLoop.Run(2f);
        Assert.Equal(0f, line.canvasGroup.alpha);
    }
}
