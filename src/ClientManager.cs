/*
 * Keeps one NetworkClient to the game server. ConnectToServer drops any previous client, shows
 * waiting message 4, registers a handler for each message type and connects. Answers are routed to
 * the lobby panel, the waiting panel or the board. The Send methods record whether this client
 * created or joined the table, which later decides whether the start button appears.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The connection to the game server: sends the lobby's requests and hands each answer to the
/// panel that shows it.
/// </summary>
public class ClientManager : MonoBehaviour
{
    public static ClientManager instance;
    public NetworkClient client;
    public bool isDefault;
    public string serverAddress;
    public int port;

    bool isCreator;

    void Awake()
    {
        instance = this;
    }

    public void ConnectToServer()
    {
        StopNetworkConnection();
        GameManager.instance.waitingPanel.Show(4, true);
        client = new NetworkClient();
        client.RegisterHandler(MsgType.Connect, OnConnected);
        // Disconnects and errors only show a waiting message; the client object is left as it is.
        client.RegisterHandler(MsgType.Disconnect, netMsg => Show(2));
        client.RegisterHandler(MsgType.Error, netMsg => Show(5));
        client.RegisterHandler(ServerMessage.TABLE_LIST, netMsg => GameManager.instance.lobbyPanel.AddListedTable(netMsg.ReadMessage<ServerMessage.TableList>()));
        client.RegisterHandler(ServerMessage.TABLE_STATE, netMsg => GameManager.instance.lobbyPanel.ChangeTable(netMsg.ReadMessage<ServerMessage.TableState>()));
        client.RegisterHandler(ServerMessage.WAITING_OPPONENTS, OnWaitingOpponents);
        client.RegisterHandler(ServerMessage.WRONG_VERSION, OnWrongVersion);
        client.RegisterHandler(ServerMessage.JOIN_ERROR, netMsg => Show(6));
        client.RegisterHandler(ServerMessage.DISCONNECT_BY_TIMEOUT, OnDisconnectByTimeout);
        client.Connect(serverAddress, port);
    }

    void Show(int msgId)
    {
        GameManager.instance.waitingPanel.Show(msgId, false);
    }

    void OnConnected(NetworkMessage netMsg)
    {
        // Once connected, the waiting message is cleared and the lobby opens.
        GameManager.instance.waitingPanel.Deactivate();
        GameManager.instance.lobbyPanel.LobbyOpened();
    }

    void OnWaitingOpponents(NetworkMessage netMsg)
    {
        ServerMessage.WaitingOpponents msg = netMsg.ReadMessage<ServerMessage.WaitingOpponents>();
        PanelWaiting waitingPanel = GameManager.instance.waitingPanel;
        waitingPanel.SetWaitingOpponents(msg.nActivePlayers, msg.nPlayers);
        waitingPanel.Activate();
        // Only the creator sees Start, and only with two or more active players: 1 of 4 hides it,
        // 2 of 4 shows it.
        waitingPanel.ShowStartButton(isCreator && msg.nActivePlayers >= 2);
    }

    void OnWrongVersion(NetworkMessage netMsg)
    {
        // A version mismatch ends the connection before message 3 is shown.
        StopNetworkConnection();
        Show(3);
    }

    void OnDisconnectByTimeout(NetworkMessage netMsg)
    {
        // The end message lies on the board, where the player sat.
        GameManager.instance.waitingPanel.Deactivate();
        GameManager.instance.gameBoardPanel.Open();
        GameManager.instance.msgEndGame.ShowDisconnectByTimeout();
    }

    public void SendJoinTable(int tableId, bool _isDefault)
    {
        isDefault = _isDefault;
        // Joining clears isCreator, so a player who joins never gets the start button.
        isCreator = false;
        client.Send(ClientMessage.JOIN_TABLE, new ClientMessage.JoinTable { tableId = tableId });
    }

    public void SendCreateTable(string name, string password)
    {
        isDefault = false;
        isCreator = true;
        // The rule set sent is the default rules for the saved game type, serialized to JSON.
        string ruleSet = JsonUtility.ToJson(DefaultRules.Get(PlayerPrefs.GetInt(Key.gameType)));
        client.Send(ClientMessage.CREATE_TABLE, new ClientMessage.CreateTable { tableName = name, password = password, ruleSet = ruleSet });
    }

    public void SendLeaveTable(bool isLeave)
    {
        client.Send(ClientMessage.LEAVE_TABLE, new ClientMessage.LeaveTable { isLeave = isLeave });
    }

    public void SendStartCustomGame()
    {
        client.Send(ClientMessage.START_CUSTOM_GAME, new ClientMessage.StartCustomGame());
    }

    /// <summary>
    /// Leaves the table being joined or waited at; without a connection the lobby closes.
    /// </summary>
    public void CancelWaiting()
    {
        if (client.isConnected)
        {
            SendLeaveTable(true);
        }
        else
        {
            StopNetworkConnection();
            GameManager.instance.lobbyPanel.Close();
        }
    }

    public void StopNetworkConnection()
    {
        // The null check lets this run before the first ConnectToServer.
        if (client != null)
        {
            client.Disconnect();
        }
    }
}
