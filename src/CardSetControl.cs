using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for piles and hands. cardControls holds the order that the layout and the pairing of attack
/// and defence cards by index depend on.
/// </summary>
public abstract class CardSetControl : MonoBehaviour
{
    //Список жетонов в CardSetControl
    public List<CardControl> cardControls = new List<CardControl> ();
    public abstract void Add(CardControl cardControl, bool isSet);
    public abstract void Move(CardControl cardControl, CardSetControl destinationSet);

    /// <summary>
    /// удаление карт
    /// </summary>
    public void ClearCards()
    {
        foreach (var cardControl in cardControls)
        {
            //Уничтожение объекта карты
            Destroy(cardControl.gameObject);
        }
        //Очищение списка
        cardControls.Clear();
    }
}
