using UnityEngine;

/*******************************************************************
 * Global External consts e.g. image paths for reuse. Feel free to *
 * add more but please keep it neat and commented                  *
 * ****************************************************************/

//delegates
public delegate void AjaxRequestWWWCallback(WWW response);

/// <summary>
/// All members are const, so their values are compiled into every caller; changing one needs a
/// rebuild of all code that reads it.
/// </summary>
public static class Constants {

	////////////////////////////REMINDER/////////////////////////////
	// Don't forget to change development values before publishing!
	
	////////////////
	// Development Flags
	////////////////
	public const bool USE_DEVELOPMENT_SERVER = false;
	
	////////////////
	// PlayerIO and URL info
	////////////////

	public const string PLAYER_IO_GAME_ID = "YOUR_PLAYER_IO_GAME_ID";
	public const string SMA_URL = "https://game.example/ajax.php";

	////////////////
	// Developer Flags
	////////////////
	public const bool DEBUG_MODE = false;

	////////////////
	// Gameplay Constants
	////////////////
	public const int GAME_POINTS_RANGE = 50;
	public const int NUM_SEARCH_CATEGORIES = 3;
	/// <summary>
	/// In milliseconds, so 4000 is four seconds.
	/// </summary>
	public const int BAD_CONNECTION_TIME_MS = 4000;
	public const int MAX_NUMBER_ATTEMPTS_TO_FIND_GAME = 6;
	/// <summary>
	/// Kept below MAX_NUMBER_ATTEMPTS_TO_FIND_GAME: 3 of the 6 attempts.
	/// </summary>
	public const int MAX_NUMBER_ERROR_FREE_ATTEMPTS_TO_FIND_GAME = 3;
	public const int MAX_TUTORIAL_WINS = 2;
	public const int INTERACTIVE_TUTORIAL_STAGES = 2;
	public const int NAME_CHANGE_TUTORIAL_WINS = 1;
	public const int DATA_PACK_TUTORIAL_WINS = 3;
	public const int MAX_TAUNT_COUNT = 15;

	//downloads
	public const string PLAYER_IO_ROOM_TYPE_NAME = "ArenaMatch";
	public const string GOOGLE_PLAY_LINK = "market://details?id=com.example.game";
	public const string APPLE_STORE_LINK = "https://itunes.apple.com/gb/app/example-game/id000000000";

	////////////////
	// Web Call Flags
	////////////////
	public const int MAX_WEB_REQUEST_ATTEMPTS = 2;

	////////////////
	// Player Constants
	////////////////

	// Field Positions & Descriptions
	public const int CONST_POSITION_DESC_KEEPER         = 1;
	/// <summary>
	/// Codes are grouped by tens: 1 keeper, 10-14 defenders, 20-28 midfielders, 40-44 forwards; 26
	/// and 29-39 are not used.
	/// </summary>
	public const int CONST_POSITION_DESC_STOPPER        = 10;
	public const int CONST_POSITION_DESC_GENERAL_DEF    = 11;
	public const int CONST_POSITION_DESC_BALL_PLAYING_DEF = 12;
	public const int CONST_POSITION_DESC_FULLBACK       = 13;
	public const int CONST_POSITION_DESC_WINGBACK       = 14;
	public const int CONST_POSITION_DESC_BALL_WINNING_MID = 20;
	public const int CONST_POSITION_DESC_DEEP_PLAYMAKER = 21;
	public const int CONST_POSITION_DESC_BOX_TO_BOX_MID = 22;
	public const int CONST_POSITION_DESC_GENERAL_MID    = 23;
	public const int CONST_POSITION_DESC_PLAY_MAKER     = 24;
	public const int CONST_POSITION_DESC_WIDE_MID = 25;
	public const int CONST_POSITION_DESC_WINGER = 27;
	public const int CONST_POSITION_DESC_ADV_PLAYMAKER  = 28;
	public const int CONST_POSITION_DESC_TARGET_MAN     = 40;
	public const int CONST_POSITION_DESC_FINISHER       = 41;
	public const int CONST_POSITION_DESC_WIDE_FWD = 42;
	public const int CONST_POSITION_DESC_DEEP_FWD       = 43;
	public const int CONST_POSITION_DESC_GENERAL_FWD    = 44;

	// ability type
	public const int ABILITY_TYPE_PASSIVE = 1;
	public const int ABILITY_TYPE_ACTIVE = 2;
	// ability fields
	public const int ABILITY_CUSTOM_STAT = 0;
	/// <summary>
	/// Eight field indices running 0 to 7 without gaps.
	/// </summary>
	public const int ABILITY_DEPLOY_TIME = 1;
	public const int ABILITY_DURATION = 2;
	public const int ABILITY_RADIUS = 3;
	public const int ABILITY_EFFECT = 4;
	public const int ABILITY_PLAYER = 5;
	public const int ABILITY_COOLDOWN = 6;
	public const int ABILITY_COST = 7;
	// special ability fields

	public const int ABILITY_AFFECTS_PLAYER = 1;
	/// <summary>
	/// Target values start at 1, so 0 matches none of them.
	/// </summary>
	public const int ABILITY_AFFECTS_TEAM_PLAYERS = 2;
	public const int ABILITY_AFFECTS_OPP_PLAYERS = 3;

