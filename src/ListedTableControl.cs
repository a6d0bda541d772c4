/*
 * One row of the lobby table list. Set copies a server table message, parses its JSON rule set,
 * picks a display name, fills the row's child texts and hooks the click. CompareRules checks the
 * table's rules against the local default rules for the saved game type. Each difference adds a
 * localized line to compareText and one to compareResult, and rows with more than 20 differences
 * are hidden through PanelLobby.ShowTable. Change keeps the player count and visibility current,
 * and Join sends the join request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListedTableControl : MonoBehaviour {

	public int tableId;
	public string tableName;
	public RuleSet ruleSet;
	public int nCurrentPlayers;
	public string password;
	/// <summary>
	/// Localized lines naming each differing rule, with the server value in a yellow rich-text tag.
	/// </summary>
	public string compareText;
	int compareResult;
	public bool isDefault;
	public PanelLobby lobby;

	void Start () {
	}

	public void Set (ServerMessage.TableList msg, PanelLobby _lobby) {
		lobby = _lobby;

		tableId = msg.tableId;
		tableName = msg.tableName;
		ruleSet = JsonUtility.FromJson<RuleSet> (msg.ruleSet);
		nCurrentPlayers = msg.nCurrentPlayers;
		password = msg.password;
		isDefault = msg.isDefault;

		// Default tables get a localized name chosen by coverReturningTurn; other tables with an
		// empty name become "Table " plus the id, e.g. "Table 12".
		if (isDefault) {
			if (ruleSet.coverReturningTurn) {
				tableName = LocalizationManager.instance.GetLocalizedValue ("lb_defaultold");
			} else {
				tableName = LocalizationManager.instance.GetLocalizedValue ("lb_default");
			}
		} else if (tableName == string.Empty) {
			tableName = "Table " + tableId;
		}

		// Row children by index: 0 name, 1 current/max players, 2 difference count, 3 a
		// CanvasGroup made visible for password tables.
		transform.GetChild (0).GetChild (0).GetComponent<Text> ().text = tableName;
		transform.GetChild (0).GetChild (1).GetComponent<Text> ().text = nCurrentPlayers + "/" + ruleSet.nPlayers;

		// Must run before child 2 is written, since it sets compareResult.
		CompareRules ();
		transform.GetChild (0).GetChild (2).GetComponent<Text> ().text = compareResult.ToString ();

		if (password != string.Empty) {
			transform.GetChild (0).GetChild (3).GetComponent<CanvasGroup> ().alpha = 1f;
		}

		transform.GetChild (0).GetComponent<Button> ().onClick.AddListener (OnClick);

		if (compareResult > 20) {
			Debug.Log ("Set gameObject inactive");
			lobby.ShowTable (this, false);
		}
	}

	private void CompareRules () {
		compareText = string.Empty;
		compareResult = 0;
		// The baseline is DefaultRules.Get for the game type saved in PlayerPrefs.
		RuleSet local = DefaultRules.Get (PlayerPrefs.GetInt (Key.gameType));

		Compare (Key.gameType, local.gameType, ruleSet.gameType);
		Compare (Key.isRounds, local.playUntilOneLoser, ruleSet.playUntilOneLoser);
		Compare (Key.finalScore, local.score, ruleSet.score);
		Compare (Key.nRounds, local.rounds, ruleSet.rounds);
		Compare (Key.nPlayers, local.nPlayers, ruleSet.nPlayers);
		Compare (Key.deckSize, local.deckSise, ruleSet.deckSise);
		Compare (Key.useJokers, local.isJokers, ruleSet.isJokers);
		Compare (Key.nDealCards, local.nDealCards, ruleSet.nDealCards);
		Compare (Key.drawOption, local.ifNoMove, ruleSet.ifNoMove);
		Compare (Key.doubleIfLastCardTrump, local.doubleIfLastCardTrump, ruleSet.doubleIfLastCardTrump);
		Compare (Key.zeroingScore, local.zeroingScore, ruleSet.zeroingScore);
		Compare (Key.stackSkip, local.stackSkip, ruleSet.stackSkip);
		Compare (Key.stackDraw, local.stackDraw, ruleSet.stackDraw);
		Compare (Key.coverReturningTurn, local.coverReturningTurn, ruleSet.coverReturningTurn);
		Compare (Key.oneTurnSameRank, local.oneTurnSameRank, ruleSet.oneTurnSameRank);
		Compare (Key.oneTurnMarriage, local.oneTurnMarriage, ruleSet.oneTurnMarriage);
		Compare (Key.denyReorder, local.denyReorder, ruleSet.denyReorder);
		Compare (Key.colorJokers, local.colorJokers, ruleSet.colorJokers);
		Compare (Key.lastTrumpsDiscardTogether, local.lastTrumpsDiscardTogether, ruleSet.lastTrumpsDiscardTogether);
		Compare (Key.costJoker, local.costJoker, ruleSet.costJoker);
		Compare (Key.costA, local.costA, ruleSet.costA);
		Compare (Key.costK, local.costK, ruleSet.costK);
		Compare (Key.costQ, local.costQ, ruleSet.costQ);
		Compare (Key.costJ, local.costJ, ruleSet.costJ);
		// Special and score card lists use their own overload, which counts each unmatched card.
		Compare (local.specialCards, ruleSet.specialCards);
		Compare (local.scoreCards, ruleSet.scoreCards);
	}

	/// <summary>
	/// Only a difference is recorded, and it is shown with the server value.
	/// </summary>
	private void Compare (string key, int localParameter, int serverParameter) {
		if (localParameter != serverParameter) {
			SumCompare (key, serverParameter.ToString ());
		}
	}

	private void Compare (string key, bool localParameter, bool serverParameter) {
		if (localParameter != serverParameter) {
			SumCompare(key, BoolToLocalizedText (serverParameter));
		}
	}

	private string BoolToLocalizedText (bool parameter) {
		if (parameter) {
			return LocalizationManager.instance.GetLocalizedValue ("lbj_yes");
		}
			
		return LocalizationManager.instance.GetLocalizedValue ("lbj_no");
	}

	/// <summary>
	/// Labels containing "_card" get text from Tools.ReplaceKeyByCard for the related card rules;
	/// for other keys the placeholder is removed.
	/// </summary>
	private void SumCompare (string key, string serverParameter) {
		string specialCardParameter = string.Empty;

		if (key == Key.stackSkip) {
			specialCardParameter = Tools.ReplaceKeyByCard (ruleSet.specialCards, Key.skipNext, string.Empty);
		}
		else if (key == Key.stackDraw) {
			specialCardParameter = Tools.ReplaceKeyByCard (ruleSet.specialCards, Key.drawAndPassNext, string.Empty);
		}
		else if (key == Key.coverReturningTurn) {
			specialCardParameter = Tools.ReplaceKeyByCard (ruleSet.specialCards, Key.skipNext, Key.drawAndPassNext);
		} else if (key == Key.denyReorder || key == Key.lastTrumpsDiscardTogether || key == Key.doubleIfLastCardTrump) {
			specialCardParameter = Tools.ReplaceKeyByCard (ruleSet.specialCards, Key.trump, string.Empty);
		}

		// A newline goes only between entries, so the first line has none.
		if (compareText != string.Empty) {
			compareText += "\n";
		}

		compareText += LocalizationManager.instance.GetLocalizedValue (key).Replace("_card", specialCardParameter) + ": <color=yellow>" + serverParameter + "</color>";
		compareResult++;
	}

	/// <summary>
	/// Matches each server card against a copy of the local list by rule. An exact match of rule,
	/// card and parameter consumes that local card silently. Otherwise the server card counts once.
	/// With parameter -1 and a local card of the same rule, it is shown by card and consumes the
	/// last such card. With a local card of the same rule and card but another parameter, it is
	/// shown with its parameter and consumes that card. With neither, it is shown with "+". Local
	/// cards left over count once each and are shown with "-".
	/// </summary>
	private void Compare (List<SpecialCard> _localCards, List<SpecialCard> serverCards) {
		List<SpecialCard> localCards = new List<SpecialCard> (_localCards);

		//compare necesary server cards
		for (int serverCardsId = 0; serverCardsId < serverCards.Count; serverCardsId++) {
			bool exist = false;

			int anyNextIndex = -1;
			int sameCardIndex = -1;

			for (int localCardsId = 0; localCardsId < localCards.Count; localCardsId++) {
				if (serverCards [serverCardsId].rule == localCards [localCardsId].rule) {
					// For a -1 server parameter, the last same-rule local card is remembered,
					// whatever its card.
					if (serverCards [serverCardsId].parameter == Const.NEGATIVE_INT) {
						anyNextIndex = localCardsId; 
					}

					if (serverCards [serverCardsId].card == localCards [localCardsId].card) {
						sameCardIndex = localCardsId;

						if (serverCards [serverCardsId].parameter == localCards [localCardsId].parameter) {
							exist = true;
							// Removing and then breaking keeps the loop index valid and stops a
							// local card from matching twice.
							localCards.RemoveAt (localCardsId);
							break;
						}

					}
				}
			}

			if (!exist) {
				if (anyNextIndex != -1) {
					compareText += "\n" + LocalizationManager.instance.GetLocalizedValue (serverCards [serverCardsId].rule) + ": <color=yellow>" + Tools.CardIndexToText (serverCards [serverCardsId].card) + "</color>";
					localCards.RemoveAt (anyNextIndex);
				} else if (sameCardIndex != -1) {
					compareText += "\n" + LocalizationManager.instance.GetLocalizedValue (serverCards [serverCardsId].rule) + ": <color=yellow>" + Tools.CardIndexToText (serverCards [serverCardsId].card) + " - " + serverCards [serverCardsId].parameter + "</color>";
					localCards.RemoveAt (sameCardIndex);
				} else if (serverCards [serverCardsId].parameter != Const.NEGATIVE_INT) {
					compareText += "\n+ " + LocalizationManager.instance.GetLocalizedValue (serverCards [serverCardsId].rule) + ": <color=yellow>" + Tools.CardIndexToText (serverCards [serverCardsId].card) + " - " + serverCards [serverCardsId].parameter + "</color>";
				} else {
					compareText += "\n+ " + LocalizationManager.instance.GetLocalizedValue (serverCards [serverCardsId].rule) + ": <color=yellow>" + Tools.CardIndexToText (serverCards [serverCardsId].card) + "</color>";
				}

				compareResult++;
			}
		}

		//compare remaining local cards
		for (int i = 0; i < localCards.Count; i++) {
			compareText += "\n- " + LocalizationManager.instance.GetLocalizedValue (localCards [i].rule) + ": " + Tools.CardIndexToText (localCards [i].card);
			if (localCards [i].parameter != Const.NEGATIVE_INT) {
				compareText += " - " + localCards [i].parameter;
			}
			compareResult++;
		}
	}

	/// <summary>
	/// Always false, so Change hides an empty default table.
	/// </summary>
	private bool isDefaultForShow () {
		return false;
	}

	/// <summary>
	/// An empty default table is hidden, any table with players is shown, and an empty non-default
	/// table keeps its state.
	/// </summary>
	public void Change (int _nCurrentPlayers) {
		if (isDefault && _nCurrentPlayers == 0 && !isDefaultForShow ()) {
			lobby.ShowTable (this, false);
		} else if (_nCurrentPlayers >= 1) {
			lobby.ShowTable (this, true);
		}

		nCurrentPlayers = _nCurrentPlayers;
		transform.GetChild (0).GetChild (1).GetComponent<Text> ().text = nCurrentPlayers + "/" + ruleSet.nPlayers;
	}

	/// <summary>
	/// Opens the join panel for this row; Join sends the actual request.
	/// </summary>
	void OnClick () {
		GameManager.instance.joinTablePanel.Show (this);
	}

	public void Join () {
		ClientManager.instance.SendJoinTable(tableId, isDefault);
		GameManager.instance.waitingPanel.Show (1, true);
	}

}
