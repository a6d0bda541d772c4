using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public Hand[] hands;
    public Stack playPile, discardPile, trumpPile;
    public AtackPile atackPile;
    public DefPile defPile;
    public PanelGameboard gameBoardPanel;
    public MessageEndGame msgEndGame;
    public StatusLine statusLine;
    public GameObject prefabClearCard;
    public Sprite[] backs;
    public DeckItem[] decks;
    public RuleControl ruleControl;
    public bool isLandscapeOrientation;
    public List<PanelControl> activePanels = new List<PanelControl>();
    public PanelMainMenu mainMenuPanel;
    public PanelLobby lobbyPanel;
    public PanelSettings settingsPanel;
    public PanelPlayerName playerNamePanel;
    public PanelStatistics statistics;
    public PanelJoinTable joinTablePanel;
    public PanelWaiting waitingPanel;
    public GameObject exitConfirmationPanel;

    public Table Table() { return null; }
    public bool isMultiplayer() { return false; }
    public void OpenMainMenu() { }
    public void PlaySingle() { }
    public void PlayNewSingle() { }
    public void SetPanelTree(bool isOpen, PanelControl panel) { }
    public void SwitchOnGoodFramerate() { }
}
