/*
 * Shows a penalty note as free text or as a number with a plus sign, e.g. 3 shows "+3".
 */
using UnityEngine;
using UnityEngine.UI;

public class PenaltyControl : MessageControl
{
    Text text;

    void Start()
    {
        text = GetComponentInChildren<Text>();
    }

    public void ShowPenalty(string s)
    {
        text.text = s;
        Show();
    }

    public void ShowPenalty(int n)
    {
        text.text = "+" + n;
        Show();
    }
}
