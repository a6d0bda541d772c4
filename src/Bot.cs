/*
 * Picks moves for a computer player. Defence and Attack are coroutines that wait
 * gameEngine.pauseTime (a second attack skips the wait) and then end with exactly one
 * gameEngine.GameTurn call: a card, a transfer card with true, or false to take or pass. Both read
 * shared table state: the paired attack and defence piles, the trump, rule flags and whether the
 * deck is over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bot {

	SingleTable table;
	Player bot;
	GameEngine gameEngine;
	AtackPile atackPile;
	DefPile defPile;
	Rules rules;
	Hand defender;

	int style; // 0 = fool, 1 = doorman

	/// <summary>
	/// Rebuilt on every Attack; for example AS, AH, 7D gives A→2 and 7→1.
	/// </summary>
	Dictionary<string, int> sameRankCards = new Dictionary<string, int>();

	public Bot (SingleTable singleTable, Player player) {
		table = singleTable;
		bot = player;
		gameEngine = table.gameEngine;
		atackPile = table.atackPile;
		defPile = table.defPile;
		rules = table.rules;
		// Integer Random.Range excludes the upper bound, so style is 0 or 1.
		style = UnityEngine.Random.Range(0, 2);
	}

	public IEnumerator Defence () {
		yield return new WaitForSeconds (gameEngine.pauseTime);

		// Each defence card covers the attack card at the same index, so the defence pile's count
		// points at the first uncovered attack card.
		Card atackCard = atackPile.cardControls [defPile.cardControls.Count].card;

		List<Card> matchCards = new List<Card> ();

		Card defCard = GetCardForDefend();

		if (rules.isTransfer && table.isTransferAvailable) {
			for (int i = 0; i < bot.cards.Count; i++) {
				if (bot.cards [i].rank == atackCard.rank) {
					matchCards.Add (bot.cards [i]);
				}
			}
		}

		// Transfer with the lowest same-rank card unless the deck is over, the hand can beat every
		// uncovered card and the attack pile is as large as the hand.
		if (matchCards.Count > 0 && (!gameEngine.IsDeckOver () || defCard == null || atackPile.cardControls.Count != bot.cards.Count) ) { // never transfer last trump
			gameEngine.GameTurn (GetLowestCard (matchCards), true);
			yield break;
		}

		if (defCard != null) {
			table.gameEngine.GameTurn (GetCardForDefend ());
		} else { // Take
			gameEngine.GameTurn (false);
		}
		yield break;
	}

	/// <summary>
	/// Greedily gives each uncovered attack card the lowest hand card that isCardHigher accepts,
	/// removing it from a copy of the hand so none is reused. Returns null if any attack card can't
	/// be beaten, otherwise the first card chosen. Needs at least one uncovered attack card.
	/// </summary>
	private Card GetCardForDefend () {
		Card atackCard = atackPile.cardControls [defPile.cardControls.Count].card;
		List<Card> matchCards;
		List<Card> defList = new List<Card> ();
		List<Card> tempCards = new List<Card> (bot.cards);

		for (int i = defPile.cardControls.Count; i < atackPile.cardControls.Count; i++) {	
			atackCard = atackPile.cardControls [i].card;
			matchCards = new List<Card> ();

			for (int j = 0; j < tempCards.Count; j++) {
				if (table.isCardHigher (atackCard, tempCards [j])) {
					matchCards.Add (tempCards [j]);
				}
			}

			if (matchCards.Count > 0) {
				Card card = GetLowestCard (matchCards);
				defList.Add (card);
				tempCards.Remove (card);
			} else {
				return null;
			}
		}

		return defList [0];
	}

	public IEnumerator Attack () {
		defender = table.defender;

		if (table.state != State.SecondAtack) {
			yield return new WaitForSeconds (gameEngine.pauseTime);
		}

		if (table.state == State.SecondAtack) {
			// A second attack is allowed only with four players or the deck over, and then only
			// with one card in hand, at most 3 cards among two players, at most 4 among three, or
			// with four players; e.g. two players, deck over, 4 cards: pass.
			if ((gameEngine.players.Count < 4 && !gameEngine.IsDeckOver ()) || (bot.cards.Count != 1 && (bot.cards.Count > 3 || gameEngine.players.Count != 2) && (bot.cards.Count > 4 || gameEngine.players.Count != 3) && gameEngine.players.Count != 4)) {
				Debug.Log ("Second atack not allowed");
				gameEngine.GameTurn (false);
				yield break;
			}
		}

		UpdateSameRank ();

		List<Card> cards = new List<Card> ();
		if (table.state == State.FirstAtack) {
			cards = bot.cards;
		} else {
			// Later attacks may only add ranks already on the table; a hand card is added once per
			// matching pile card, so it can appear more than once.
			for (int i = 0; i < bot.cards.Count; i++) {
				for (int j = 0; j < atackPile.cardControls.Count; j++) {
					if (bot.cards [i].rank == atackPile.cardControls [j].card.rank) {
						cards.Add (bot.cards [i]);
					}
				}
				for (int j = 0; j < defPile.cardControls.Count; j++) {
					if (bot.cards [i].rank == defPile.cardControls [j].card.rank) {
						cards.Add (bot.cards [i]);
					}
				}
			}
		}

		// Heads-up with the deck over: if an ace is playable, the hand has at most two ranks, and
		// it holds no more aces than the defender has cards (two more if aces are the only rank),
		// lead a trump ace, or a spade ace under spades-by-spades; the last such ace in hand order
		// is used.
		if (gameEngine.players.Count == 2 && gameEngine.IsDeckOver ()) { // in deck only, have 1 A or 2 and less different cards -> last
			bool isA = false;
			for (int i = 0; i < cards.Count; i++) {
				if (cards [i].rank == "A") {
					isA = true;
					break;
				}
			}

			Debug.Log ("isA = " + isA + ", table.state = " + table.state);

			if (sameRankCards.ContainsKey("A") && (table.state == State.FirstAtack || isA)) {
				if (sameRankCards.Count <= 2) {
					Card lastA = null;
					if (sameRankCards ["A"] <= defender.player.cards.Count || ( sameRankCards.Count == 1 && sameRankCards ["A"] <= defender.player.cards.Count + 2) ) {
						Debug.Log ("!!! - sameRankCards.Count = " + sameRankCards.Count + ", sameRankCards[A] = " + sameRankCards ["A"]);
						for (int i = 0; i < bot.cards.Count; i++) {
							if (bot.cards [i].rank == "A") {
								if (bot.cards [i].suit == table.trump || (rules.isSpadesBySpades && bot.cards [i].suit == "S") ) {
									lastA = bot.cards [i];
								}
							}
						}
					}

					if (lastA != null) {
						gameEngine.GameTurn (lastA, false);
						yield break;
					}
				}
			}
		}

		Card atackCard = GetLowestCard (cards);

		if (atackCard != null) {
			Debug.Log ("Try atackCard = " + atackCard.index + ", style = " + style);
		}

		if (atackCard != null) {
			// The first attack always plays the chosen card; later, a trump or good spade goes
			// only in the listed endgame or style-0 cases, otherwise the bot passes.
			if (table.state == State.FirstAtack || ( ( ( atackCard.suit != table.trump && !IsGoodSpade (atackCard) ) || 
				( bot.cards.Count == 1 && gameEngine.IsDeckOver () ) || 
				( style == 0 && atackCard.suit == table.trump && table.state != State.Fatality && IsDefenderPreviousPlayer () && atackCard != GetLastTrump () ) ||
				( rules.isSpadesBySpades && atackCard.suit == "S" && table.state != State.Fatality && IsDefenderPreviousPlayer () && atackCard != GetLastBigSpade () ) ||
				( gameEngine.IsDeckOver () && IsDefenderPreviousPlayer () && sameRankCards.Count <= 2 && sameRankCards[atackCard.rank] <= defender.player.cards.Count ) ||
				( gameEngine.IsDeckOver () && IsDefenderPreviousPlayer () && defender.player.cards.Count == 1 ) ) ) ) {
				gameEngine.GameTurn (atackCard, false);
				yield break;
			}
		}

		gameEngine.GameTurn (false);
		yield break;
	}

	private void UpdateSameRank () {
		sameRankCards.Clear ();
		for (int i = 0; i < bot.cards.Count; i++) {
			Card card = bot.cards [i];
			if (sameRankCards.ContainsKey (card.rank)) {
				sameRankCards [card.rank]++;
			} else {
				sameRankCards.Add (card.rank, 1);
			}
		}
	}

	private bool IsDefenderPreviousPlayer () {
		if (gameEngine.GetPreviousPlayer (gameEngine.queue) == gameEngine.defender) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only for A, K or Q of SUITS[0] with spades-by-spades on; both later branches return
	/// true, so the defender check changes nothing.
	/// </summary>
	private bool IsGoodSpade (Card atackCard) {
		if (!rules.isSpadesBySpades || atackCard.suit != Const.SUITS [0] || System.Array.IndexOf (Const.RANKS, atackCard.rank) > 2) {
			return false;
		}
		if (!IsDefenderPreviousPlayer () || table.state == State.Fatality) {
			return true;
		}
		return true;
	}

	private Card GetLowestCard(List<Card> cards) {
		if (cards.Count == 0) {
			return null;
		} else if (cards.Count == 1) {
			return cards [0];
		} else {
			Card lastTrump = null, lastSpade = null;

			// Only outside defence with spades-by-spades are the lone trump and lone high spade
			// held back; otherwise both stay null and match no card.
			if (table.state != State.Defence && rules.isSpadesBySpades) { //last cards
				lastTrump = GetLastTrump ();
				lastSpade = GetLastBigSpade ();
				if (lastSpade != null) {
					Debug.Log ("lastSpade = " + lastSpade.index);
				}
			}

			// A min equal to the lone trump is replaced by any card, and a lone spade by anything
			// but the lone trump; non-trumps displace trumps, and within the same group
			// Tools.IsRankHigher decides.
			Card min = cards [0];
			for (int i = 1; i < cards.Count; i++) {
				if (	min == lastTrump || 
					(	(min == lastSpade && cards[i] != lastTrump) ||
						(min.suit == table.trump && cards[i] != lastSpade && (cards[i].suit != table.trump || !Tools.IsRankHigher (min.rank, cards[i].rank) ) ) ||
						(min.suit != table.trump && cards[i].suit != table.trump && cards[i] != lastSpade && !Tools.IsRankHigher (min.rank, cards[i].rank) )
					)
				) {
					min = cards [i];
				}
			}

			string s = string.Empty;
			for (int i = 0; i < cards.Count; i++) {
				s += "," + cards [i].index;
			}
			Debug.Log ("GetLowestCard (" + s + ") = " + min.index);
			
			return min;
		}
	}

	/// <summary>
	/// Returns the trump only when the hand holds exactly one; none or several give null.
	/// </summary>
	private Card GetLastTrump () {
		Card lastTrump = null;
		for (int i = 0; i < bot.cards.Count; i++) {
			if (bot.cards [i].suit == table.trump) {
				if (lastTrump == null) {
					lastTrump = bot.cards [i];
				} else {
					return null;
				}
			}
		}

		return lastTrump;
	}

	private Card GetLastBigSpade () {
		Card lastSpade = null;
		for (int i = 0; i < bot.cards.Count; i++) {
			if (bot.cards [i].suit == "S") {
				if (lastSpade == null) {
					lastSpade = bot.cards [i];
				} else {
					return null;
				}
			}
		}

		if (lastSpade != null && System.Array.IndexOf(Const.RANKS, lastSpade.rank) <= 3) {
			return lastSpade;
		}

		return null;
	}

}
