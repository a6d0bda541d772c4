/*
 * Static helpers: bool preferences stored as 1/0 ints, 0–255 colour channels scaled to Unity's
 * 0–1, rank comparison by position in Const.RANKS, and card indexes turned into display text.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tools
{
    public static bool GetBoolPlayerPref(string key)
    {
        // A missing key (0), or any stored value other than 1, reads as false.
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static void SetBoolPlayerPref(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static Color ConvertColor(int r, int g, int b, int a)
    {
        // Example: 255 gives 1f and 128 gives about 0.502f.
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    /// <summary>
    /// True when other ranks above rank; Const.RANKS runs from highest to lowest.
    /// </summary>
    public static bool IsRankHigher(string rank, string other)
    {
        return System.Array.IndexOf(Const.RANKS, other) < System.Array.IndexOf(Const.RANKS, rank);
    }

    /// <summary>
    /// "QX" gives "Q", "TH" gives "10♥": X stands for any suit.
    /// </summary>
    public static string CardIndexToText(string index)
    {
        // The last character is the suit and the rest is the rank; an empty index throws.
        string rank = index.Substring(0, index.Length - 1);
        string suit = index.Substring(index.Length - 1);
        if (rank == "T")
        {
            rank = "10";
        }
        int i = System.Array.IndexOf(Const.SUITS, suit);
        // A suit letter not in Const.SUITS, such as X, adds no symbol; otherwise its position
        // picks the symbol, so both lists must keep the same suit order.
        return rank + (i < 0 ? string.Empty : "♠♣♦♥".Substring(i, 1));
    }

    public static string ReplaceKeyByCard(List<SpecialCard> specialCards, string rule1, string rule2)
    {
        foreach (SpecialCard specialCard in specialCards)
        {
            if (specialCard.rule == rule1 || specialCard.rule == rule2)
            {
                // The first card whose rule matches either name wins; with no match the result is
                // empty.
                return CardIndexToText(specialCard.card);
            }
        }
        return string.Empty;
    }
}
