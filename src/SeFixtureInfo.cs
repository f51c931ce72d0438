/*
 * Describes one fixture as nested plain data for the match engine: fixture-level details, pitch
 * geometry and an entrance point, plus a home and an away team, each with tactics and a player
 * array. A new SeFixtureInfo starts with a complete sample fixture, so every field has a value.
 * SeUtil.GAME_loadToSE then overwrites the seed, stadium, capacity and attendance. It also
 * replaces both team objects with ones built from game data.
 */
using UnityEngine;

public class SeFixtureInfo
{
	/// <summary>
	/// Built-in sample fixture. The pitch is 104 by 78 with friction 0.06, and the entrance sits at
	/// x 52, y -6, outside the y = 0 edge. In each team's player array, slot 0 is null and slots 1
	/// to 11 hold blank players, which matches how TEAM_loadToSE fills teams from index 1.
	/// </summary>
	public SeFixtureInfoData fixtureInfo = new SeFixtureInfoData
	{
		seed = 8,	historyLength = 10,
		tournName = "Division 1",	referee = "JohnSmith",
		stadium = "Deepdale",	date = "Monday 7 Jan 2013",
		capacity = 22000,	attendance = 16200,
		pitch = new SePitchData
		{
			size = new SePitchSizeData{ x = 104, y = 78 },
			friction = 0.06f
		},
		pitchEntrance = new SePitchPosData { x = 52, y = -6 },
		home = new SeFixtureInfoTeamData
		{
			clubDataID = 61,
			name = "Preston North End",
			manager = "Joe Bloggs",
			isAI = true,	kitID = "326",	kitIDAway = "356",
			colour = "#E90202",	colourAway = "#9505f0",
			numberColour = "#FFFFFF",	numberColourAway = "#63D0FD",
			inst = "442",	formations = "442",
			direction = 1,
			players = new SePlayerInfo[] { null, new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo() },
			tacticsData = new TacticsData()
			{ formationID = 0, lineup = new int[]{ 0,1,2,3,4,5 }, powerCards = new int[]{ 0,1,2,3,4,5 } }
		},
		away = new SeFixtureInfoTeamData
		{
			clubDataID = 31,
			name = "Everton",
			manager = "David Moyes",
			isAI = true,	kitID = "278",	kitIDAway = "13",
			colour = "#E90202",	colourAway = "#FEEC25",
			numberColour = "#FFFFFF",	numberColourAway = "#2551B2",
			inst = "442",	formations = "442",
			direction = 1,
			players = new SePlayerInfo[] { null, new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo(), new SePlayerInfo() },
			tacticsData = new TacticsData()
			{ formationID = 0, lineup = new int[]{ 0,1,2,3,4,5 }, powerCards = new int[]{ 0,1,2,3,4,5 } }
		}
	};

	/// <summary>
	/// Fixture-level record. seed is overwritten by the fixtureseed argument in GAME_loadToSE;
	/// historyLength keeps its sample value of 10 there.
	/// </summary>
	public class SeFixtureInfoData
	{
		public int seed;	public int historyLength;
		public string tournName;	public string referee;
		public string stadium;	public string date;
		public int capacity;	public int attendance;
		public SePitchData pitch;
		public SePitchPosData pitchEntrance;
		public SeFixtureInfoTeamData home;
		public SeFixtureInfoTeamData away;
	}
	
	/// <summary>
	/// Per-team record. Colours are text strings: the sample data uses a leading '#', while
	/// TEAM_loadToSE writes six hex digits without one.
	/// </summary>
	public class SeFixtureInfoTeamData
	{
		public int clubDataID;
		public string name;	public string manager;
		public bool isAI;
		public string kitID;	public string kitIDAway;
		public string colour;	public string colourAway;
		public string numberColour;	public string numberColourAway;
		public string inst;	public string formations;
		/// <summary>
		/// TEAM_loadToSE sets this to the tactics formation ID minus one; the sample data leaves it
		/// at 0.
		/// </summary>
		public int formationID;
		public int direction;

		public TacticsData tacticsData;
		/// <summary>
		/// Holds 13 slots. Slot 0 stays null because TEAM_loadToSE writes player i at index i + 1,
		/// so slots 1 to 12 can hold at most 12 players.
		/// </summary>
		public SePlayerInfo[] players = new SePlayerInfo[13];
	}
	
	/// <summary>
	/// Player record for the engine. TEAM_loadToSE fills it from PlayerData: foot becomes "r", "l"
	/// or "b", and the float skills come from an indexed attribute array. Which skill receives a
	/// given index depends on whether the player is a goalkeeper, so some fields stay 0 for a given
	/// player.
	/// </summary>
	public class SePlayerInfo
	{
		public string name;	public string surname;
		public string playerImageUrl;
		public string positionString;
		public int formationPosition;
		public int playerDataID;
		public int playerStarRating;
		public int playerCost;
		/// <summary>
		/// rating is filled from the level rating, while ratingOrig keeps PlayerData.rating
		/// unchanged.
		/// </summary>
		public string foot;	public int rating;
		public int ratingOrig;	public int level;
		public float height;	public float weight;
		public float aerialAbility;
		public float pace;	public float strength;
		public float aggression;	public float composure;
		public float concentration;	public float determination;
		public float creativity;	public float leadership;
		public float longThrows;	public float movement;
		public float positioning;	public float workRate;
		public float commandOfArea;	public float distribution;
		public float handling;	public float oneOnOnes;
		public float shotStopping;	public float flair;
		public float marking;	public float tackling;
		public float finishing;	public float dribbling;
		public float longshots;
		public float crossing;
		public float control;	public float longPassing;
		public float passing;	public float corners;
		public float freekicks;	public float penalties;
		public float stamina;	public float volleying;
		/// <summary>
		/// Both workrate and workRate receive the same attribute value (index 27) in TEAM_loadToSE.
		/// </summary>
		public float workrate;	public float fitness;
		public float savingPenalties;
		public int[] abilities; 
		public int hairColour;
		public int hairstyle;
		public int skinColour;
		public int facialHair;
	}
	
	/// <summary>
	/// Position on the pitch in the same units as SePitchSizeData, such as the entrance point.
	/// </summary>
	public class SePitchPosData
	{
		public float x;	public float y;
	}
	
	/// <summary>
	/// Pitch geometry paired with a friction coefficient.
	/// </summary>
	public class SePitchData
	{
		public SePitchSizeData size;
		public float friction;
	}
	
	public class SePitchSizeData
	{
		public float x;	public float y;
	}
}
