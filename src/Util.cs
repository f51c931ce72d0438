using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

//Util Class

public class Util {
	/// <summary>
	/// Values start at 1 so they match the powerCardDataID used by the switches below; the config
	/// arrays are indexed by this value minus one.
	/// </summary>
	public enum PowerCards
	{
		Attack=1,
		Defence=2,
		FitnessBoost=3,
		Speed=4,
		Goalkeeper=5,
		PowerShots=6,
		Possession=7,
		RangedShots=8,
		ShrinkGoals=9,
		FitnessReduction=10,
		FreezePlayers=11,
		WeakShots=12,
		SpeedAttack=13,
		DoublePhysical=14,
		PowerAttack=15,
		PowerSpeed=16,
		SpecialShots=17,
		DoubleDefence=18,
		SpeedDefence=19,
		FitnessDefence=20,
		SuperAttack=21,
		SuperDefence=22,
		SuperShots=23,
		SuperPhysical=24
	}
	
	//Gets the formation name from the formationID given.
	public static string getFormationName(int formationID)
	{
		// Any unknown ID, including 0, falls back to the first formation.
		switch(formationID)
		{
			case 1:
			default:
				return "2-1-1";
			
			case 2:
				return "1-2-1";
			
			case 3:
				return "2-0-2";
			
			case 4:
				return "1-1-2";
		}
	}

	public static string GetClubNameOfClanMember (string customerID)
	{
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		string clubName = string.Empty;
	
		// Keeps scanning after a match, so with duplicate IDs the last member wins; no match
		// returns an empty string.
		for (int i=0; i < gameManager.gameData.clanData.clanMembers.Length; i++) {
			string id = gameManager.gameData.clanData.clanMembers [i].customerID.ToString ();

			if (id == customerID) {
				clubName = gameManager.gameData.clanData.clanMembers [i].clubName;
			}
		}
		return clubName;

	}

	//Used to animate a Text component so instead of just updating the numeric value the text component 
	//ends up incrementing or decrementing until the target value is reached.
	public static void updateIntTextAnimation(int startAmount, int endAmount, float time, GameObject componentName)
	{
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();

		
		Util.DebugLog ("updateIntTextAnimation" + componentName);
		gameManager.updateAmountAnimation = true;
		gameManager.amountStartTime = time;
		gameManager.amountStartAnimation = startAmount;
		gameManager.amountEndAnimation = endAmount;
		gameManager.amountComponent = componentName;
		// Resets progress so a new animation always starts from startAmount.
		gameManager.tAnimation = 0;

	}


	//Converts the hex code from the string ColorCode field entered in the Assets > Data >Color & Name JSON Database
	//and converts it into the colour value that is used
	public static Color HexToColour(string hex)
	{
		// Expects six or eight hex digits with no leading '#'; shorter or non-hex input throws.
		var r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		var g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		var b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		// Alpha is read only when exactly eight digits are given, otherwise the colour is fully
		// opaque.
		var a = hex.Length == 8 ? byte.Parse(hex.Substring(6,2), System.Globalization.NumberStyles.HexNumber) : (byte)255; 
		// 0.003921569 is 1/255, mapping each byte to 0..1, so "FF" becomes 1.0.
		return new Color(0.003921569f * r, 0.003921569f * g, 0.003921569f * b, 0.003921569f * a);
	}

	public static int GetNumDecimalPlaces(float value)
	{
		// Splits on '.', so in a culture that writes a decimal comma this always returns 0.
		string[] splitDecimalFloat = value.ToString().Split('.');
		int numDecimals =0;

		if(splitDecimalFloat.Length > 1)  //This is to check that it actually has decimals before we attemt to work out how many
		{
			numDecimals = splitDecimalFloat[1].Length;
		}

		return numDecimals;
	}

	public static int GetNextManagerLevelXP (int currentLevel)
	{
		ConfigData configData = GameObject.Find("GameManager").GetComponent<GameManager>().configData;
	
		// Past the last configured level the next-level XP is 0.
		if (currentLevel >= configData.configManagerLevel.xpNextLevel.Length) {
			return 0;
		} else {
			return configData.configManagerLevel.xpNextLevel [currentLevel];
		}
	}

	//Gets the name of the cash reward for pack results
	public static string GetCashName (int cashLevel)
	{
		switch (cashLevel) {
		case 1:
			return Translation.GetText ("wallet-of-cash");
			
		case 2:
			return Translation.GetText ("briefcase-of-cash");
		
		case 3:
			return Translation.GetText ("vault-of-cash");

		default:
			return "Unknown";
		}
	}

