/*
 * Drives the challenge and achievement claim jobs and the arenas modal through GameManager and
 * ModalController, and compares the client's data with the backend state after each post. Claims
 * are repeated, or made for an achievement already held, to show that rewards are added once and
 * that nothing is posted for a known achievement. The arenas test steps through arenas in both
 * directions and checks the drawn image, name and trophy count at each step.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The challenge and achievement rewards and the arenas modal, with the scene's art that
/// each looks up stood in by plain objects.</summary>
public class RewardsTests : JobTestBase
{
	[Fact]
	public void ChallengeClaimed_AddsTheRewardOnce()
	{
		// The first arena's third challenge: 3 credits and 5 manager points.
		int challenge = Array.FindIndex(data.challengeData, c => c.completed == 0), credits = data.clubData.credits, points = data.clubData.managerPoints;
		Assert.Equal(2, challenge);
		GameObject button = Add<Button>(Ui("Challenges"), "GreenButton").gameObject;
		// The second pass posts again, since Run waits for a post count of 2, but the totals must
		// stay at +3 and +5.
		for (int claim = 1; claim <= 2; claim++) {
			Run(() => gm.ChallengeClaimed(button, challenge), () => Posts("challengeclaimed") == claim);
			// Lets the answer to the counted post be handled before the totals are read.
			StepFor(0.2f);
			Assert.Equal(1, data.challengeData[challenge].completed);
			Assert.Equal(credits + 3, data.clubData.credits);
			Assert.Equal(points + 5, data.clubData.managerPoints);
			Assert.Equal(data.clubData.credits, Backend(s => (int)s.Club["credits"]));
			Assert.Equal(data.clubData.managerPoints, Backend(s => (int)s.Club["managerPoints"]));
		}
	}

	[Fact]
	public void Achievements_OnlyANewOnePosted_ClaimAddsTheReward()
	{
		// The first held achievement is already known, so achieving it again posts nothing.
		PostsNothing(() => gm.AchievementAchieved((Achievement.type)data.achievementsData[0].achievementType));
		Achievements all = new Achievements();
		// First throws if every listed type is already held.
		Achievement.type type = all.List.Keys.First(t => !data.achievementsData.Any(a => a.achievementType == (int)t));
		Run(() => gm.AchievementAchieved(type), () => data.achievementsData.Any(a => a.achievementType == (int)type));
		// Held gives [achieved, claimed], so the backend now records the achievement as achieved
		// but not claimed.
		Assert.Equal(new[] { 1, 0 }, Backend(s => Held(s.State["gameData"]["achievementsData"], type)));

		// The achievements screen: a row per achievement.
		Ui("ScreenScroller").AddComponent<ScreenController>();
		GameObject panel = Ui("AchievementsPanel");
		// Each row needs its stars, reward texts and button, because the claim looks parts up by
		// path.
		foreach (Achievement.type row in all.List.Keys) {
			foreach (string part in new[] { "StarGold1", "StarGold2", "StarGold3", "StarWhite1", "StarWhite2", "StarWhite3", "RewardsPanel/CreditsTextToast", "RewardsPanel/LevelTextToast", "RewardsPanel/GreenButton" }) {
				Art(panel, "Achievement" + (int)row + "/" + part);
			}
		}
		Achievement achievement = all.List[type];
		int credits = data.clubData.credits, points = data.clubData.managerPoints;
		// Run returns once the credits total changes, which happens when the claim's answer is
		// applied.
		Run(() => gm.AchievementClaimed(Add<Button>(panel, "Achievement" + (int)type + "/RewardsPanel/GreenButton").gameObject, achievement), () => data.clubData.credits != credits);
		Assert.Equal(credits + achievement.CreditsReward, data.clubData.credits);
		Assert.Equal(points + achievement.ManagerPointsReward, data.clubData.managerPoints);
		Assert.Equal(data.clubData.credits, Backend(s => (int)s.Club["credits"]));
		Assert.Equal(data.clubData.managerPoints, Backend(s => (int)s.Club["managerPoints"]));
		Assert.Equal(1, data.achievementsData.Single(a => a.achievementType == (int)type).claimed);
		// After the claim, the backend's entry reads achieved 1 and claimed 1.
		Assert.Equal(new[] { 1, 1 }, Backend(s => Held(s.State["gameData"]["achievementsData"], type)));
	}

	/// <summary>
	/// Single throws unless exactly one entry has this type.
	/// </summary>
	static int[] Held(System.Text.Json.Nodes.JsonNode achievements, Achievement.type type)
	{
		var held = achievements.AsArray().Single(a => (int)a["achievementType"] == (int)type);
		return new[] { (int)held["achieved"], (int)held["claimed"] };
	}

	[Fact]
	public void ArenasModal_EachArenaInTurn_StopsAtBothEnds()
	{
		ModalController modals = Modals();
		modals.arenasModal = Prefab("ArenasModal", "ArenaModal-Image", "ArenaModal-Name", "ArenaModal-Level", "ArenaModal-Trophies");
		modals.arenasModal.AddComponent<ArenaModalSwiper>();
		Sprite[] images = Enumerable.Range(0, 9).Select(i => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).ToArray();
		modals.arenasModal.transform.Find("ArenaModal-Image").gameObject.AddComponent<ArenaImageController>().arenaImages = images;
		// The club's arena (450 trophies: arena 2), as the arena image's button opens it.
		modals.ShowArenasModal(Util.GetArenaLevel(data.clubData.gamePoints));
		GameObject modal = modals.transform.GetChild(0).gameObject;
		ArenaModalSwiper swiper = modal.GetComponent<ArenaModalSwiper>();
		int level = 2;
		// Swipes ask for the arena either side, past the ends too.
		foreach (int step in new[] { 0, -1, -1, -1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }) {
			modals.DrawArenaModalContent(modal, swiper.ArenaLevel + step);
			level = Math.Clamp(level + step, 0, 8);
			Assert.Equal(level, swiper.ArenaLevel);
			Assert.Equal(images[level], modal.transform.Find("ArenaModal-Image").GetComponent<Image>().sprite);
			Assert.Equal(Util.GetArenaName(level), Text(modal, "ArenaModal-Name"));
			Assert.Equal(Util.GetMinPointsRequiredForArenaLevel(level).ToString(), Text(modal, "ArenaModal-Trophies"));
		}
	}

	static string Text(GameObject modal, string path)
	{
		return modal.transform.Find(path).GetComponent<Text>().text;
	}
}
