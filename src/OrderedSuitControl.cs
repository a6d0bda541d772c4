/*
 * Shows one suit icon from a code of C, D, H or S. Any other code keeps the previous override
 * sprite but still shows the message.
 */
using UnityEngine;
using UnityEngine.UI;

public class OrderedSuitControl : MessageControl
{
    public Sprite clubs;
    public Sprite diamonds;
    public Sprite hearts;
    public Sprite spades;

    Image image;

    void Start()
    {
        image = transform.GetChild(0).GetChild(0).GetComponent<Image>();
    }

    public void ShowSuit(string suit)
    {
        if (suit == "C")
        {
            image.overrideSprite = clubs;
        }
        else if (suit == "D")
        {
            image.overrideSprite = diamonds;
        }
        else if (suit == "H")
        {
            image.overrideSprite = hearts;
        }
        else if (suit == "S")
        {
            image.overrideSprite = spades;
        }

        Show();
    }
}
