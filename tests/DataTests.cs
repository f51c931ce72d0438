/*
 * Parses an initial-download reply with JsonUtility into a GameManager's configData and gameData,
 * as the game does on launch. It checks that each field lands with its type, then checks the Util
 * and PlayerFunctions rules that read those tables.
 */
using BRITEVEX.Player.PlayerFunctions;
using UnityEngine;
using Xunit;

public class DataTests : UnityTestBase
{
	// A "clubdataunity" reply as protocol.md shapes it: InitialDataDownload {configData, gameData}.
	const string Body = @"{'configData':{
		'configCardBoundaries':[75,85],
		'configManagerLevel':{'xpNextLevel':[0,20,50,100],'abilityCooldown':[1.0,0.98,0.96,0.94]},
		'configPackData':[{'arenaData':[0,400,800]},{'arenaData':[20,30,40]},
			{'buyPackAmount':[20,30,40],'packCardRewardsTotal':[6,7,8]}],
		'configPowerCards':[{'abilityName':'Ultimate Rage','powerCardCost':[4,5],
			'effects':[{'id':1,'name':'Aggression','amount':[15,17.5]}]}],
		'configChallengeName':['Hat-trick Hero','Clean Sheet'],
		'configTok':'tok-123'},
	'gameData':{
		'clubData':{'clubID':1,'clubName':'Riverside United','level':2,'cash':2500,'credits':350,'gamePoints':450,'tutorialWins':2},
		'playerData':[{'playerDataID':101,'playerName':'Tomas Brenner','positionID':1,'rating':72,'levelRating':63,'height':190.5,'abilities':[16,2]},
			{'playerDataID':102,'playerName':'Luis Ortega','positionID':16384,'rating':86}],
		'playerDataIDs':[101,102],
		'serverTime':1735689600}}";

	[Fact]
	public void InitialDataDownload_FieldsLand_AndGameRulesReadThem()
	{
		// As GameManager.GetInitialDataCallback reads the reply, before it draws the screens.
		GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
		// Body is written with single quotes; JsonUtility needs the double quotes that Replace
		// puts back.
		InitialDataDownload initialDataDownload = JsonUtility.FromJson<InitialDataDownload>(Body.Replace('\'', '"'));
		gm.configData = initialDataDownload.configData;
		gm.gameData = initialDataDownload.gameData;

		ClubData club = gm.gameData.clubData;
		Assert.Equal("Riverside United", club.clubName);
		Assert.Equal(2500, club.cash);
		Assert.Equal(350, club.credits);
		Assert.Equal(new[] { 101, 102 }, gm.gameData.playerDataIDs);
		PlayerData keeper = gm.gameData.playerData[0];
		Assert.Equal("Tomas Brenner", keeper.playerName);
		Assert.Equal(63, keeper.levelRating);
		Assert.Equal(190.5f, keeper.height);
		Assert.Equal(new[] { 16, 2 }, keeper.abilities);
		Assert.Equal(1735689600, gm.gameData.serverTime);
		// Body has no mpData, yet the test expects an object there after parsing.
		Assert.NotNull(gm.gameData.mpData);
		Assert.Equal("tok-123", gm.configData.configTok);
		Assert.Equal(17.5f, gm.configData.configPowerCards[0].effects[0].amount[1]);

		// 450 game points -> arena 2: its pack price and card count, the arena's cash win.
		Assert.Equal(Translation.GetText("string-arena") + " 2", Util.GetArenaLevelName());
		// Arena 2 picks the second entry of buyPackAmount [20,30,40] and of packCardRewardsTotal
		// [6,7,8].
		Assert.Equal(30, Util.GetBuyPackAmount(3, 0));
		Assert.Equal(7, Util.GetPackCardTotal(3, 0));
		// Arena 2 reads the second entry of arenaData [20,30,40].
		Assert.Equal(30, Util.GetArenaLevelCashWin(2));
		// Arena level 3 reads the third entry of the points table [0,400,800].
		Assert.Equal(800, Util.GetArenaPointsLevel(3));
		// Level 2 reads xpNextLevel[2], which is 50.
		Assert.Equal(50, Util.GetNextManagerLevelXP(club.level));
		// Challenge numbers are 1-based: 2 gives the second name.
		Assert.Equal("Clean Sheet", Util.GetChallengeName(2));
		Assert.Equal(4, Util.getPowerCardCost(1));
		// An id with no matching power card costs 0.
		Assert.Equal(0, Util.getPowerCardCost(1001));
		// A rating of 86 is past the 85 boundary, so it gives card type 2.
		Assert.Equal(2, PlayerFunctions.GetPlayerCardType(gm.gameData.playerData[1].rating));

		// In training (arena 0) packs cost what they cost in arena 1.
		club.gamePoints = 0;
		// With no game points and no tutorial wins, the club counts as arena 0.
		club.tutorialWins = 0;
		Assert.Equal(20, Util.GetBuyPackAmount(3, 0));
		Assert.Equal(6, Util.GetPackCardTotal(3, 0));
	}
}
