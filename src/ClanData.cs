using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A clan as the backend sends it: the user's own clan (with members and chat) or one of the
/// suggested clans.
/// </summary>
[System.Serializable]
public class ClanData
{
	public int clanID;
	public string clanName;
	public string description;
	public int badgeID;
	public int homeKitID;
	public int countryCode;
	public int clanType;
	public int requiredTrophies;
	public int clanScore;
	public int numClanMembers;
	public int onlineCount;
	public ClanMember[] clanMembers;
	public List<ClanMessages> clanMessages;
}

[System.Serializable]
public class ClanMember
{
	public int customerID;
	public string clubName;
	public int clanRoleID;
}

/// <summary>
/// One clan chat message. type is a Clan.ClanMessageType number; the match fields are filled for
/// match and friendly messages, requestedPlayer for donation requests.
/// </summary>
[System.Serializable]
public class ClanMessages
{
	public int clanMessageID;
	public int type;
	public int customerID;
	public int clubID;
	public string clubName;
	public string message;
	/// <summary>
	/// Unix time in seconds.
	/// </summary>
	public int date;
	public int gamePoints;
	public string roomID;
	public PlayerData requestedPlayer;
	public string homeClubName;
	public string homeClanName;
	public int homeBadgeID;
	public string homeScore;
	public string awayClubName;
	public string awayClanName;
	public int awayBadgeID;
	public string awayScore;

	/// <summary>
	/// A message made on this device before the backend has given it an id.
	/// </summary>
	public ClanMessages(string message, int customerID, int clanMessageID, string clubName, int date, int type, PlayerData requestedPlayer)
	{
		this.message = message;
		this.customerID = customerID;
		this.clanMessageID = clanMessageID;
		this.clubName = clubName;
		this.date = date;
		this.type = type;
		this.requestedPlayer = requestedPlayer;
	}
}