	//Gets the Challenge Mode ManagersName text, used for challenge cards and in challenge mode where you play the players.
	public static string GetChallengeManagersName (int level)
	{
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();

		// Level is 1-based; level 0 or beyond the config array throws.
		return gameManager.configData.configChallengeManagerName [level - 1];
	} 
	//Gets the challenge type name from the json.
	public static string GetChallengeName (int level)
	{
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		return gameManager.configData.configChallengeName [level - 1];

	}

	//Get the colour of the pack by pack Type
	public static Color GetPackColor (int packLevel)
	{
		// An unlisted pack level leaves this empty, and HexToColour then throws on Substring.
		string color = string.Empty;

		switch (packLevel)
		{
			case 1:   //free pack
				color="9C9C9C";  //grey
				break;
			case 2:   //goal pack
				color="9C9C9C";  //grey
				break;
			case 3:   //silver pack
				color="9C9C9C";  //grey
				break;
			case 4:   //gold pack
				color="8A6005";  
				break;
			case 5: //Champions pack
				color="228B22";  
				break;
			case 6: //Super Champions pack
				color="0073E9";   
				break;
			case 7: //ultimate pack
				color="78329F";  
				break;
		}

		return HexToColour (color);
		
	}



	public static string GetPackName (int packLevel, bool shortName)
	{
		if (shortName) {
			switch (packLevel) {
			case 1:
				return Translation.GetText ("free");
			case 2:
				return Translation.GetText ("goal");
			case 3:
				return Translation.GetText ("silver");
			case 4:
				return Translation.GetText ("gold");
			case 5:
				return Translation.GetText ("champions");
			case 6:
				return Translation.GetText ("super-champions");
			case 7:
				return Translation.GetText ("ultimate");
			}
		} else {
			switch (packLevel) {
			case 1:
				return Translation.GetText ("free-pack");
			case 2:
				return Translation.GetText ("goal-pack");
			case 3:
				return Translation.GetText ("silver-pack");
			case 4:
				return Translation.GetText ("gold-pack");
			case 5:
				return Translation.GetText ("champions-pack");
			case 6:
				return Translation.GetText ("super-champions-pack");
			case 7:
				return Translation.GetText ("ultimate-pack");
			}
		}
		// Reached for any pack level outside 1 to 7 in either mode.
		return "Unknown";
	}

