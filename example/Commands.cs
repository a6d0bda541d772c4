/*
 * Turns one typed line into a simulated touch, key press or query on the running game, and returns
 * the text to print or an empty string. Run picks the command by its first word. Click, drag and
 * type find their target through FindCard or GameObject.Find, fire its handler, then call Settle
 * so that EngineLoop runs before the next line is read. Show walks the active panels and the board
 * and builds a plain-text picture from Describe and ShowTable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The typed commands of the start: what a player's touches and the back key would do.
public static class Commands
{
    /// <summary>
    /// At most three parts are split off, so the text of a type command keeps its inner spaces:
    /// "type inputName Ann Lee" gives [type, inputName, Ann Lee]. A command missing its argument
    /// fails its guard and falls through to the usage message.
    /// </summary>
    public static string Run(string line)
    {
        string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
        {
            // A blank line yields nothing, and Main prints nothing for an empty result.
            return "";
        }
        switch (w[0])
        {
            case "click" when w.Length > 1: return Click(w[1]);
            case "drag" when w.Length > 1: return Drag(w[1]);
            case "type" when w.Length > 1: return Type(w[1], w.Length > 2 ? w[2] : "");
            case "key" when w.Length > 1 && w[1] == "escape":
                Input.SetKeyDown(KeyCode.Escape);
                return Settle();
            // Seconds are parsed with the invariant culture, so "0.5" works under any locale; an
            // unparsable value falls through to the usage message.
            case "wait" when w.Length > 1 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s):
                EngineLoop.Run(s);
                return "";
            case "show": return Show();
            case "quit":
                Application.Quit();
                return "";
        }
        return "unknown command: " + line.Trim() + " (click NAME, drag CARD, type NAME TEXT, key escape, wait SECONDS, show, quit)";
    }

    // A few frames, so that the result can be seen.
    static string Settle()
    {
        EngineLoop.Run(0.5f);
        return "";
    }

    /// <summary>
    /// Returns the first active card whose index equals the given text, or null; a table whose card
    /// array is still null is treated as empty.
    /// </summary>
    static CardControl FindCard(string index)
    {
        Table table = GameManager.instance.Table();
        foreach (CardControl c in table.cardControlArray ?? new CardControl[0])
        {
            if (c != null && c.card.index == index && c.gameObject.activeInHierarchy)
            {
                return c;
            }
        }
        return null;
    }

    static string Click(string name)
    {
        CardControl card = FindCard(name);
        // A card with that index wins over a scene object of the same name; GameObject.Find
        // returns only active objects, so hidden widgets are reported as nothing to click.
        GameObject go = card != null ? card.gameObject : GameObject.Find(name);
        IPointerClickHandler h = go == null ? null : go.GetComponent<IPointerClickHandler>();
        if (h == null)
        {
            return "nothing to click named " + name;
        }
        // A non-interactable Selectable is reported instead of clicked, so a disabled button never
        // receives the event.
        if (h is Selectable s && !s.IsInteractable())
        {
            return name + " is disabled";
        }
        h.OnPointerClick(new PointerEventData());
        return Settle();
    }

    // Drags the card up from its place in the hand onto the table and drops it.
    static string Drag(string index)
    {
        CardControl card = FindCard(index);
        if (card == null)
        {
            return "no card " + index;
        }
        PointerEventData e = new PointerEventData();
        // The drag starts at the card's own position and ends 400 units higher; the half-second
        // run between drag and drop gives the card frames to follow the pointer.
        e.position = e.pressPosition = card.transform.position;
        ((IBeginDragHandler)card).OnBeginDrag(e);
        e.position += new Vector2(0, 400);
        card.OnDrag(e);
        EngineLoop.Run(0.5f);
        card.OnEndDrag(e);
        return Settle();
    }

    static string Type(string name, string text)
    {
        GameObject go = GameObject.Find(name);
        InputField input = go == null ? null : go.GetComponent<InputField>();
        if (input == null)
        {
            return "no input field " + name;
        }
        input.text = text;
        return Settle();
    }

    static string Show()
    {
        StringBuilder sb = new StringBuilder();
        GameManager gm = GameManager.instance;
        // Each active panel gets a heading and its described contents; the exit confirmation is
        // not a PanelControl, so it is checked on its own.
        foreach (PanelControl p in UnityEngine.Object.FindObjectsOfType<PanelControl>())
        {
            if (p.isActive())
            {
                sb.AppendLine("== " + p.name);
                Describe(sb, p.panel.transform);
            }
        }
        if (gm.exitConfirmationPanel.activeInHierarchy)
        {
            sb.AppendLine("== " + gm.exitConfirmationPanel.name);
            Describe(sb, gm.exitConfirmationPanel.transform);
        }
        if (gm.gameBoardPanel.isActive() && gm.Table().cardControlArray != null)
        {
            ShowTable(sb, gm.Table());
        }
        return sb.ToString().TrimEnd();
    }

    // What an object and its children show; other panels and the hands are shown on their own.
    static void Describe(StringBuilder sb, Transform t)
    {
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        if (!t.gameObject.activeSelf || (group != null && group.alpha == 0))
        {
            return;
        }
        Text text = t.GetComponent<Text>();
        Button button = t.GetComponent<Button>();
        Toggle toggle = t.GetComponent<Toggle>();
        InputField input = t.GetComponent<InputField>();
        Dropdown dropdown = t.GetComponent<Dropdown>();
        // A button prints as one line with every text beneath it joined by " | ", and its label
        // children are not visited again.
        if (button != null)
        {
            List<string> labels = new List<string>();
            foreach (Text label in t.GetComponentsInChildren<Text>())
            {
                labels.Add(label.text);
            }
            sb.AppendLine("[" + t.name + "] " + string.Join(" | ", labels) + (button.IsInteractable() ? "" : " (disabled)"));
            return;
        }
        if (input != null)
        {
            sb.AppendLine(t.name + ": \"" + input.text + "\"");
            return;
        }
        if (dropdown != null)
        {
            // Shows the selected option's text, or nothing when the value lies past the end of the
            // options.
            sb.AppendLine(t.name + ": " + (dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : ""));
            return;
        }
        if (toggle != null)
        {
            // Unlike buttons, a toggle goes on after its mark, so its own text and children, such
            // as its label, are still described.
            sb.Append(toggle.isOn ? "[x] " : "[ ] ").AppendLine(t.name);
        }
        if (text != null && text.text != "")
        {
            sb.AppendLine(text.text);
        }
        // A row of plain texts, such as a table's columns, goes on one line.
        List<string> row = new List<string>();
        foreach (Transform child in t)
        {
            Text cell = child.GetComponent<Text>();
            if (cell != null && child.childCount == 0 && child.gameObject.activeSelf)
            {
                row.Add(cell.text);
            }
        }
        // Only when there are at least two children and every one is an active leaf Text, as in a
        // statistics row of Players, Wins, Games and Percent, do the cells go on one line and the
        // recursion stop.
        if (row.Count > 1 && row.Count == t.childCount)
        {
            sb.AppendLine(string.Join(" | ", row));
            return;
        }
        foreach (Transform child in t)
        {
            // Panels are listed by Show's own loop and hands by ShowTable, so they are skipped
            // here to avoid printing them twice.
            if (child.GetComponent<PanelControl>() == null && child.GetComponent<Hand>() == null)
            {
                Describe(sb, child);
            }
        }
    }

    static string Cards(List<CardControl> cards)
    {
        List<string> s = new List<string>();
        foreach (CardControl c in cards)
        {
            s.Add(IsFaceUp(c) ? c.card.index : "??");
        }
        return string.Join(" ", s);
    }

    static bool IsFaceUp(CardControl c)
    {
        // A card counts as face up when the Image on its first child shows the card's face sprite;
        // otherwise Cards prints it as ??.
        return c.transform.GetChild(0).GetComponent<Image>().overrideSprite == c.faceSprite;
    }

    static void ShowTable(StringBuilder sb, Table table)
    {
        foreach (Hand hand in table.hands)
        {
            if (hand.player != null)
            {
                string bubble = hand.bubbleScore.activeSelf ? " (" + hand.textBubble.text + ")" : "";
                string role = hand == table.queue ? " attacker" : hand == table.defender ? " defender" : "";
                sb.AppendLine(hand.name + " " + hand.player.nickname + role + bubble + ": " + Cards(hand.cardControls));
            }
        }
        List<string> pairs = new List<string>();
        for (int i = 0; i < table.atackPile.cardControls.Count; i++)
        {
            // Attack card i is paired with defence card i when that exists: attacks a and b with
            // defence c print as "a/c b".
            pairs.Add(table.atackPile.cardControls[i].card.index + (i < table.defPile.cardControls.Count ? "/" + table.defPile.cardControls[i].card.index : ""));
        }
        sb.AppendLine("table: " + string.Join(" ", pairs));
        sb.AppendLine("trump: " + table.trump + " " + Cards(table.trumpPile.cardControls) + ", deck: " + table.playPile.cardControls.Count + ", state: " + table.state);
    }
}
