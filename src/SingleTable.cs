/*
 * Table for an offline game against bots. PrepareHands either seats new players from the current
 * rule set or rebuilds them from PlayerPrefs, then adds a GameEngine and starts it. ChangeState
 * saves on each active turn and hands control to the human coroutine or to a bot's Attack or
 * Defence coroutine. The human's moves reach the engine through PlayerTurn and PressButtonPlay,
 * and hands[0] is treated as the human seat throughout.
 */
using System.Collections.Generic;
using UnityEngine;

public class SingleTable : Table
{
    public GameEngine gameEngine;

    public void Start()
    {
    }

    public void PrepareHands(bool isLoad)
    {
        UnsetPlayerTurn();
        isGameOverShown = false;
        List<Player> players;

        // A new game seats the local player first with id Const.PLAYER_ID_START_NUMBER and names
        // the others by seat; seat 2, for example, reads Key.playerName + "2" and gets id
        // PLAYER_ID_START_NUMBER + 2.
        if (!isLoad)
        {
            players = new List<Player>();

            rules = GameManager.instance.ruleControl.GetRuleSet();
            
            players.Add(new Player(Const.PLAYER_ID_START_NUMBER, PlayerPrefs.GetString(Key.playerName), this));
            
            for (int i = 1; i < rules.nPlayers; i++)
            {
                players.Add(new Player(Const.PLAYER_ID_START_NUMBER + i, PlayerPrefs.GetString(Key.playerName + i), this));
            }
            
            SetHands(players);
        }
        else
        {
            // A loaded game takes its rules and trump from the save instead of the rule
            // controller.
            players = LoadPlayers();
        }

        gameEngine = gameObject.AddComponent<GameEngine>();

        foreach (Player player in players)
        {
            // Every player gets a bot, the human included; ChangeState decides by seat who
            // actually moves.
            player.SetBot(this);
        }

        gameEngine.StartGame(players, rules, this, isLoad);
    }

    private List<Player> LoadPlayers()
    {
        // Reads the keys SaveGame writes; a hand slot without its isSaveHand flag stays empty.
        rules = JsonUtility.FromJson<Rules>(PlayerPrefs.GetString("saveRules"));
        trump = PlayerPrefs.GetString("saveTrump");

        List<Player> players = new List<Player>();
        
        ClearHands();
        
        for (int i = 0; i < 4; i++)
        {
            if (Tools.GetBoolPlayerPref("isSaveHand" + i))
            {
                Player player = JsonUtility.FromJson<Player>(PlayerPrefs.GetString("saveHand" + i));
                player.SetPile(player.id, this);
                hands[i].Set(player);
            }
        }
        
        // Players are returned in seat order, and empty seats are skipped.
        for (int i = 0; i < hands.Length; i++)
        {
            if (hands[i].player != null)
            {
                players.Add(hands[i].player);
            }
        }

        return players;
    }

    public void PrepareTable(List<Card> playDeck)
    {
        ClearTable();
        
        // Makes one card object per deck card, in deck order, under the play pile, after clearing
        // the previous table.
        cardControlArray = new CardControl[playDeck.Count];
        
        for (int i = 0; i < playDeck.Count; i++)
        {
            var cardControl = CreateCardObject(GameManager.instance.prefabClearCard, playPile.transform);
            cardControl.SetCard(playDeck[i], this);
            cardControlArray[i] = cardControl;
        }
    }
    
    public void SetPile(Pile pile)
    {
        // Rebuilds this pile's view from scratch in the order of pile.cards, so the view matches
        // the model after any change.
        CardSetControl pileConrol = GetSetControl(pile.id);

        pileConrol.cardControls.Clear();
        
        foreach (Card card in pile.cards)
        {
            pileConrol.Add(GetCardControl(card.id), true);
        }
        
        if (pileConrol == playPile)
        {
            GameManager.instance.gameBoardPanel.SetNCardsInDeck(playPile.cardControls.Count);
        }
    }

