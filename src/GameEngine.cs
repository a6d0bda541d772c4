/*
 * Runs one round of durak as a chain of engine calls. StartGame either restores a saved round or
 * starts the Deal coroutine, which shuffles, deals, fixes the trump and opens the first bout. Each
 * move then reaches one GameTurn overload, which updates the shared piles, queue, defender and
 * state, and passes the turn on through Turn or Ask. When a bout is over, the EndBout coroutine
 * clears the table, refills the hands, removes finished players and either starts the next bout or
 * ends the round. While Deal, EndBout or Reshuffle is running, isDealing makes every GameTurn call
 * return at once, so moves made during the pauses are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One round of durak for the single table. Every card moves through the engine's piles, so the
/// table draws each move; after every move ChangeState hands the turn to the human or a bot.
/// </summary>
public class GameEngine : MonoBehaviour
{
    /// <summary>
    /// startPlayers is the fixed seating order that NextPlayer and GetPreviousPlayer walk, and that
    /// saved seat indexes refer to; players holds only the seats still in the round.
    /// </summary>
    public List<Player> players, startPlayers;
    /// <summary>
    /// queue is whoever must act now, and firstAttacker is the leader of the current bout, from
    /// whom drawing starts.
    /// </summary>
    public Player queue, defender, firstAttacker, lastAttacker, lastFatalityPlayer;
    /// <summary>
    /// isFirstBito stays true until the first EndBout. epaulets keeps the first attack rank of the
    /// bout, and only while every later attack card has the same rank.
    /// </summary>
    public bool isFirstBito, epauletsAtack;
    public string epaulets = string.Empty;
    public string trump = string.Empty;
    public Pile playPile = new Pile(), discardPile = new Pile(), trumpPile = new Pile(), attackPile = new Pile(), defPile = new Pile();
    /// <summary>
    /// Only the wait at the start of EndBout scales with this value; dealing and drawing pauses use
    /// Const.PAUSE_FEW_CARD_DRAW.
    /// </summary>
    public float pauseTime = 1.0f;
    public State state;
    public Rules rules;
    public ITable table;

    bool isDealing, isReshuffle;

    public void StartGame(List<Player> _players, Rules _rules, ITable _table, bool isLoad)
    {
        // Every pile is given its id and the table here, so each later Pile.Move is also drawn by
        // the table.
        rules = _rules;
        table = _table;
        startPlayers = _players;
        players = _players.FindAll(p => !p.isGameOver);
        playPile.SetPile(Const.PLAY_PILE_ID, table);
        discardPile.SetPile(Const.DISCARD_PILE_ID, table);
        trumpPile.SetPile(Const.TRUMP_PILE_ID, table);
        attackPile.SetPile(Const.ATTACK_PILE_ID, table);
        defPile.SetPile(Const.DEF_PILE_ID, table);

        if (isLoad)
        {
            Load();
        }
        else
        {
            StartCoroutine(Deal());
        }
    }

    /// <summary>
    /// Cards in a fixed order: suit by suit, ranks from A down; the card id is its place in the list.
    /// </summary>
    List<Card> NewDeck()
    {
        List<Card> deck = new List<Card>();
        // rules.deckSise 0 keeps the first 9 entries of Const.RANKS and any other value keeps 13;
        // "W" entries are added only with jokers. The value argument falls as r grows, so earlier
        // ranks get higher values.
        int nRanks = rules.deckSise == 0 ? 9 : 13;

        foreach (string suit in Const.SUITS)
        {
            for (int r = 0; r < Const.RANKS.Length; r++)
            {
                if (r < nRanks || (rules.isJokers && Const.RANKS[r] == "W"))
                {
                    Card card = new Card();
                    card.Set(deck.Count, Const.RANKS[r], suit, Const.RANKS.Length - r);
                    deck.Add(card);
                }
            }
        }
        return deck;
    }

    IEnumerator Deal()
    {
        isDealing = true;
        isReshuffle = false;
        pauseTime = 1.0f;
        isFirstBito = true;
        epaulets = string.Empty;
        epauletsAtack = false;
        firstAttacker = lastAttacker = lastFatalityPlayer = null;
        state = State.FirstAtack;

        List<Card> deck = NewDeck();
        // Fisher–Yates shuffle: Random.Range with int arguments excludes its maximum, so j runs
        // from 0 to i.
        for (int i = deck.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            Card card = deck[i];
            deck[i] = deck[j];
            deck[j] = card;
        }
        // The ids are renumbered after the shuffle so that each card's id matches its place in the
        // list given to table.StartRound; table.Move later refers to cards by this id.
        for (int i = 0; i < deck.Count; i++)
        {
            deck[i].id = i;
        }

        foreach (Pile pile in new Pile[] { discardPile, trumpPile, attackPile, defPile })
        {
            pile.cards.Clear();
        }
        foreach (Player player in startPlayers)
        {
            player.cards.Clear();
            player.isGameOver = false;
        }
        // A new deal brings back every seat, including players who were out in the last round.
        players = new List<Player>(startPlayers);
        playPile.cards = new List<Card>(deck);
        table.StartRound(deck);

        // Deals one card at a time around the table, taking each from the end of playPile, which
        // is the top of the deck.
        for (int i = 0; i < Const.N_DEAL_CARDS; i++)
        {
            foreach (Player player in players)
            {
                playPile.Move(playPile.cards[playPile.cards.Count - 1], player);
                yield return new WaitForSeconds(Const.PAUSE_FEW_CARD_DRAW);
            }
        }

        // The bottom card of the deck lies face up and is drawn last.
        playPile.Move(playPile.cards[0], trumpPile);
        // With isTrumpDiamonds the trump is always "D", whatever suit the turned card has.
        trump = rules.isTrumpDiamonds ? "D" : trumpPile.cards[0].suit;
        table.SetTrump(trump);

        // If Reshuffle was called during the deal, no leader is chosen here; the fresh deal that
        // Reshuffle starts takes over.
        if (isReshuffle)
        {
            yield break;
        }
        ShowSuit();

        // Each time Tools.IsRankHigher(card.rank, lowest.rank) holds for a trump card, that card
        // is kept and its holder leads. If no hand holds a trump, players[0] leads and ShowCard
        // gets -1.
        Player leader = players[0];
        Card lowest = null;
        foreach (Player player in players)
        {
            foreach (Card card in player.cards)
            {
                if (card.suit == trump && (lowest == null || Tools.IsRankHigher(card.rank, lowest.rank)))
                {
                    lowest = card;
                    leader = player;
                }
            }
        }
        table.ShowCard(leader, lowest == null ? -1 : lowest.id);
        isDealing = false;
        StartBout(leader);
    }

    void ShowSuit()
    {
        if (table is SingleTable)
        {
            GameManager.instance.gameBoardPanel.ShowSuit(trump);
        }
    }

    void StartBout(Player leader)
    {
        queue = leader;
        firstAttacker = leader;
        // The defender is always the next active seat after the leader.
        defender = NextPlayer(leader);
        state = State.FirstAtack;
        Turn();
    }

    void Turn()
    {
        table.ChangeState(true, queue, state, defender, IsTransferAvailable());
    }

    int AttackLimit()
    {
        // For example, with firstDefendFiveCards, the first bout allows 5 attack cards and every
        // later bout allows 6.
        return rules.firstDefendFiveCards && isFirstBito ? 5 : 6;
    }

    bool CanAdd()
    {
        // Unbeaten cards may not outnumber the defender's hand. For example, with 3 attack cards,
        // 1 beaten card and 2 cards in the defender's hand, 3 - 1 < 2 fails and nothing more can
        // be added.
        return attackPile.cards.Count < AttackLimit() && attackPile.cards.Count - defPile.cards.Count < defender.cards.Count;
    }

    /// <summary>
    /// A transfer needs an unbeaten table and a next player who can face one card more.
    /// </summary>
    bool IsTransferAvailable()
    {
        // For example, with 2 unbeaten attack cards, a transfer needs the next player to hold at
        // least 3 cards, since after the transfer that player faces 3.
        return rules.isTransfer && state == State.Defence && defPile.cards.Count == 0 && !(rules.firstTurnNotTransfer && isFirstBito)
            && attackPile.cards.Count < AttackLimit() && NextPlayer(defender).cards.Count > attackPile.cards.Count;
    }

    /// <summary>
    /// Attackers in the order they are asked: the player before the defender, then the others
    /// from the defender's next on; with attackOnlyNeighbors only the defender's two neighbours.
    /// </summary>
    List<Player> Attackers()
    {
        // Example: seats A, B, C, D with B defending gives [A, C, D], or [A, C] with
        // attackOnlyNeighbors. With only two players left the loop adds nothing, and the list is
        // [A].
        Player first = GetPreviousPlayer(defender);
        List<Player> list = new List<Player> { first };

        for (Player p = NextPlayer(defender); p != first; p = NextPlayer(p))
        {
            list.Add(p);
        }
        if (rules.attackOnlyNeighbors && list.Count > 2)
        {
            list.RemoveRange(2, list.Count - 2);
        }
        return list;
    }

    /// <summary>
    /// Gives the move to the first attacker from index "from" on who holds cards; with none left
    /// the bout ends.
    /// </summary>
    void Ask(int from, bool isTake)
    {
        List<Player> attackers = Attackers();

        for (int i = from; i < attackers.Count; i++)
        {
            if (attackers[i].cards.Count > 0)
            {
                queue = attackers[i];
                // While the defender is taking, added cards are Fatality moves. Otherwise the
                // player before the defender makes NextAtack and every other attacker makes
                // SecondAtack.
                state = isTake ? State.Fatality : i == 0 ? State.NextAtack : State.SecondAtack;
                Turn();
                return;
            }
        }
        StartCoroutine(EndBout(isTake));
    }

    /// <summary>
    /// An attack card, or in Defence a transfer (isTransfer) or a beat.
    /// </summary>
    public void GameTurn(Card card, bool isTransfer)
    {
        if (isDealing)
        {
            return;
        }
        if (state == State.Defence && !isTransfer)
        {
            GameTurn(card);
            return;
        }

        // On a transfer the card comes from the defender, who then becomes queue while the next
        // seat becomes the new defender.
        Player attacker = state == State.Defence ? defender : queue;
        if (state == State.FirstAtack)
        {
            epaulets = card.rank;
        }
        else if (card.rank != epaulets)
        {
            epaulets = string.Empty;
        }
        // lastAttacker is recorded after the move, so it always names the player who put down the
        // newest attack card.
        attacker.Move(card, attackPile);
        lastAttacker = attacker;

        if (isTransfer)
        {
            queue = defender;
            defender = NextPlayer(defender);
        }
        if (state == State.Fatality)
        {
            // Cards added while the defender is taking stay with the same attacker for as long as
            // CanAdd allows; after that the take ends the bout.
            if (CanAdd())
            {
                Ask(Attackers().IndexOf(queue), true);
            }
            else
            {
                StartCoroutine(EndBout(true));
            }
            return;
        }
        state = State.Defence;
        Turn();
    }

    public void GameTurn(Card card)
    {
        if (isDealing)
        {
            return;
        }
        defender.Move(card, defPile);

        // The defender keeps the move until every attack card is beaten. After that the attackers
        // are asked again from the first one; if nothing more may be added, the bout ends as bito.
        if (defPile.cards.Count < attackPile.cards.Count)
        {
            Turn();
        }
        else if (CanAdd())
        {
            Ask(0, false);
        }
        else
        {
            StartCoroutine(EndBout(false));
        }
    }

    /// <summary>
    /// The button: in Defence the defender takes, otherwise the attacker passes.
    /// </summary>
    public void GameTurn(bool isTake)
    {
        if (isDealing)
        {
            return;
        }
        table.PlaySound(true, state);

        // The isTake argument is not read. The state alone decides whether the defender takes or
        // the current attacker passes to the next attacker in Attackers order.
        if (state == State.Defence)
        {
            lastFatalityPlayer = defender;
            if (CanAdd())
            {
                Ask(0, true);
            }
            else
            {
                StartCoroutine(EndBout(true));
            }
        }
        else
        {
            Ask(Attackers().IndexOf(queue) + 1, state == State.Fatality);
        }
    }

    /// <summary>
    /// Bito or take, then drawing: attackers from the first one on, the defender last. Players
    /// left without cards once the deck is over are out; the last one holding cards is the durak.
    /// </summary>
    IEnumerator EndBout(bool isTake)
    {
        isDealing = true;
        // Waits half of pauseTime, or not at all after FinishGame.
        yield return new WaitForSeconds(pauseTime / 2);

        Pile target = isTake ? defender : discardPile;
        while (defPile.cards.Count > 0)
        {
            // Beaten cards go first and attack cards after them, into the defender's hand on a
            // take or into the discard pile on bito.
            defPile.Move(defPile.cards[0], target);
        }
        while (attackPile.cards.Count > 0)
        {
            attackPile.Move(attackPile.cards[0], target);
        }
        isFirstBito = false;
        if (!isTake)
        {
            lastFatalityPlayer = null;
        }

        // Drawing order starts at the bout's first attacker and goes around the table skipping the
        // defender, who is added last.
        List<Player> order = new List<Player>();
        Player p = firstAttacker;
        do
        {
            if (p != defender)
            {
                order.Add(p);
            }
            p = NextPlayer(p);
        } while (p != firstAttacker);
        order.Add(defender);

        foreach (Player player in order)
        {
            while (player.cards.Count < Const.N_DEAL_CARDS && !IsDeckOver())
            {
                // Once playPile is empty, the face-up trump card is drawn as the very last card.
                Pile source = playPile.cards.Count > 0 ? playPile : trumpPile;
                source.Move(source.cards[source.cards.Count - 1], player);
                yield return new WaitForSeconds(Const.PAUSE_FEW_CARD_DRAW);
            }
        }

        // After a take, the player after the defender leads; after bito the defender leads. This
        // is worked out before out players are removed, and a leader who went out passes the lead
        // to the next active seat.
        Player leader = isTake ? NextPlayer(defender) : defender;
        if (IsDeckOver())
        {
            // Players are removed only once the deck is over; players.ToArray() lets the loop
            // remove from the list safely.
            foreach (Player player in players.ToArray())
            {
                if (player.cards.Count == 0)
                {
                    player.isGameOver = true;
                    players.Remove(player);
                }
            }
        }
        isDealing = false;

        if (players.Count < 2)
        {
            // With no player left the round ends with a null durak. isEpaulettes is true only when
            // the durak was the last defender and every attack card of that bout had rank "6".
            Player durak = players.Count == 1 ? players[0] : null;
            epauletsAtack = durak != null && durak == defender;
            table.EndRound(state, durak, epauletsAtack && epaulets == "6");
            yield break;
        }
        StartBout(leader.isGameOver ? NextPlayer(leader) : leader);
    }

    /// <summary>
    /// The human is out and presses finish: the bots play the rest without pauses.
    /// </summary>
    public void FinishGame()
    {
        pauseTime = 0;
    }

    public void StartNextGameNotCoroutine()
    {
        // Stops every coroutine of this engine, including any running Deal, EndBout or Reshuffle,
        // so the new deal cannot mix with an older one.
        StopAllCoroutines();
        StartCoroutine(Deal());
    }

    /// <summary>
    /// Shows the player's cards, waits a moment and deals again. Moves made meanwhile are ignored.
    /// </summary>
    public IEnumerator Reshuffle(Player player)
    {
        // A second request made during the wait ends at once; Deal sets isReshuffle back to false.
        if (isReshuffle)
        {
            yield break;
        }
        isReshuffle = true;
        isDealing = true;
        table.Reshuffle(player);
        yield return new WaitForSeconds(1.5f);
        StartNextGameNotCoroutine();
    }

    public bool IsDeckOver()
    {
        return playPile.cards.Count == 0 && trumpPile.cards.Count == 0;
    }

    Player NextPlayer(Player player)
    {
        int i = startPlayers.IndexOf(player);
        do
        {
            // Walks the seating in a circle and skips players who are out. For example, with 4
            // seats, index 3 wraps to 0.
            i = (i + 1) % startPlayers.Count;
        } while (startPlayers[i].isGameOver);
        return startPlayers[i];
    }

    public Player GetPreviousPlayer(Player player)
    {
        int i = startPlayers.IndexOf(player);
        do
        {
            // Adding Count - 1 keeps the index from going negative: with 4 seats, index 0 steps
            // back to 3.
            i = (i + startPlayers.Count - 1) % startPlayers.Count;
        } while (startPlayers[i].isGameOver);
        return startPlayers[i];
    }

    /// <summary>
    /// Restores the round that SingleTable.SaveGame wrote; LoadPlayers has already restored the
    /// rules, the trump and the players.
    /// </summary>
    void Load()
    {
        SingleTable single = (SingleTable)table;
        // The deck is rebuilt unshuffled, and saved cards are matched to it by Card.index, not by
        // id.
        List<Card> deck = NewDeck();
        single.PrepareTable(deck);
        trump = PlayerPrefs.GetString("saveTrump");

        List<Pile> piles = new List<Pile> { playPile, discardPile, trumpPile, attackPile, defPile };
        string[] keys = { "savePlayPile", "saveDiscardPile", "saveTrumpPile", "saveAtackPile", "saveDefPile" };
        // Pile i is read from keys[i]; each player follows from "savePlayer0" on, in seating
        // order. For example, i = 5 reads "savePlayer0".
        piles.AddRange(startPlayers);
        for (int i = 0; i < piles.Count; i++)
        {
            string saved = PlayerPrefs.GetString(i < keys.Length ? keys[i] : "savePlayer" + (i - keys.Length));
            piles[i].cards.Clear();
            // Each saved string is a run of two-character card indexes; a single character left
            // over at the end is skipped.
            for (int j = 0; j + 1 < saved.Length; j += 2)
            {
                piles[i].cards.Add(deck.Find(c => c.index == saved.Substring(j, 2)));
            }
            single.SetPile(piles[i]);
        }

        queue = startPlayers[PlayerPrefs.GetInt("saveQueue")];
        defender = startPlayers[PlayerPrefs.GetInt("saveDefender")];
        state = (State)PlayerPrefs.GetInt("saveState");
        firstAttacker = LoadPlayer("FirstAttacker");
        lastAttacker = LoadPlayer("LastAttacker");
        lastFatalityPlayer = LoadPlayer("LastFatalityPlayer");
        isFirstBito = Tools.GetBoolPlayerPref("saveIsFirstBito");
        epaulets = PlayerPrefs.GetString("saveEpaulets");
        epauletsAtack = Tools.GetBoolPlayerPref("saveEpauletsAtack");
        ShowSuit();
        // The saved state is resumed by handing the move to the saved queue player without
        // dealing.
        Turn();
    }

    Player LoadPlayer(string key)
    {
        // For key "FirstAttacker", "isSaveFirstAttacker" tells whether a seat index was saved
        // under "saveFirstAttacker"; if not, the player is null.
        return Tools.GetBoolPlayerPref("isSave" + key) ? startPlayers[PlayerPrefs.GetInt("save" + key)] : null;
    }
}
