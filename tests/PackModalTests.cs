using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A slot pack's modal (ModalController.showPackModal) against the backend stand-in.</summary>
public class PackModalTests : JobTestBase
{
	[Fact]
	public void UnstartedSlotPack_ModalStartButtonStartsItsTimer_OthersLockedMeanwhile_OpenNowPricedForWholeOpenTime()
	{
		// The main screen's slots, and the tiles drawPackSlots draws for the seed's level 3 (slot 1) and 4 packs.
		gm.gameCanvas = Art(new GameObject("GameCanvas"), Enumerable.Range(1, 4).Select(i => "ScreenScroller/MainScreen/CardSlots/PackSlot" + i + "/Background").ToArray());
		gm.packSlotCountDown = Tile("OpenNowText", "Pack-Timer-Hour-Outter/Pack-Timer-Hour-letter", "Pack-Timer-Hour-Outter/Pack-Timer-Min-letter", "Pack-Timer-Minute-Outter/Pack-Timer-Min-letter",
			"Pack-Timer-Minute-Outter/Pack-Timer-Sec-letter", "Pack-Timer-Seconds-Outter/Pack-Timer-Sec-letter", "CreditText", "CreditImage", "BackPanelImage", "Pack-Timer-Digital", "Pack-Timer-Digital-Seconds", "Panel", "Image");
		gm.packSlotLocked = Tile("ArenaText", "PackLocked-Hour", "PackLocked-Hour-letter", "PackLocked-Sec", "PackLocked-Sec-letter", "Text (1)");
		ModalController mc = Modals();
		mc.packModal = Modal("PriceText");
		Add<PackImageController>(mc.packModal, "PackImage").packImages = new Sprite[8];
		Add<Button>(mc.packModal, "StartButton").gameObject.AddComponent<PackStartController>();
		Add<Button>(mc.packModal, "BuyButton").gameObject.AddComponent<ShopBuyPack>();

		mc.showPackModal(3, 1, 0, 0);
		GameObject modal = Top(mc);
		// 3 hours to open: 180 minutes, one credit per ten.
		Assert.Equal("18", modal.transform.Find("PriceText").GetComponent<Text>().text);
		Assert.Equal(18, modal.GetComponentInChildren<ShopBuyPack>().CreditAmount);
		StepFor(0.1f);
		Run(() => Click(modal, "StartButton"), () => Posts("packstart") == 1 && data.clubData.slot1PackDate == Backend(s => (int)s.Club["slot1PackDate"]));
		Assert.True(data.clubData.slot1PackDate > 0);
		Assert.Equal(0, Backend(s => (int)s.Club["slot2PackDate"]));

		// One slot counts down at a time: slot 2's level 4 pack, locked now, keeps the buy only, for its 8 hours.
		mc.showPackModal(4, 2, 0, 0);
		modal = Top(mc);
		Assert.False(modal.GetComponentInChildren<PackStartController>());
		Assert.Equal("48", modal.transform.Find("PriceText").GetComponent<Text>().text);
		Assert.Equal(48, modal.GetComponentInChildren<ShopBuyPack>().CreditAmount);

		// A counting pack keeps the buy only, at the price its tile hands in.
		mc.showPackModal(3, 1, 17, 0);
		modal = Top(mc);
		Assert.False(modal.GetComponentInChildren<PackStartController>());
		Assert.Equal(17, modal.GetComponentInChildren<ShopBuyPack>().CreditAmount);
	}

	static GameObject Tile(params string[] paths)
	{
		GameObject tile = Prefab("PackSlotTile", paths);
		tile.AddComponent<Button>();
		tile.AddComponent<PackModalController>();
		Add<PackImageController>(tile, "PackImage").packImages = new Sprite[8];
		return tile;
	}
}
