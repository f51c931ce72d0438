using UnityEngine;

/// <summary>
/// The club's own record as the backend keeps it. Dates are Unix times in seconds; a pack slot
/// date of 0 or less means that slot has not started unlocking. The pack slot and pack timer
/// fields are those of PackSlotDataDownload.
/// </summary>
[System.Serializable]
public class ClubData : PackSlotDataDownload
{
	public int clubID;
	public string clubName;
	public int changeNameCounter;
	public int level;
	public int managerPoints;
	public int cash;
	public int credits;
	public int gamePoints;
	public int numPlayers;
	public int newPlayerCount;
	public int newPlayerUpgrades;
	public int tutorialWins;
	public int tutorialStage;
	public int tutorialComplete;
	public int infoViewedDate;
	/// <summary>
	/// Room of a match still running on the server; empty when there is none to rejoin.
	/// </summary>
	public string roomID;
	public int clanID;
	public string clanName;
	public int clanBadgeID;
	public int clanRoleID;
	public int donatedTotal;
	public int wins;
	public int winsThreeGoal;
	public int consecutiveWin;
	public int consecutiveWinsThreeGoal;
	public int cleanSheets;
	public int consecutiveCleanSheets;
}
