/*
 * Places each defending card on the attack card it answers: the nth defence card becomes a child
 * of the nth attack card, offset 30 right and 20 down at full size. Move hands a card to another
 * pile with an animated Add.
 */
using UnityEngine;

public class DefPile : CardSetControl
{
    public override void Add(CardControl cardControl, bool isSet)
    {
        cardControl.gameObject.SetActive(true);
        cardControls.Add(cardControl);
        //Устанавливаем родителя
        cardControl.transform.SetParent(GameManager.instance.atackPile.cardControls[cardControls.Count-1].transform);
        Vector3 offset = new Vector3(30, -20, 0);
        GameManager.instance.atackPile.transform.SetAsLastSibling();
        cardControl.SetPosition(isSet, offset, Quaternion.Euler(0, 0, 0), false);

    }

    public override void Move(CardControl cardControl, CardSetControl targetPile)
    {
        if (cardControl != null)
        {
            cardControl.gameObject.SetActive(true);

            cardControls.Remove(cardControl);
            targetPile.Add(cardControl, false);
        }
    }
}