	////////////////
	// Player Card & Pack Constants
	////////////////
	
	// Pack Colors
	public const string CARD_PACK_GOAL_COLOR = "9C9C9C";
	/// <summary>
	/// Colours are RRGGBB hex without a leading #. Goal, free and silver packs share the same grey.
	/// </summary>
	public const string CARD_PACK_FREE_COLOR = "9C9C9C";
	public const string CARD_PACK_SILVER_COLOR = "9C9C9C";
	public const string CARD_PACK_GOLD_COLOR = "8A6005";
	public const string CARD_PACK_CHAMPION_COLOR = "228B22";
	public const string CARD_PACK_SUPER_CHAMPION_COLOR = "0073E9";
	public const string CARD_PACK_ULTIMATE_COLOR = "78329F";
	
	// Player Colors
	public const string PLAYER_CARD_STANDARD_COLOR = "43830F";
	public const string PLAYER_CARD_SUPERB_COLOR = "0683dd";
	public const string PLAYER_CARD_ELITE_COLOR = "740092";

	// Player Mini Card Values
	public const int PLAYER_CARD_STANDARD = 0;
	/// <summary>
	/// 0 to 2 follow the order of the standard, superb and elite colours above.
	/// </summary>
	public const int PLAYER_CARD_SUPERB = 1;
	public const int PLAYER_CARD_ELITE = 2;

	// General Player Values
	public const int NUMBER_OF_PLAYERS = 106;

	////////////////
	// Player Levels
	////////////////
	public const int MAX_PLAYER_LEVEL = 5;
	public const int PLAYER_LEVEL_RATING_CHANGE = 2;
	public const int PLAYER_UPGRADE_XP = 10;

	////////////////
	// Squad Constants
	////////////////
	
	// Squad Size
	public const int MIN_SQUAD = 18;
	/// <summary>
	/// A squad holds 18 to 50 players.
	/// </summary>
	public const int MAX_SQUAD = 50;
	
	////////////////
	// Team Constants
	////////////////

	// Formations
	public const int GRIDNUMROWS = 4;  // also 5, and 7 are the(other) possible numbers of rows - separate array
	/// <summary>
	/// The default grid has 4 × 5 = 20 cells.
	/// </summary>
	public const int GRIDNUMCOLS = 5;

	////////////////
	// Player Attributes
	////////////////

	// Individual Player Attributes
	public const int ATTRIBUTES_DEFENDING = 1;
	/// <summary>
	/// Attribute ids start at 1, unlike the power ids below, which start at 0.
	/// </summary>
	public const int ATTRIBUTES_TECHNICAL = 2;
	public const int ATTRIBUTES_PHYSICAL = 3;
	public const int ATTRIBUTES_ATTACKING = 4;
	public const int ATTRIBUTES_PACE = 5;
	public const int ATTRIBUTES_SETPIECES = 6;
	public const int ATTRIBUTES_GOALKEEPING = 7;
	public const int ATTRIBUTES_DISTRIBUTION = 8;
	
	// Power Card Attributes
	public const int POWERCARD_RATING = 80;

	////////////////
	// Team Power constants
	////////////////

	// Power Constants

	// These MUST be unique! very important
	// Typically if they are adjacent to the 'group' powers then 
	// they relate to the similarly described 'group'
	// JUST REMEMBER tho, they need to be unique..
	// ex: DEFENSIVE_POWER relates to that power card and the
	// group power that is a summary of team's defending
	public const int ATTACKING_POWER = 0;
	/// <summary>
	/// Ids run 0 to 11 with no gaps, so the next free unique value is 12.
	/// </summary>
	public const int DEFENSIVE_POWER = 1;
	public const int FITNESS_POWER = 2;
	public const int SPEED_POWER = 3;
	public const int GOALKEEPING_POWER = 4;
	public const int SHOT_POWER = 5;
	public const int POSSESSION_POWER = 6;
	public const int RANGE_POWER = 7;
	public const int GOALSIZE_POWER = 8;
	public const int REDUCE_FITNESS_POWER = 9;
	public const int FREEZE_POWER = 10;
	public const int REDUCE_SHOT_POWER = 11;

	////////////////
	// Arena Constants
	////////////////

	public const int ARENA_NUM_ARENAS = 9;
	/// <summary>
	/// Thresholds ascend and there are exactly ARENA_NUM_ARENAS of them. With 1250 points a player
	/// is past level 4 (1100) but short of level 5 (1400).
	/// </summary>
	public const int ARENA_LEVEL_1_MIN_POINTS = 0;
	public const int ARENA_LEVEL_2_MIN_POINTS = 400;
	public const int ARENA_LEVEL_3_MIN_POINTS = 800;
	public const int ARENA_LEVEL_4_MIN_POINTS = 1100;
	public const int ARENA_LEVEL_5_MIN_POINTS = 1400;
	public const int ARENA_LEVEL_6_MIN_POINTS = 1700;
	public const int ARENA_LEVEL_7_MIN_POINTS = 2000;
	/// <summary>
	/// The step widens here from 300 to 1000 points.
	/// </summary>
	public const int ARENA_LEVEL_8_MIN_POINTS = 3000;
	public const int ARENA_LEVEL_9_MIN_POINTS = 4000;

