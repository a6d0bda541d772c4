using System.Collections.Generic;

/// <summary>
/// What the game engine asks of the table it plays on.
/// </summary>
public interface ITable
{
    void StartRound(List<Card> playDeck);
    void Move(int sourcePileId, int cardId, int targetPileId);
    void ShowCard(Player firstTurnPlayer, int cardId);
    void SetTrump(string trump);
    void Reshuffle(Player initiator);
    void ChangeState(bool setPlayerActive, Player queuePlayer, State state, Player defender, bool isTransferAvailable);
    void PlaySound(bool wasPass, State newGameState);
    void EndRound(State state, Player playerDurak, bool isEpaulettes);
}
