/*
 * Nested MessageBase classes give the body of each server answer, sent under the short type
 * constant of the same name. The answers without a class of their own can use Empty, because the
 * type alone says what happened; TableList carries its rules as a JSON string.
 */
using UnityEngine.Networking;

/// <summary>
/// Answers from the server. Types: TableList 100, TableState 101, WaitingOpponents 102,
/// WrongVersion 103, JoinError 104, DisconnectByTimeout 105.
/// </summary>
public class ServerMessage
{
    public const short TABLE_LIST = 100, TABLE_STATE = 101, WAITING_OPPONENTS = 102, WRONG_VERSION = 103, JOIN_ERROR = 104, DISCONNECT_BY_TIMEOUT = 105;

    public class TableList : MessageBase
    {
        public int tableId;
        public string tableName;
        public string ruleSet;
        public int nCurrentPlayers;
        public string password;
        public bool isDefault;
    }

    public class TableState : MessageBase
    {
        public int tableId;
        public bool isClosed;
        public int nActivePlayers;
    }

    public class WaitingOpponents : MessageBase
    {
        public int nActivePlayers;
        public int nPlayers;
    }

    public class Empty : MessageBase
    {
    }
}
