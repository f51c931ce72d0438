using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using BRITEVEX.Player.PlayerFunctions;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The upgrade, manager level, shop and reward video jobs through the game's code, with the
/// start program's scene and the backend stand-in.</summary>
public class UpgradeAndShopTests : JobTestBase
{
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

	public override void Dispose()
	{
		AdvertisementTestHooks.ready = false;
		PurchasingTestHooks.approveNextPurchase = false;
		base.Dispose();
	}

	[Fact]
	public void UpgradePlayer_SpendsCardsAndCash_AttributesAsPreviewed_ManagerLevelUpScreenDrawn()
	{
		Backend(s => s.Club["managerPoints"] = 80);
		TopBar();
		// As drawInitialScreens does: the bar shows the stored points in a 2 s transition.
		GameObject.Find("TopBarLevelPanel").GetComponent<ManagerPointsController>().SetManagerPoints(data.clubData.level, data.clubData.managerPoints);
		float barDone = Time.time + 2.1f;
		Assert.True(StepUntil(() => Time.time > barDone));
		// Player 109 has no cards towards level 2.
		PostsNothing(() => PlayerFunctions.UpgradePlayer(Player(109)));

		// Player 110 (superb, level 3, level rating 75, 11 cards): 10 cards and 400 cash for level 4 and 25 manager points.
		PlayerData player = Player(110), preview = (PlayerData)player.Clone();
		preview.levelRating += 2;
		int[] previewed = PlayerAttributes.Instance().getGroupedPlayerAttributes(player, preview);
		int cash = data.clubData.cash;
		// The upgrade screen's post (DrawPlayerUpgradeScreen; the screen is art).
		Run(() => gm.gameObject.AddComponent<AjaxRequest>().Post(new Dictionary<string, string> { { "postaction", "upgradeplayer" }, { "pid", "110" } }, gm.PlayerUpgradeCallback),
			() => Player(110).level == 4);
		Assert.Equal(1, Player(110).levelProgress);
		Assert.Equal(cash - 400, data.clubData.cash);
		Assert.Equal(previewed, PlayerAttributes.Instance().getGroupedPlayerAttributes(Player(110)));
		JsonNode stored = Backend(s => s.State["gameData"]["playerData"].AsArray().First(p => (int)p["playerDataID"] == 110).DeepClone());
		Assert.Equal((4, 1, 77), ((int)stored["level"], (int)stored["levelProgress"], (int)stored["levelRating"]));
		Assert.Equal(cash - 400, Backend(s => (int)s.Club["cash"]));

		// Leaving the upgrade screen: 80 + 25 points pass level 3's 100, the bar fills and the level-up screen follows.
		MenuPrefabController prefabs = Ui("SceneManager").AddComponent<MenuPrefabController>();
		// Its Start and Update build and place the menu's canvases (art).
		prefabs.enabled = false;
		prefabs.ManagerLevelBillboard = PlayerLoop.CreatePrefab("ManagerLevelBillboard");
		prefabs.ManagerLevelBillboard.AddComponent<ParticleSystem>();
		prefabs.AddToDictionary(GameObject.Find("TopBar2(Clone)"), "topBar");
		gm.UpdateLevelPointsFeedback(data.clubData.managerPoints, 25, Ui("tactics110"));
		Assert.Equal(4, data.clubData.level);
		Assert.True(StepUntil(() => GameObject.Find("ManagerLevelUpScreen/ManagerLevelImg") != null));
		Assert.Equal("4", GameObject.Find("ManagerLevelText").GetComponent<Text>().text);
	}

	[Fact]
	public void TopBar_ToolTipsSetUp_ManagerScreenTapsSaveUnlocks_PastThePointsIgnored()
	{
		TopBar();
		Art(Ui("ToolTip"), "TextToolTip/TTPanel").AddComponent<ToolTipController>();
		gm.setupToolTips();
		Assert.EndsWith(Translation.GetText("tooltip-cash2"), GameObject.Find("TopBarCashPanel").transform.Find("NewToolTip/TTPanel").GetComponent<Text>().text);
		// Level 3 earns 5 points, 3 are spent.
		Assert.Equal("2", GameObject.Find("ManagerLevelNotification").GetComponent<Text>().text);

		GameObject.Find("TopBarLevelPanel").GetComponent<Button>().onClick.Invoke();
		Transform screen = GameObject.Find("ManagerLevelUpScreen").transform;
		Assert.True(screen.Find("PerksPanel").gameObject.activeSelf);
		Assert.Equal("0 / 5", screen.Find("PerksPanel/PerksRowPanel2/TotalOuter").GetComponent<Text>().text);
		Button tackling = screen.Find("PerksPanel/PerksRowPanel2").GetComponent<Button>();
		for (int i = 1; i <= 2; i++)
		{
			Run(tackling.onClick.Invoke, () => Posts("setManagerLevelUnlocks") == i);
		}
		PostsNothing(tackling.onClick.Invoke);
		Assert.Equal(new[] { 1, 2, 1, 0, 1, 0, 0 }, data.managerLevelUnlocksData);
		Assert.Equal(data.managerLevelUnlocksData, Backend(s => s.State["gameData"]["managerLevelUnlocksData"].AsArray().Select(p => (int)p).ToArray()));
		Assert.Equal("0 / 5", screen.Find("PtsPanel/PtsTotal").GetComponent<Text>().text);
	}

