using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The pack jobs (slot start, open now, free and goal packs) through GameManager and PackOnClick, against the backend stand-in.</summary>
public class PackJobsTests : JobTestBase
{
	readonly GameObject cardSlots;

	public PackJobsTests()
	{
		// The home screen's pack slots, the slot prefabs drawPackSlots fills them from, the open pack
		// screen, the top bar, the no-credits modal and the toast.
		gm.gameCanvas = Art(Ui("GameCanvas"), "ScreenScroller/MainScreen/CardSlots/PackSlot1/Background", "ScreenScroller/MainScreen/CardSlots/PackSlot2/Background",
			"ScreenScroller/MainScreen/CardSlots/PackSlot3/Background", "ScreenScroller/MainScreen/CardSlots/PackSlot4/Background");
		cardSlots = gm.gameCanvas.transform.Find("ScreenScroller/MainScreen/CardSlots").gameObject;
		GameObject slot = Prefab("PackSlotTemplate", "Text", "Text (1)", "OpenNowText", "CreditText", "CreditImage", "BackPanelImage", "Panel", "Image",
			"Pack-Timer-Digital", "Pack-Timer-Digital-Seconds", "Pack-Timer-Hour-Outter/Pack-Timer-Hour-letter", "Pack-Timer-Hour-Outter/Pack-Timer-Min-letter",
			"Pack-Timer-Minute-Outter/Pack-Timer-Min-letter", "Pack-Timer-Minute-Outter/Pack-Timer-Sec-letter", "Pack-Timer-Seconds-Outter/Pack-Timer-Sec-letter",
			"ArenaText", "StartUnlockImage/Text", "PackLocked-Hour", "PackLocked-Hour-letter", "PackLocked-Sec", "PackLocked-Sec-letter", "PackImage");
		Add<PackImageController>(slot, "PackImage").packImages = new Sprite[7];
		slot.AddComponent<Button>();
		slot.AddComponent<PackModalController>();
		gm.packSlotOpen = gm.packSlotLocked = gm.packSlotUnlock = gm.packSlotCountDown = slot;
		Ui("OverlayCanvas");
		Ui("TopBarCashText");
		Ui("TopBarCoinsText");
		gm.openPackScreen = Prefab("OpenPackScreen", "PackOpenModel/Pack/CardLeft", "PackOpenModel/Pack/CardRight", "RewardOuter-Text/RewardCount-Text");
		Add<PackAppearance>(gm.openPackScreen, "PackOpenModel");
		Add<SkinnedMeshRenderer>(gm.openPackScreen, "PackOpenModel/Pack/CardLeft");
		Add<SkinnedMeshRenderer>(gm.openPackScreen, "PackOpenModel/Pack/CardRight");
		Modals();
		Toasts();
	}

	T Slot<T>(int slot)
	{
		return Get<T>(cardSlots, "PackSlot" + slot + "/packSlotTemplate");
	}

	int Club(string field)
	{
		return Backend(s => (int)s.Club[field]);
	}

	int Squad()
	{
		return Backend(s => s.State["gameData"]["playerData"].AsArray().Count);
	}

	[Fact]
	public void PackSlot_StartSetsDate_OpenNowForCreditsDealsRewards_TooFewCreditsPostsNothing()
	{
		int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + gm.serverTimeDifference;
		// Slot 1 holds a level 3 pack (3 h); once started it counts down with an open-now price.
		Run(() => gm.startPackSlot(1), () => Posts("packstart") == 1 && Slot<PackModalController>(1).CreditAmount > 0);
		Assert.InRange(data.clubData.slot1PackDate, now, now + 5);
		Assert.Equal(Club("slot1PackDate"), data.clubData.slot1PackDate);
		PackModalController openNow = Slot<PackModalController>(1);
		// 3 h left: one credit per started 10 minutes.
		Assert.Equal(18, openNow.CreditAmount);

		int credits = data.clubData.credits, cash = data.clubData.cash;
		Run(() => gm.buyPack(openNow.packLevel, openNow.packSlot, openNow.CreditAmount), () => data.packData.rewardCount > 0);
		Assert.Equal(credits - 18, data.clubData.credits);
		Assert.Equal(Club("credits"), data.clubData.credits);
		Assert.Equal(cash + data.packData.CashBonus, Club("cash"));
		Assert.Equal(0, data.clubData.slot1PackLevel);
		Assert.Equal(0, Club("slot1PackLevel"));
		Assert.Equal(Squad(), data.playerData.Length);
		Assert.Equal(data.clubData.credits.ToString(), GameObject.Find("TopBarCoinsText").GetComponent<Text>().text);

		// Slot 2's level 4 pack opened now for more credits than the club has.
		PostsNothing(() => gm.buyPack(4, 2, data.clubData.credits + 1));
		Assert.NotNull(GameObject.Find("NoCreditsModal(Clone)"));
	}

	[Fact]
	public void FreeAndGoalPack_ClaimedWhenReady_WaitingFreePackToastsAndPostsNothing()
	{
		GameObject packs = Art(Ui("MainPacks"), "FreePack", "GoalPack");
		packs.AddComponent<PackTextAnimator>();
		Add<PackOnClick>(packs, "FreePack").packLevel = 1;
		Add<PackOnClick>(packs, "GoalPack").packLevel = 2;
		StepFor(0.1f);
		// The states as the pack timers set them from the club's dates and goals (ClubMenuTests draws those).
		gm.freePackState = PackState.PackAvailable;
		gm.goalPackState = GoalPackState.GoalPackAvailable;

		Run(() => Get<Button>(packs, "FreePack").onClick.Invoke(), () => data.packData.rewardCount > 0);
		Assert.True(data.clubData.freePackDate > 0);
		Assert.Equal(Club("freePackDate"), data.clubData.freePackDate);
		Assert.Equal(Squad(), data.playerData.Length);

		data.packData.rewardCount = 0;
		Run(() => Get<Button>(packs, "GoalPack").onClick.Invoke(), () => data.packData.rewardCount > 0);
		Assert.Equal(0, data.clubData.goalPackLevel);
		Assert.Equal(Club("goalPackDate"), data.clubData.goalPackDate);
		Assert.True(data.clubData.goalPackDate > 0);

		gm.freePackState = PackState.WaitForNextPack;
		string toast = null;
		PostsNothing(() => {
			Get<Button>(packs, "FreePack").onClick.Invoke();
			toast = GameObject.Find("ToastText(Clone)").GetComponent<Text>().text;
		});
		Assert.Equal(Translation.GetText("string-freepack-time").Replace("{n}", "4"), toast);
	}
}
