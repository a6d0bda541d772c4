/*
 * Nested MessageBase classes give the body of each client request, and each short constant gives
 * the network type it is sent under, matched by name (OpenLobby with OPEN_LOBBY). StartCustomGame
 * has no fields, so its type alone carries the request.
 */
using UnityEngine.Networking;

/// <summary>
/// Requests to the server. Types: OpenLobby 200, JoinTable 201, CreateTable 202, LeaveTable 203,
/// StartCustomGame 204.
/// </summary>
public class ClientMessage
{
    public const short OPEN_LOBBY = 200, JOIN_TABLE = 201, CREATE_TABLE = 202, LEAVE_TABLE = 203, START_CUSTOM_GAME = 204;

    public class OpenLobby : MessageBase
    {
        public float clientVersion;
        public int gameType;
    }

    public class JoinTable : MessageBase
    {
        public int tableId;
    }

    public class CreateTable : MessageBase
    {
        public string tableName;
        public string password;
        public string ruleSet;
    }

    public class LeaveTable : MessageBase
    {
        public bool isLeave;
    }

    public class StartCustomGame : MessageBase
    {
    }
}
