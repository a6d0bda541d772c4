/*
 * Checks the beat rule of a SingleTable whose GameObject is never activated, with trump and rules
 * set by hand.
 */
using UnityEngine;
using Xunit;

[Collection("engine")]
public class BuildTests
{
    static Card C(string index)
    {
        Card card = new Card();
        card.Set(0, index.Substring(0, 1), index.Substring(1), 0);
        return card;
    }

    [Fact]
    public void BeatRuleOnATableNeverActivated()
    {
        GameObject go = new GameObject("table");
        go.SetActive(false);
        SingleTable table = go.AddComponent<SingleTable>();
        table.trump = "H";
        table.rules = new Rules();

        // isCardHigher(a, b) holds when b beats a: a higher card of a's suit, or a heart trump
        // over another suit; 6D against AC fails.
        Assert.True(table.isCardHigher(C("6D"), C("9D")));
        Assert.False(table.isCardHigher(C("9D"), C("6D")));
        Assert.False(table.isCardHigher(C("6D"), C("AC")));
        Assert.True(table.isCardHigher(C("AD"), C("6H")));
        Assert.False(table.isCardHigher(C("6H"), C("AD")));
        Assert.True(table.isCardHigher(C("AS"), C("6H")));

        // With isSpadesBySpades even the trump AH cannot beat 6S, while trumps still beat other
        // suits.
        table.rules.isSpadesBySpades = true;
        Assert.False(table.isCardHigher(C("6S"), C("AH")));
        Assert.True(table.isCardHigher(C("6S"), C("7S")));
        Assert.True(table.isCardHigher(C("AD"), C("6H")));
    }
}
