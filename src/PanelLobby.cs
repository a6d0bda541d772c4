/*
 * Lobby panel holding one ListedTableControl row per server table under tablesPanel. LobbyOpened
 * clears the rows and sends OPEN_LOBBY with the client version and game type. AddListedTable and
 * ChangeTable then add, update or remove rows from table-list and table-state messages. The list's
 * height tracks visible rows at 70 units each, so visibility changes go through ShowTable.
 * Password tables stay hidden unless the showPrivate toggle, saved in PlayerPrefs, is on.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PanelLobby : PanelControl {

	public Button btnCreate;
	public Button btnClose;
	public Button btnSettings;
	public GameObject listedTablePrefab;
	public Transform tablesPanel;
	RectTransform rtTablesPanel;
	public List<ListedTableControl> tables;
	public PanelControl startNetworkGamePanel;
	public Button btnChangeRules;
	public Button btnStartGame;
	public Button btnCancelStartGame;
	public InputField tableName;
	public InputField password;
	public Toggle toggleShowPrivate;
	public GameObject lobbyFirstRun;

	public bool isAutoJoinDefault;
	public bool defaultIsCoverReturningTurn;

	bool showPrivate;

	void Start () {
		btnCreate.onClick.AddListener (OnCreateClick);
		btnClose.onClick.AddListener (OnCloseClick);
		btnSettings.onClick.AddListener (OnSettingsClick);
		rtTablesPanel = tablesPanel.GetComponent<RectTransform>();
		btnStartGame.onClick.AddListener (OnStartNetworkGameClick);
		btnCancelStartGame.onClick.AddListener (OnCancelStartNetworkGameClick);
		btnChangeRules.onClick.AddListener (OnSettingsClick);

		// Closing changed rules re-runs LobbyOpened, which refreshes only while the panel is
		// active.
		EventManager.instance.rulesClosedAndChanged.AddListener (LobbyOpened);

		if (PlayerPrefs.HasKey ("showPrivate")) {
			showPrivate = Tools.GetBoolPlayerPref ("showPrivate");
		} else {
			// The first run stores false so the key exists next time.
			Tools.SetBoolPlayerPref ("showPrivate", false);
			showPrivate = false;
		}
		toggleShowPrivate.isOn = showPrivate;
		toggleShowPrivate.onValueChanged.AddListener (ShowPrivateToggleChanged);
	}

	public override void Deactivate () {
		// Leaving the lobby cancels a pending auto-join.
		isAutoJoinDefault = false;
		base.Deactivate ();
	}

	public void LobbyOpened() {
		if (panel.activeSelf) {
			ClearList ();
			tables = new List<ListedTableControl> ();
			ClientMessage.OpenLobby openLobbyMessage = new ClientMessage.OpenLobby ();
			// Stripping "b" lets the version parse as a float, read with '.' as the decimal point
			// regardless of device culture.
			openLobbyMessage.clientVersion = float.Parse (Application.version.Replace ("b", string.Empty), CultureInfo.InvariantCulture);
			openLobbyMessage.gameType = PlayerPrefs.GetInt (Key.gameType);
			ClientManager.instance.client.Send (ClientMessage.OPEN_LOBBY, openLobbyMessage);

			// Any stored value marks the first-run hint as seen.
			if (!PlayerPrefs.HasKey ("lobbyFirstRun")) {
				lobbyFirstRun.SetActive (true);
				PlayerPrefs.SetInt ("lobbyFirstRun", 0);
			}
		}
	}

	public void AddListedTable (ServerMessage.TableList msg) {
		ListedTableControl table = Instantiate (listedTablePrefab, tablesPanel).GetComponent<ListedTableControl> ();
		table.Set (msg, this);
		tables.Add (table);

		// A hidden password row adds no height, matching ShowTable, which adds height only when
		// activating an inactive row.
		if (table.password != string.Empty && !showPrivate) {
			table.gameObject.SetActive (false);
		} else {
			rtTablesPanel.sizeDelta = new Vector2 (rtTablesPanel.sizeDelta.x, rtTablesPanel.sizeDelta.y + 70f);
		}

		if (table.isDefault) {
			table.transform.SetAsFirstSibling ();

			// With auto-join pending, the default table whose coverReturningTurn matches
			// defaultIsCoverReturningTurn is joined on arrival.
			if (isAutoJoinDefault && table.ruleSet.coverReturningTurn == defaultIsCoverReturningTurn) {
				table.Join ();
			}
		}
	}

	public void ChangeTable (ServerMessage.TableState msg) {
		foreach (ListedTableControl t in tables) {
			if (t.tableId == msg.tableId) {

				if (msg.isClosed) {
					// Hiding before destroying makes ShowTable subtract the row's height.
					ShowTable (t, false);
					// The loop breaks straight after Remove, so the foreach never resumes over the
					// changed list.
					tables.Remove (t);
					Destroy (t.gameObject);
				} else {
					t.Change (msg.nActivePlayers);
				}

				break;
			}
		}
	}

	public void ClearList () {
		foreach (ListedTableControl table in tables) {
			Destroy (table.gameObject);
		}

		tables.Clear ();
		// No rows remain, so the height resets to zero.
		rtTablesPanel.sizeDelta = new Vector2 (rtTablesPanel.sizeDelta.x, 0);
	}
		
	void OnSettingsClick () {
		GameManager.instance.settingsPanel.Open ();
		GameManager.instance.settingsPanel.OnButtonMainRulesClick ();
	}

	void OnCreateClick () {
		startNetworkGamePanel.Open ();
	}

	void OnCloseClick () {
		ClientManager.instance.StopNetworkConnection ();
		Close ();
	}

	public override void EscapePressed () {
		OnCloseClick ();
	}

	void OnStartNetworkGameClick () {
		Debug.Log ("Filtered: " + BadWordFilter.instance.Filter (tableName.text));
		ClientManager.instance.SendCreateTable (BadWordFilter.instance.Filter (tableName.text), password.text);
		startNetworkGamePanel.Close ();
		GameManager.instance.waitingPanel.Show (0, true);
	}

	void OnCancelStartNetworkGameClick () {
		startNetworkGamePanel.Close ();
	}

	public void OpenAndJoinDefault () {
		// The flag is set first so rows from the refresh can auto-join; LobbyOpened runs after
		// Open because it only sends while the panel is active.
		isAutoJoinDefault = true;
		Open ();
		LobbyOpened ();
	}

	void ShowPrivateToggleChanged (bool _showPrivate) {
		showPrivate = _showPrivate;
		Tools.SetBoolPlayerPref ("showPrivate", showPrivate);

		// Only password tables change; public rows keep their visibility.
		foreach (ListedTableControl t in tables) {
			if (t.password != string.Empty) {
				ShowTable (t, showPrivate);
			}
		}
	}

	public void ShowTable (ListedTableControl table, bool isShow) {
		// Height moves by 70 only when visibility actually changes, so repeated calls with the
		// same value leave it unchanged.
		if (isShow && !table.gameObject.activeSelf) {
			rtTablesPanel.sizeDelta = new Vector2 (0, rtTablesPanel.sizeDelta.y + 70f);
		} else if (!isShow && table.gameObject.activeSelf) {
			rtTablesPanel.sizeDelta = new Vector2 (0, rtTablesPanel.sizeDelta.y - 70f);
		}
			
		table.gameObject.SetActive (isShow);
	}

}
