/*
 * Drives one player's hand of cards and that player's seat display. Cards are kept in an ordered
 * list and fanned along a circular arc: Add and Move change the list and then call
 * RefreshPosition, which picks a start angle and step, and GetPosition and GetRotation turn each
 * angle into a point and a tilt on the circle. For the human hand, Add can sort each incoming card
 * according to the saved sort setting and the table's trump suit. The seat shows the name, score
 * and an active light, an attack or defend icon, and a speech bubble for short messages and
 * countdowns.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Hand : CardSetControl, IPointerClickHandler
{
    [Header("Settings")]
    public bool isHuman;
    public float radius;
    public float xCircle;
    public float yCircle;
    public float baseAngle;
    public float deltaAngle;
    [Header("Links")]
    public Transform anglePoint;
    public Text topScore;
    /// <summary>
    /// The seat's active light. Awake first points it at the seat's own Image and then reassigns it
    /// to a nested child.
    /// </summary>
    Image semafor;
    public GameObject bubbleScore;
    public GameObject seat;
    Image queueState;
    [Header("Properties")]
    public CanvasGroup canvasGroup;
    public Text textBubble;

    Color red;
    Color pale;
    Color grey;
    Color activeSemaforColor;
    /// <summary>
    /// Portrait arc settings captured in Awake for the human hand only. OnOrientationChanged
    /// restores them when switching back from landscape.
    /// </summary>
    float baseRadius;
    float baseYCircle;
    float baseDeltaAngle;

    public Player player;
    Text playerName;
    Text playerState;
    Text playerScore;
    bool semaforOn;
    public string lastCardSuit = string.Empty;

    Color handColorSD;
    Color handColorHD;
    Color seatBackColorSD;
    Color seatBackColorHD;

    // SET-UNSET
    void Awake()
    {
        // This relies on the seat's child Text components being in the order name, state, score.
        Text[] texts = seat.GetComponentsInChildren<Text>();
        playerName = texts[0];
        playerState = texts[1];
        playerScore = texts[2];
        semafor = seat.GetComponent<Image>();
        // queueState must be looked up while semafor still holds the seat's own Image, because the
        // next line reassigns semafor to a nested child.
        queueState = semafor.transform.GetChild(0).GetChild(2).GetComponent<Image>();
        semafor = semafor.transform.GetChild(0).GetChild(1).GetComponent<Image>();
        canvasGroup = bubbleScore.GetComponent<CanvasGroup>();
        textBubble = bubbleScore.GetComponentInChildren<Text>();
        bubbleScore.SetActive(false);
        red = Tools.ConvertColor(220, 60, 60, 255);
        pale = Tools.ConvertColor(236, 236, 236, 255);
        grey = Tools.ConvertColor(100, 100, 100, 255);
        activeSemaforColor = Tools.ConvertColor(40, 255, 80, 255);
        queueState.color = Color.clear;

        handColorSD = Tools.ConvertColor(30, 30, 30, 0);
        handColorHD = Tools.ConvertColor(0, 0, 0, 100);
        seatBackColorSD = Tools.ConvertColor(10, 10, 10, 255);
        seatBackColorHD = Tools.ConvertColor(0, 0, 0, 200);

        // Only the human hand changes its arc on orientation change, so only it needs the base
        // values kept.
        if (isHuman)
        {
            baseRadius = radius;
            baseYCircle = yCircle;
            baseDeltaAngle = deltaAngle;
        }
    }

    void Update()
    {
    }

    public void Set(Player _player)
    {
        player = _player;
        playerName.text = player.nickname;
        // Resets the score text to zero and brightens the name and score, while Unset blanks them.
        playerScore.text = "0";
        SetSeatColor(pale);
    }

    public void Unset()
    {
        player = null;
        playerName.text = string.Empty;
        playerScore.text = string.Empty;
        semafor.color = grey;
        semaforOn = false;
    }

    public void RemovePlayerByTimeout()
    {
        playerScore.text = LocalizationManager.instance.GetLocalizedValue("gb_disconnected");
        // The disconnect text replaces the score, and the grey colour marks the seat as gone.
        SetSeatColor(grey);
    }

    void SetSeatColor(Color c)
    {
        playerName.color = c;
        playerScore.color = c;
    }

    public void ActivateSemafor(bool isActivate)
    {
        semaforOn = isActivate;
        if (semaforOn == false)
        {
            semafor.color = grey;
        }
        else
        {
            semafor.color = activeSemaforColor;
        }
    }

    #region SHOW MESSAGES

    public void ActivateState(bool isActivate, bool isAtack)
    {
        if (isActivate)
        {
            if (isAtack)
            {
                queueState.sprite = GameManager.instance.gameBoardPanel.sword;
            }
            else
            {
                queueState.sprite = GameManager.instance.gameBoardPanel.shield;
            }
            queueState.color = Color.white;
        }
        else
        {
            queueState.color = Color.clear;
        }
    }

    public void ShowBubbleFirstTurn()
    {
        bubbleScore.SetActive(true);
        textBubble.color = Color.black;
        canvasGroup.alpha = 1.0f;
        textBubble.text = LocalizationManager.instance.GetLocalizedValue("gb_myturn");
    }

    public void ShowBubbleReshuffle()
    {
        bubbleScore.SetActive(true);
        textBubble.color = Color.black;
        canvasGroup.alpha = 1.0f;
        textBubble.text = LocalizationManager.instance.GetLocalizedValue("gb_reshuffle");
    }

    public void ShowBubbleTake()
    {
        bubbleScore.SetActive(true);
        textBubble.color = Color.black;
        canvasGroup.alpha = 1.0f;
        textBubble.text = LocalizationManager.instance.GetLocalizedValue("gb_btnplay_take");
    }

    /// <summary>
    /// The text colour is left unchanged, so the countdown keeps whatever colour the previous
    /// bubble used.
    /// </summary>
    public void ShowCountdown(int time)
    {
        bubbleScore.SetActive(true);
        canvasGroup.alpha = 1.0f;
        textBubble.text = time.ToString();
    }

    /// <summary>
    /// Coroutine that shows the seconds left once per second and then hides the bubble. For
    /// example, time 3 shows 3, 2, 1 over three seconds. A time of 0 or less hides the bubble at
    /// once.
    /// </summary>
    public IEnumerator CountPlayerTimeout(int time)
    {
        bubbleScore.SetActive(true);
        textBubble.color = red;
        canvasGroup.alpha = 1.0f;
        while (time > 0)
        {
            textBubble.text = time.ToString();
            yield return new WaitForSeconds(1.0f);
            time--;
        }
        canvasGroup.alpha = 0.0f;
        bubbleScore.SetActive(false);
    }

    public void HideScore()
    {
        canvasGroup.alpha = 0.0f;
        bubbleScore.SetActive(false);
    }

    #endregion

    /// <summary>
    /// A click on the human hand's empty area drops the table's current card selection.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isHuman && GameManager.instance.Table().selectedCardByPlayer != null)
        {
            GameManager.instance.Table().selectedCardByPlayer.UnselectCard();
        }
    }

    /// <summary>
    /// Non-human hands, and sort setting 0, simply append the card. Otherwise the card is inserted
    /// before the first existing card it should precede, and it is appended if there is none. Each
    /// branch assumes the list is already in its order.
    /// </summary>
    public override void Add(CardControl cardControl, bool isSet)
    {
        lastCardSuit = string.Empty;
        if (isHuman == false || PlayerPrefs.GetInt(Key.sort) == 0)
        {
            cardControls.Add(cardControl);
        }
        else
        {
            bool isSuccess = false;
            string trump = GameManager.instance.Table().trump;
            for (int i = 0; i < cardControls.Count; i++)
            {
                // Setting 3 puts trumps before non-trumps, each group ascending by position in
                // Const.RANKS. A new trump stops at the first non-trump or the first trump of
                // equal or higher rank. A new non-trump never passes a trump.
                if (PlayerPrefs.GetInt(Key.sort) == 3)
                {
                    if ((cardControl.card.suit == trump && (cardControls[i].card.suit != trump || System.Array.IndexOf(Const.RANKS, cardControl.card.rank) <= System.Array.IndexOf(Const.RANKS, cardControls[i].card.rank))) ||
                        (cardControl.card.suit != trump && cardControls[i].card.suit != trump && System.Array.IndexOf(Const.RANKS, cardControl.card.rank) <= System.Array.IndexOf(Const.RANKS, cardControls[i].card.rank)))
                    {
                        isSuccess = true;
                        cardControls.Insert(i, cardControl);
                        break;
                    }
                }
                else if (PlayerPrefs.GetInt(Key.sort) == 2 && cardControl.card.suit != cardControls[i].card.suit)
                {
                    if (cardControl.card.suit == trump ||
                        (System.Array.IndexOf(Const.SUITS, cardControl.card.suit) > System.Array.IndexOf(Const.SUITS, cardControls[i].card.suit) && cardControls[i].card.suit != trump))
                    {
                        isSuccess = true;
                        cardControls.Insert(i, cardControl);
                        break;
                    }
                }
                else if (System.Array.IndexOf(Const.RANKS, cardControl.card.rank) <= System.Array.IndexOf(Const.RANKS, cardControls[i].card.rank))
                {
                    isSuccess = true;
                    cardControls.Insert(i, cardControl);
                    break;
                }
            }
            if (!isSuccess)
            {
                cardControls.Add(cardControl);
            }
        }
        // The card is reparented under the hand's first child, and the hand is moved to the end of
        // its siblings so that it draws above the other sets.
        cardControl.transform.SetParent(transform.GetChild(0));
        transform.SetAsLastSibling();
        RefreshPosition(isSet);
    }

    public override void Move(CardControl cardControl, CardSetControl destinationSet)
    {
        // The card is removed and this hand is relaid before the destination adds it, so both sets
        // close their gaps.
        lastCardSuit = string.Empty;
        if (cardControls != null)
        {
            cardControls.Remove(cardControl);
            RefreshPosition(false);
            destinationSet.Add(cardControl, false);
        }
    }

    // SETTINGS
    public void OnOrientationChanged()
    {
        if (isHuman)
        {
            if (GameManager.instance.isLandscapeOrientation == false)
            {
                radius = baseRadius;
                yCircle = baseYCircle;
                deltaAngle = baseDeltaAngle;
            }
            else
            {
                // Landscape uses a far larger, lower circle with a fixed 6.3 degree spread, so the
                // human hand lies on a flatter arc.
                radius = baseRadius + 2000;
                yCircle = baseYCircle - 2050;
                deltaAngle = 6.3f;
            }
        }
        RefreshPosition(true);
    }

    /// <summary>
    /// Spreads the cards evenly around baseAngle, going from angle down by delta. Small hands use
    /// fixed steps, e.g. three human cards in portrait sit at baseAngle+10, baseAngle and
    /// baseAngle-10. A length of 0 draws nothing.
    /// </summary>
    public void RefreshPosition(bool isSet)
    {
        int length = cardControls.Count;
        float angle;
        float delta;
        //RESTRICTING SPACE BETWEEN CARDS
        if (length == 1)
        {
            angle = baseAngle;
            delta = 0;
        }
        else if (isHuman && GameManager.instance.isLandscapeOrientation && length <= 4)
        {
            angle = baseAngle + (length * 2 - 2);
            delta = 4;
        }
        else if (length <= 3)
        {
            if (isHuman)
            {
                angle = baseAngle + (length * 5 - 5);
                delta = 10;
            }
            else
            {
                angle = baseAngle + (length * 3 - 3);
                delta = 6;
            }
        }
        else
        {
            // Larger hands always span ±deltaAngle, e.g. 5 cards with deltaAngle 20 give delta 10
            // and angles +20, +10, 0, -10, -20 around baseAngle.
            delta = deltaAngle * 2 / (length - 1);
            angle = baseAngle + deltaAngle;
        }
        for (int i = 0; i < length; i++)
        {
            if (isHuman)
            {
                cardControls[i].SetPosition(isSet, GetPosition(angle), GetRotation(angle), false);
            }
            else
            {
                cardControls[i].SetPosition(isSet, GetPosition(angle), GetRotation(angle), true);
            }
            angle -= delta;
        }
    }

    /// <summary>
    /// Point on the circle centred at (xCircle, yCircle) with the given radius. Negative angles are
    /// mirrored to positive through Abs.
    /// </summary>
    Vector2 GetPosition(float _angle)
    {
        float angle = Mathf.Abs(_angle);
        float x = radius * Mathf.Cos(angle * Mathf.Deg2Rad) + xCircle;
        float y = radius * Mathf.Sin(angle * Mathf.Deg2Rad) + yCircle;
        return new Vector2(x, y);
    }


    Quaternion GetRotation(float _angle)
    {
        float angle = Mathf.Abs(_angle);
        // A card at 90 degrees stands upright, and the tilt follows the angle's offset from 90.
        // Non-human hands are turned 180 degrees about Y and their tilt is negated to match.
        float euler90 = angle - 90;
        float zeroZ;
        if (isHuman)
        {
            zeroZ = 0;
        }
        else
        {
            zeroZ = 180;
            euler90 = -euler90;
        }
        return Quaternion.Euler(0, zeroZ, euler90);
    }

    public void SetPerfomance(bool isLow)
    {
        if (isLow == true)
        {
            seat.transform.GetChild(0).GetComponent<Image>().color = seatBackColorSD;
        }
        else
        {
            seat.transform.GetChild(0).GetComponent<Image>().color = seatBackColorHD;
        }
    }
}
