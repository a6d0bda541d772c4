/*
 * Holds only public fields of simple types and lists of the serializable SpecialCard, the shapes
 * JsonUtility can write and read, so a whole rule set can travel as one JSON string inside table
 * messages such as CreateTable and TableList.
 */
using System.Collections.Generic;

/// <summary>
/// Rules of a network table, sent by the server as JSON.
/// </summary>
[System.Serializable]
public class RuleSet
{
    public int gameType;
    public bool playUntilOneLoser;
    public int score;
    public int rounds;
    public int nPlayers;
    public int deckSise;
    public bool isJokers;
    public int nDealCards;
    public int firstCard;
    public bool reshuffleDeck;
    public int ifNoMove;
    public List<SpecialCard> specialCards = new List<SpecialCard>();
    public bool doubleIfLastCardTrump;
    public bool zeroingScore;
    public List<SpecialCard> scoreCards = new List<SpecialCard>();
    public bool stackSkip;
    public bool stackDraw;
    public bool coverReturningTurn;
    public bool oneTurnSameRank;
    public bool oneTurnMarriage;
    public bool denyReorder;
    public bool colorJokers;
    public bool lastTrumpsDiscardTogether;
    public int costJoker;
    public int costA;
    public int costK;
    public int costQ;
    public int costJ;
}