	//Converts the game points for the Team Rank into an Arena Level for gameplay.
	public static int GetArenaLevel (int trophyPoints)
	{
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();

		// Thresholds must stay in step with GetMinPointsRequiredForArenaLevel; for example 1250
		// points gives arena 4.
		if (trophyPoints >= 3000) {
			return 8;
		} else if (trophyPoints >= 2000) {
			return 7;
		} else if (trophyPoints >= 1700) {
			return 6;
		} else if (trophyPoints >= 1400) {
			return 5;
		} else if (trophyPoints >= 1100) {
			return 4;
		} else if (trophyPoints >= 800) {
			return 3;
		} else if (trophyPoints >= 400) {
			return 2;
		} else if (gameManager.gameData.clubData.tutorialWins >= 2) {
			return 1;
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// Level 9 (4000) has no matching branch in GetArenaLevel, which tops out at 8; unknown levels
	/// give 0.
	/// </summary>
	public static int GetMinPointsRequiredForArenaLevel (int level)
	{
		int points = 0;
		
		switch (level) {
		case 1:
			points = 0;
			break;
		case 2:
			points = 400;
			break;
		case 3:
			points = 800;
			break;
		case 4:
			points = 1100;
			break;
		case 5:
			points = 1400;
			break;
		case 6:
			points = 1700;
			break;
		case 7:
			points = 2000;
			break;
		case 8:
			points = 3000;
			break;
		case 9:
			points = 4000;
			break;
		}
		
		return points;
	}

	public static int GetArenaPointsLevel (int ArenaLevel)
	{
		
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();

		// Levels 9 and above skip the config lookup so they never index past the array.
		if (ArenaLevel >= 9) {
			return 4000;
		}
		// arenaData of the first pack config holds arena points, indexed by level minus one; level
		// 0 throws.
		return gameManager.configData.configPackData [0].arenaData [ArenaLevel - 1];
	}

	public static int GetArenaLevelCashWin (int ArenaLevel)
	{
		
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		// The second pack config's arenaData is reused for cash wins; level 0 throws.
		return gameManager.configData.configPackData [1].arenaData [ArenaLevel - 1];
	}


	public static string GetArenaLevelName(int? level=null)
	{
		string levelgetname=null;
		string arenaTitle = Translation.GetText ("string-arena");
		
		// With no level the current arena is derived from the club's game points, so this may read
		// "Arena 0" in training.
		if (level==null)
		{
			GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
			levelgetname =arenaTitle+" "+ GetArenaLevel (gameManager.gameData.clubData.gamePoints);
		
		}
		else
		{
			levelgetname = arenaTitle+" "+ level;
		}

		return levelgetname;
	}

	public static string GetArenaName(int arenaLevel)
	{
		switch (arenaLevel) {
		case 0:
			return Translation.GetText ("arenaName-Training");
		case 1:
			return Translation.GetText ("arenaName-Paris");
		case 2:
			return Translation.GetText ("arenaName-Cairo");
		case 3:
			return Translation.GetText ("arenaName-London");
		case 4:
			return Translation.GetText ("arenaName-RioDeJaneiro");
		case 5:
			return Translation.GetText ("arenaName-Moscow");
		case 6:
			return Translation.GetText ("arenaName-Shanghai");
		case 7:
			return Translation.GetText ("arenaName-NewYork");
		case 8:
			return Translation.GetText ("arenaName-Tokyo");
		case 9:
			return Translation.GetText ("arenaName-Rome");
		default:
			return "??";
		}
	}
	//get the number of guaranteed elite cards in a pack
	public static int GetPackCardGuaranteeElite (int packLevel, int ArenaLevel)
	{
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		// 0 means "use the player's current arena"; in training the first arena is used.
		if (ArenaLevel == 0) {
			ArenaLevel = Math.Max (1, GetArenaLevel (gameManager.gameData.clubData.gamePoints));
		}
		return gameManager.configData.configPackData [packLevel - 1].packCardRewardsGuaranteedElite [ArenaLevel - 1];
	}

	public static int GetPackCardGuaranteeSuperb (int packLevel, int ArenaLevel)
	{
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		if (ArenaLevel == 0) {
			ArenaLevel = Math.Max (1, GetArenaLevel (gameManager.gameData.clubData.gamePoints));
		}
		return gameManager.configData.configPackData [packLevel - 1].packCardRewardsGuaranteedSuperb [ArenaLevel - 1];
	}

	public static int GetPackCardTotal (int packLevel, int ArenaLevel)
	{
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		if (ArenaLevel == 0) {
			ArenaLevel = Math.Max (1, GetArenaLevel (gameManager.gameData.clubData.gamePoints));
		}
		return gameManager.configData.configPackData [packLevel - 1].packCardRewardsTotal [ArenaLevel - 1];
	}


	//Gets the amount of cash for the pack reward, these are logic levels not index (no zero arrays)
	public static int GetPackCashRewardAmount (int packLevel, bool higher, int ArenaLevel)
	{
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		if (ArenaLevel == 0) {
			ArenaLevel = Math.Max (1, GetArenaLevel (gameManager.gameData.clubData.gamePoints));
		}
		if (higher) {
			return gameManager.configData.configPackData [packLevel - 1].packCashRewardsHigher [ArenaLevel - 1];
		} else {
			return gameManager.configData.configPackData [packLevel - 1].packCashRewardsLower [ArenaLevel - 1];
		}
	}

	//Gets the amount of cash to buy this pack
	public static int GetBuyPackAmount (int packLevel, int ArenaLevel)
	{
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		if (ArenaLevel == 0) {
			ArenaLevel = GetArenaLevel (gameManager.gameData.clubData.gamePoints);
		}
		// In training the prices of the first arena are shown
		if (ArenaLevel == 0) {
			ArenaLevel = 1; // No 0 values for this array which is why we do this
		}
		return gameManager.configData.configPackData [packLevel - 1].buyPackAmount [ArenaLevel - 1];
	}

	public static int GetPackOpenNowTime(int packLevel)
	{
		// Returns seconds; pack level 2 and unknown levels use the 24h default.
		switch(packLevel)
		{
			case 1:
				return 15;
			case 3:
				return 10800; // seconds in 3h 
			case 4:
				return 28800; // seconds in 8h
			case 5:
				return 43200; // seconds in 12h
			case 6:
				return 43200; // seconds in 12h
			case 7:
				return 86400; // seconds in 24h 
		}
		return 86400;
	}

	//Credit cost to complete open pack now
	public static int GetPackOpenNowCredits(int packLevel)
	{
		// Credits scale with open time: 18 credits per 3 hours, for example 8h costs 48.
		switch(packLevel)
		{
			case 1:
				return 0;
			case 3:
				return 18; // credits
			case 4:
				return 48; // credits
			case 5:
				return 72; // credits
			case 6:
				return 72; // credits
			case 7:
				return 144; // credits 
		}
		return 144;
	}

//function to change colour of part of a string
	public static string ChangeStringColour(string color, string word)
	{
		string html = "<color="+ color + ">"+word +"</color>";
		return html;
	}

	public static string NumberFormatter(float number)
	{
		string numberString = number.ToString("n0");
		// Group separators become spaces, e.g. 1234567 gives "1 234 567" in a comma-grouping
		// culture.
		numberString = numberString.Replace (",", " ");
		return numberString;
	}
	
	public static int getPowerCardCost(int powerCardDataID)
	{
		ConfigData configData = GameManager.Instance().configData;
		int configID = powerCardDataID - 1;  //json arrays have + 1 to make the switch debugging easier
		// Player cards (1001+) fall outside the config array and cost 0; IDs of 0 or less still
		// throw.
		if(((configID) < configData.configPowerCards.Length))  //this tests whether this is a player card (over 1000)
		{
			return configData.configPowerCards[configID].powerCardCost[0];
		}
		return 0;
	}

	//get all attribute boost power card info
	public static string getPowerBoostInfo(int powerID)
		{
		ConfigData configData = GameManager.Instance().configData;
		float p = configData.configPowerCards [powerID].powerCardEffect[0];
		string powerCardTypeName = string.Empty;
		switch(powerID)
			{
			case 0:  //Attack
				powerCardTypeName = powerCardTypeName+"+"+p+"% Attacking Attributes";//Attacking Attributes
				break;
			case 1:  //Defence
				powerCardTypeName =  powerCardTypeName+"+"+p+ "% Defending Attributes";//Defending Attributes
				break;
			case 2:  //Fitness Boost
				powerCardTypeName = powerCardTypeName+"+"+p +"% Fitness Restored";//Fitness Restored
				break;
			case 3:  //Speed
				powerCardTypeName =  powerCardTypeName+"+"+p +"% Pace Attribute";//Pace Attribute
				break;
			case 4:  //Goalkeeper
				powerCardTypeName =  powerCardTypeName+"+"+p +"% Goalkeeping Attributes";//Goalkeeping Attributes
				break;
			case 5:  //Power Shots
				powerCardTypeName = powerCardTypeName+"+"+p +"% Shot Power";//Shot Power
				break;
			case 6:  //Possession
				// Possession has no numeric effect, so its text stays empty; IDs above 11 also
				// return empty.
				powerCardTypeName += string.Empty;
				break;
			case 7:  //Ranged Shots
				powerCardTypeName =  powerCardTypeName+"+"+p +"% Long Shot Power";//Long Shot Power
				break;
			case 8:  //Shrink Goal
				powerCardTypeName =powerCardTypeName +"-"+p+ "cm From Goal Width";//- goal width
				break;
			case 9:  //Fitness Reduction
				powerCardTypeName = powerCardTypeName + "-"+p+"% From Opponent Fitness";//-Opponent Fitness
				break;
			case 10:  //Freeze Players
				powerCardTypeName =  powerCardTypeName+"-"+p +"% From Opponent Pace Attribute";//-Opponent Pace Attribute
				break;
			case 11:  //Weak Shots
				powerCardTypeName = powerCardTypeName +"-"+p+ "% From Opponent Shot Power";//Opponent Shot Power
				break;
			}
		return powerCardTypeName;
		}
	//function to get the PowerCardDuration
	public static float getPowerCardDuration(int powerCardDataID, int level)
	{
		ConfigData configData = GameManager.Instance().configData;
		int configID = powerCardDataID - 1;  //push the id value into the configID as the json arrays have + 1 to make the switch debugging easier
		return configData.configPowerCards[configID].powerCardDuration[level - 1];
	}
	//function to convert the power card name to its string id
	public static string powerCardNameToStringID(string name)
	{
		// Used to build string IDs from display names, e.g. "Fitness Boost" becomes
		// "FitnessBoost".
		var powerCardTypeName = name.Replace(" ", string.Empty).Replace("+", string.Empty).Replace("=", string.Empty);// removes spaces and + and = from the powercard name
		return powerCardTypeName;
	}

	public static string getPowerCardName(int powerCardDataID)
	{
		switch(powerCardDataID)
		{
		case 1:  //Attack
		// Unknown IDs show as "Attack".
		default:
			return "Attack";
		case 2:  //Defence
			return "Defence";
		case 3:  //Fitness Boost
			return "Fitness Boost";
		case 4:  //Speed
			return "Speed";
		case 5:  //Goalkeeper
			return "Goalkeeper";
		case 6:  //Power Shots
			return "Power Shots";
		case 7:  //Possession
			return "Possession";
		case 8:  //Ranged Shots
			return "Ranged Shots";
		case 9:  //ShrinkGoals
			return "Shrink Goals";
		case 10:  //FitnessReduction
			return "Fitness Reduction";
		case 11:  //FreezePlayers
			return "Freeze Players";
		case 12:  //WeakShots
			return "Weak Shots";
		case 13:  //SpeedAttack
			return "Speed Attack";
		case 14:  //DoublePhysical
			return "Double Physical";
		case 15:  //PowerAttack
			return "Power Attack";
		case 16:  //PowerSpeed
			return "Power Speed";
		case 17:  //SpecialShots
			return "Special Shots";
		case 18:  //DoubleDefence
			return "Double Defence";
		case 19:  //SpeedDefence
			return "Speed Defence";
		case 20:  //FitnessDefence
			return "Fitness Defence";
		case 21:  //SuperAttack
			return "Super Attack";
		case 22:  //SuperDefence
			return "Super Defence";
		case 23:  //SuperShots
			return "Super Shots";
		case 24:  //SuperPhysical
			return "Super Physical";
		// Player cards are all 1000+ numbers to make it easier to test with the switch on Card Type font colour and picture from resource folder
		case 1001:  
			return "Player1";
		case 1002:
			return "Player2";
		case 1003:
			return "Player3";
		case 1004:
			return "Player4";
		case 1005:
			return "Player5";
		case 1006:
			return "Player6";
		case 1007:
			return "Player7";
		case 1008:
			return "Player8";
		case 1009:
			return "Player9";
		case 1010:
			return "Player10";
		case 1011:
			return "Player11";
		}
	}
		
	//Get the text for description on upgrades.
	public static string getPowerCardDescription(int powerCardDataID)
	{
		switch(powerCardDataID)
		{
			case (int)Util.PowerCards.ShrinkGoals:
				return "Reduces your Goal size";

			case (int)Util.PowerCards.FitnessBoost:
				return "Increases your players fitness";

			case (int)Util.PowerCards.Possession:
				return "Your team regains control of the ball";

			case (int)Util.PowerCards.FitnessReduction:
				return "Decreases your opponents players fitness";

			case (int)Util.PowerCards.FreezePlayers:
				return "Freezes your opponents speed";

			case (int)Util.PowerCards.WeakShots:
				return "Effects your opponents shot stength";


			// Every card not listed above shares this generic text.
			default:
				return "Improves your players abilities";
		}
	}

	// function to return the actual data as a number for multiplying on the attributes or time.
	//gets the propper effect from the load configpowercard data
	public static float getPowerCardConfigData(int powerCardDataID)
	{ 
		// Player card IDs (1001+) return 0 instead of indexing past the config array.
		ConfigData configData = GameManager.Instance().configData;
		int configID = powerCardDataID - 1;  //push the id value into the configID as the json arrays have + 1 to make the switch debugging easier
		if(((configID) < configData.configPowerCards.Length))  //this tests whether this is a player card (over 1000)
		{
			return configData.configPowerCards[configID].powerCardEffect[0];
		
		}
		return 0;
	}

	//converts the unix timenumber to seconds and coverts to date and time.
	public static string GetDate(int date)
	{
		DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		// The int cast limits timestamps to the 32-bit Unix range.
		int timestamp = (int)(DateTime.UtcNow- epochStart).TotalSeconds;
		string tempTime=string.Empty;
		float tempSec = Mathf.Abs(timestamp - date);
		// Example: 90061 seconds gives 1d 1h 1m 1s.
		float days = Mathf.Floor(tempSec / 86400);
		tempSec -= days * 86400;
		float hours = Mathf.Floor(tempSec / 3600) % 24;
		tempSec -= hours * 3600;
		float minutes = Mathf.Floor(tempSec / 60) % 60;
		tempSec -= minutes * 60;
		float seconds = Mathf.Floor(tempSec % 60);
tempTime = days.ToString () + "d " + hours.ToString () + "h " + minutes.ToString () + "m " + seconds.ToString () + "s";
		return tempTime;
		}
		
		public static System.DateTime UnixTimeStampToDateTime( double unixTimeStamp )
		{
			// Unix timestamp is seconds past epoch
			System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
			// Converted to the device's local time zone.
			dateTime = dateTime.AddSeconds( unixTimeStamp ).ToLocalTime();
			return dateTime;
		}

	//Logging wrapper: logs nothing unless debugLog is switched on (the start host's setting)
	public static bool debugLog;

	public static void DebugLog(string logText)
	{
		if (debugLog)
			Debug.Log(logText);
	}
}
