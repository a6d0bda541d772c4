/*
 * Lays out the cards of the current attack in one or two rows by moving each card's anchor, and
 * hands cards on to another pile with their anchors reset to the center. Add appends a card,
 * reparents it under this pile and reflows the whole pile through RefreshPosition, which picks row
 * and column from the card count and the screen orientation.
 */
using UnityEngine;

public class AtackPile : CardSetControl
{
    Vector3 rotation = new Vector3(0, 0f, 0);
    public override void Add(CardControl cardControl, bool isSet)
    {
        cardControl.gameObject.SetActive(true);
        cardControls.Add(cardControl);
        cardControl.transform.SetParent(this.transform);
        // Moving the pile last among its siblings draws it above the other piles.
        this.transform.SetAsLastSibling();
        RefreshPosition(isSet);
    }

    public override void Move(CardControl cardControl, CardSetControl targetPile)
    {
        if (cardControl != null)
        {
            cardControl.gameObject.SetActive(true);            
            
            // The row anchors set by RefreshPosition are reset to the center, so the offsets the
            // target pile assigns are measured from the parent's center.
            cardControl.rectTranform.anchorMin = new Vector2(0.5f, 0.5f);
            cardControl.rectTranform.anchorMax = new Vector2(0.5f, 0.5f);
            cardControl.rectTranform.pivot = new Vector2(0.5f, 0.5f);
            
            cardControls.Remove(cardControl);
            targetPile.Add(cardControl, false);
        }
    }

    public void RefreshPosition(bool isSet)
    {
        int n = cardControls.Count;

        int m;
        // m is the top-row count: landscape keeps one row, while portrait puts up to 3 cards on
        // top, 3 for 4 to 6 cards, and otherwise half rounded up, so 7 cards give 4 above and 3
        // below.
        if (GameManager.instance.isLandscapeOrientation || n <= 3)
        {
            m = n;
        }
        else if (n <= 6)
        {
            m = 3;
        }
        else
        {
            m = Mathf.CeilToInt((float)n / 2);
        }

        float step;
        if (GameManager.instance.isLandscapeOrientation)
        {
            step = 0.167f;
        }
        else
        {
            step = 0.333f;
        }

        Vector3 offset = new Vector3(0, 0, 0);

        float x = 0f;
        for (var i = 0; i < m; i++)
        {
            cardControls[i].rectTranform.anchorMin = new Vector2(x, 0.75f);
            cardControls[i].rectTranform.anchorMax = new Vector2(x, 0.75f);
            cardControls[i].rectTranform.pivot = new Vector2(0f, 0.5f);
            cardControls[i].SetPosition(isSet, offset, Quaternion.Euler(0, 0, 0), true);
            x += step;
        }

        x = 0f;
        for (var i = m; i < n; i++)
        {
            cardControls[i].rectTranform.anchorMin = new Vector2(x, 0.25f);
            cardControls[i].rectTranform.anchorMax = new Vector2(x, 0.25f);
            cardControls[i].rectTranform.pivot = new Vector2(0f, 0.5f);
            cardControls[i].SetPosition(isSet, offset, Quaternion.Euler(0, 0, 0), true);
            x += step;
        }
    }
}
