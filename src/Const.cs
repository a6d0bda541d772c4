/// <summary>
/// Shared static settings: rank order from "A" down to "2" then "W", suit letters with "S" first,
/// card costs, -1 as a no-parameter marker, a deal size of 6, fixed pile ids with player ids
/// starting at 5, and other numeric UI settings.
/// </summary>
public class Const {

	public static readonly string[] RANKS = new string[] { "A", "K", "Q", "J", "T", "9", "8", "7", "6", "5", "4", "3", "2", "W" };
	public static readonly string[] SUITS = new string[] { "S", "C", "D", "H" };

	public static int costA = 11, costK = 4, costQ = 3, costJ = 2;

	public static int NEGATIVE_INT = -1;

	public static int N_DEAL_CARDS = 6;

	public static int DIFFICULTY0_CHANGE_CHANCE = 100, DIFFICULTY1_CHANGE_CHANCE = 60;
	public static int PLAY_PILE_ID = 0, DISCARD_PILE_ID = 1, TRUMP_PILE_ID = 2, ATTACK_PILE_ID = 3, DEF_PILE_ID = 4, PLAYER_ID_START_NUMBER = 5;
	public static float PAUSE_FEW_CARD_DRAW = 0.1f;

	public static int defaultFramerate = 10;

	public static int
		DECK_MODERN_NO = 2,
		BACK_RED_NO = 4,
		BACK_GREEN_NO = 5,
		DESK_BROWNWOOD_NO = 1;
		
	public static int HEIGHT_OF_DROPDOWN_OPTION = 50;

}
