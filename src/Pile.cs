using System.Collections.Generic;

/// <summary>
/// Cards of one pile or player as the engine sees them; each move is drawn on the table.
/// </summary>
[System.Serializable]
public class Pile
{
    public int id;
    public List<Card> cards = new List<Card>();
    [System.NonSerialized]
    public ITable table;

    public void SetPile(int _id, ITable _table)
    {
        id = _id;
        table = _table;
    }

    public void Move(Card card, Pile target)
    {
        cards.Remove(card);
        target.cards.Add(card);
        table.Move(id, card.id, target.id);
    }
}
