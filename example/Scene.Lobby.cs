/*
 * Builds the lobby, create-table, join-table and waiting panels under the canvas, plus the network
 * client and the word filter, and stores the lobby, join and waiting panels on the GameManager. It
 * runs inside Scene.Build while the root is still inactive, so every field here is set before
 * these components wake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The lobby's part of the scene: lobby, create, join and waiting panels, the network client and
// the word filter.
public static partial class Scene
{
    static partial void BuildLobby(GameManager gm, Transform canvas)
    {
        PanelLobby lobby = AddPanel<PanelLobby>("LobbyPanel", canvas);
        // AddPanel makes a "content" node the panel's first child, so child 0 is where the panel's
        // widgets go.
        Transform content = lobby.transform.GetChild(0);
        AddLocText("LobbyTitle", content, "mm_multiplayer");
        lobby.btnCreate = AddButton("LobbyCreate", content, "lb_create");
        lobby.btnSettings = AddButton("LobbyRules", content, "lb_rules");
        lobby.btnClose = AddButton("LobbyClose", content, "close");
        lobby.toggleShowPrivate = AddToggle("LobbyShowPrivate", content);
        AddLocText("LobbyShowPrivateLabel", lobby.toggleShowPrivate.transform, "lb_showprivate");
        lobby.tablesPanel = Node("LobbyTables", content).transform;
        lobby.tables = new List<ListedTableControl>();
        lobby.lobbyFirstRun = Node("LobbyFirstRun", content);
        AddLocText("LobbyFirstRunText", lobby.lobbyFirstRun.transform, "lb_firstrun");
        // The OK button hides the first-run note, which itself starts hidden.
        AddButton("LobbyFirstRunOk", lobby.lobbyFirstRun.transform, "ok").onClick.AddListener(() => lobby.lobbyFirstRun.SetActive(false));
        lobby.lobbyFirstRun.SetActive(false);

        // The row prefab, kept out of sight: child 0 is the button holding name, count,
        // differences and lock.
        GameObject prefabs = Node("LobbyPrefabs", canvas);
        // An inactive holder keeps the row template out of Show's output and out of reach of
        // GameObject.Find.
        prefabs.SetActive(false);
        GameObject row = Node("ListedTable", prefabs.transform);
        row.AddComponent<ListedTableControl>();
        row.AddComponent<ListedTableName>();
        GameObject rowButton = Node("ListedTableButton", row.transform);
        rowButton.AddComponent<Image>();
        rowButton.AddComponent<Button>();
        AddText("ListedTableName", rowButton.transform);
        AddText("ListedTablePlayers", rowButton.transform);
        AddText("ListedTableDifferences", rowButton.transform);
        // The lock starts at alpha 0, which Describe treats as hidden.
        Node("ListedTableLock", rowButton.transform).AddComponent<CanvasGroup>().alpha = 0f;
        lobby.listedTablePrefab = row;

        PanelControl create = AddPanel<PanelControl>("CreateTablePanel", canvas);
        content = create.transform.GetChild(0);
        AddLocText("CreateTableTitle", content, "lbc_title");
        lobby.tableName = AddInput("CreateTableName", content);
        lobby.password = AddInput("CreateTablePassword", content);
        lobby.btnChangeRules = AddButton("CreateTableRules", content, "lb_rules");
        lobby.btnStartGame = AddButton("CreateTableCreate", content, "lb_create");
        lobby.btnCancelStartGame = AddButton("CreateTableCancel", content, Key.cancel);
        // The create panel is reached only through the lobby's field; it is not stored on the
        // GameManager.
        lobby.startNetworkGamePanel = create;

        PanelJoinTable join = AddPanel<PanelJoinTable>("JoinTablePanel", canvas);
        content = join.transform.GetChild(0);
        join.tableName = AddText("JoinTableName", content);
        AddLocText("JoinTableRulesTitle", content, "lbj_differences");
        join.compareText = AddText("JoinTableRules", content);
        join.password = AddInput("JoinTablePassword", content);
        join.btnJoin = AddButton("JoinTableJoin", content, "lbj_join");
        join.btnClose = AddButton("JoinTableClose", content, Key.cancel);

        PanelWaiting waiting = AddPanel<PanelWaiting>("WaitingPanel", canvas);
        content = waiting.transform.GetChild(0);
        waiting.text = AddText("WaitingText", content);
        waiting.btnStart = AddButton("WaitingStart", content, "lbw_start");
        // The start button stays hidden until ClientManager shows it for the table's creator once
        // enough players are active.
        waiting.btnStart.gameObject.SetActive(false);
        AddButton("WaitingCancel", content, Key.cancel).onClick.AddListener(waiting.OnButtonCancelClick);

        ClientManager client = Node("ClientManager", canvas).AddComponent<ClientManager>();
        client.serverAddress = "127.0.0.1";
        // The port comes from GAME_SERVER_PORT when that variable parses as an integer; otherwise
        // the fixed default is used.
        client.port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int port) ? port : 7777;
        Node("BadWordFilter", canvas).AddComponent<BadWordFilter>();

        gm.lobbyPanel = lobby;
        gm.joinTablePanel = join;
        gm.waitingPanel = waiting;
    }

    // Names a listed row's button after its table, so that `click Table<id>` finds it.
    class ListedTableName : MonoBehaviour
    {
        void Start()
        {
            // Start runs in the first frame after the copy becomes active, so tableId must be set
            // by then; a tableId of 12 names the button Table12.
            transform.GetChild(0).name = "Table" + GetComponent<ListedTableControl>().tableId;
        }
    }
}
