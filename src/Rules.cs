/// <summary>
/// Rules of a single game. deckSise 0 is 36 cards, 1 is 52.
/// </summary>
[System.Serializable]
public class Rules
{
    public int nPlayers;
    public int deckSise;
    public bool isTransfer;
    public bool isSpadesBySpades;
    public bool isTrumpDiamonds;
    public bool reshuffleSameSuit;
    public bool firstDefendFiveCards;
    public bool firstTurnNotTransfer;
    public bool attackOnlyNeighbors;
    public bool isJokers;
}