	////////////////
	// Push Notification Constants
	////////////////

	public const int PUSH_TYPE_CLAN_MESSAGE = 1;
	/// <summary>
	/// Push types are numbered 1 to 6, with 0 left unused.
	/// </summary>
	public const int PUSH_TYPE_DONATION_RECEIVED = 2;
	public const int PUSH_TYPE_CLAN_FRIENDLY_REQUESTED = 3;
	public const int PUSH_TYPE_CLAN_FRIENDLY_DELETED = 4;
	public const int PUSH_TYPE_CLAN_FRIENDLY_STARTED = 5;
	public const int PUSH_TYPE_CLAN_FRIENDLY_COMPLETE = 6;

	////////////////
	// Tactics Constants
	////////////////
	public const int TACTICS_NUM_PLAYERS = 5;
	
	////////////////
	// Screen index Constants
	////////////////
	public const int SCREEN_INDEX_TACTICS = -1;

	////////////////
	// Arena Unlock Screen Constants
	////////////////
	public const int ARENA_NUM_UNLOCKS_CARDS_TO_SHOW = 12;

	////////////////
	// Goal Pack Constants
	////////////////
	public const int GOAL_PACK_GOALS_REQ = 20;

	////////////////
	// Optimization Constants
	////////////////
	public const int REWARDS_PARTICLES_LIMIT = 50;

	////////////////
	// Clan Constants
	////////////////
	public const string BLUE_TEXT_COLOUR = "001238";
	
	//////
	// Member roles
	public const int CLAN_ROLE_COACH = 0;
	public const int CLAN_ROLE_ASSISTANT_MANAGER = 1;
	public const int CLAN_ROLE_MANAGER = 2;
	
	//////
	// Clan stuff
	public const int CLAN_UNLOCKED_LEVEL = 2; //arena level
	
	////////////////
	// PlayerPrefs
	////////////////
	public const string PREFS_SERVER_CID = "ASDFLKJASFD2321-S01zk";
	/// <summary>
	/// These strings are the stored PlayerPrefs keys; renaming one makes values already saved under
	/// the old key unreachable. Each must stay unique.
	/// </summary>
	public const string PREFS_SERVER_NAME = "ASDFLKJASFD2321-S02zk";
	public const string PREFS_SERVER_PLATFORM_CID = "ASDFLKJASFD2321-S03zk";
	public const string PREFS_SERVER_PLATFORM_USERNAME = "ASDFLKJASFD2321-S04zk";
	public const string PREFS_SERVER_LANG = "ASDFLKJASFD2321-S05zk";
	public const string PREFS_SERVER_REGISTERED = "ASDFLKJASFD2321-S06zk";
	public const string PREFS_LOCAL_CID = "ASDFLKJASFD2321-L01zk";
	public const string PREFS_LOCAL_NAME = "ASDFLKJASFD2321-L02zk";
	public const string PREFS_LOCAL_PLATFORM_CID = "ASDFLKJASFD2321-L03zk";
	public const string PREFS_LOCAL_PLATFORM_USERNAME = "ASDFLKJASFD2321-L04zk";
	public const string PREFS_LOCAL_LANG = "ASDFLKJASFD2321-L05zk";
	public const string PREFS_SESSION_ID = "ASDFLKJASFD2321-O1000zk";
	public const string PREFS_GUEST_KEY = "ASDFLKJASFD2321-O2000zk";
	public const string PREFS_LANGUAGE = "ASDFLKJASFD2321-O3000zk";
	public const string PREFS_TOK = "ASDFLKJASFD2321-O4000zk";


	////////////////
	// Push notifications
	////////////////
	public const string PREFS_PUSH_NOTIFICATIONS_USERID = "ASDFLKJASFPDPD2321-psh1";
	/// <summary>
	/// Same rule as the keys above: stable and unique.
	/// </summary>
	public const string PREFS_PUSH_NOTIFICATIONS_PROVIDER_NAME = "ASDFLKJASFPDPD2321-psh2";
	public const string PREFS_PUSH_NOTIFICATIONS_REGISTRATIONID = "ASDFLKJASFPDPD2321-psh3";
	public const string PREFS_PUSH_NOTIFICATIONS_SERVER_SENT = "ASDFLKJASFPDPD2321-psh4";

	////////////////
	// RATE APP FLOW
	////////////////
	public const string RATE_DONT_SHOW_STATUS_KEY = "RATE_DONT_SHOW_STATUS";
	public const int RATE_REDIRECT_LIMIT = 4;

//HTTP GOODIES
	public const string SMA_GLOG = "https://fixes.example/glog.php";

	/// <summary>
	/// Platform ids start at 1, so 0 is none of them.
	/// </summary>
	public const int PLATFORM_ANDROID = 1;
	public const int PLATFORM_IOS = 2;
	public const int PLATFORM_OTHER = 3;
}
