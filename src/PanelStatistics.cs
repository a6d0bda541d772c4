/*
 * Shows win and game counts per row from PlayerPrefs. Row i in each array reads keys ending in i +
 * 2, so row 0 reads "statSingleWins2", and missing keys are created as 0 first.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelStatistics : PanelControl
{
    public GameObject[] singleStats;
    public GameObject[] multiStats;

    public override void Activate()
    {
        base.Activate();

        ShowStat(singleStats, "Single");
        ShowStat(multiStats, "Multi");
    }

    private void ShowStat(GameObject[] stats, string type)
    {
        for (int i = 0; i < stats.Length; i++)
        {
            string prefWins = "stat" + type + "Wins" + (i + 2);
            string prefGames = "stat" + type + "Games" + (i + 2);

            if (!PlayerPrefs.HasKey(prefWins))
            {
                PlayerPrefs.SetInt(prefWins, 0);
            }

            if (!PlayerPrefs.HasKey(prefGames))
            {
                PlayerPrefs.SetInt(prefGames, 0);
            }

            int wins = PlayerPrefs.GetInt(prefWins);
            int games = PlayerPrefs.GetInt(prefGames);

            // Each row needs at least four Text children; index 0 is left as is, and indexes 1 to
            // 3 get wins, games and win rate.
            Text[] statTexts = stats[i].GetComponentsInChildren<Text>();

            statTexts[1].text = wins.ToString();
            statTexts[2].text = games.ToString();

            if (games != 0)
            {
                // Integer percentage, rounded down: 3 wins in 7 games gives 300 / 7 = 42 %.
                statTexts[3].text = (100 * wins / games) + " %";
            }
            else
            {
                statTexts[3].text = "-";
            }
        }
    }

    public void Reset()
    {
        // Clears key suffixes 2 to 4, which match rows 0 to 2; any row after the third in either
        // array keeps its counts.
        for (int i = 2; i < 5; i++)
        {
            PlayerPrefs.SetInt("statSingleWins" + i, 0);
            PlayerPrefs.SetInt("statSingleGames" + i, 0);

            PlayerPrefs.SetInt("statMultiWins" + i, 0);
            PlayerPrefs.SetInt("statMultiGames" + i, 0);
        }

        ShowStat(singleStats, "Single");
        ShowStat(multiStats, "Multi");
    }
}
