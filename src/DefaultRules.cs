/*
 * Builds default rule objects for a new game. The parameterless Get returns a Rules object for a
 * four-player game with fixed flags. Get(int) returns a RuleSet: it first writes one shared
 * baseline to every field, then overrides some fields in a branch picked by the type number. Types
 * that have no branch of their own are picked by the device's system language instead. Each call
 * creates fresh lists, so a caller may change the returned object without affecting later results.
 */
using System.Collections.Generic;

public class DefaultRules
{
    /// <summary>
    /// Always returns the same flags; deckSise is 0 here, while the RuleSet baseline below uses 2.
    /// </summary>
    public static Rules Get()
    {
        return new Rules
        {
            nPlayers = 4,

            deckSise = 0,

            isTransfer = true,
            isSpadesBySpades = false,
            isTrumpDiamonds = false,
            reshuffleSameSuit = true,
            firstDefendFiveCards = true,
            firstTurnNotTransfer = false,
            attackOnlyNeighbors = true,
            isJokers = false,
        };
    }

    /// <summary>
    /// Types 20 and 21 are variants of type 2: they store gameType 2 but still reach the type 2
    /// branch below, and 21 gets a few extra changes there.
    /// </summary>
    public static RuleSet Get(int type)
    {
        RuleSet ruleSet = new RuleSet();

        if (type == 20 || type == 21)
        {
            ruleSet.gameType = 2;
        }
        else
        {
            ruleSet.gameType = type;
        }

        // Baseline values that every type starts from; the branches below overwrite only what
        // differs, so any field a branch does not name keeps this value (type 1, for example,
        // keeps nDealCards 5).
        ruleSet.playUntilOneLoser = false;
        ruleSet.score = 100;
        ruleSet.rounds = 3;
        ruleSet.nPlayers = 4;
        ruleSet.deckSise = 2;
        ruleSet.isJokers = false;
        ruleSet.nDealCards = 5;
        ruleSet.firstCard = 0;
        ruleSet.reshuffleDeck = true;
        ruleSet.ifNoMove = 0;
        ruleSet.specialCards = new List<SpecialCard>();
        ruleSet.doubleIfLastCardTrump = false;
        ruleSet.zeroingScore = false;
        ruleSet.scoreCards = new List<SpecialCard>();

        ruleSet.stackSkip = false;
        ruleSet.stackDraw = false;
        ruleSet.coverReturningTurn = false;

        ruleSet.oneTurnSameRank = false;
        ruleSet.oneTurnMarriage = false;
        ruleSet.denyReorder = false;
        ruleSet.colorJokers = false;
        ruleSet.lastTrumpsDiscardTogether = false;

        // Baseline card costs; only the type 2 family and the final fallback branch change them,
        // and both set costA to 11.
        ruleSet.costJoker = 10;
        ruleSet.costA = 1;
        ruleSet.costK = 10;
        ruleSet.costQ = 10;
        ruleSet.costJ = 10;

        if (type == 1)
        {
            // Type 1 keeps the baseline deckSise 2 and nDealCards 5, but turns off reshuffleDeck,
            // sets ifNoMove to 1 and enables stackDraw.
            ruleSet.score = 200;
            ruleSet.rounds = 3;
            ruleSet.reshuffleDeck = false;
            ruleSet.ifNoMove = 1;
            ruleSet.specialCards.Add(new SpecialCard(Key.trump, "8X"));
            ruleSet.specialCards.Add(new SpecialCard(Key.drawAndPassNext, "2X", 2));
            ruleSet.specialCards.Add(new SpecialCard(Key.skipNext, "JX"));
            ruleSet.specialCards.Add(new SpecialCard(Key.reverse, "9X"));
            ruleSet.stackDraw = true;
            ruleSet.scoreCards.Add(new SpecialCard(Key.scoreCard, "8X", 50));
            ruleSet.doubleIfLastCardTrump = true;
        }
        else if (type == 2 || type == 20 || type == 21)
        {
            // Types 2, 20 and 21 share this setup. Type 21 differs in two ways: it sets
            // coverReturningTurn, and it uses scoreIfRemainCards instead of scoreIfRemainCard for
            // its "QX" and "QS" score entries.
            ruleSet.score = 102;
            ruleSet.deckSise = 1;
            ruleSet.nDealCards = 6;
            ruleSet.firstCard = 1;
            if (type == 21)
            {
                ruleSet.coverReturningTurn = true;
            }
            ruleSet.specialCards.Add(new SpecialCard(Key.trump, "QX"));
            ruleSet.specialCards.Add(new SpecialCard(Key.drawAndPassNext, "7X", 2));
            ruleSet.specialCards.Add(new SpecialCard(Key.drawAndPassNext, "KS", 5));
            ruleSet.specialCards.Add(new SpecialCard(Key.skipNext, "AX"));
            ruleSet.specialCards.Add(new SpecialCard(Key.mustBeCovered, "6X"));
            ruleSet.costA = 11;
            ruleSet.costK = 4;
            ruleSet.costQ = 3;
            ruleSet.costJ = 2;
            ruleSet.zeroingScore = true;
            ruleSet.scoreCards.Add(new SpecialCard(Key.scoreCard, "9X", 9));
            ruleSet.scoreCards.Add(new SpecialCard(Key.subtractIfLastCard, "QX", 20));
            ruleSet.scoreCards.Add(new SpecialCard(Key.subtractIfLastCard, "QS", 40));
            
            if (type == 21)
            {
                ruleSet.scoreCards.Add(new SpecialCard(Key.scoreIfRemainCards, "QX", 20));
                ruleSet.scoreCards.Add(new SpecialCard(Key.scoreIfRemainCards, "QS", 40));
            }
            else
            {
                ruleSet.scoreCards.Add(new SpecialCard(Key.scoreIfRemainCard, "QX", 20));
                ruleSet.scoreCards.Add(new SpecialCard(Key.scoreIfRemainCard, "QS", 40));
            }
        }
        else if (UnityEngine.Application.systemLanguage == UnityEngine.SystemLanguage.Czech)
        {
            // Reached only for types other than 1, 2, 20 and 21 when the system language is Czech,
            // so the same type number can give different rules on different devices.
            ruleSet.specialCards.Add(new SpecialCard(Key.trump, "QX"));
            ruleSet.specialCards.Add(new SpecialCard(Key.drawAndPassNext, "7X", 2));
            ruleSet.specialCards.Add(new SpecialCard(Key.drawAndPassNext, "KS", 4));
            ruleSet.specialCards.Add(new SpecialCard(Key.skipNext, "AX"));
            ruleSet.stackSkip = true;
            ruleSet.stackDraw = true;
        }
        else
        {
            // Fallback for every other type and language; it differs from the Czech branch in card
            // costs, denyReorder and its special cards, and it leaves stackDraw off.
            ruleSet.costA = 11;
            ruleSet.costJ = 20;
            ruleSet.stackSkip = true;
            ruleSet.denyReorder = true;
            ruleSet.specialCards.Add(new SpecialCard(Key.trump, "JX"));
            ruleSet.specialCards.Add(new SpecialCard(Key.drawAndPassNext, "7X", 2));
            ruleSet.specialCards.Add(new SpecialCard(Key.skipNext, "8X"));
        }

        return ruleSet;
    }
}
