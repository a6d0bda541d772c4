/// <summary>
/// PlayerPrefs keys for the chosen deck, card back and saved-round flag.
/// </summary>
public class Pref
{
    public static string
    back = "p_back",
    deck = "p_deck",
    isSave = "p_issave";
}