	[Fact]
	public void ShopCash_CreditsBuyCash_TooFewCreditsPostsNothing()
	{
		ModalController modals = Modals();
		int cash = data.clubData.cash, credits = data.clubData.credits;
		// Pack 2 costs 500 credits, the club has 350: the no-credits modal shows instead.
		PostsNothing(() => gm.buyCash(2));
		Assert.Equal(1, modals.transform.childCount);

		// Pack 1: 60 credits for 1000 cash.
		Run(() => gm.buyCash(1), () => data.clubData.cash == cash + 1000);
		Assert.Equal(credits - 60, data.clubData.credits);
		Assert.Equal((cash + 1000, credits - 60), Backend(s => ((int)s.Club["cash"], (int)s.Club["credits"])));
	}

	[Fact]
	public void InAppCredits_OnlyAnOrderTheStoreApprovedAddsItsCredits_Once()
	{
		MyIAPManager iap = (MyIAPManager)typeof(GameManager).GetField("iapManager", Private).GetValue(gm);
		Product[] products = ((IStoreController)typeof(MyIAPManager).GetField("controller", Private).GetValue(iap)).products.all;
		int credits = data.clubData.credits;
		// Unpaid: a receipt token in the store's form that the store never gave.
		Run(() => gm.buyCoins(products.First(p => p.definition.id == "credits_mountain"), "test-token-credits_mountain-1"), () => Posts("buycredits") == 1);

		PurchasingTestHooks.approveNextPurchase = true;
		Run(() => iap.OnPurchaseClicked("credits_wallet"), () => data.clubData.credits == credits + 500);
		// Replayed, as the store hands an unfinished purchase over again.
		string token = Backend(s => (string)s.State["usedPurchaseTokens"][0]);
		Run(() => gm.buyCoins(products.First(p => p.definition.id == "credits_wallet"), token), () => Posts("buycredits") == 3);
		StepFor(0.2f);
		Assert.Equal(credits + 500, data.clubData.credits);
		Assert.Equal(credits + 500, Backend(s => (int)s.Club["credits"]));
	}

	[Fact]
	public void RewardVideo_NoAdReadyDoesNothing_FinishedAdAddsTheArenasCash()
	{
		UnityRewardAds ads = Ui("AdsButton").AddComponent<UnityRewardAds>();
		PostsNothing(ads.ShowRewardVideo);

		AdvertisementTestHooks.ready = true;
		int cash = data.clubData.cash, win = Util.GetArenaLevelCashWin(Util.GetArenaLevel(data.clubData.gamePoints));
		Run(ads.ShowRewardVideo, () => data.clubData.cash == cash + win);
		Assert.Equal(cash + win, Backend(s => (int)s.Club["cash"]));
	}

	// The top bar, the overlay canvas and the manager screen prefab, as the menu scene holds them.
	void TopBar()
	{
		Art(Ui("TopBar2(Clone)"), "TopBarLevelPanel/ManagerLevelNotification", "TopBarLevelText", "TopBarPointsText", "TopBarLevelInner", "TopBarCashPanel",
			"TopBarCoinsPanel", "TrophyPanel", "TopBarLayer1/TopBarLevelButtonImage");
		GameObject.Find("TopBarLevelPanel").AddComponent<ManagerPointsController>();
		Ui("OverlayCanvas");
		gm.managerLevelUpScreen = Prefab("ManagerLevelUpScreen", new[] { "LevelUpText", "LevelUpTextDesciption", "ManagerLevelImg/ManagerLevelText",
			"PlayerPowerRecharge/Value", "PlayerPowerRecharge/Change", "PlayerPowerRecharge/Name", "PtsPanel/PtsDesc", "PtsPanel/PtsTotal", "PtsPanel/PtsResetButton/Text", "CloseButton/Text" }
			.Concat(Enumerable.Range(1, 7).SelectMany(i => new[] { "TitleText", "TotalOuter", "ImageActive" }.Select(part => "PerksPanel/PerksRowPanel" + i + "/" + part))).ToArray());
		gm.managerLevelUpScreen.AddComponent<ManagerLevelUpScreen>();
		gm.managerLevelUpScreen.AddComponent<AjaxRequest>();
	}
}
