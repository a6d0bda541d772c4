/// <summary>
/// A seat's pile. Every seat but the human's (PLAYER_ID_START_NUMBER) is played by a Bot.
/// </summary>
[System.Serializable]
public class Player : Pile
{
    public string nickname;
    public bool isGameOver;
    [System.NonSerialized]
    public Bot bot;

    public Player(int _id, string _nickname, ITable _table)
    {
        SetPile(_id, _table);
        nickname = _nickname;
    }

    public void SetBot(SingleTable table)
    {
        if (id != Const.PLAYER_ID_START_NUMBER)
        {
            bot = new Bot(table, this);
        }
    }
}
