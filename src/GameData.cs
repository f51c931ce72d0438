using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The club's whole state as the backend sends it; most replies carry only some of these keys and
/// callers copy over just the ones they expect. Field names must match the JSON keys exactly.
/// </summary>
[System.Serializable]
public class GameData
{
	public ClubData clubData;
	public PlayerData[] playerData;
	/// <summary>
	/// The playerDataID of each entry of playerData, in the same order, so Array.IndexOf finds a
	/// player's index.
	/// </summary>
	public int[] playerDataIDs;
	public PlayerData[] transferData;
	public TacticsData tacticsData;
	public PackData packData;
	public PowercardData powercardData;
	public ChallengeData[] challengeData;
	public InfoData[] infoData;
	public ServerAchievement[] achievementsData;
	/// <summary>
	/// Manager points spent on each of the seven unlocks.
	/// </summary>
	public int[] managerLevelUnlocksData;
	public ClanData clanData;
	public ClanData[] bestSuitedClans;
	public DonationData donationData;
	public DonationMessageData donationMessageData;
	public DataPackData[] dataPackData;
	public int dataPackID;
	public string dataPackName;
	public int dataPackVote;
	public int dataPackRating;
	public int dataPackChanged;
	public int numPackEditSlots;
	public int numSupportMsgs;
	/// <summary>
	/// Server Unix time in seconds when the reply was made.
	/// </summary>
	public int serverTime;
	public int success;
	/// <summary>
	/// XP the bought player gained, when a buy added to a player already owned.
	/// </summary>
	public int extraInfo;
	/// <summary>
	/// Match state kept on the client; the backend never sends it, so a parsed GameData starts
	/// with an empty one (as Unity's JsonUtility leaves it), which the menu reads before any match.
	/// </summary>
	public MPData mpData = new MPData();
}

/// <summary>
/// What an opened or bought pack gave. The *Num counters and rewardCount are worked by the client
/// while the rewards are shown one by one.
/// </summary>
[System.Serializable]
public class PackData
{
	public int[] addedPlayers;
	public int addedPlayersNum;
	public int[] levelProgressPlayers;
	/// <summary>
	/// XP given to each player of levelProgressPlayers, in the same order.
	/// </summary>
	public int[] levelProgressPlayersCount;
	public int levelProgressPlayersNum;
	public int CashBonus;
	public int CreditBonus;
	public int rewardCount;
}

/// <summary>
/// Level and XP of each power card, indexed by powerCardDataID - 1.
/// </summary>
[System.Serializable]
public class PowercardData
{
	public int[] level;
	public int[] levelProgress;
}

/// <summary>
/// One challenge; six per arena, in arena order.
/// </summary>
[System.Serializable]
public class ChallengeData
{
	public int completed;
	public int progress;
	/// <summary>
	/// One character per match counted, 'W' for a win.
	/// </summary>
	public string form;
}

[System.Serializable]
public class InfoData
{
	public int InfoDate;
}

/// <summary>
/// XP this club sent to clan members' player requests; the three arrays run in parallel.
/// </summary>
[System.Serializable]
public class DonationData
{
	public int[] clanMessageID;
	public int[] playerRequestID;
	public int[] xPSent;
}

/// <summary>
/// Donations waiting to be shown; a first entry above 0 opens the donations message, so the
/// backend sends at least one entry (0 for none).
/// </summary>
[System.Serializable]
public class DonationMessageData
{
	public int[] dm_PlayerDataID;
}
