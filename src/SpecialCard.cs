/// <summary>
/// A rule tied to a card index ("8X": any eight); parameter is Const.NEGATIVE_INT when not given.
/// </summary>
[System.Serializable]
public class SpecialCard
{
    public string rule;
    public string card;
    public int parameter;

    public SpecialCard(string _rule, string _card) : this(_rule, _card, Const.NEGATIVE_INT)
    {
    }

    public SpecialCard(string _rule, string _card, int _parameter)
    {
        rule = _rule;
        card = _card;
        parameter = _parameter;
    }
}
