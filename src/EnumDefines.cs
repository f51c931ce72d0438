// Types of Game
enum GameType
{
	/// <summary>
	/// Numbering starts at 1, so default(GameType), which is 0, is not a named game type.
	/// </summary>
	Ladder = 1,
	Friendly = 2,
	Tutorial = 3,
	Training = 4,
}

// Card pack state types
/// <summary>
/// Pack state.
/// </summary>
public enum GoalPackState{
	/// <summary>
	/// Need to wait for next pack.
	/// </summary>
	WaitForNextPack,
	/// <summary>
	/// Need more goals.
	/// </summary>
	NeedMoreGoals,
	/// <summary>
	/// Goal pack Available.
	/// </summary>
	GoalPackAvailable,
	/// <summary>
	/// Not known yet.
	/// </summary>
	Undefined
}

// Grouped outfield player attributes
/// <summary>
/// Grouped outfield attributes.
/// </summary>
public enum GroupedOutfieldAttributes
{
	/// <summary>
	/// Tackling.
	/// </summary>
	Tackling,
	/// <summary>
	/// Shooting.
	/// </summary>
	Shooting,
	/// <summary>
	/// Passing.
	/// </summary>
	Passing,
	/// <summary>
	/// Dribbling.
	/// </summary>
	Dribbling,
	/// <summary>
	/// Strength.
	/// </summary>
	Strength,
	/// <summary>
	/// Pace.
	/// </summary>
	Pace,
}

// Grouped goalkeeper player attributes
/// <summary>
/// Grouped GK attributes.
/// </summary>
public enum GroupedGKAttributes
{
	/// <summary>
	/// Goalkeeping.
	/// </summary>
	Goalkeeping, 
	/// <summary>
	/// Passing.
	/// </summary>
	Passing, 
	/// <summary>
	/// Strength.
	/// </summary>
	Strength, 
	/// <summary>
	/// Pace.
	/// </summary>
	Pace
}

/// <summary>
/// Match result.
/// </summary>
public enum MatchResult
{
	/// <summary>
	/// Loss.
	/// </summary>
	Loss, 
	/// <summary>
	/// Draw.
	/// </summary>
	Draw, 
	/// <summary>
	/// Win.
	/// </summary>
	Win
}

/// <summary>
/// Pack state.
/// </summary>
public enum PackState{
	/// <summary>
	/// Wait for next pack.
	/// </summary>
	WaitForNextPack,
	/// <summary>
	/// Pack available.
	/// </summary>
	PackAvailable
}

/// <summary>
/// Different Types of Player Cards
/// </summary>
public enum PlayerCardType
{
	/// <summary>
	/// Members take 0 upward by position; inserting one in the middle renumbers everything after
	/// it.
	/// </summary>
	Normal,
	TacticsPlayer, 
	SquadPlayer, 
	ShopPlayer, 
	PackPlayer, 
	DonationRequest, 
	DonationCard, 
	SmallCardTemplate,
	UpgradePlayer
}

// Types of Player Modals
/// <summary>
/// Different Types of Player modal.
/// </summary>
public enum PlayerModalType
{
	/// <summary>
	/// Normal is 0 and therefore the default value.
	/// </summary>
	Normal, 
	SquadPlayer, 
	ShopPlayer
}

/// <summary>
/// Powercard type.
/// </summary>
public enum PowerCardType
{
	TacticsPowerCard,
	SquadPowerCard
}

// Taunts
/// <summary>
/// Taunt type.
/// </summary>
public enum TauntType
{
	/// <summary>
	/// Taunts are numbered 1 to 10; 0 is not a taunt.
	/// </summary>
	ThumbsUp = 1,
	Angry = 2,
	Cry = 3,
	Laugh = 4,
	Text1 = 5,
	Text2 = 6,
	Text3 = 7,
	Text4 = 8,
	Text5 = 9,
	Text6 = 10,
}

//types of cards for shop -> in-game card flow
public enum indyTypes
{
	FROZEN, //card time up due card played on a player who then got kicked off
	SLIDING, //card time up due to tackle
}

enum cardData
{
	/// <summary>
	/// Implicitly 0, 1 and 2 in this order.
	/// </summary>
	COST,
	EFFECT,
	DURATION
}

enum cardTypes
{
	MAX_SPEED,
	FITNESS,
	LOW_FITNESS,
	RANGE,
	SHOT,
	PASS,
	ACCURATE_SHOT,
	LONG_SHOT,
	DRIBBLE,
	LEAD_BOOTS,
	TACKLE,
	/// <summary>
	/// Must stay last: its value, 11, is the count of the card types before it.
	/// </summary>
	MAX_CARDS,
}

// Pitch Keys
/// <summary>
/// K.
/// </summary>
static class KEY
{
	/// <summary>
	/// Groups reuse the same numbers (vx, postsL, postsNear and bLow are all 0), so a value only
	/// has meaning within its own group.
	/// </summary>
	public const int vx = 0;
	public const int vy = 1;
	public const int vz = 2;
	public const int postsL = 0;
	public const int postsR = 1;
	public const int postsNear = 0;
	public const int postsFar = 1;
	public const int postsBar = 2;
	public const int postsNearCorner = 3;
	public const int postsFarCorner = 4;
	public const int bLow = 0;
	public const int bHigh = 1;
	public const int bGoal = 2;
	public const string home = "home";
	public const string away = "away";
}

/// <summary>
/// Manager level unlock player attribute.
/// </summary>
enum ManagerLevelUnlockPlayerAttribute
{
	/// <summary>
	/// Goalkeeping.
	/// </summary>
	Goalkeeping,
	/// <summary>
	/// Tackling.
	/// </summary>
	Tackling,
	/// <summary>
	/// Passing.
	/// </summary>
	Passing,
	/// <summary>
	/// Dribbling.
	/// </summary>
	Dribbling,
	/// <summary>
	/// Shooting.
	/// </summary>
	Shooting,
	/// <summary>
	/// Strength.
	/// </summary>
	Strength,
	/// <summary>
	/// Pace.
	/// </summary>
	Pace
}

/// <summary>
/// Team type.
/// </summary>
public enum TeamType
{
	/// <summary>
	/// Home.
	/// </summary>
	Home, 
	/// <summary>
	/// Away.
	/// </summary>
	Away
}
