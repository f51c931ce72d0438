/*
 * Unit tests for player rules, run against a GameManager built from JSON written with single
 * quotes and converted by J. The config fixes card-type boundaries, per-type upgrade tables,
 * manager cooldown multipliers and one power card; each test adds only the game data it needs.
 * Tests that call static functions first create a GameManager and discard the reference, so those
 * calls are checked against that config. UI is built as bare GameObjects whose names match what
 * the tested code looks up with Transform.Find, and the tests then read back the Text and Image
 * values it wrote.
 */
using System.Collections.Generic;
using System.Globalization;
using BRITEVEX.Player.PlayerAttributeFunctions;
using BRITEVEX.Player.PlayerFunctions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests share no fields; each one builds its own GameManager, config and UI objects.
/// </summary>
public class PlayerRulesTests : UnityTestBase
{
	// Card types split at 75 and 85; the upgrade tables give types 0, 1 and 2 a maximum level of 4, 3 and 2.
	const string Config = @"{'configCardBoundaries':[75,85],
		'configPlayerUpgrades':[
			{'requiredCards':[0,2,4,10],'requriedGold':[0,5,20,50],'xpGained':[0,4,5,6]},
			{'requiredCards':[0,2,4],'requriedGold':[0,50,150],'xpGained':[0,6,10]},
			{'requiredCards':[0,2],'requriedGold':[0,1000],'xpGained':[0,25]}],
		'configManagerLevel':{'abilityCooldown':[1.0,0.9,0.8]},
		'configPowerCards':[{'abilityName':'Power Shot','abilityDeployment':1,'powerCardCost':[2,3],'powerCardCoolDown':[30,28],
			'powerCardDuration':[6,5],'powerCardRadius':[15,12],
			'effects':[{'id':1,'name':'Shot Power','amount':[5,12.5]},{'id':2,'name':'Pace','amount':[-3,-4]}]}]}";

	/// <summary>
	/// Replaces every apostrophe, so "{'a':1}" becomes {"a":1}; an apostrophe inside a value would
	/// be turned into a quote as well.
	/// </summary>
	static string J(string text) { return text.Replace('\'', '"'); }

	/// <summary>
	/// JsonUtility leaves fields that are missing from the JSON at their defaults, so "{}" gives
	/// empty game data under the full config.
	/// </summary>
	static GameManager NewGameManager(string gameJson)
	{
		GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
		gm.configData = JsonUtility.FromJson<ConfigData>(J(Config));
		gm.gameData = JsonUtility.FromJson<GameData>(J(gameJson));
		return gm;
	}

	/// <summary>
	/// Names matter here: the code under test finds these objects by path, so a misspelt name gives
	/// a null lookup.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	// The player modal's attribute rows: value box with an Image and its Text, boost and change labels.
	static GameObject AttributeRows(params string[] rows)
	{
		// Each row gets the layout RowText reads: an Attr box with an Image and a child Text, a
		// boost label whose Text sits on a child, and a change label with its own Text.
		GameObject box = new GameObject("Attributes");
		foreach (string row in rows) {
			GameObject r = Child(box, "PlayerModal-" + row + "Outter");
			GameObject attr = Child(r, "PlayerModal-Attr");
			attr.AddComponent<Image>();
			Child(attr, "Text").AddComponent<Text>();
			Child(Child(r, "PlayerModal-AttrManagerBoost"), "Text").AddComponent<Text>();
			Child(r, "PlayerModal-AttrChange").AddComponent<Text>();
		}
		return box;
	}

	static string RowText(GameObject box, string row, string label)
	{
		// GetComponentInChildren also checks the label itself, so it finds both the child Text of
		// the boost label and the Text on the change label.
		return box.transform.Find("PlayerModal-" + row + "Outter").Find(label).GetComponentInChildren<Text>().text;
	}

	[Fact]
	public void UpgradeTable_ByCardType_TargetCostAndAvailability()
	{
		// Only the config is needed, so the game data is left empty.
		NewGameManager("{}");
		// The boundaries belong to the upper type: 74 is type 0, while 75 and 85 already start
		// types 1 and 2.
		Assert.Equal(0, PlayerFunctions.GetPlayerCardType(74));
		Assert.Equal(1, PlayerFunctions.GetPlayerCardType(75));
		Assert.Equal(2, PlayerFunctions.GetPlayerCardType(85));
		Assert.Equal(3, PlayerFunctions.GetMaximumLevel(80));
		// Rating 80 is type 1, and the level indexes its arrays directly: requiredCards[1] = 2,
		// requriedGold[1] = 50 and xpGained[2] = 10.
		Assert.Equal(2, PlayerFunctions.GetLevelProgressTarget(1, 80));
		Assert.Equal(50, PlayerFunctions.GetLevelUpgradeCost(1, 80));
		Assert.Equal(10, PlayerFunctions.GetLevelUpgradeXPGained(2, 80));
		// The target is a minimum: two cards meet it and one card does not.
		Assert.True(PlayerFunctions.IsUpgradeAvailable(1, 80, 2));
		Assert.False(PlayerFunctions.IsUpgradeAvailable(1, 80, 1));
		// At the maximum level nothing is due and nothing can be paid.
		Assert.Equal(0, PlayerFunctions.GetLevelProgressTarget(3, 80));
		// A cost of int.MaxValue means no cash balance can ever cover it.
		Assert.Equal(int.MaxValue, PlayerFunctions.GetLevelUpgradeCost(3, 80));
		Assert.False(PlayerFunctions.IsUpgradeAvailable(3, 80, 100));
	}

	[Fact]
	public void CheckForUpgradablePlayers_CountsOnlyUpgradesTheCashCovers()
	{
		// With 100 cash, player 1 (type 1, cost 50) is covered and player 2 (type 2, cost 1000) is
		// not; only player 3 carries the newPlayer flag.
		GameManager gm = NewGameManager(@"{'clubData':{'cash':100},'playerData':[
			{'playerDataID':1,'rating':80,'level':1,'levelProgress':2},
			{'playerDataID':2,'rating':90,'level':1,'levelProgress':3},
			{'playerDataID':3,'rating':70,'level':3,'levelProgress':9,'newPlayer':1},
			{'playerDataID':4,'rating':70,'level':4,'levelProgress':99}]}");
		// The badge path and a SquadList object must exist before CheckForUpgradablePlayers is
		// called.
		GameObject badge = Child(Child(Child(new GameObject("NavigationBarSlide"), "NavImageLayer"), "SquadImage"), "NewPlayerNotificationImage");
		Child(badge, "Text").AddComponent<Text>();
		new GameObject("SquadList");

		// Players 1 (costs 50) and 2 (costs 1000) are ready; 3 lacks cards, 4 is at its maximum level.
		gm.CheckForUpgradablePlayers(gm.gameData.playerData);
		Assert.Equal(1, gm.gameData.clubData.newPlayerUpgrades);
		Assert.Equal(1, gm.gameData.clubData.newPlayerCount);
		// The badge shows the sum of upgrades and new players: 1 + 1 = 2.
		Assert.Equal("2", badge.GetComponentInChildren<Text>().text);

		gm.gameData.clubData.cash = 1000;
		// A second call gives 2 rather than 3, so the count is recomputed from the players on each
		// call.
		gm.CheckForUpgradablePlayers(gm.gameData.playerData);
		Assert.Equal(2, gm.gameData.clubData.newPlayerUpgrades);
		Assert.Equal("3", badge.GetComponentInChildren<Text>().text);
	}

	[Fact]
	public void GetValueText_ShortensToKMBn_NegativeGetsSpacedMinus()
	{
		// The invariant culture keeps the decimal point a '.' whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Assert.Equal("999", PlayerFunctions.GetValueText(999));
		Assert.Equal("1.5k", PlayerFunctions.GetValueText(1500));
		Assert.Equal("- 1.5k", PlayerFunctions.GetValueText(-1500));
		// Whole results drop the decimals ("2m"), while 1.25bn keeps two.
		Assert.Equal("2m", PlayerFunctions.GetValueText(2000000));
		Assert.Equal("1.25bn", PlayerFunctions.GetValueText(1250000000));
	}

	[Fact]
	public void AbilityStats_ReadLevelFromPowerCardConfig_RechargeScalesWithManagerLevel()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		NewGameManager("{'clubData':{'level':2}}");

		// Level 2 reads index 1: duration 5 s; radius and player power stay 0 and are dropped.
		List<AbilityStatData> stats = PlayerFunctions.GetAbilityStats(0, 2);
		Assert.Equal(3, stats.Count);
		Assert.Equal(2, stats[0].type);
		Assert.Equal(Translation.GetText("ability-duration"), stats[0].name);
		Assert.Equal(5f, stats[0].value);
		Assert.Equal(Translation.GetText("string-time-sec"), stats[0].unit);
		Assert.Equal(1, stats[1].id);
		Assert.Equal("Shot Power", stats[1].name);
		Assert.Equal(12.5f, stats[1].value);
		// 12.5 needs one decimal place and gets a "+" prefix because it is positive.
		Assert.Equal(1, stats[1].numDP);
		Assert.Equal("+", stats[1].prefix);
		Assert.Equal("%", stats[1].unit);
		Assert.Equal(-4f, stats[2].value);
		// The negative effect gets an empty prefix, because the value carries its own sign.
		Assert.Equal(0, stats[2].numDP);
		Assert.Equal("", stats[2].prefix);

		// The power card modal's duration reads the same level's entry (card ids count from 1).
		Assert.Equal(6f, Util.getPowerCardDuration(1, 1));
		Assert.Equal(5f, Util.getPowerCardDuration(1, 2));

		// Base 30/60/90 s by card type, times abilityCooldown[2] = 0.8.
		Assert.Equal(24f, PlayerFunctions.GetAbilityRechargeTime(70), 3);
		Assert.Equal(48f, PlayerFunctions.GetAbilityRechargeTime(80), 3);
		Assert.Equal(72f, PlayerFunctions.GetAbilityRechargeTime(90), 3);
	}

	[Fact]
	public void DrawAttributes_ValuesBoostSlotsAndColourBands()
	{
		// Unlock slots: 0 keeping, 1 tackling, 2 passing, 3 dribbling, 4 shooting, 5 strength, 6 pace.
		NewGameManager("{'managerLevelUnlocksData':[9,0,3,4,5,6,7]}");
		string[] rows = { "Tackling", "Shooting", "Passing", "Dribbling", "Strength", "Pace" };
		GameObject box = AttributeRows(rows);
		// Indexed by GroupedOutfieldAttributes: Tackling, Shooting, Passing, Dribbling, Strength, Pace.
		int[] values = { 86, 85, 71, 70, 26, 25 };
		// The values come in pairs straddling band edges: 86/85, 71/70 and 26/25.
		string[] bands = { "06d20b", "028f05", "028f05", "d2c106", "f78204", "ce0202" };
		// A zero boost is drawn as an empty label, not as "+ 0".
		string[] boosts = { "", "+ 5", "+ 3", "+ 4", "+ 6", "+ 7" };

		PlayerAttributeFunctions.drawAttributes(false, values, box);

		for (int i = 0; i < rows.Length; i++) {
			Transform row = box.transform.Find("PlayerModal-" + rows[i] + "Outter");
			// getAttribute reads back the value that drawAttributes wrote into the row.
			Assert.Equal(values[i], PlayerAttributeFunctions.getAttribute(row));
			Assert.Equal(boosts[i], RowText(box, rows[i], "PlayerModal-AttrManagerBoost"));
			Assert.Equal(Util.HexToColour(bands[i]), row.Find("PlayerModal-Attr").GetComponent<Image>().color);
		}
		Assert.Equal(9, PlayerAttributeFunctions.GetManagerLevelAttributeBoost(GroupedGKAttributes.Goalkeeping, new[] { 9, 0, 3, 4, 5, 6, 7 }));
		// An empty unlock array gives a boost of 0 rather than an index error.
		Assert.Equal(0, PlayerAttributeFunctions.GetManagerLevelAttributeBoost(GroupedGKAttributes.Pace, new int[0]));
	}

	[Fact]
	public void GroupedAttributes_KeeperAndOutfield_MeansOutOf100()
	{
		// levelRating 95 -> 36 on the shifted scale: no rating skew; unlisted ids give w*18+1, listed
		// ones w*17; age 30 takes 0.3 off pace. Means * 5, rounded half to even.
		PlayerData keeper = new PlayerData { positionID = 1, rating = 95, levelRating = 95, age = 30 };
		// Goalkeeping (6*19 + 17)/7*5 = 93.6; passing 17*5; strength (13.6+17+13.6)/3*5 = 73.7; pace (11.9-0.3)*5.
		Assert.Equal(new[] { 94, 85, 74, 58 }, PlayerAttributes.Instance().getGroupedPlayerAttributes(keeper));

		// Position FC only -> description 40 (target man). Tackling 0.4*18+1 = 8.2 -> 41; shooting 19 -> 95;
		// passing (15.4+18.1)/2 -> 83.75; dribbling (15.4+13.6)/2 -> 72.5 -> 72; strength (17+15.3)/2 -> 80.75.
		PlayerData forward = new PlayerData { positionID = 16384, rating = 95, levelRating = 95, age = 30 };
		Assert.Equal(new[] { 41, 95, 84, 72, 81, 58 }, PlayerAttributes.Instance().getGroupedPlayerAttributes(forward));
		// FC with one flank is a wide forward (42) on either side; all three front positions a general forward (44).
		Assert.Equal(42, PlayerAttributes.Instance().getPlayerDescriptionFromPosition(8192 | 16384));
		Assert.Equal(42, PlayerAttributes.Instance().getPlayerDescriptionFromPosition(16384 | 32768));
		Assert.Equal(44, PlayerAttributes.Instance().getPlayerDescriptionFromPosition(8192 | 16384 | 32768));
	}

	[Fact]
	public void UpgradePreview_OnClone_DrawsIncreaseWithoutChangingPlayer()
	{
		// As the player modal does: a clone with levelRating + 2 overrides the stored player.
		PlayerData player = new PlayerData { positionID = 16384, rating = 95, levelRating = 93, age = 30 };
		int[] current = PlayerAttributes.Instance().getGroupedPlayerAttributes(player);
		PlayerData upgraded = (PlayerData)player.Clone();
		upgraded.levelRating += 2;
		// The second argument overrides the stored player, so the preview matches the previous
		// test's rating-95 forward.
		int[] preview = PlayerAttributes.Instance().getGroupedPlayerAttributes(player, upgraded);

		// The stored player is unchanged because only the clone was raised.
		Assert.Equal(93, player.levelRating);
		Assert.Equal(new[] { 41, 95, 84, 72, 81, 58 }, preview);
		GameObject box = AttributeRows("Tackling", "Shooting", "Passing", "Dribbling", "Strength", "Pace");
		// The change labels show preview minus current: tackling 41 - 39 = 2 and shooting 95 - 90
		// = 5.
		PlayerAttributeFunctions.drawAttributesUpgrade(false, current, preview, box, null);
		// At 93 (34 shifted) tackling is 0.4*17+1 = 7.8 -> 39 and shooting 18 -> 90.
		Assert.Equal("+ 2", RowText(box, "Tackling", "PlayerModal-AttrChange"));
		Assert.Equal("+ 5", RowText(box, "Shooting", "PlayerModal-AttrChange"));
	}

	[Fact]
	public void AbilityTriggerButton_ByAbilityKind()
	{
		Assert.Equal(AbilityCatalogue.SHOOT_BUTTON, AbilityCatalogue.GetAbilityTriggerButton(AbilityCatalogue.ROCKET_SHOT));
		Assert.Equal(AbilityCatalogue.PASS_BUTTON, AbilityCatalogue.GetAbilityTriggerButton(AbilityCatalogue.QUICK_LONG_PASS));
		Assert.Equal(AbilityCatalogue.TACKLE_BUTTON, AbilityCatalogue.GetAbilityTriggerButton(AbilityCatalogue.STRONG_TACKLE));
		Assert.Equal(AbilityCatalogue.STANDING_TACKLE_BUTTON, AbilityCatalogue.GetAbilityTriggerButton(AbilityCatalogue.ULTIMATE_RAGE));
		Assert.Equal(AbilityCatalogue.DRIBBLE_BUTTON, AbilityCatalogue.GetAbilityTriggerButton(AbilityCatalogue.STAMINA));
		Assert.Equal(AbilityCatalogue.KEEPER_CHARGE_BUTTON, AbilityCatalogue.GetAbilityTriggerButton(AbilityCatalogue.KEEPER_CHARGE));
		// Keeper boosts are listed under no button.
		Assert.Equal(AbilityCatalogue.UNKNOWN_BUTTON, AbilityCatalogue.GetAbilityTriggerButton(AbilityCatalogue.KEEPER_BOOST));
	}

	[Fact]
	public void PlayerAbility_CountsDownDuration_ReadyOnlyWhenFresh()
	{
		// The config is parsed directly here, and PlayerAbility is handed its power card entry, so
		// no GameManager is built.
		ConfigData config = JsonUtility.FromJson<ConfigData>(J(Config));
		SeFixtureInfo.SeFixtureInfoTeamData team = new SeFixtureInfo.SeFixtureInfoTeamData();
		// Player slot 1 is filled because the cPlayer below is built for index 1.
		team.players[1] = new SeFixtureInfo.SePlayerInfo();
		cPlayer player = new cPlayer(null, team, 1, null);
		PlayerAbility ability = new PlayerAbility(AbilityCatalogue.POWER_SHOT, config.configPowerCards[0], 1, 0, player, 2);

		// Level 2 reads index 1 of each array; its cost is also written into the player's recharge speed.
		Assert.Equal(3, ability.GetAbilityCost());
		Assert.Equal(3f, player.rechargeSpeed);
		Assert.Equal(12f, ability.GetAbilityRadius());
		// A new ability starts on its duration timer, so it cannot be used at once.
		Assert.False(ability.UseAbility());

		PlayerLoop.Step(2f);
		ability.UpdateAbility();
		AbilityState state = ability.GetCurrentState();
		// Duration 5: 3 s left, fill 3/5.
		Assert.Equal(3, state.timePassed);
		Assert.Equal(0.6f, state.timerFillAmount, 4);
		Assert.True(state.onCooldown);
		Assert.Equal(2, state.level);

		player.freshness = 0.5f;
		// After a further 4 s the 5 s duration has passed; even so, a freshness of 0.5 keeps the
		// ability from being ready, and the cooldown value reads 0.
		PlayerLoop.Step(4f);
		ability.UpdateAbility();
		Assert.False(ability.Ready());
		Assert.Equal(0f, ability.GetCooldownValue());

		// With full freshness it becomes ready, and using it sets the cooldown value back to 1.
		player.freshness = 1f;
		ability.UpdateAbility();
		Assert.True(ability.Ready());
		Assert.True(ability.UseAbility());
		Assert.False(ability.Ready());
		Assert.Equal(1f, ability.GetCooldownValue());
	}
}
