using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameEngine : MonoBehaviour
{
    public List<Player> players, startPlayers;
    public Player queue, defender, firstAttacker, lastAttacker, lastFatalityPlayer;
    public bool isFirstBito, epauletsAtack;
    public string epaulets = string.Empty;
    public Pile playPile, discardPile, trumpPile, attackPile, defPile;
    public float pauseTime;

    public void StartGame(List<Player> _players, Rules _rules, SingleTable _table, bool isLoad) { }
    public void GameTurn(Card card, bool isTransfer) { }
    public void GameTurn(Card card) { }
    public void GameTurn(bool isTake) { }
    public void FinishGame() { }
    public void StartNextGameNotCoroutine() { }
    public IEnumerator Reshuffle(Player player) { yield break; }
    public bool IsDeckOver() { return true; }
    public Player GetPreviousPlayer(Player player) { return player; }
}
