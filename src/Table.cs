/*
 * Holds the shared board logic of a round for subclasses that implement the actual turns. Awake
 * collects piles, hands and the play button from GameManager, StartRound deals one card object per
 * deck card into the play pile, and Move resolves numeric pile and card ids to objects and lets
 * the source pile move the card. isCardMatch decides whether a card from the human hand, hands[0],
 * may be played in the current State, and the turn, button and indicator methods change what the
 * player sees. PlayerTurn, PressButtonPlay and the empty virtual hooks are left to derived tables.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Phase of the current bout; isCardMatch, EnableButtonPlay and SwitchSemafor branch on it.
/// </summary>
public enum State
{
    FirstAtack,
    NextAtack,
    SecondAtack,
    Defence,
    Fatality
}

public abstract class Table : MonoBehaviour, ITable
{
    public Rules rules;
    public Hand[] hands;
    public Stack playPile;
    public Stack discardPile;
    public Stack trumpPile;
    public AtackPile atackPile;
    public DefPile defPile;
    public string trump;
    public Button buttonPlay;
    public MessageEndGame msgEndGame;

    // Variables
    [Header("Variables")] 
    public bool isPlayerTurn;
   
    public Hand queue;
    public Hand defender;
    public State state;

    public CardControl[] cardControlArray;
    public CardControl selectedCardByPlayer;
    
    public bool isGameOverShown;
    public bool isPlayerOrderSuit;
    public bool isFinish;

    /// <summary>
    /// isCardMatch offers a transfer only when this and rules.isTransfer are both true.
    /// </summary>
    public bool isTransferAvailable;
    
    void Awake()
    {
        // All references come from GameManager, so its instance must already be set when this
        // Awake runs.
        hands = GameManager.instance.hands;
        playPile = GameManager.instance.playPile;
        discardPile = GameManager.instance.discardPile;
        trumpPile = GameManager.instance.trumpPile;
        atackPile = GameManager.instance.atackPile;
        defPile = GameManager.instance.defPile;
        buttonPlay = GameManager.instance.gameBoardPanel.buttonPlay;
        msgEndGame = GameManager.instance.msgEndGame;

        // The shared play button is routed to the subclass's PressButtonPlay.
        buttonPlay.onClick.AddListener(PressButtonPlay);
    }

    public abstract void PlayerTurn(CardControl cardControl);
    public abstract void PlayerTurn(CardControl cardControl, bool isTransfer);
    public abstract void PressButtonPlay();

    public void SetHands(List<Player> players)
    {
        // Seat 0 is the human; two players sit opposite at seats 0 and 2, three at 0, 1 and 3, and
        // four fill every seat. Seats not given a player stay unset after ClearHands.
        ClearHands();

        hands[0].Set(players[0]);
        
        if (players.Count == 2)
        {
            hands[2].Set(players[1]);

        }
        else if (players.Count == 3)
        {
            hands[1].Set(players[1]);
            hands[3].Set(players[2]);
        }
        else if (players.Count == 4)
        {
            hands[1].Set(players[1]);
            hands[2].Set(players[2]);
            hands[3].Set(players[3]);
        }
    }

    public void ClearHands()
    {
        foreach (Hand hand in hands)
        {
            hand.Unset();
        }
    }

    public void StartRound(List<Card> playDeck)
    {
        ClearTable();

        GameManager.instance.statusLine.Hide();
        
        // Every round begins from an empty board in the first-attack state with the player's turn
        // off.
        isFinish = false;
        isPlayerTurn = false;

        state = State.FirstAtack;

        // The array keeps every dealt card in deck order, so GetCardControl can find any card by
        // id wherever it has moved.
        cardControlArray = new CardControl[playDeck.Count];
        
        for (int i = 0; i < playDeck.Count; i++)
        {
            // Each card object is created at the play pile's position and added with isSet true.
            CardControl cardControl = CreateCardObject(GameManager.instance.prefabClearCard, playPile.transform);
            cardControl.SetCard(playDeck[i], this);
            playPile.Add(cardControl, true);
            cardControlArray[i] = cardControl;
        }
        
        // The direction indicator shows only in a round dealt with a reverse card.
        GameManager.instance.gameBoardPanel.clockwiseDirection.gameObject.SetActive(false);
        // Any single card with the reverse rule turns the indicator on.
        for (int i = 0; i< playPile.cardControls.Count; i++)
        {
            if (playPile.cardControls[i].card.rule == Key.reverse)
            {
                GameManager.instance.gameBoardPanel.clockwiseDirection.gameObject.SetActive(true);
            }
        }
    }

    public void ClearTable()
    {
        foreach (Hand hand in hands)
        {
            hand.HideScore();
            hand.ClearCards();
        }
        discardPile.ClearCards();
        playPile.ClearCards();
        trumpPile.ClearCards();
        atackPile.ClearCards();
        defPile.ClearCards();
    }
    
    public void Move(int sourcePileId, int cardId, int targetPileId)
    {
        CardSetControl targetPileControl = GetSetControl(targetPileId);
        CardSetControl sourcePileControl = GetSetControl(sourcePileId);
        // GetCardControl returns null for an unknown id; AtackPile and DefPile ignore a null card.
        sourcePileControl.Move(GetCardControl(cardId), targetPileControl);
    }

    public void ShowCard(Player firstTurnPlayer, int cardId)
    {
        GetHand(firstTurnPlayer.id).ShowBubbleFirstTurn();

        // A non-negative id reveals that card and turns it back after one second; a negative id
        // shows no card, and a status message is shown instead.
        if (cardId >= 0)
        {
            GetCardControl(cardId).RotateToFront(true);
        }
        else
        {
            if (trump == string.Empty)
            {
                GameManager.instance.statusLine.Show(true, LocalizationManager.instance.GetLocalizedValue("gb_withouttrumpsfirstgame"));
            }
            else
            {
                GameManager.instance.statusLine.Show(true, LocalizationManager.instance.GetLocalizedValue("gb_noTrumpInHands"));
            }
        }
    }

    public virtual void SetTrump(string _trump)
    {
    }

    public virtual void PlayerDemandReshuflle()
    {
    }

    public void Reshuffle(Player _initiator)
    {
        GameManager.instance.gameBoardPanel.CloseDialogWindow();
        Hand passHand = GetHand(_initiator.id);
        passHand.ShowBubbleReshuffle();
        // The initiator's cards are turned over and are not turned back.
        foreach (CardControl cardControl in passHand.cardControls)
        {
            cardControl.RotateToFront(false);
        }
    }

    public virtual void ChangeState(bool setPlayerActive, Player queuePlayer, State state, Player defender, bool isTransferAvailable)
    {
    }

    public void PlaySound(bool wasPass, State newGameState)
    {
        if (wasPass)
        {
            SoundManager.instance.PlayPass();
        }
    }

    public virtual void EndRound(State _state, Player playerWinner, bool isEpaulettes)
    {
    }

    public IEnumerator ShowSeatSummary(Hand hand, bool isWinner)
    {
        // Only hands not marked human are turned over, without returning.
        if (!hand.isHuman)
        {
            foreach (var cardControl in hand.cardControls)
            {
                cardControl.RotateToFront(false);
            }
        }
        yield return new WaitForSeconds(0.01f);
    }

    public IEnumerator ShowResult(Hand durak, bool isEpaulettes)
    {
        // Waits one frame before showing the result.
        yield return null;
        string durakName = string.Empty;
        int result;
        // The result code is 2 when there is no durak hand, 1 when it is the human's, and 0
        // otherwise.
        if (durak == null)
        {
            result = 2;
        }
        else
        {
            durakName = durak.player.nickname;
            if (durak.isHuman)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
        }
        msgEndGame.ShowResult(result, state, this, durakName, isEpaulettes);
    }

    
    public void SetGameState(State _state)
    {
        state = _state;
    }

    public IEnumerator HumanTurn()
    {
        Logger.Log(2,"HumanTurn, autoturn = " + Tools.GetBoolPlayerPref(Key.isAutoTurn));

        //если включен автоход и в начале атаки
        if (Tools.GetBoolPlayerPref(Key.isAutoTurn) && state != State.Defence && !isAvailableHumanTurn())
        {
            Logger.Log(3, "Autopass");
            yield return new WaitForSeconds(0.5f);
            PressButtonPlay();
        }
        else
        {
            SetPlayerTurn();
        }

    }

    private bool isAvailableHumanTurn()
    {
        foreach (var cardControl in hands[0].cardControls)
        {
            if (isCardMatch(cardControl.card) > 0)
            {
                //есть доступный ход
                return true;
            }
        }
        //не найдено ни одного доступного хода, можно сделать автоход
        return false;

    }

    public void SetPlayerTurn()
    {
        isPlayerTurn = true;
        // The button is not enabled in FirstAtack, where the player leads with a card.
        if (state != State.FirstAtack)
        {
            EnableButtonPlay(true);
        }

        // Drawn last so the human hand lies above the other seats.
        hands[0].transform.SetAsLastSibling();        
    }

    public void UnsetPlayerTurn()
    {
        if (selectedCardByPlayer != null)
        {
            // UnselectCard restarts the card's animation back to its target position before the
            // selection is cleared.
            selectedCardByPlayer.UnselectCard();
        }
        isPlayerTurn = false;
        EnableButtonPlay(false);
        selectedCardByPlayer = null;
    }

    public void EnableButtonPlay(bool isEnable)
    {
        if (isEnable)
        {
            buttonPlay.interactable = true;

            // Label priority: game over gives finish, then Defence gives take, Fatality and
            // SecondAtack give done, and every other state gives pass.
            if (hands[0].player.isGameOver)
            {
                buttonPlay.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("gb_btnplay_finish");

            }
            else if (state == State.Defence)
            {
                buttonPlay.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("gb_btnplay_take");
            }
            else if (state == State.Fatality || state == State.SecondAtack)
            {
                buttonPlay.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("gb_btnplay_done");
            }
            else
            {
                buttonPlay.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("gb_btnplay_pass");
            }
        }
        else
        {
            // A disabled button shows no label.
            buttonPlay.interactable = false;
            buttonPlay.GetComponentInChildren<Text>().text = string.Empty;
        }
    }

    public void SwitchSemafor()
    {
        foreach (Hand hand in hands)
        {
            // Scores are hidden for every seat when a new bout starts.
            if (state == State.FirstAtack)
            {
                hand.HideScore();
            }
            // The active indicator goes to the defender during Defence and to the queue hand in
            // every other state.
            if ((state == State.Defence && hand == defender)
                || (state != State.Defence && hand == queue))
            {
                hand.ActivateSemafor(true);
            }
            else
            {
                hand.ActivateSemafor(false);
            }

            // ActivateState gets (true, true) for the queue hand, (true, false) for the defender
            // and (false, true) for the others.
            if (hand == queue)
            {
                hand.ActivateState(true, true);
            }
            else if (hand == defender)
            {
                hand.ActivateState(true, false);

                if (state == State.Fatality)
                {
                    hand.ShowBubbleTake();
                }
            }
            else
            {
                hand.ActivateState(false, true);
            }

        }
    }

    public CardControl GetCardControl(int id)
    {
        //Проходим циклом по всем картам на игровом столе
        foreach (CardControl card in cardControlArray)
        {
            //Если найдена карта с подходящим Id, то возвращаем карту таблицы
            if (id == card.card.id)
            {
                return card;
            }
        }
        //Не найдена карта с подходящим Id
        return null;
    }

    public CardSetControl GetSetControl(int pileId)
    {
        // Fixed pile ids are checked before player ids, so a player whose id equals a pile
        // constant resolves to the pile.
        if (pileId == Const.PLAY_PILE_ID)
        {
            return playPile;
        }
        if (pileId == Const.DISCARD_PILE_ID)
        {
            return discardPile;
        }
        if (pileId == Const.TRUMP_PILE_ID)
        {
            return trumpPile;
        }
        if (pileId == Const.ATTACK_PILE_ID)
        {
            return atackPile;
        }
        if (pileId == Const.DEF_PILE_ID)
        {
            return defPile;
        }
        foreach (Hand h in hands)
        {
            if (h.player != null && h.player.id == pileId)
            {
                return h;
            }
        }

        return null;
    }

    public Hand GetHand(int playerId)
    {
        // Same lookup as the hand part of GetSetControl; null when no seat holds that player id.
        foreach (Hand h in hands)
        {
            if (h.player != null && h.player.id == playerId)
            {
                return h;
            }
        }
        return null;
    }

    public int isCardMatch(Card card)
    {
        //Если состояние игры в FirstAtack, то возвращаем 1
        if (state == State.FirstAtack)
        {
            return 1;
        }
        //Если игра в NextAtack SecondAtack или Fatality, то выполняем перебор жетонов
        if (state == State.NextAtack || state == State.SecondAtack || state == State.Fatality)
        {
            //Выполняем перебор атакующей стопки и стопки защиты
            for (int i = 0; i < atackPile.cardControls.Count; i++)
            {
                //Если ранги жетонов совпадают, то возвращаем 1
                if (atackPile.cardControls[i].card.rank == card.rank)
                {
                    return 1;
                }
            }
            for (int i = 0; i < defPile.cardControls.Count; i++)
            {
                //Если ранг защищающегося жетона совпадает, то возвращаем 1
                if (defPile.cardControls[i].card.rank == card.rank)
                {
                    return 1;
                }
            }
            return 0;
        }
        //Если состояние игры в Defence, то выполняем перебор жетонов
        if (state == State.Defence)
        {
            // The card to beat is the first unanswered attack card: defences pair with attacks by
            // index, so with 3 attack cards and 1 defence it is atackPile.cardControls[1]. This
            // needs more attack than defence cards.
            bool isHigher = isCardHigher(atackPile.cardControls[defPile.cardControls.Count].card, card);

            //Если условие перевода истина, то..
            if (rules.isTransfer && isTransferAvailable && atackPile.cardControls[defPile.cardControls.Count].card.rank == card.rank)
            {
                //Возвращаем 3
                if (isHigher)
                {
                    return 3;
                }
                //Возвращаем 2
                return 2;
            }
            //Если условие перевода не выполняется, то..
            else
            {
                //Возвращаем 1
                if (isHigher)
                {
                    return 1;
                }
                //Возвращаем ноль
                return 0;
            }
        }
        //Возвращаем результат
        return 0;
    }

    public bool isCardHigher(Card atackCard, Card defCard)
    {
        // A defence beats the attack with the same suit when Tools.IsRankHigher holds for the two
        // ranks, or with a trump against a non-trump, except that under isSpadesBySpades a trump
        // cannot beat an attack of suit S.
        if ((atackCard.suit == defCard.suit && Tools.IsRankHigher(atackCard.rank, defCard.rank))
            || (atackCard.suit != trump && defCard.suit == trump && (!rules.isSpadesBySpades || atackCard.suit != "S")
            ))
        {
            return true;
        }
        return false;
    }

    public bool isPlayerCanMoveCard(CardControl cardControl)
    {
        if (isPlayerTurn)
        {
            //Если карта не из руки игрока, то запрещаем перетаскивание
            if (!hands[0].cardControls.Contains(cardControl))
            {
                return false;
            }

            //Если уже выбрана другая карта игрока, то запрещаем перетаскивание
            if (selectedCardByPlayer != null && selectedCardByPlayer != cardControl)
            {
                // Asking about another card also drops the current selection.
                selectedCardByPlayer.UnselectCard();
                return false;
            }
            return true;
        }
        return false;
    }

    public CardControl CreateCardObject(GameObject prefabCard, Transform parent)
    {
        //Создаем новый объект карта
        GameObject cardObject = Instantiate(prefabCard, parent);
        //Задаем позицию нового объекта, исходя из координат родителя
        cardObject.transform.position = parent.transform.position;
        return cardObject.GetComponent<CardControl>();
    }
}
