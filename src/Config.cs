using System.Collections.Generic;

/// <summary>
/// Settings read from the bundled config by Helper.LoadConfig; the crafting coin counts are not
/// in the config and keep their values here.
/// </summary>
public static class Config {
	public static bool IS_DEV_MODE;
	public static string APP_NAME;
	public static string NEW_USER_WELCOME_MSG;
	public static string APP_ID;
	public static string PLAYFAB_GAME_ADMIN_ID;
	public static bool ADS_ENABLED;
	public static string ADID_INT_ANDROID;
	public static string ADID_INT_IOS;
	public static int MIN_NUM_PLAY_LOADS;
	public static int COST_FRESH_DRAW;
	public static string WEALTH_TYPE;
	public static float HOVER_INTERVAL;
	public static bool INVITE_ONLY_SIGNUP;
	public static string VALIDATOR_EMAIL;
	public static string VALIDATOR_PASSWORD;
	public static float PVP_OPPONENT_TIMEOUT;
	public static int AI_MOVE_PROBABILITY;
	public static int DECK_MAX_DUPLICATE_COUNT;
	public static int MAX_DECK_COUNT;
	public static Dictionary<int, string> CARD_CATEGORY_NAMES = new Dictionary<int, string>();
	public static List<string> DECK_UNIQUE_STRATEGY_CARDS = new List<string>();
	public static Dictionary<int, int> DECK_CATEGORY_COUNT = new Dictionary<int, int>();
	public static int CRAFTING_SILVER_COUNT = 10;
	public static int CRAFTING_GOLD_COUNT = 1;
}
