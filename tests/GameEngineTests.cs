/*
 * Drives a GameEngine directly through GameTurn, with a FakeTable that records what the engine
 * reports, and checks the state, the player in turn and the defender after each move. Deal resets
 * EngineLoop, seeds Random and starts a game; Setup then overwrites hands, deck and piles and puts
 * P0 in turn against P1, so each case starts from a known position. Bito, takes and new deals show
 * up only after later frames, so the tests call EngineLoop.Run after the last move and compare
 * nChanges before and after. The last test plays a whole single game through TestScene commands.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of a round, played on a GameEngine with a recording table and no bots.
/// </summary>
[Collection("engine")]
public class GameEngineTests
{
    /// <summary>
    /// nChanges counts ChangeState calls, so a test can tell whether a move changed the state at
    /// all; the other fields keep the arguments of the last call of their method.
    /// </summary>
    class FakeTable : ITable
    {
        public int nChanges;
        public State state;
        public Player queue, defender, durak, shown, reshuffled;
        public bool isTransfer, isEnded, isEpaulettes;
        public int shownId;
        public string trump;

        public void StartRound(List<Card> playDeck) { }
        public void Move(int sourcePileId, int cardId, int targetPileId) { }
        public void ShowCard(Player player, int cardId) { shown = player; shownId = cardId; }
        public void SetTrump(string _trump) { trump = _trump; }
        public void Reshuffle(Player player) { reshuffled = player; }
        public void ChangeState(bool setPlayerActive, Player q, State s, Player d, bool t) { nChanges++; queue = q; state = s; defender = d; isTransfer = t; }
        public void PlaySound(bool wasPass, State newGameState) { }
        public void EndRound(State s, Player playerDurak, bool e) { isEnded = true; durak = playerDurak; isEpaulettes = e; }
    }

    GameEngine engine;
    FakeTable table;
    List<Player> p;

    /// <summary>
    /// Builds cards with id 0 from space-separated indexes such as "6H"; an empty string gives an
    /// empty list, used for an empty deck or hand.
    /// </summary>
    static List<Card> Cards(string s)
    {
        return s.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(x => { Card c = new Card(); c.Set(0, x.Substring(0, 1), x.Substring(1), 0); return c; }).ToList();
    }

    /// <summary>
    /// Resetting EngineLoop and seeding Random before each deal makes it repeatable: the first test
    /// deals twice with seed 1 and compares the hands. Run(5) gives the deal frames to finish
    /// before the test reads the hands.
    /// </summary>
    void Deal(Rules rules, int nPlayers, int seed = 1)
    {
        EngineLoop.Reset();
        Random.InitState(seed);
        table = new FakeTable();
        p = new List<Player>();
        for (int i = 0; i < nPlayers; i++)
        {
            p.Add(new Player(Const.PLAYER_ID_START_NUMBER + i, "P" + i, table));
        }
        engine = new GameObject("engine").AddComponent<GameEngine>();
        engine.StartGame(p, rules, table, false);
        EngineLoop.Run(5);
    }

    // P0 leads against P1 with these hands and deck (last card on top), no trump card left.
    void Setup(Rules rules, string deck, params string[] hands)
    {
        Deal(rules, hands.Length);
        for (int i = 0; i < hands.Length; i++)
        {
            p[i].cards = Cards(hands[i]);
        }
        engine.playPile.cards = Cards(deck);
        engine.trumpPile.cards.Clear();
        engine.discardPile.cards.Clear();
        engine.pauseTime = 0;
        // firstAttacker is set as well as queue: after a beat of another attacker's card the turn
        // returns to it, and after a take it draws first.
        engine.queue = engine.firstAttacker = p[0];
        engine.defender = p[1];
        engine.state = State.FirstAtack;
    }

    Card Of(int i, string index) { return p[i].cards.Find(c => c.index == index); }
    void Attack(int i, string index) { engine.GameTurn(Of(i, index), false); }
    void Transfer(int i, string index) { engine.GameTurn(Of(i, index), true); }
    /// <summary>
    /// Beat uses the one-argument GameTurn and Pass the bool one; a Pass in Defence is the
    /// defender's take, giving Fatality, while after a beat it is the attacker's pass, giving
    /// SecondAtack.
    /// </summary>
    void Beat(int i, string index) { engine.GameTurn(Of(i, index)); }
    void Pass() { engine.GameTurn(false); }
    /// <summary>
    /// Compares with the last ChangeState the table recorded, not with the engine's own fields.
    /// </summary>
    void Expect(State state, int queue, int defender)
    {
        Assert.Equal(state, table.state);
        Assert.Same(p[queue], table.queue);
        Assert.Same(p[defender], table.defender);
    }

    [Fact]
    public void GameEngineDealsTheDeckAndTheLowestTrumpLeads()
    {
        Deal(new Rules { nPlayers = 3 }, 3);
        List<Card> all = p.SelectMany(x => x.cards).Concat(engine.playPile.cards).Concat(engine.trumpPile.cards).ToList();
        Assert.Equal(36, all.Count);
        Assert.Equal(Enumerable.Range(0, 36), all.Select(c => c.id).OrderBy(x => x));
        Assert.Equal(36, all.Select(c => c.index).Distinct().Count());
        Assert.All(p, x => Assert.Equal(6, x.cards.Count));
        Assert.Single(engine.trumpPile.cards);
        Assert.Equal(engine.trumpPile.cards[0].suit, table.trump);
        // The expected leader holds the trump whose rank sorts last by position in Const.RANKS; if
        // no hand holds a trump, P0 leads and ShowCard gets id -1.
        Card lowest = p.SelectMany(x => x.cards).Where(c => c.suit == table.trump).OrderBy(c => System.Array.IndexOf(Const.RANKS, c.rank)).LastOrDefault();
        Player leader = lowest == null ? p[0] : p.First(x => x.cards.Contains(lowest));
        Assert.Same(leader, table.shown);
        Assert.Equal(lowest == null ? -1 : lowest.id, table.shownId);
        Assert.Same(leader, table.queue);
        Assert.Equal(State.FirstAtack, table.state);
        // The defender is the player after the leader, wrapping: a leader P2 faces P0.
        Assert.Same(p[(p.IndexOf(leader) + 1) % 3], table.defender);
        string hands = string.Join(",", p.Select(x => string.Concat(x.cards.Select(c => c.index))));

        Deal(new Rules { nPlayers = 3 }, 3);
        Assert.Equal(hands, string.Join(",", p.Select(x => string.Concat(x.cards.Select(c => c.index)))));

        // With four players, deckSise 1 and jokers, 56 cards minus 24 dealt and the one trump card
        // leave 31 in the play pile; four of all the cards have rank W.
        Deal(new Rules { nPlayers = 4, deckSise = 1, isJokers = true, isTrumpDiamonds = true }, 4, 7);
        Assert.Equal(56 - 24 - 1, engine.playPile.cards.Count);
        Assert.Equal("D", table.trump);
        Assert.Equal(4, p.SelectMany(x => x.cards).Concat(engine.playPile.cards).Concat(engine.trumpPile.cards).Count(c => c.rank == "W"));

        // A reshuffle shows the hand, ignores moves meanwhile and deals again.
        int changes = table.nChanges;
        engine.StartCoroutine(engine.Reshuffle(p[2]));
        Assert.Same(p[2], table.reshuffled);
        // This attack during the reshuffle changes nothing; the new deal then makes exactly one
        // ChangeState call within Run(5).
        engine.GameTurn(table.queue.cards[0], false);
        Assert.Equal(changes, table.nChanges);
        EngineLoop.Run(5);
        Assert.Equal(changes + 1, table.nChanges);
        Assert.All(p, x => Assert.Equal(6, x.cards.Count));
        Assert.Empty(engine.attackPile.cards);
    }

    [Fact]
    public void GameEngineLimitsTheAttackCards()
    {
        string attack = "6H 6S 6C 6D 7H 7S", defence = "AH AS AC AD KH KS";
        string[] a = attack.Split(' '), d = defence.Split(' ');

        // Five cards in the first bout with firstDefendFiveCards; then bito, the defender leads.
        Setup(new Rules { firstDefendFiveCards = true }, "9C 9D 9H 9S TC TD TH TS 8C 8D", attack, defence);
        // Each attack sends P1 to defend and each beat returns P0 to NextAtack, until the fifth
        // card: then the state stays Defence, as the limit is reached, and bito follows on later
        // frames.
        for (int i = 0; i < 5; i++)
        {
            Attack(0, a[i]);
            Expect(State.Defence, 0, 1);
            Beat(1, d[i]);
            if (i < 4)
            {
                Expect(State.NextAtack, 0, 1);
            }
        }
        Assert.Equal(State.Defence, table.state);
        EngineLoop.Run(2);
        // Five pairs make ten discards; the first bito is over, and the former defender P1 now
        // leads against P0.
        Assert.Equal(10, engine.discardPile.cards.Count);
        Assert.False(engine.isFirstBito);
        Expect(State.FirstAtack, 1, 0);
        Assert.Equal(6, p[0].cards.Count);
        Assert.Equal(6, p[1].cards.Count);
        // P0 kept 7S and drew five from the deck's end, 8D, 8C, TS, TH, TD, so 8D follows 7S; P1
        // drew the other five.
        Assert.Equal("8D", p[0].cards[1].index);

        // Six otherwise.
        Setup(new Rules(), "9C 9D 9H", attack, defence);
        for (int i = 0; i < 6; i++)
        {
            Attack(0, a[i]);
            Beat(1, d[i]);
            if (i < 5)
            {
                Expect(State.NextAtack, 0, 1);
            }
        }
        Assert.Equal(State.Defence, table.state);
        EngineLoop.Run(2);
        // Six pairs make twelve discards.
        Assert.Equal(12, engine.discardPile.cards.Count);

        // Never more open cards than the defender holds: the take comes at once.
        Setup(new Rules(), "9C 9D 9H 9S TC TD TH TS", "6H 6S 6C", "AH 7D");
        Attack(0, "6H");
        Pass();
        // With one open card P1's Pass is a take: the state becomes Fatality and P0 may still add
        // cards.
        Expect(State.Fatality, 0, 1);
        Assert.Same(p[1], engine.lastFatalityPlayer);
        // 6S makes two open cards, as many as P1 holds, so nothing more can be added and no
        // further Pass is needed; the take follows with a single ChangeState.
        Attack(0, "6S");
        Assert.Equal(State.Fatality, table.state);
        int changes = table.nChanges;
        EngineLoop.Run(2);
        Assert.Equal(changes + 1, table.nChanges);
        // P1 holds its two cards, the two taken, and the last two from the deck, 9H and 9D, drawn
        // after P0 refilled from TS down to 9S. P1 is skipped after the take, so P0 leads again.
        Assert.Equal("AH 7D 6H 6S 9H 9D", string.Join(" ", p[1].cards.Select(c => c.index)));
        Expect(State.FirstAtack, 0, 1);
    }

    [Fact]
    public void GameEngineAllowsTransferOnlyWhenTheRulesDo()
    {
        Rules rules = new Rules { isTransfer = true };
        // isTransfer is true here because P1 holds 6S of the attacked rank and P2, with two cards,
        // can face the two open cards a transfer leaves.
        Setup(rules, "9S", "6H 7H 8H", "6S 9H 9D", "6C TC");
        Attack(0, "6H");
        Assert.True(table.isTransfer);
        Transfer(1, "6S");
        Expect(State.Defence, 1, 2);
        Assert.Equal(2, engine.attackPile.cards.Count);
        Assert.False(table.isTransfer); // P0 holds two cards, not three
        Beat(2, "TC");
        Assert.False(table.isTransfer);

        // Not when the next player holds too few cards, nor after a beat.
        Setup(rules, "9S", "6H 6D 8H", "6S 9H 9D", "6C");
        Attack(0, "6H");
        // P2 holds one card, fewer than the two open cards a transfer would leave it.
        Assert.False(table.isTransfer);
        // P2 gets three cards now, so only the beat can block the transfer of 6D below.
        p[2].cards = Cards("6C TC QC");
        Beat(1, "9H");
        Expect(State.NextAtack, 0, 1);
        Attack(0, "6D");
        Expect(State.Defence, 0, 1);
        Assert.False(table.isTransfer);

        // Not in the first bout with firstTurnNotTransfer, nor without isTransfer.
        rules.firstTurnNotTransfer = true;
        Setup(rules, "9S", "6H 7H 8H", "6S 9H 9D", "6C TC");
        Attack(0, "6H");
        Assert.False(table.isTransfer);
        Setup(rules, "9S", "6H 7H 8H", "6S 9H 9D", "6C TC");
        // Marking the first bito as done lifts firstTurnNotTransfer, so the same position allows
        // the transfer.
        engine.isFirstBito = false;
        Attack(0, "6H");
        Assert.True(table.isTransfer);
        Setup(new Rules(), "9S", "6H 7H 8H", "6S 9H 9D", "6C TC");
        Attack(0, "6H");
        Assert.False(table.isTransfer);
    }

    [Fact]
    public void GameEngineAsksTheAttackersInTurn()
    {
        // With attackOnlyNeighbors the player opposite the defender is not asked.
        Setup(new Rules { attackOnlyNeighbors = true }, "TS TC", "6H 7H", "AH KH QH", "8C 9C", "8D 9D");
        Attack(0, "6H");
        Beat(1, "AH");
        Expect(State.NextAtack, 0, 1);
        Pass();
        // P2, after the defender, is asked next; when it passes too, the state stays SecondAtack
        // and P3, opposite P1, gets no turn before the bito.
        Expect(State.SecondAtack, 2, 1);
        Pass();
        Assert.Equal(State.SecondAtack, table.state);
        EngineLoop.Run(2);
        // After bito P1, who beat, leads against P2, and the two cards of the bout are discarded.
        Expect(State.FirstAtack, 1, 2);
        Assert.Equal(2, engine.discardPile.cards.Count);

        // Without it everyone is asked; a player without cards is skipped; an added card is beaten
        // and the first attacker is asked again.
        Setup(new Rules(), "TS TC", "6H 7H", "AH KH QH", "", "8D 9D 6D");
        Attack(0, "6H");
        Beat(1, "AH");
        Pass();
        // P2 has no cards, so the ask passes from P0 straight to P3.
        Expect(State.SecondAtack, 3, 1);
        Attack(3, "6D");
        Expect(State.Defence, 3, 1);
        Assert.Same(p[3], engine.lastAttacker);
        Beat(1, "KH");
        // Once P3's card is beaten, the turn returns to the first attacker P0, not to P3.
        Expect(State.NextAtack, 0, 1);
        Assert.Same(p[0], engine.GetPreviousPlayer(p[1]));
        // GetPreviousPlayer wraps around the seats: before P0 comes P3.
        Assert.Same(p[3], engine.GetPreviousPlayer(p[0]));
    }

    [Fact]
    public void GameEngineLetsTheAttackersAddToATakeThenThePlayerAfterTheDefenderLeads()
    {
        // P1 takes at once; during the take the attackers are asked in turn: P0 passes, P2 adds 6D
        // of a rank on the table, then passes.
        Setup(new Rules(), "9S 9C 9D", "6H 6C 7S", "AH KH QH", "6D 8C");
        Attack(0, "6H");
        Pass();
        Expect(State.Fatality, 0, 1);
        Pass();
        Expect(State.Fatality, 2, 1);
        Attack(2, "6D");
        Expect(State.Fatality, 2, 1);
        Pass();
        Assert.Equal(State.Fatality, table.state);
        EngineLoop.Run(2);
        // P1 holds its three cards plus the taken 6H and 6D.
        Assert.Equal(5, p[1].cards.Count);
        Assert.Contains("6D", p[1].cards.Select(c => c.index));
        // Drawing: the first attacker first, so P0 gets the whole deck.
        Assert.Equal(5, p[0].cards.Count);
        Assert.Contains("9D", p[0].cards.Select(c => c.index));
        // P2 draws nothing, the deck being empty after P0, and as the player after the taker it
        // leads against P0.
        Assert.Single(p[2].cards);
        Expect(State.FirstAtack, 2, 0);
    }

    [Fact]
    public void GameEngineEndsWithADurakOrADraw()
    {
        // The last with cards is the durak; sixes on a durak who defended are epaulettes.
        Setup(new Rules(), "", "6H", "7H 8C");
        Attack(0, "6H");
        Beat(1, "7H");
        EngineLoop.Run(2);
        Assert.True(table.isEnded);
        Assert.Same(p[1], table.durak);
        Assert.True(table.isEpaulettes);
        Assert.True(p[0].isGameOver);
        // A player out of cards is marked isGameOver and dropped from engine.players.
        Assert.Equal(new[] { p[1] }, engine.players);

        // A seven instead of a six: the same durak, without epaulettes.
        Setup(new Rules(), "", "7H", "8H 8C");
        Attack(0, "7H");
        Beat(1, "8H");
        EngineLoop.Run(2);
        Assert.Same(p[1], table.durak);
        Assert.False(table.isEpaulettes);

        // When the defender runs out first, the attacker holding 9S is durak, without epaulettes.
        Setup(new Rules(), "", "6H 9S", "7H");
        Attack(0, "6H");
        Beat(1, "7H");
        EngineLoop.Run(2);
        Assert.Same(p[0], table.durak);
        Assert.False(table.isEpaulettes);

        // All out at once: a draw.
        Setup(new Rules(), "", "6H", "7H");
        Attack(0, "6H");
        Beat(1, "7H");
        EngineLoop.Run(2);
        Assert.True(table.isEnded);
        Assert.Null(table.durak);

        // Three players: the one out is skipped, and a take ends the round on the taker.
        Setup(new Rules(), "", "6H", "7H 8C", "9D 9S");
        Attack(0, "6H");
        Beat(1, "7H");
        // P0 is out after its only attack, so P2 is asked to add; after the bito P1 and P2 remain,
        // P1 leading.
        Expect(State.SecondAtack, 2, 1);
        Pass();
        EngineLoop.Run(2);
        Assert.False(table.isEnded);
        Assert.Equal(new[] { p[1], p[2] }, engine.players);
        Expect(State.FirstAtack, 1, 2);
        Attack(1, "8C");
        Pass();
        EngineLoop.Run(2);
        // P2's take with the deck empty and P1 out of cards ends the round with P2 as durak;
        // epauletsAtack is set, yet the table is told no epaulettes.
        Assert.True(table.isEnded);
        Assert.Same(p[2], table.durak);
        Assert.True(engine.epauletsAtack);
        Assert.False(table.isEpaulettes);

        // The next game deals to everybody again.
        engine.FinishGame();
        // pauseTime is 0 after FinishGame; the next game deals six cards to every player, those
        // out before included, and sets it to 1.0.
        Assert.Equal(0, engine.pauseTime);
        engine.StartNextGameNotCoroutine();
        EngineLoop.Run(5);
        Assert.Equal(3, engine.players.Count);
        Assert.All(p, x => Assert.False(x.isGameOver));
        Assert.All(p, x => Assert.Equal(6, x.cards.Count));
        Assert.Equal(1.0f, engine.pauseTime);
    }

    [Fact]
    public void GameEngineSinglePlayFromTheMainMenuToTheResult()
    {
        TestScene.Start();
        // Seeding after TestScene.Start makes the dealt game the same on every run.
        Random.InitState(2);
        TestScene.Cmd("click btnSinglePlay");
        TestScene.Cmd("wait 4");
        string s = TestScene.Cmd("show");
        // show prints the board as text: the human's six cards by index, the bot's as ??, the
        // trump suit and card, and 11 cards left in the deck.
        Assert.Matches("Hand0 Player[^:]*: (\\w\\w ){5}\\w\\w", s);
        Assert.Matches("Hand1 Anna[^:]*: (\\?\\? )+", s);
        Assert.Matches("trump: [SCDH] \\w[SCDH], deck: 11, ", s);
        Assert.NotNull(GameManager.instance.gameBoardPanel.trumpImage.overrideSprite);

        // The human plays the first card that fits, else presses the button.
        Table t = GameManager.instance.Table();
        // At most 1000 steps, until the end message shows; the loop waits a second when it is not
        // the human's turn or when the command returns any text, and an open dialog is answered
        // with its second button.
        for (int i = 0; i < 1000 && !GameManager.instance.msgEndGame.isActive; i++)
        {
            CardControl card = t.isPlayerTurn ? t.hands[0].cardControls.Find(c => t.isCardMatch(c.card) > 0) : null;
            if (GameManager.instance.gameBoardPanel.dialogWindow.activeSelf)
            {
                TestScene.Cmd("click btnDialogSecond");
            }
            else if (!t.isPlayerTurn || TestScene.Cmd(card != null ? "drag " + card.card.index : "click btnPlay") != "")
            {
                TestScene.Cmd("wait 1");
            }
        }
        // The end message names a fool or a draw, and the isSave preference reads false
        // afterwards.
        Assert.Matches("You are the fool!|is the fool!|Draw!", TestScene.Cmd("show"));
        Assert.False(Tools.GetBoolPlayerPref(Pref.isSave));

        // btnNext hides the result and deals again, leaving 11 cards in the deck as at the start.
        TestScene.Cmd("click btnNext");
        TestScene.Cmd("wait 3");
        Assert.False(GameManager.instance.msgEndGame.isActive);
        Assert.Contains(", deck: 11, ", TestScene.Cmd("show"));
    }
}
