/*
 * Serializable pair of multiplayer club data for the home and away sides.
 */
using System;

[Serializable]
public class HomeAwayMPData
{
	public MPClubData homeClub;

	public MPClubData awayClub;
}
