/*
 * Gathers string keys as static fields of one class, so other code can refer to each entry by
 * field name instead of retyping the text. The values are grouped by prefix. Those starting with
 * s_ go with settings such as sound, difficulty and player names. Those starting with r_ go with
 * game rules and scoring. The last three have no prefix.
 */
using UnityEngine;


/// <summary>
/// All members are static, so they are read as Key.fieldName without creating an instance.
/// </summary>
public class Key  
{
    /// <summary>
    /// The fields are public static but neither const nor readonly, so any code can reassign one at
    /// run time. Field names and stored strings do not always match: trump through cancelDraw hold
    /// r_specialV0 to r_specialV9 in declaration order, scoreCard through subtractIfLastCard hold
    /// r_scoreV0 to r_scoreV3, and finalScore holds r_losescore, so search by the string when
    /// tracing an entry.
    /// </summary>
    public static string
    isLandscape = "s_islandscape",
    sound = "s_sound",
    powerSaving = "s_powersaving",
    animationSpeed = "s_animationspeed",
    difficulty = "s_difficulty",
    sort = "s_sort",
    isAutoTurn = "s_autoturn",
    playerName = "s_playername",
    botName1 = "s_playername1",
    botName2 = "s_playername2",
    botName3 = "s_playername3",
    player = "s_player",
    flint = "s_flint",
    silver = "s_silver",
    pew = "s_pew",
    attackOnlyNeighbors = "r_attackonlyneighbors",
    isTransfer = "r_transfer",
    isSpadesBySpades = "r_spadesbyspades",
    ifTrumpIsSpade = "r_iftrumpisspade",
    isTrumpDiamonds = "r_trumpisdiamonds",
    reshuffleSameSuit = "r_reshufflesamesuit",
    firstDefendFiveCards = "r_firstdefendfivecards",
    firstTurnNotTransfer = "r_firstturnnottransfer",
    gameType = "r_gametype",
    isRounds = "r_isrounds",
    finalScoreToWin = "r_winscore",
    finalScore = "r_losescore",
    nRounds = "r_rounds",
    nPlayers = "r_nplayers",
    deckSize = "r_decksize",
    useJokers = "r_jokers",
    nDealCards = "r_ndealcards",
    addRule = "r_addrule",
    trump = "r_specialV0",
    drawAndPassNext = "r_specialV1",
    drawAndTurnNext = "r_specialV2",
    drawPrevious = "r_specialV3",
    skipNext = "r_specialV4",
    mustBeCovered = "r_specialV5",
    anyNext = "r_specialV6",
    wildcard = "r_specialV7",
    reverse = "r_specialV8",
    cancelDraw = "r_specialV9",
    drawOption = "r_drawoption",
    stackSkip = "r_stackskip",
    stackDraw = "r_stackdraw",
    coverReturningTurn = "r_coverreturningturn",
    oneTurnSameRank = "r_oneturnsamerank",
    oneTurnMarriage = "r_oneturnmarriage",
    denyReorder = "r_denyreorder",
    colorJokers = "r_colorjokers",
    lastTrumpsDiscardTogether = "r_lasttrumpsdiscardtogether",
    costJoker = "r_scorew",
    costA = "r_scorea",
    costK = "r_scorek",
    costQ = "r_scoreq",
    costJ = "r_scorej",
    doubleIfLastCardTrump = "r_doubleiftrump",
    zeroingScore = "r_zeroingscore",
    scoreCard = "r_scoreV0",
    scoreIfRemainCard = "r_scoreV1",
    scoreIfRemainCards = "r_scoreV2",
    subtractIfLastCard = "r_scoreV3",

    showInterstitial = "ShowInterstitial",
    isRemoveAdPurchased = "irap",
    cancel = "gbe_cancel";
}
