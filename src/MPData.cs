using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// State of the current multiplayer match, set by PlayerIOMultiplayer; a new one is made at the
/// start of every match flow.
/// </summary>
[System.Serializable]
public class MPData
{
	/// <summary>
	/// Home club first, then away, as getFixtureData sent them.
	/// </summary>
	public List<MPClubData> clubData;
	public int userClubID;
	public bool initialDataReceived;
	public bool isBotMatch;
	public bool isSpectating;
	public bool isRejoining;
	public bool isTraining;
	public bool isFriendly;
	public bool isChallenge;
	public bool isInteractiveTutorial;
	public bool interactiveTutorialComplete;
	public int interactiveTutorialStage;
	public int tutorialLevel;
	public bool matchEnd;
	public MatchResult result;
	public int gamePointsWon;
	public int packLevelWon;
	public int packSlot;
	public int cashWon;
	public int finalHomeScore;
	public int finalAwayScore;
	public int challengeResult;

	public MPClubData GetHomeClubData()
	{
		return clubData[0];
	}

	public MPClubData GetAwayClubData()
	{
		return clubData[1];
	}

	/// <summary>
	/// The club playing on this device, found by userClubID; null when neither club is the user's
	/// (a spectator).
	/// </summary>
	public MPClubData GetUserClubData()
	{
		foreach (MPClubData mpClubData in clubData)
		{
			if (mpClubData.clubID == userClubID)
			{
				return mpClubData;
			}
		}
		return null;
	}
}

/// <summary>
/// One side of a multiplayer fixture, as "getFixtureData" sends it.
/// </summary>
[System.Serializable]
public class MPClubData
{
	public int clubID;
	public string clubName;
	/// <summary>
	/// 1 for the home club, 0 for the away club.
	/// </summary>
	public int isHomeTeam;
	public int managerLevel;
	public int gamePoints;
	public string clanName;
	public int clanBadgeID;
	public int score;
	public TacticsData tacticsData;
	public List<PlayerData> playerData;
}
