/*
 * Drives the game scene against an in-process Server to check the multiplayer lobby: listing
 * tables, creating, joining and leaving them, and the connection errors. Serve starts the server
 * on a port it picks and publishes that port through GAME_SERVER_PORT, which the scene uses when
 * the player presses btnMultiplayer. Dispose stops the server and clears the variable after each
 * test. A bare NetworkClient from Second acts as the other player, and every message it receives
 * of the registered types lands in the shared got list, which Listed searches. Helpers read lobby
 * rows and cells straight from the scene's UI objects, and Until pumps engine frames while the
 * server answers.
 */
using System;
using System.Collections.Generic;
using GameServer;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using static TestScene;

[Collection("engine")]
public class LobbyTests : IDisposable
{
    /// <summary>
    /// Set by Serve; a test that calls Serve again replaces it, so Dispose stops only the latest
    /// server.
    /// </summary>
    Server server;
    int port;
    /// <summary>
    /// Every message the second client receives, in arrival order; shared by Second, Listed and the
    /// assertions.
    /// </summary>
    readonly List<NetworkMessage> got = new List<NetworkMessage>();

    void Serve(float minVersion = 0, float timeout = 30)
    {
        server = new Server(minVersion, timeout);
        // Port 0 lets Start pick the port and return it; the value goes into GAME_SERVER_PORT so
        // the scene and Second connect to this server.
        port = server.Start(0);
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port.ToString());
    }

    public void Dispose()
    {
        // Clearing the variable keeps a later test from reaching a stopped server.
        server?.Stop();
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", null);
    }

    static string Loc(string key) => LocalizationManager.instance.GetLocalizedValue(key);
    static PanelLobby Lobby => GameManager.instance.lobbyPanel;
    static string Waiting => GameManager.instance.waitingPanel.text.text;
    static ListedTableControl Row(string name) => Lobby.tables.Find(t => t.tableName == name);
    /// <summary>
    /// Cell i of a lobby row is the Text under the row's first child: 0 is the table name, 1 is
    /// players over seats such as "0/4", and 2 is the count of rule differences from the default.
    /// </summary>
    static string Cell(ListedTableControl row, int i) => row.transform.GetChild(0).GetChild(i).GetComponent<Text>().text;
    static void Click(ListedTableControl row)
    {
        // Runs one 0.05 s frame before the click; the row's button is addressed by the name
        // "Table" plus its tableId.
        EngineLoop.Frame(0.05f);
        TestScene.Cmd("click Table" + row.tableId);
    }

    // The scene with a good name, in the lobby once the list has come.
    void OpenLobby(int nTables)
    {
        TestScene.Start();
        PlayerPrefs.SetString(Key.playerName, "Tester");
        TestScene.Cmd("click btnMultiplayer");
        // Returns once the lobby shows exactly nTables rows; with nTables 0 it returns at the
        // first check.
        Until(() => Lobby.tables.Count == nTables);
    }

    // A second player: a bare client in the lobby of game type 0.
    NetworkClient Second()
    {
        NetworkClient b = new NetworkClient();
        // Handlers cover types 100, 101, 102, 104 and 105; below, 100 is read as a TableList, 101
        // as a TableState and 102 as WaitingOpponents.
        foreach (short t in new short[] { 100, 101, 102, 104, 105 })
            b.RegisterHandler(t, m => got.Add(m));
        b.Connect("127.0.0.1", port);
        Until(() => b.isConnected);
        // Type 200 opens the lobby with client version 1, so the server lists its tables to this
        // client.
        b.Send(200, new ClientMessage.OpenLobby { clientVersion = 1 });
        // Waits for at least as many messages as the scene lists rows, which assumes both lobbies
        // see the same tables.
        Until(() => got.Count >= Lobby.tables.Count);
        return b;
    }

    /// <summary>
    /// FindLast gives the newest listing of the table, so a later update wins; the result is null
    /// when none has come.
    /// </summary>
    ServerMessage.TableList Listed(string name) =>
        got.FindLast(m => m.msgType == 100 && m.ReadMessage<ServerMessage.TableList>().tableName == name)?.ReadMessage<ServerMessage.TableList>();

    /// <summary>
    /// Starts from the default rules of game type 0 and applies one change, so a table differs from
    /// the default only where the test says.
    /// </summary>
    static RuleSet Rules(Action<RuleSet> change)
    {
        RuleSet r = DefaultRules.Get(0);
        change(r);
        return r;
    }

    [Fact]
    public void LobbyListsTablesWithTheirRuleDifferences()
    {
        Serve();
        // Adds three tables besides the default: a password-protected one, one with three changed
        // rules, and one built from JSON that sets seven fields.
        server.AddTable("Private", "pw", DefaultRules.Get(0));
        server.AddTable("Three", "", Rules(r => { r.nPlayers = 2; r.stackSkip = false; r.specialCards.RemoveAt(0); }));
        server.AddTables("{\"tables\":[{\"tableName\":\"Odd\",\"password\":\"\",\"ruleSet\":{\"nPlayers\":2,\"isJokers\":true,\"zeroingScore\":true,\"oneTurnSameRank\":true,\"oneTurnMarriage\":true,\"colorJokers\":true,\"playUntilOneLoser\":true}}]}");
        TestScene.Start();
        PlayerPrefs.SetString(Key.playerName, "Tester");
        TestScene.Cmd("click btnMultiplayer");
        // Read right after the click, before any frame has run, the waiting panel shows the
        // connecting message.
        Assert.StartsWith(Loc("lbw_connectserver"), Waiting);
        Until(() => Lobby.tables.Count == 4);
        Assert.False(GameManager.instance.waitingPanel.isActive());

        ListedTableControl def = Lobby.tables.Find(t => t.isDefault);
        Assert.Equal(Loc("lb_default"), Cell(def, 0));
        Assert.Equal("0/4", Cell(def, 1));
        Assert.Equal("0", Cell(def, 2));
        // For Three, 0 of its 2 seats are taken and there are 3 differences, one each for
        // nPlayers, stackSkip and the removed special card.
        Assert.Equal("0/2", Cell(Row("Three"), 1));
        Assert.Equal("3", Cell(Row("Three"), 2));
        // The comparison text names each differing rule with the table's value in yellow.
        Assert.Contains(Loc("r_nplayers") + ": <color=yellow>2</color>", Row("Three").compareText);
        Assert.True(Row("Three").gameObject.activeSelf);
        // Odd stays hidden while Three is shown, and its difference count passes 20 although the
        // JSON sets only seven fields, so more rules differ than the JSON names.
        Assert.False(Row("Odd").gameObject.activeSelf);
        Assert.True(int.Parse(Cell(Row("Odd"), 2)) > 20);

        ListedTableControl priv = Row("Private");
        // Password tables stay hidden until LobbyShowPrivate is clicked; once shown, the fourth
        // cell's CanvasGroup is fully opaque.
        Assert.False(priv.gameObject.activeSelf);
        TestScene.Cmd("click LobbyShowPrivate");
        Assert.True(priv.gameObject.activeSelf);
        Assert.Equal(1f, priv.transform.GetChild(0).GetChild(3).GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void CreateWaitStartAndTimeout()
    {
        // A 0.5 s timeout lets a started game end on gbf_disconnectbytimeout within the test,
        // since the second client sends no moves.
        Serve(timeout: 0.5f);
        OpenLobby(1);
        NetworkClient b = Second();
        TestScene.Cmd("click LobbyCreate");
        // The name comes back with its first word replaced by four asterisks, both in the listing
        // sent to the second client and in the lobby row, while the password is kept as typed.
        TestScene.Cmd("type CreateTableName Shit table");
        TestScene.Cmd("type CreateTablePassword pw");
        TestScene.Cmd("click CreateTableCreate");
        // The creator waits with 1 of 4 seats taken.
        Until(() => Waiting.StartsWith(Loc("lbw_waitforopponents") + "\n1/4"));
        Until(() => Listed("**** table") != null);
        Assert.Equal("pw", Listed("**** table").password);
        Assert.NotNull(Row("**** table"));

        // Type 201 joins by the tableId taken from the second client's own listing.
        b.Send(201, new ClientMessage.JoinTable { tableId = Listed("**** table").tableId });
        // With two players the creator sees btnStart, and the second client gets a
        // WaitingOpponents message counting 2.
        Until(() => Waiting.Contains("2/4") && GameManager.instance.waitingPanel.btnStart.gameObject.activeSelf);
        Until(() => got.Exists(m => m.msgType == 102 && m.ReadMessage<ServerMessage.WaitingOpponents>().nActivePlayers == 2));

        TestScene.Cmd("click WaitingStart");
        MessageEndGame end = GameManager.instance.msgEndGame;
        Until(() => end.isActive);
        Assert.Equal(Loc("gbf_disconnectbytimeout"), end.text.text);
        // After a timeout there is no Next button, and leaving through btnEndMenu returns to the
        // lobby with the created table gone, leaving one row.
        Assert.False(end.btnNext.gameObject.activeSelf);
        TestScene.Cmd("click btnEndMenu");
        Until(() => Lobby.isActive() && !GameManager.instance.waitingPanel.isActive() && Lobby.tables.Count == 1);

        // At the default table Next takes the player back to it.
        Click(Lobby.tables.Find(t => t.isDefault));
        TestScene.Cmd("click JoinTableJoin");
        Until(() => Waiting.Contains("1/4"));
        b.Send(201, new ClientMessage.JoinTable { tableId = Lobby.tables.Find(t => t.isDefault).tableId });
        Until(() => Waiting.Contains("2/4"));
        // Here the scene player has no Start button, so the second client starts the game with
        // type 204; this ending does offer Next.
        Assert.False(GameManager.instance.waitingPanel.btnStart.gameObject.activeSelf);
        b.Send(204, new ClientMessage.StartCustomGame());
        Until(() => end.isActive && end.btnNext.gameObject.activeSelf);
        TestScene.Cmd("click btnNext");
        Until(() => Lobby.isActive() && Waiting.Contains("1/4"));
    }

    [Fact]
    public void JoinPrivateFullAndVanishedTables()
    {
        Serve();
        // costA = 5 gives the private table a difference that the join panel's comparison reports
        // under r_scorea.
        server.AddTable("Private", "pw", Rules(r => r.costA = 5));
        server.AddTable("Solo", "", Rules(r => r.nPlayers = 1));
        OpenLobby(3);
        NetworkClient b = Second();
        // Solo has one seat, so the second client fills it and the scene's row reads 1/1.
        b.Send(201, new ClientMessage.JoinTable { tableId = Listed("Solo").tableId });
        Until(() => Cell(Row("Solo"), 1) == "1/1");

        TestScene.Cmd("click LobbyShowPrivate");
        Click(Row("Private"));
        PanelJoinTable join = GameManager.instance.joinTablePanel;
        Assert.Equal("Private", join.tableName.text);
        Assert.Equal(Row("Private").compareText, join.compareText.text);
        Assert.Contains(Loc("r_scorea"), join.compareText.text);
        Assert.True(join.password.gameObject.activeSelf);
        // A wrong password leaves the join panel open without opening the waiting panel; this is
        // checked at once, with no frames run.
        TestScene.Cmd("type JoinTablePassword nope");
        TestScene.Cmd("click JoinTableJoin");
        Assert.True(join.isActive() && !GameManager.instance.waitingPanel.isActive());
        TestScene.Cmd("type JoinTablePassword pw");
        TestScene.Cmd("click JoinTableJoin");
        Until(() => Waiting.Contains("1/4"));
        TestScene.Cmd("click WaitingCancel");

        // The password field is shown only for protected tables; joining the full Solo table ends
        // on lbw_joinerror.
        Click(Row("Solo"));
        Assert.False(join.password.gameObject.activeSelf);
        TestScene.Cmd("click JoinTableJoin");
        Until(() => Waiting == Loc("lbw_joinerror"));
        TestScene.Cmd("click WaitingCancel");

        // Type 202 creates a table from rules sent as JSON; the scene opens its join panel, then
        // the creator leaves with 203 and the row disappears, so joining fails the same way.
        b.Send(202, new ClientMessage.CreateTable { tableName = "Gone", password = "", ruleSet = JsonUtility.ToJson(DefaultRules.Get(0)) });
        Until(() => Row("Gone") != null);
        Click(Row("Gone"));
        b.Send(203, new ClientMessage.LeaveTable());
        Until(() => Row("Gone") == null);
        TestScene.Cmd("click JoinTableJoin");
        Until(() => Waiting == Loc("lbw_joinerror"));
    }

    [Fact]
    public void LeaveCloseAndConnectionErrors()
    {
        Serve();
        OpenLobby(1);
        NetworkClient b = Second();
        // The default table is the only row.
        ListedTableControl def = Lobby.tables[0];
        Click(def);
        TestScene.Cmd("click JoinTableJoin");
        Until(() => Waiting.Contains("1/4") && Cell(def, 1) == "1/4");
        TestScene.Cmd("click WaitingCancel");
        // Cancelling leaves the table: the scene's row and the second client's newest TableState
        // (type 101) both drop to 0 players.
        Until(() => Cell(def, 1) == "0/4" && got.FindLast(m => m.msgType == 101).ReadMessage<ServerMessage.TableState>().nActivePlayers == 0);
        Assert.False(GameManager.instance.waitingPanel.isActive());

        // LobbyClose leaves multiplayer mode and hides the lobby.
        TestScene.Cmd("click LobbyClose");
        Assert.False(GameManager.instance.isMultiplayer());
        Assert.False(Lobby.isActive());

        TestScene.Cmd("click btnMultiplayer");
        Until(() => GameManager.instance.isMultiplayer() && Lobby.tables.Count == 1);
        // Stopping the server while in the lobby gives lbw_connectionloss; a new attempt
        // afterwards, to the same closed port, gives lbw_connectionfailed.
        server.Stop();
        Until(() => Waiting == Loc("lbw_connectionloss"));
        TestScene.Cmd("click WaitingCancel");
        Assert.False(Lobby.isActive());
        TestScene.Cmd("click btnMultiplayer");
        Until(() => Waiting == Loc("lbw_connectionfailed"));

        // A minimum of 1.1 is above the scene's version 1.0 shown in the main menu, so the lobby
        // opens with no rows and shows lbw_wrongversion without entering multiplayer.
        Serve(minVersion: 1.1f);
        OpenLobby(0);
        Until(() => Waiting == Loc("lbw_wrongversion"));
        Assert.False(GameManager.instance.isMultiplayer());
    }
}
