/*
 * Converts the game's club, tactics and player data into the SeFixtureInfo structure.
 * GAME_loadToSE fetches the home and away club data and reduces each squad to its lineup players
 * via GetSquadData. It logs squads and formations, then overwrites fields of a fresh sample
 * fixture. Each team is built with TEAM_loadToSE, which maps player fields and an indexed
 * attribute array onto SePlayerInfo. The finished data is handed to SeWindow.setFixtureInfo and
 * returned.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeUtil
{
	public SeUtil ()
	{
	}
	
	public SeFixtureInfo GAME_loadToSE (GameData gd, int fixture, int fixturetime, int fixtureseed)
	{
		int formationID = gd.tacticsData.formationID - 1;

		MPClubData homeClubData = gd.mpData.GetHomeClubData();
		MPClubData awayClubData = gd.mpData.GetAwayClubData();

		// Each list holds only lineup players, in lineup order, so list position matches the order
		// later written into the player slots.
		List<PlayerData> homePlayers = GetSquadData (homeClubData.tacticsData, homeClubData.playerData.ToArray ());
		List<PlayerData> awayPlayers = GetSquadData (awayClubData.tacticsData, awayClubData.playerData.ToArray ());
		foreach (PlayerData pd in homePlayers) {
			Debug.Log ("Home team player = " + pd.playerName);		
		}
		
		foreach (PlayerData pd in awayPlayers) {
			Debug.Log ("Away team player = " + pd.playerName);		
		}
		
		TacticsData tdHome = homeClubData.tacticsData;
		TacticsData tdAway = awayClubData.tacticsData;

		Debug.Log ("Home formation = " + tdHome.formationID);
		Debug.Log ("Away formation = " + tdAway.formationID);
		
		foreach (int lineupService in tdHome.lineup) {
			Debug.Log ("Home Lineup = " + lineupService);
		}
		
		foreach (int lineupService in tdAway.lineup) {
			Debug.Log ("Away Lineup = " + lineupService);
		}

		string homeClubName = homeClubData.clubName;
		string awayClubName = awayClubData.clubName;

		// Both teams get club ID 0 instead of the clubDataID values in the sample fixture.
		int homeClubID = 0;
		int awayClubID = 0;
		

		SeFixtureInfo seFixtureInfo = new SeFixtureInfo ();
		SeFixtureInfo.SeFixtureInfoData fixtureInfo = seFixtureInfo.fixtureInfo;
		
		int seed = 12345;
		fixtureInfo.stadium = "Stadium Name";
		fixtureInfo.capacity = 99999;
		// The caller's seed replaces the sample value of 8. Stadium, capacity and attendance are
		// replaced with fixed values.
		fixtureInfo.seed = fixtureseed;
		Debug.Log ("Fixture Seed = " + fixtureseed);
		fixtureInfo.attendance = 89999;
		
		// These calls replace the sample team objects entirely, so the sample kits, managers and
		// AI flags are not carried over.
		fixtureInfo.home = TEAM_loadToSE (homeClubName, homeClubID, homePlayers, tdHome, "home");
		fixtureInfo.away = TEAM_loadToSE (awayClubName, awayClubID, awayPlayers, tdAway, "away");
	
		// The fixture data is passed on before the wrapper object is returned.
		SeWindow.setFixtureInfo(fixtureInfo);
		seFixtureInfo.fixtureInfo = fixtureInfo;
		return seFixtureInfo;
	}
	
	/// <summary>
	/// Walks the lineup and, for each ID, scans every player, adding each player whose playerDataID
	/// matches. Example: lineup {7, 3} with players whose IDs are 3 and 7 gives [player 7, player
	/// 3]. An ID with no match is skipped, and a duplicated player ID adds that player once per
	/// copy. An empty lineup gives an empty list.
	/// </summary>
	private List<PlayerData> GetSquadData (TacticsData tacticsData, PlayerData [] playerData)
	{
		int formation = tacticsData.formationID;
		List<PlayerData> squadData = new List<PlayerData> ();
		
		for (int i = 0; i < tacticsData.lineup.Length; i++) {
			for (int j = 0; j < playerData.Length; j++) {
				PlayerData pd = playerData [j];
				int playerID = tacticsData.lineup [i];
				if (playerID == pd.playerDataID) {
					squadData.Add (pd);
				}
			}			
		}
		return squadData;
	}


	/// <summary>
	/// Builds one team. formationID is shifted down by one, so tactics formation 3 becomes 2.
	/// Colour is "FF0000" only when homeAway is exactly "home", and "0000FF" otherwise. Kit,
	/// manager and number colours stay null.
	/// </summary>
	public SeFixtureInfo.SeFixtureInfoTeamData TEAM_loadToSE (string clubName, int clubID, List<PlayerData> pd, TacticsData tacticsData, string homeAway)
	{
		SeFixtureInfo.SeFixtureInfoTeamData seFixtureInfoTeamData = new SeFixtureInfo.SeFixtureInfoTeamData ();
		seFixtureInfoTeamData.name = clubName;
		seFixtureInfoTeamData.clubDataID = clubID;
		seFixtureInfoTeamData.formationID = tacticsData.formationID - 1;
		
		if (homeAway == "home") {
			seFixtureInfoTeamData.colour = "FF0000";
		} else {
			seFixtureInfoTeamData.colour = "0000FF";
		}
		for (int i = 0; i < pd.Count; i++) {
			PlayerData pd1 = pd [i];
			
			SeFixtureInfo.SePlayerInfo sePlayerInfo = new SeFixtureInfo.SePlayerInfo ();
			// foot code 0 maps to "r" and 1 to "l"; any other value maps to "b".
			if (pd1.foot == 0)
				sePlayerInfo.foot = "r";
			else if (pd1.foot == 1)
				sePlayerInfo.foot = "l";
			else
				sePlayerInfo.foot = "b";
			sePlayerInfo.abilities = pd1.abilities;
			sePlayerInfo.hairColour = pd1.hairColour;
			sePlayerInfo.hairstyle = pd1.hairstyle;
			sePlayerInfo.skinColour = pd1.skinColour;
			sePlayerInfo.facialHair = pd1.facialHair;	
			
			sePlayerInfo.playerDataID = pd1.playerDataID;
			// Looks up the GameObject named "GameManager" for every player, and stores the name it
			// returns as the surname.
			sePlayerInfo.surname = GameObject.Find ("GameManager").GetComponent<GameManager> ().getPlayerName (pd1.playerDataID, string.Empty);
			sePlayerInfo.positionString = pd1.positionString;
			sePlayerInfo.playerImageUrl = pd1.playerPhotoFilename;
			sePlayerInfo.playerStarRating = pd1.levelRating;
			sePlayerInfo.playerCost = pd1.playerCost;
			sePlayerInfo.ratingOrig = pd1.rating;
			sePlayerInfo.level = pd1.level;
			// positionID 1 marks a goalkeeper. This flips attribute indices 10 to 16 from outfield
			// skills to keeper skills.
			bool isGK = (pd1.positionID == 1);
			
			// Each array index maps to one skill in the switch. Indices 3, 9 and 26 have no case,
			// and indices beyond 27 are ignored. A shorter array simply leaves the remaining
			// skills at 0.
			double[] attributes = PlayerAttributes.Instance().getPlayerAttributes(pd1);
			
			for (int i1 = 0; i1 < attributes.Length; i1++) {
				float attr = (float)attributes [i1];
				switch (i1) {
				case 0:
					sePlayerInfo.aggression = attr;
					break;
				case 1:
					sePlayerInfo.composure = attr;
					break; 
				case 2:
					sePlayerInfo.concentration = attr; 
					break; 
				case 4:
					sePlayerInfo.pace = attr; 
					break; 
				case 5:
					sePlayerInfo.strength = attr; 
					break; 
				case 6:
					sePlayerInfo.aerialAbility = attr; 
					break; 
				case 8:
					sePlayerInfo.leadership = attr; 
					break;
				case 7:
					sePlayerInfo.flair = attr; 
					break;
				case 10:
					if (isGK)
						sePlayerInfo.commandOfArea = attr; 
					else 
						sePlayerInfo.marking=attr;
					break;
				case 11:
					if (isGK)
						sePlayerInfo.distribution = attr; 
					else 
						sePlayerInfo.tackling=attr;
					break; 
				case 12:
					if (isGK)
						sePlayerInfo.handling = attr; 
					else 
						sePlayerInfo.positioning = attr;
					break; 
				case 13:
						if (isGK)
							sePlayerInfo.oneOnOnes = attr; 
						else 
							sePlayerInfo.creativity = attr;
					break; 
				case 14:
					if (isGK)
						sePlayerInfo.shotStopping = attr; 
					else 
						sePlayerInfo.movement = attr;
					break; 
				// Keepers take positioning from index 15, outfield players from index 12, so the
				// same field can come from two different indices.
				case 15:
					if (isGK)
						sePlayerInfo.positioning = attr; 
					else 
						sePlayerInfo.finishing = attr;
					break;
				case 16:
					if (isGK)
						sePlayerInfo.savingPenalties = attr; 
					else 
						sePlayerInfo.dribbling = attr;
					break; 
				case 17:
					sePlayerInfo.longshots = attr; 
					break; 
				case 18:
					sePlayerInfo.crossing = attr; 
					break; 
				case 19:
					sePlayerInfo.control = attr; 
					break; 
				case 20:
					sePlayerInfo.longPassing = attr; 
					break; 
				case 21:
					sePlayerInfo.passing = attr; 
					break; 
				case 22:
					sePlayerInfo.corners = attr; 
					break; 
				case 23:
					sePlayerInfo.freekicks = attr; 
					break; 
				case 24:
					sePlayerInfo.penalties = attr; 
					break; 
				// The attribute value is replaced by 20 for both keepers and outfield players, so
				// stamina ends at 20 whenever the array reaches index 25.
				case 25:
					sePlayerInfo.stamina = attr; 
					if (isGK)
						sePlayerInfo.stamina = 20; 
					else
						sePlayerInfo.stamina = 20; 
					break; 
				case 27:
					sePlayerInfo.workRate = attr; 
					sePlayerInfo.workrate = attr; 
					break; 
				}
			}
			
			sePlayerInfo.formationPosition = pd1.positionFormationID;
			sePlayerInfo.rating = pd1.levelRating;
			sePlayerInfo.height = pd1.height;
			sePlayerInfo.weight = pd1.weight;
			sePlayerInfo.name = pd1.playerName;
			// Set inside the loop, so a team with an empty player list keeps tacticsData null.
			seFixtureInfoTeamData.tacticsData = tacticsData;
			// Player i goes to slot i + 1, leaving slot 0 null; with 13 slots, up to 12 players
			// fit.
			seFixtureInfoTeamData.players [i + 1] = sePlayerInfo;
		}
		return seFixtureInfoTeamData;
	}
}
