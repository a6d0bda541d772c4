/*
 * Card pile drawn as one stack at its own origin. Added cards are parented here at a fixed
 * rotation, and only the top few stay active: two in power-saving mode and ten otherwise, re-read
 * from PlayerPrefs on each change. Move hands a card to another set and re-enables the new top
 * cards.
 */
using System.Collections.Generic;
using UnityEngine;

public class Stack : CardSetControl
{
    [Header("Parameters")]
    public bool isFaceUp;
    public bool isPlayPile;
    public Vector3 rotation;

    private int cardsToShow;
    const int N_CARDS_TO_SHOW_SD = 2;
    const int N_CARDS_TO_SHOW_HD = 10;
    
    private void Awake()
    {
        // Overrides any inspector rotation: face up means no turn, face down means 180 degrees
        // about Y.
        if (isFaceUp)
        {
            rotation = new Vector3(0.0f, 0.0f, 0.0f);
        }
        else
        {
            rotation = new Vector3(0.0f, 180.0f, 0.0f);
        }
    }

    public override void Add(CardControl cardControl, bool isSet)
    {
        cardControl.gameObject.SetActive(true);
        cardControls.Add(cardControl);
        cardControl.transform.SetParent(transform);

        if (isPlayPile)
        {
            // Moves the whole pile to the end of its parent's children, which draws it above its
            // siblings in UI order.
            transform.SetAsLastSibling();
        }
        
        cardControl.SetPosition(isSet, new Vector2(0.0f,0.0f), Quaternion.Euler(rotation), true);

        if (Tools.GetBoolPlayerPref(Key.powerSaving))
        {
            cardsToShow = N_CARDS_TO_SHOW_SD;
        }
        else
        {
            cardsToShow = N_CARDS_TO_SHOW_HD;
        }
        
        if (cardControls.Count > cardsToShow)
        {
            // Hides the oldest cards beyond the limit; with 12 cards and a limit of 10, indexes 0
            // and 1 go inactive.
            for (int i = 0; i < (cardControls.Count - cardsToShow); i++)
            {
                cardControls[i].gameObject.SetActive(false);
            }
        }
    }

    public override void Move(CardControl cardControl, CardSetControl targetPile)
    {
        if (cardControl != null)
        {
            cardControl.gameObject.SetActive(true);
            cardControls.Remove(cardControl);
            targetPile.Add(cardControl, false);

            if (Tools.GetBoolPlayerPref(Key.powerSaving))
            {
                cardsToShow = N_CARDS_TO_SHOW_SD;
            }
            else
            {
                cardsToShow = N_CARDS_TO_SHOW_HD;
            }
            
            if (cardControls.Count >= cardsToShow)
            {
                // Re-enables the top cards after one leaves; with 10 left and a limit of 10,
                // indexes 0 to 9 all show again, and with fewer left than the limit nothing
                // changes here.
                for (int i = cardControls.Count - cardsToShow; i < cardControls.Count; i++)
                {
                    cardControls[i].gameObject.SetActive(true);
                }
            }

            if (isPlayPile)
            {
                GameManager.instance.gameBoardPanel.SetNCardsInDeck(cardControls.Count);
            }
        }
    }
}