    public override void SetTrump(string _trump)
    {
        trump = _trump;

        // With reshuffleSameSuit on, any hand holding five or more cards of one suit can lead to a
        // reshuffle. The human gets a dialog, while a bot reshuffles at once unless that suit is
        // trump. For example, a bot with five cards of a non-trump suit triggers Reshuffle, but
        // five trumps do not.
        if (rules.reshuffleSameSuit)
        {
            foreach (Hand hand in hands )
            {
                if (hand.player != null)
                {
                    int[] suitCounter = new int[4];

                    for (int i = 0; i < hand.player.cards.Count; i++)
                    {
                        // The counter slot is the suit's index in Const.SUITS.
                        suitCounter[System.Array.IndexOf(Const.SUITS, hand.player.cards[i].suit)]++; 
                    }

                    for (int i = 0; i < suitCounter.Length; i++)
                    {
                        if (suitCounter[i] >= 5)
                        {
                            if (hand.isHuman)
                            {
                                // The dialog is shown once for each qualifying suit in the human's
                                // hand.
                                GameManager.instance.gameBoardPanel.ShowReshuffleDialog(this);
                            }
                            else
                            {
                                if ( System.Array.IndexOf(Const.SUITS, trump) != i ) 
                                    StartCoroutine(gameEngine.Reshuffle(hand.player));
                            }
                        }
                    }
                }
            }
        }
    }
    
    public override void PlayerDemandReshuflle()
    {
        StartCoroutine(gameEngine.Reshuffle(hands[0].player));
    }

    public override void ChangeState(bool setPlayerActive, Player queuePlayer, State _state, Player _defender, bool _isTransferAvailable)
    {
        Debug.Log("ChangeState = " + _state + ", queue = " + queuePlayer.nickname + ", defender = " + _defender.nickname);
        
        SetGameState(_state);
        isTransferAvailable = _isTransferAvailable;
        // The engine passes players; the table maps them to hands by id.
        queue = GetHand(queuePlayer.id);
        defender = GetHand(_defender.id);
    
        SwitchSemafor();
        
        // A human who is out still gets the turn enabled, so PressButtonPlay can finish the game.
        if (hands[0].player.isGameOver)
        {
            SetPlayerTurn();
        }

        if (setPlayerActive)
        {
            // Saves before the move is handed out, so a resumed game restarts from this turn.
            SaveGame();
            
            if(hands[0].player != null)
            {
                // The human moves when defending as the defender, or in any other state as the
                // queue player; otherwise the matching bot coroutine runs.
                if ((state == State.Defence && defender.player.id == hands[0].player.id) ||
                    (state != State.Defence && hands[0].player.id == queuePlayer.id))
                {
                    StartCoroutine(HumanTurn());
                    return;
                }
            }
            
            if (state == State.Defence)
            {
                StartCoroutine(defender.player.bot.Defence());
            }
            else
            {
                StartCoroutine(queue.player.bot.Attack());
            }
        }
    }

    public override void EndRound(State _state, Player playerDurak, bool isEpaulettes)
    {
        Debug.Log("SingleTable.EndRound");
        
        // Input is locked before the result coroutine starts.
        UnsetPlayerTurn();

        state = _state;
        Hand durak = null;

        if (playerDurak != null)
        {
            durak = GetHand(playerDurak.id);
        }

        // The round just ended is no longer marked as a complete save.
        Tools.SetBoolPlayerPref(Pref.isSave, false);
        
        StartCoroutine(ShowResult(durak, isEpaulettes));
    }

    public override void PlayerTurn(CardControl cardControl)
    {
        UnsetPlayerTurn();
        
        // Both overloads lock the human's input before the engine applies the card; this one never
        // transfers.
        gameEngine.GameTurn(cardControl.card, false);
    }
    
    public override void PlayerTurn(CardControl cardControl, bool isTransfer)
    {
        UnsetPlayerTurn();

        gameEngine.GameTurn(cardControl.card, isTransfer);
    }

    public override void PressButtonPlay()
    {
        UnsetPlayerTurn();
        
        // Once the human is out, the play button ends the whole game instead of making a move.
        if(hands[0].player.isGameOver)
        {
            gameEngine.FinishGame();
            isFinish = true;
        }
        else
        {
            gameEngine.GameTurn(false);
        }
    }
    
