/*
 * Runs the squad, tactics, release, transfer, starter pack and new-player jobs against the
 * backend, using plain objects for the art each one looks up. After a job posts, the client data
 * is compared with the backend's gameData, through Squad and SquadIds for players. The Buy helper
 * takes a purchase's cash and card results from the club's state before the buy. The starter pack
 * test opens every card without posting, and then sets the new-player flag and the squad badge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using BRITEVEX.Player.PlayerFunctions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The squad, tactics, release, transfer and starter pack jobs, with the scene's art that
/// each looks up stood in by plain objects.</summary>
public class SquadAndTransferTests : JobTestBase
{
	[Fact]
	public void Tactics_FormationChangeAndSwapSaved_ComeBackWithClubData()
	{
		// A copy, so the original order stays available while the game changes the lineup.
		int[] lineup = (int[])data.tacticsData.lineup.Clone();
		gm.gameCanvas = Ui("GameCanvas");
		Transform pitch = Add<Transform>(gm.gameCanvas, "ScreenScroller/SquadScreen/ScrollView/Viewport/Content/TacticsPitchTemplate");
		// Cards sit only in formation 2's boxes, as the current formation, and the other
		// formations get empty boxes for the change to move them into.
		for (int box = 0; box < Tactics.GetNumTacticsPlayers(); box++) {
			foreach (int formation in new[] { 1, 3, 4 }) {
				Art(pitch.gameObject, "Formation" + formation + "/box" + box);
			}
			Art(pitch.gameObject, "Formation2/box" + box + "/tactics" + lineup[box]);
		}
		Ui("FormationText");
		// Choosing the current formation posts nothing.
		PostsNothing(() => Tactics.changeFormation(2));
		// Right of the last formation is the first; the cards keep their boxes.
		Run(() => Tactics.changeFormation(5), () => Posts("saveLineup") == 1);
		// Box 3's card moved with its box into formation 1.
		Assert.Equal("tactics" + lineup[3], pitch.Find("Formation1/box3").GetChild(0).name);
		// Two pitch players trade boxes; the squad list that the swap redraws after saving is not stood in.
		Run(() => Tap(() => gm.GetComponent<Tactics>().tacticsDoSwapPlayer(lineup[2], lineup[1])), () => Posts("saveLineup") == 2);

		TacticsData saved = data.tacticsData;
		// The refetch replaces tacticsData, which is how Run knows the data came back.
		Run(gm.GetInitialDataNowAuthenticated, () => data.tacticsData != saved);
		Assert.Equal(1, data.tacticsData.formationID);
		// After the swap the first three read 0, 2, 1 in the original positions.
		Assert.Equal(new[] { lineup[0], lineup[2], lineup[1] }, data.tacticsData.lineup.Take(3));
		Assert.Equal(Backend(s => s.State["gameData"]["tacticsData"].ToJsonString()), JsonUtility.ToJson(data.tacticsData));
	}

	[Fact]
	public void ReleasePlayer_GoneFromSquadAndLineupOnBothSides_UnknownPlayerPostsNothing()
	{
		Modals();
		// Id 999 is not in the squad, so the release posts nothing.
		PostsNothing(() => PlayerFunctions.ReleasePlayer(new PlayerData { playerDataID = 999 }));
		// A player from the lineup, so the release must also remove him from the lineup.
		int released = data.tacticsData.lineup[1];
		Run(() => PlayerFunctions.ReleasePlayer(Player(released)), () => !data.playerDataIDs.Contains(released));
		Assert.DoesNotContain(released, data.tacticsData.lineup);
		Assert.Equal(SquadIds(), data.playerDataIDs);
		Assert.Equal(Backend(s => s.State["gameData"]["tacticsData"]["lineup"].AsArray().Select(l => (int)l)), data.tacticsData.lineup);
	}

	[Fact]
	public void TransferList_FilledFromBackend_BuySingleAndMulti_TooLittleCashPostsNothing()
	{
		PlayerData[] list = data.transferData;
		// Cleared so that the refetch can be seen when the list is filled again.
		data.transferData = null;
		Run(gm.getNewTransferData, () => data.transferData != null);
		Assert.Equal(list.Select(p => p.playerDataID), data.transferData.Select(p => p.playerDataID));
		// The three offers are one of each card type, 0, 1 and 2, in order.
		Assert.Equal(new[] { 0, 1, 2 }, data.transferData.Select(p => PlayerFunctions.GetPlayerCardType(p.rating)));

		ModalController modals = Modals();
		Art(Ui("BuyPlayer"), "Image");
		Art(Ui("BuyPlayerMulti"), "Image");
		PlayerData good = data.transferData[0], superb = data.transferData[1];
		// 100 good cards cost 90 times one.
		Assert.True(good.coinValue * 90 > data.clubData.cash);
		// A multi-buy the club can't afford shows a modal instead of posting.
		PostsNothing(() => PlayerFunctions.BuyPlayer(good, true));
		Assert.Equal(1, modals.transform.childCount);

		// A single buy costs one coinValue and gives one card.
		Buy(good, false, good.coinValue, 1);
		Backend(s => s.Club["cash"] = 100000);
		data.clubData.cash = 100000;
		// With cash raised on both sides, a superb multi-buy costs nine times the price and gives
		// ten cards.
		Buy(superb, true, superb.coinValue * 9, 10);
	}

	[Fact]
	public void StarterPack_ShowsEachSquadPlayerOnce_SetNewPlayerClearsTheFlag()
	{
		Ui("OverlayCanvas");
		const string holder = "OpenPackScreen-CardHolder/", details = holder + "OpenPackScreen-DetailsHolder/";
		gm.openPackScreen = Prefab("OpenPackScreen", "CloseButton", "IntiPackSetText", "IntiPackTitle", "CardBackImage", "RewardOuter-Text/RewardCount-Text",
			"PackOpenModel/Model/CardLeft", "PackOpenModel/Model/CardRight", "PackOpenModel/Particles", holder + "OpenPackScreen-InfoAnchor/Card", holder + "ParticlesFireflies",
			holder + "ParticlesNewCard2", details + "OpenPackScreen-InfoHolder/Level", details + "OpenPackScreen-Upgrade", details + "OpenPackScreen-TypeHolder", details + "OpenPackScreen-TitleHolder");
		gm.openPackScreen.AddComponent<OpenPackController>();
		gm.openPackScreen.transform.Find("PackOpenModel").gameObject.AddComponent<PackAppearance>();
		foreach (string card in new[] { "CardLeft", "CardRight" }) {
			gm.openPackScreen.transform.Find("PackOpenModel/Model/" + card).gameObject.AddComponent<SkinnedMeshRenderer>();
		}
		gm.PlayerCard = Prefab("PlayerCard", "CardTemplate-Background", "CardTemplate-Name", "CardTemplate-Position", "CardTemplate-Level", "CardTemplate-Image", "CardTemplate-ProgressBar");
		gm.PlayerCard.AddComponent<PlayerCard>();
		gm.PlayerCard.transform.Find("CardTemplate-Background").gameObject.AddComponent<CardImageController>().cardImages = new Sprite[3];
		gm.OpenPackScreenLevelOutter = Prefab("LevelOutter", "xp", "CardTemplate-LevelOutterImage/ProgressBarInner", "CardTemplate-LevelProgress", "CardTemplate-LevelArrow", "CardTemplate-LevelStar");
		gm.OpenPackScreenLevelOutter.transform.Find("CardTemplate-LevelOutterImage").gameObject.AddComponent<ProgressBarController>();
		int posts = Backend(s => s.Actions.Count);

		gm.setupInitialPack();
		// The initial pack holds one reward for each squad player.
		Assert.Equal(data.playerDataIDs.Length, data.packData.rewardCount);
		Transform screen = GameObject.Find("OverlayCanvas").transform.GetChild(0), anchor = screen.Find(holder + "OpenPackScreen-InfoAnchor");
		Assert.Equal(data.playerDataIDs.Length.ToString(), screen.Find("RewardOuter-Text/RewardCount-Text").GetComponent<Text>().text);
		// Each tap shows the next card, the last squad player first; the tap after the last closes the pack.
		List<int> shown = new List<int>();
		// Each call shows one card and lowers rewardCount, and the loop ends at zero.
		while (data.packData.rewardCount > 0) {
			gm.openInitialPack();
			// One frame lets the new card be placed on the anchor.
			PlayerLoop.Step(1f / 30f);
			shown.Add(anchor.GetChild(0).GetComponent<PlayerCard>().PlayerData.playerDataID);
		}
		Assert.Equal(data.playerDataIDs.Reverse(), shown);
		Tap(gm.openInitialPack);
		PlayerLoop.Step(1f / 30f);
		// The screen object is destroyed after the closing tap.
		Assert.False(screen);
		Assert.Equal(posts, Backend(s => s.Actions.Count));

		// Seen on his card, a new player is new no more.
		int seen = shown.Last();
		// Setting the backend flag first means the post has something to clear.
		Backend(s => Squad(s, seen)["newPlayer"] = 1);
		Run(() => gm.SetNewPlayer(seen), () => Posts("setNewPlayer") == 1);
		Assert.Equal(0, Backend(s => (int)Squad(s, seen)["newPlayer"]));

		// The squad badge (its count on a child), hidden while nothing is new, shows the count again for a new player.
		GameObject badge = new GameObject("NewPlayerNotificationImage");
		badge.transform.SetParent(Art(new GameObject("NavigationBarSlide"), "NavImageLayer/SquadImage").transform.Find("NavImageLayer/SquadImage"), false);
		Text count = new GameObject("Count").AddComponent<Text>();
		count.transform.SetParent(badge.transform, false);
		Ui("SquadList");
		// With cash at 0 and no new player, the check finds nothing and hides the badge.
		data.clubData.cash = 0;
		foreach (PlayerData p in data.playerData) {
			p.newPlayer = 0;
		}
		gm.CheckForUpgradablePlayers(data.playerData);
		Assert.False(badge.activeSelf);
		Player(seen).newPlayer = 1;
		// One new player shows the badge with a count of 1.
		gm.CheckForUpgradablePlayers(data.playerData);
		Assert.True(badge.activeSelf);
		Assert.Equal("1", count.text);
	}

	// Buys through the shop modal's handler: cash and the player's cards (a new player starts at
	// one card) on both sides.
	void Buy(PlayerData offer, bool multiBuy, int price, int cards)
	{
		// The club's state before the buy, so the expected results can be worked out from it.
		int id = offer.playerDataID, cash = data.clubData.cash;
		// An owned player with levelProgress 4 bought 10 cards expects 14, and a player not in the
		// squad expects -1 + 1 = 0 after a single buy.
		int progress = (data.playerDataIDs.Contains(id) ? Player(id).levelProgress : -1) + cards;
		// Run returns when the buy's answer changes the cash.
		Run(() => PlayerFunctions.BuyPlayer(offer, multiBuy), () => data.clubData.cash != cash);
		Assert.Equal(cash - price, data.clubData.cash);
		Assert.Equal(data.clubData.cash, Backend(s => (int)s.Club["cash"]));
		Assert.Equal(progress, Player(id).levelProgress);
		Assert.Equal(progress, Backend(s => (int)Squad(s, id)["levelProgress"]));
		// The squad ids match the backend's in the same order.
		Assert.Equal(SquadIds(), data.playerDataIDs);
	}

	/// <summary>The backend's squad player.</summary>
	static JsonNode Squad(Backend.BackendServer s, int id)
	{
		// First throws if no backend player has this id.
		return s.State["gameData"]["playerData"].AsArray().First(p => (int)p["playerDataID"] == id);
	}

	int[] SquadIds()
	{
		return Backend(s => s.State["gameData"]["playerData"].AsArray().Select(p => (int)p["playerDataID"]).ToArray());
	}
}
