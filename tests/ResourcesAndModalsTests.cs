/*
 * Checks translation lookup, sprite frames cut from texture sheets, and the modal stack, each on
 * objects the test builds itself. The tests run with no backend. The GameManagers are disabled, so
 * the player loop does not run their own frame logic. Modal templates are made by Template and
 * Child.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResourcesAndModalsTests : UnityTestBase
{
	[Fact]
	public void Translation_GetText_ReadsShippedFile_MissingKeyShownMarked()
	{
		// The static dictionary is reset so that no earlier test's entries answer these lookups.
		Translation.translationDictionary = null;
		Assert.Equal("Cancel", Translation.GetText("j-cancel"));
		// A key family built at run time: "achievement-name-" + 42.
		Assert.Equal("Veteran Player: Elite", Achievement.GetAchievementName(Achievement.type.VeteranPlayerElite));
		// A missing key comes back wrapped in three hashes on each side, not as null or empty.
		Assert.Equal("###no-such-key###", Translation.GetText("no-such-key"));
	}

	[Fact]
	public void DPTexture_ShippedSheets_FrameRectFlippedFromTop()
	{
		GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
		gm.enabled = false;
		gm.createDPTexture("gd");
		gm.createDPTexture("arena-legends-pack");
		// Both sheets are 256 high with a 128x128 frame at y=0 from the top: 256-0-128 = 128 from the bottom.
		Sprite action = gm.getSpriteFromDPTexture("gd", "Default-action.png");
		Assert.Equal(new Rect(0, 128, 128, 128), action.rect);
		Assert.Equal(256, action.texture.height);
		Assert.Equal(new Rect(0, 128, 128, 128), gm.getSpriteFromDPTexture("arena-legends-pack", "Default_Action.png").rect);
		// An unknown frame name gives null rather than throwing.
		Assert.Null(gm.getSpriteFromDPTexture("gd", "missing.png"));
	}

	[Fact]
	public void ModalController_OpensFromTemplates_ClosesTopThenAll()
	{
		GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
		gm.enabled = false;
		gm.gameData = JsonUtility.FromJson<GameData>("{\"clubData\":{\"clubName\":\"Rovers\",\"level\":4,\"gamePoints\":1250,\"wins\":7,\"clanName\":\"Reds\"}}");
		ModalController mc = new GameObject("ModalCanvas").AddComponent<ModalController>();
		mc.leaderboardModal = Template();
		mc.fixtureListModal = Template();
		mc.playerProfileModal = Template("LevelText", "TrophiesText", "WinsText", "ClubText");

		mc.ShowLeaderboardModal();
		mc.ShowFixtureListModal();
		// Opened modals are the canvas's children in opening order: 0 is the leaderboard, 1 the
		// fixture list.
		GameObject leaderboard = mc.transform.GetChild(0).gameObject, fixtures = mc.transform.GetChild(1).gameObject;
		// Any modal's close button closes the top one.
		leaderboard.transform.Find("TopPanel/ModalTopPanel/CloseButton").GetComponent<Button>().onClick.Invoke();
		// Unity destroys objects only at the end of a frame, so a zero-length step is needed
		// before the closed modal compares false.
		PlayerLoop.Step(0f);
		Assert.True(leaderboard);
		Assert.False(fixtures);

		// closeOthers closes the leaderboard before the profile opens with the club's data.
		ModalController.Instance().ShowPlayerProfileModal(true);
		PlayerLoop.Step(0f);
		Assert.False(leaderboard);
		// With the leaderboard gone, the profile is the only child.
		Transform profile = mc.transform.GetChild(0);
		Assert.Equal("Rovers", profile.Find("TopPanel/ModalTopPanel/TitleText").GetComponent<Text>().text);
		Assert.Equal("1250", profile.Find("TrophiesText").GetComponent<Text>().text);
		Assert.Equal("Reds", profile.Find("ClubText").GetComponent<Text>().text);

		// True means something was closed; once the step removes the modals, a second call finds
		// none and returns false.
		Assert.True(mc.closeAllModals());
		PlayerLoop.Step(0f);
		Assert.Equal(0, mc.transform.childCount);
		Assert.False(mc.closeAllModals());
	}

	// A modal template outside the scene (as a prefab): the top panel with title and close button, plus Texts.
	static GameObject Template(params string[] texts)
	{
		// Made as a prefab so the template sits outside the scene and childCount counts only
		// opened modals.
		GameObject template = PlayerLoop.CreatePrefab("Modal");
		GameObject top = Child(Child(template, "TopPanel"), "ModalTopPanel");
		Child(top, "TitleText").AddComponent<Text>();
		Child(top, "CloseButton").AddComponent<Button>();
		foreach (string text in texts) {
			Child(template, text).AddComponent<Text>();
		}
		return template;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		// False keeps the child's local transform instead of adjusting it to hold its world
		// position.
		child.transform.SetParent(parent.transform, false);
		return child;
	}
}