    private void SaveGame()
    {
        // Every seat gets an isSaveHand flag: true with its player stored as JSON, or false for an
        // empty seat, which LoadPlayers reads back.
        for (int i = 0; i < hands.Length; i++)
        {
            if (hands[i].player != null)
            {
                Tools.SetBoolPlayerPref("isSaveHand" + i, true);
                PlayerPrefs.SetString("saveHand" + i, JsonUtility.ToJson(hands[i].player));
            }
            else
            {
                Tools.SetBoolPlayerPref("isSaveHand" + i, false);
            }
        }
        
        SaveCards("saveDiscardPile", gameEngine.discardPile.cards);
        SaveCards("savePlayPile", gameEngine.playPile.cards);
        SaveCards("saveTrumpPile", gameEngine.trumpPile.cards);
        SaveCards("saveAtackPile", gameEngine.attackPile.cards);
        SaveCards("saveDefPile", gameEngine.defPile.cards);
        
        for (int i = 0; i < gameEngine.startPlayers.Count; i++)
        {
            SaveCards("savePlayer" + i, gameEngine.startPlayers[i].cards);
        }
        
        // Players are stored as indexes into startPlayers; IndexOf gives -1 for a player that is
        // not in that list.
        PlayerPrefs.SetInt("saveQueue", gameEngine.startPlayers.IndexOf(gameEngine.queue));
        PlayerPrefs.SetInt("saveDefender", gameEngine.startPlayers.IndexOf(gameEngine.defender));
        PlayerPrefs.SetInt("saveState", (int) state);
        
        // These optional players may be null, so each one is written with a presence flag.
        if (gameEngine.lastFatalityPlayer != null)
        {
            Tools.SetBoolPlayerPref("isSaveLastFatalityPlayer", true);
            PlayerPrefs.SetInt("saveLastFatalityPlayer", gameEngine.startPlayers.IndexOf(gameEngine.lastFatalityPlayer));
        }
        else
        {
            Tools.SetBoolPlayerPref("isSaveLastFatalityPlayer", false);
        }

        if (gameEngine.lastAttacker != null)
        {
            Tools.SetBoolPlayerPref("isSaveLastAttacker", true);
            PlayerPrefs.SetInt("saveLastAttacker", gameEngine.startPlayers.IndexOf(gameEngine.lastAttacker));
        }
        else
        {
            Tools.SetBoolPlayerPref("isSaveLastAttacker", false);
        }
        
        if (gameEngine.firstAttacker != null)
        {
            Tools.SetBoolPlayerPref("isSaveFirstAttacker", true);
            PlayerPrefs.SetInt("saveFirstAttacker", gameEngine.startPlayers.IndexOf(gameEngine.firstAttacker));
        }
        else
        {
            Tools.SetBoolPlayerPref("isSaveFirstAttacker", false);
        }
        
        Tools.SetBoolPlayerPref("saveIsFirstBito", gameEngine.isFirstBito);
        PlayerPrefs.SetString("saveTrump", trump);
        PlayerPrefs.SetString("saveEpaulets", gameEngine.epaulets);
        Tools.SetBoolPlayerPref("saveEpauletsAtack", gameEngine.epauletsAtack);
        PlayerPrefs.SetString("saveRules", JsonUtility.ToJson(rules));
        // Written last, so the save is flagged only after every other key is in place.
        Tools.SetBoolPlayerPref(Pref.isSave, true);
    }

    /// <summary>
    /// Card indexes are joined with no separator, e.g. "AS" and "TH" become "ASTH". Each index is
    /// two characters (rank and suit; ten is "T"), so the string splits again two at a time.
    /// </summary>
    private void SaveCards(string pref, List<Card> cards)
    {
        string saveString = string.Empty;
        
        for (int i = 0; i < cards.Count; i++)
        {
            // An empty list stores an empty string.
            saveString += cards[i].index;
        }
        
        PlayerPrefs.SetString(pref, saveString);
    }
}
