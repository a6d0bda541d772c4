/*
 * Drives one card on the UI board: it holds the card data and its face and back sprites, moves the
 * card toward a target position, rotation and scale each frame, and swaps the visible sprite when
 * the flip angle crosses 90 or 270 degrees. Piles call SetPosition, which either snaps the card or
 * starts the Update animation with a deal sound. Clicks and drags on a card in the human hand
 * select it, and TryCardTurn asks the Table whether and how it can be played. Initialize runs
 * once, from Start or from the first snapping SetPosition, whichever comes first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//Этот скрипт необходимо добавить к объекту процедурной карты
public class CardControl : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerClickHandler
{
    public RectTransform rectTranform;
    private Image image;
    private Image childImage;

    public Sprite faceSprite;
    public Sprite backSprite;
    private DeckItem deckItem;

    private Vector3 targetPosition;
    private Vector3 targetScale;
    /// <summary>
    /// A y angle of 180 shows the back, so a card starts face down.
    /// </summary>
    private Quaternion targetRotation = Quaternion.Euler(0f, 180f, 0f);

    private Vector3 velocity = Vector3.zero;
    private float smoothTime = 0.05f;

    private bool isMove;

    public Card card;
    public Table table;

    private bool isPlayerDrag;
    /// <summary>
    /// Gap between the card and the press point, kept while dragging so the card does not jump
    /// under the pointer.
    /// </summary>
    private Vector2 offset;
    private Vector3 newPos;

    /// <summary>
    /// True while the child image shows the face sprite; it starts false to match the back sprite
    /// set in Initialize.
    /// </summary>
    private bool isFace;
    private bool isSmallSize;
    Vector3 smallScale = new Vector3(0.75f, 0.75f, 0.75f);

    /// <summary>
    /// Maximum speed for the movement animation, read once from the animation speed preference.
    /// </summary>
    private float cardSmooth;

    private bool isInitialized;

    void Start()
    {
        // SetPosition can initialize the card before Start runs, for example when a pile snaps a
        // newly created card.
        if (!isInitialized)
        {
            Initialize();
        }
    }

    void Initialize()
    {
        isInitialized = true;
        rectTranform = GetComponent<RectTransform>();
        backSprite = GameManager.instance.backs[PlayerPrefs.GetInt(Pref.back)];
        image = GetComponent<Image>();
        childImage = transform.GetChild(0).GetComponent<Image>();
        childImage.gameObject.SetActive(true);
        childImage.overrideSprite = backSprite;

        cardSmooth = CardSmooth();
    }

    public void SetCard(Card _card, Table _table)
    {
        card = _card;
        table = _table;
        SetSprite();
    }

    public void SetSprite()
    {
        deckItem = GameManager.instance.decks[PlayerPrefs.GetInt(Pref.deck)];
        // The face sprite is read by reflection from the selected deck, using the field whose name
        // is the suit followed by the rank.
        faceSprite = (Sprite)deckItem.GetType().GetField(card.suit + card.rank).GetValue(deckItem);
    }

    public void SetBackSprite()
    {
        backSprite = GameManager.instance.backs[PlayerPrefs.GetInt(Pref.back)];
    }

    /// <summary>
    /// Проверяет поворот жетона и при необходимости
    /// переключает изображение между лицом и рубашкой
    /// </summary>
    public void CheckRotation()
    {
        // A y angle from 90 to 270 turns the back toward the viewer; the sprite is swapped only
        // when it disagrees with isFace, so a flip from 180 toward 0 shows the face once the angle
        // drops below 90.
        if (transform.localRotation.eulerAngles.y >= 90 && transform.localRotation.eulerAngles.y <= 270 && isFace)
        {
            SetImage();
        }
        else if ((transform.localRotation.eulerAngles.y < 90 || transform.localRotation.eulerAngles.y > 270) && !isFace)
        {
            SetImage();
        }
    }

    /// <summary>
    /// Переключает изображение жетона между лицом и рубашкой
    /// </summary>
    private void SetImage()
    {

        if (!isFace)
        {
            childImage.overrideSprite = faceSprite;

        }
        else
        {
            childImage.overrideSprite = backSprite;
        }
        isFace = !isFace;
    }

    float CardSmooth()
    {
        int speed = PlayerPrefs.GetInt(Key.animationSpeed);
        if (speed == 0)
        {
            return 1500f;
        }
        else if (speed == 1)
        {
            return 2000f;
        }
        else
        {
            return 2500f;
        }
    }
    void Update()
    {

        if (!isPlayerDrag && isMove)
        {
            float cardCurrentSmooth;

            if (table.isFinish)
            {
                // When the table is finishing, cards move at a fixed, faster speed.
                cardCurrentSmooth = 5000f;
            }
            else
            {
                cardCurrentSmooth = cardSmooth;
            }
            rectTranform.anchoredPosition = Vector3.SmoothDamp(rectTranform.anchoredPosition, targetPosition, ref velocity, 0.1f, cardCurrentSmooth);

            // Rotation runs at half the speed value in degrees per second, so at 1500 a 180 degree
            // flip takes about 0.24 seconds.
            transform.localRotation = Quaternion.RotateTowards(transform.localRotation, targetRotation, 0.5f * cardCurrentSmooth * Time.deltaTime);
            // The factor is large (1500 at 60 frames per second gives 50), and Vector3.Lerp clamps
            // it to 1, so scale reaches its target almost at once.
            transform.localScale = Vector3.Lerp(transform.localScale, targetScale, 2 * cardCurrentSmooth * Time.deltaTime);

            CheckRotation();

            if (transform.localPosition == targetPosition && transform.localRotation == targetRotation
                && transform.localScale == targetScale)
            {
                isMove = false;
            }
        }

        if (isPlayerDrag)
        {
            // While dragging, the card follows the pointer in world space, sharing the velocity
            // used by the target animation.
            transform.position = Vector3.SmoothDamp(transform.position, newPos, ref velocity, smoothTime);
        }
    }

    public void SetPosition(bool isSet, Vector3 newPosition, Quaternion newRotation, bool _isSmallSize)
    {
        isMove = false;
        targetPosition = newPosition;
        targetRotation = newRotation;
        // The last sibling is drawn on top, so the most recently placed card covers the others in
        // its parent.
        transform.SetAsLastSibling();
        if (_isSmallSize)
        {
            targetScale = smallScale;
        }
        else
        {
            targetScale = new Vector3(1, 1, 1);
        }

        // A set placement snaps scale, position and rotation at once and lets CheckRotation pick
        // the matching sprite; otherwise Update animates to the targets.
        if (isSet)
        {            
            if (!isInitialized)
            {
                Initialize();
            }

            if (_isSmallSize)
            {
                transform.localScale = smallScale;
            }
            else
            {                
                transform.localScale = new Vector3(1, 1, 1);
            }
            
            isSmallSize = _isSmallSize;
            rectTranform.anchoredPosition = targetPosition;

            transform.localRotation = targetRotation;
            CheckRotation();
        }
        else
        {
            isSmallSize = _isSmallSize;
            isMove = true;
            SoundManager.instance.PlaySoundDeal();
        }
    }

    public void SetPositionOfTransform(Transform sourceTransform, Transform targetTranform, Quaternion _targetRotation)
    {
        // The target's world position is converted into the source transform's local space; scale
        // is left unchanged.
        targetPosition = sourceTransform.InverseTransformPoint(targetTranform.position);
        targetRotation = _targetRotation;
        isMove = true;
    }

    public void RotateToFront(bool isReturn)
    {
        //рубашка карты - 180f, а иначе 0f
        float front = 0;
        // Only an exact y of 0 is treated as face up and turned to the back; any other angle turns
        // to 0, face up, and the z angle is mirrored.
        if (transform.localRotation.eulerAngles.y == 0)
        {
            front = 180f;
        }

        Vector3 newRotaion = new Vector3(transform.localRotation.eulerAngles.x, front, -1 * transform.localRotation.eulerAngles.z);
        targetRotation = Quaternion.Euler(newRotaion);
        isMove = true;

        //Если нужно, то возращаем карту обратно
        if (isReturn)
        {
            // The coroutine turns the card back to the other side after one second.
            StartCoroutine(RotateToBack(front));
        }

    }

    /// <summary>
    /// Возращает карту в начальное положение после задержки
    /// </summary>
    /// <returns></returns>
    IEnumerator RotateToBack(float y)
    {

        if (y == 0f)
        {
            y = 180f;
        }
        else
        {
            y = 0f;
        }
        //Задержка при возврате карты
        yield return new WaitForSeconds(1f);

        Vector3 newRotaion = new Vector3(transform.localRotation.eulerAngles.x, y, -1 * transform.localRotation.eulerAngles.z);
        targetRotation = Quaternion.Euler(newRotaion);
        isMove = true;
    }


    public void UnselectCard()
    {
        isMove = true;
        isPlayerDrag = false;
        table.selectedCardByPlayer = null;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (table.isPlayerCanMoveCard(this))
        {
            if (table.selectedCardByPlayer == null)
            {
                // The card is lifted 40 units and the animation is stopped so Update does not pull
                // it back while it is selected.
                isMove = false;                
                table.selectedCardByPlayer = this;                
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 40, transform.localPosition.z);
            }
            else
            {
                // isPlayerCanMoveCard refuses a different card while one is selected, so this
                // branch runs for a second click on the selected card.
                TryCardTurn();
            }
        }
    }


    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        offset = (Vector2)transform.position - eventData.pressPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (table.isPlayerCanMoveCard(this))
        {
            isPlayerDrag = true;
            newPos = new Vector3(eventData.position.x + offset.x, eventData.position.y + offset.y, 0.0f);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (isPlayerDrag)
        {
            isPlayerDrag = false;

            // Dropping the card below its parent's origin cancels the move; dropping it higher
            // tries to play it.
            if (transform.localPosition.y < 0)
            {
                UnselectCard();
            }
            else
            {
                TryCardTurn();
            }

        }
        else
        {
            UnselectCard();
        }
    }

    public void TryCardTurn()
    {
        // isCardMatch codes: 0 means no legal move, 1 a normal play, 2 a transfer only, and 3 both
        // beating and transferring, which the panel asks the player to choose; ChoiceResult takes
        // that answer.
        int availableTurn = table.isCardMatch(card);
        Debug.Log("availableTurn = " + availableTurn);

        if (availableTurn == 0)
        {
            UnselectCard();
        }
        else if (availableTurn == 1)
        {
            table.PlayerTurn(this, false);
        }
        else if (availableTurn == 2)
        {
            table.PlayerTurn(this, true);
        }
        else
        {
            GameManager.instance.gameBoardPanel.ShowTransferOrDefend(this);
        }
    }

    public void ChoiceResult(bool isTransfer)
    {
        table.PlayerTurn(this, isTransfer);
    }
}
