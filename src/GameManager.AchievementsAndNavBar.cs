/*
 * Handles the server reply to an achievement claim and refreshes a set of menu badges and
 * match-reward animations. The claim reply replaces gameData.achievementsData and is rebuilt into
 * an Achievements collection. Each achievement is then walked to decide which row of the
 * achievements panel is shown and which stars are gold. The claimed reward is then credited and
 * animated. The other methods read gameData and update UI that they find by name, so the object
 * names used here must match the scene hierarchy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

public partial class GameManager : MonoBehaviour {

	/// <summary>
	/// The reply must carry an AchievementType integer and, as GameData JSON, an achievementsData
	/// array. The type picks the reward to credit and the array drives which rows are shown.
	/// </summary>
	public void AchievementClaimedCallback(WWW response)
	{
		GameObject.Find ("ScreenScroller").GetComponent<ScreenController>().ChangeTopBarSortingOrderForDuration("SplashScreen", 5);

		var data = SimpleJSON.JSON.Parse (response.text);

		// The reward amounts are looked up for this type in a fresh Achievements list below. The
		// credited values therefore come from the client's own definitions, not from the server.
		Achievement.type type = (Achievement.type)data ["AchievementType"].AsInt;

		GameData serverData;
		serverData = JsonUtility.FromJson<GameData>(response.text);

		// The server array replaces the local one only when it is present; otherwise the loop
		// below works from the previous gameData.achievementsData.
		if(serverData != null && serverData.achievementsData != null)
		{
			gameData.achievementsData = serverData.achievementsData;
		}

		Achievements achievements = new Achievements ();
		Achievement newAchievement = achievements.List [type];

		// GameObject.Find returns only active objects, so this is null while the claimed type's
		// row is hidden. The variable is later replaced by any row that becomes newly visible, and
		// it is the target for the reward feedback.
		GameObject achievementRow = GameObject.Find ("Achievement" + ((int)type).ToString());

		ServerAchievement[] serverAchievements = gameData.achievementsData;

		// A fresh collection receives the server's achieved and claimed flags, converted with
		// Convert.ToBoolean. The display rules below read only this collection.
		Achievements serverAchievementsCollection = new Achievements ();

		for (int i = 0; i < serverAchievements.Length; i++)
		{
			ServerAchievement serverAchievement = serverAchievements [i];
			Util.DebugLog ("###ShowAchievementsModal.sa[" + i + "].achievementType = " + serverAchievement.achievementType);
			Util.DebugLog ("###ShowAchievementsModal.sa[" + i + "].achieved = " + serverAchievement.achieved);
			Util.DebugLog ("###ShowAchievementsModal.sa[" + i + "].claimed = " + serverAchievement.claimed);
			serverAchievementsCollection.SetAchieved ((Achievement.type)serverAchievement.achievementType, System.Convert.ToBoolean(serverAchievement.achieved));
			serverAchievementsCollection.SetClaimed ((Achievement.type)serverAchievement.achievementType, System.Convert.ToBoolean(serverAchievement.claimed));
		}

		// lastParent tracks the ParentReward group being walked. prevWasClaimedOrLastOrOnly
		// records whether the previous sibling in that group was both achieved and claimed, which
		// lets the next sibling show. The rule relies on each group's entries arriving one after
		// another in ParentOrder.
		int lastParent = 0;
		bool prevWasClaimedOrLastOrOnly = false;
		bool display = true;
		string displayMessage = string.Empty;
		bool newlyDisplayedOne = false;

		foreach(KeyValuePair<Achievement.type,Achievement> entry in serverAchievementsCollection.List)
		{

			// Entering a new group clears the flag, so a claimed entry at the end of one group
			// cannot reveal a row in the next group.
			if(lastParent != entry.Value.ParentReward)
			{
				lastParent = entry.Value.ParentReward;
				prevWasClaimedOrLastOrOnly = false;
			}

			display = false;
			displayMessage = string.Empty;

			// Only one row per group ends up visible. In a group of three, if the first is claimed
			// and the second is not, the first falls through every branch and is hidden, the
			// second shows because the previous one was claimed, and the third stays hidden. If
			// all three are claimed, only the third shows, through the last-one branch.
			if(entry.Value.ChildrenNumber == 1) //It is single/only child achievement
			{
				display = true;
				displayMessage = " only child ";
			}

			else if(entry.Value.Claimed && entry.Value.ParentOrder == entry.Value.ChildrenNumber) //It is last one
			{
				display = true;
				displayMessage = " claimed and last one ";

			}

			else if(!entry.Value.Claimed && entry.Value.ParentOrder == 1) //It is the first one
			{
				display = true;
				displayMessage = " not claimed and first one ";
			}

			else if(entry.Value.ChildrenNumber > 1 && entry.Value.ParentOrder > 1) //It is a non-first child of multiple children.
			{
				displayMessage = " more than one child and not first child. ";

				if(prevWasClaimedOrLastOrOnly && !entry.Value.Claimed) //The prev was claimed so display this next one.
				{
					display = true;
					displayMessage += " last one claimed and this one not calimed ";
				}
			}

			// Each achievement type needs a child named "Achievement" plus its enum number under
			// AchievementsPanel; otherwise .gameObject is read from a null Transform.
			GameObject entryRow = GameObject.Find ("AchievementsPanel").transform.Find ("Achievement" + ((int)entry.Key).ToString ()).gameObject;

			// A single-child achievement uses only the middle star slot. For siblings, earlier
			// stars are gold and the current star is gold only once it is claimed. For example,
			// ParentOrder 2 claimed gives gold, gold, white. A ParentOrder above 3 leaves the
			// stars as they were.
			if(entry.Value.ChildrenNumber == 1)
			{
				//If there is only one then, we want to display one gold white star, it will be claimed so white
				entryRow.transform.Find ("StarGold1").gameObject.SetActive (false);
				entryRow.transform.Find ("StarWhite1").gameObject.SetActive (false);
				entryRow.transform.Find ("StarGold2").gameObject.SetActive (entry.Value.Claimed);
				entryRow.transform.Find ("StarWhite2").gameObject.SetActive (!entry.Value.Claimed);
				entryRow.transform.Find ("StarGold3").gameObject.SetActive (false);
				entryRow.transform.Find ("StarWhite3").gameObject.SetActive (false);
			}
			else
			{
				//If there are multiple then display the gold ones for the child number
				switch (entry.Value.ParentOrder) {
				case 1:
					entryRow.transform.Find ("StarGold1").gameObject.SetActive (entry.Value.Claimed);
					entryRow.transform.Find ("StarWhite1").gameObject.SetActive (!entry.Value.Claimed);
					entryRow.transform.Find ("StarGold2").gameObject.SetActive (false);
					entryRow.transform.Find ("StarWhite2").gameObject.SetActive (true);
					entryRow.transform.Find ("StarGold3").gameObject.SetActive (false);
					entryRow.transform.Find ("StarWhite3").gameObject.SetActive (true);
					break;
				case 2:
					entryRow.transform.Find ("StarGold1").gameObject.SetActive (true);
					entryRow.transform.Find ("StarWhite1").gameObject.SetActive (false);
					entryRow.transform.Find ("StarGold2").gameObject.SetActive (entry.Value.Claimed);
					entryRow.transform.Find ("StarWhite2").gameObject.SetActive (!entry.Value.Claimed);
					entryRow.transform.Find ("StarGold3").gameObject.SetActive (false);
					entryRow.transform.Find ("StarWhite3").gameObject.SetActive (true);
					break;
				case 3:
					entryRow.transform.Find ("StarGold1").gameObject.SetActive (true);
					entryRow.transform.Find ("StarWhite1").gameObject.SetActive (false);
					entryRow.transform.Find ("StarGold2").gameObject.SetActive (true);
					entryRow.transform.Find ("StarWhite2").gameObject.SetActive (false);
					entryRow.transform.Find ("StarGold3").gameObject.SetActive (entry.Value.Claimed);
					entryRow.transform.Find ("StarWhite3").gameObject.SetActive (!entry.Value.Claimed);
					break;
				default:
					break;
				}
			}

			Util.DebugLog ("ShowAchievements Num[" + ((int)entry.Key).ToString () + "].showReward = " + display + " " + displayMessage);

			// Hidden rows are switched off. A row that must show but is currently inactive counts
			// as newly displayed: it bounces, shows the claimed achievement's reward and becomes
			// the feedback target. Rows that are already active are left alone.
			if(!display)
			{
				entryRow.SetActive (false);
			}
			else if(!entryRow.activeSelf)
			{
				Util.DebugLog ("newly displayed ROW!!!");
				newlyDisplayedOne = true;

				entryRow.SetActive (true);
				entryRow.GetComponent<Animator> ().SetTrigger ("startbounce");

				achievementRow = entryRow;

				Transform panel = entryRow.transform.Find ("RewardsPanel");

				Text credits = panel.Find ("CreditsTextToast").GetComponent<Text> ();
				credits.text = "+" +  newAchievement.CreditsReward;

				Text xp = (panel.Find ("LevelTextToast").GetComponent<Text> ());
				xp.text = "+" + newAchievement.ManagerPointsReward;
			}

			//Now work out whether this one is no longer displayed
			if(entry.Value.Achieved)
			{
				if(entry.Value.Claimed)
				{
					prevWasClaimedOrLastOrOnly = true;
					//The next entry should now display
				}
				else
				{
					prevWasClaimedOrLastOrOnly = false;
				}
			}
			else
			{
				prevWasClaimedOrLastOrOnly = false;
			}
		}

		//Ok, if none to display, then use the last one
		if (!newlyDisplayedOne && achievementRow != null) {
            Transform lastAchievementRowRewardsPanel = achievementRow.transform.Find("RewardsPanel");
            Transform greenButton = lastAchievementRowRewardsPanel.Find("GreenButton");
            greenButton.gameObject.SetActive (false);
			achievementRow.GetComponent<Animator> ().SetTrigger ("startbounce");

		    Text credits = lastAchievementRowRewardsPanel.Find("CreditsTextToast").GetComponent<Text>();
            credits.text = "+" + newAchievement.CreditsReward;

		    Text xp = (lastAchievementRowRewardsPanel.Find("LevelTextToast").GetComponent<Text>());
            xp.text = "+" + newAchievement.ManagerPointsReward;
		}

		// Balances are raised here, and the coroutine reads these updated totals half a second
		// later.
		gameData.clubData.credits += newAchievement.CreditsReward;
		gameData.clubData.managerPoints += newAchievement.ManagerPointsReward;

		StartCoroutine(fireAcievementIcons(newAchievement, achievementRow));

		checkUnClaimedAchievements ();

		Analytics.CustomEvent("AchievementClaimed", new Dictionary<string, object> {
			{ "Achievement", Achievement.GetAchievementName(type) }
		});
	}

	/// <summary>
	/// Waits half a second, then passes the new totals and the reward amounts to the feedback
	/// methods, with the row panel as their origin.
	/// </summary>
	private IEnumerator fireAcievementIcons(Achievement achievement, GameObject rowPanel) {
		yield return new WaitForSeconds (0.5f);

		UpdateCreditsBalanceFeedback (gameData.clubData.credits, achievement.CreditsReward, rowPanel);
		UpdateLevelPointsFeedback (gameData.clubData.managerPoints, achievement.ManagerPointsReward, rowPanel);
	}

	/// <summary>
	/// Cash feedback runs from the pre-match balance to the current one, for example 1200 to 1500
	/// when cash is 1500 and cashWon is 300. cashWon is then zeroed so a repeat call does not
	/// replay it.
	/// </summary>
	public void MatchRewardsAnimation()
	{
		if(gameData.mpData.cashWon > 0)
		{
			GameObject clubInfoPannel = GameObject.Find ("ArenaImageTemplate");
			UpdateCashBalanceFeedback (gameData.clubData.cash - gameData.mpData.cashWon , gameData.clubData.cash, clubInfoPannel);
			gameData.mpData.cashWon = 0;
		}

		// The goal-pack animation runs only for a non-training, non-friendly match in which goals
		// were scored while the pack still needed goals. Otherwise this call resumes the
		// countdown, checks match-day achievements and may open the arenas modal.
		if(goalsJustScored > 0 && previousGoalPackState == GoalPackState.NeedMoreGoals && !gameData.mpData.isTraining && !gameData.mpData.isFriendly)
		{
			ShowGoalPackAnimation (goalsJustScored);
		}
		else
		{
			pauseGoalPackCountdown = false;
			CheckMatchDayAchievements ();

			if(arenaJustChangedLevel)
			{
				ModalController.Instance ().ShowArenasModal (Util.GetArenaLevel (gameData.clubData.gamePoints));
			}
		}

		// Both branches unpause and redraw the pack slots. Only a positive packSlot also plays the
		// slot-pack-won animation.
		if(gameData.mpData.packSlot > 0)
		{
			pauseDrawPackSlots = false;
			drawPackSlots (gameData.mpData.packSlot);
			ShowSlotPackWonAnimation ();
		}
		else
		{
			pauseDrawPackSlots = false;
			drawPackSlots (0);
		}

	}

	/// <summary>
	/// Opens the same arenas modal after the delay, with the level worked out from gamePoints at
	/// that later time.
	/// </summary>
	private IEnumerator ShowArenasModalAfterDelay(float delaySecs)
	{
		yield return new WaitForSeconds(delaySecs);
		ModalController.Instance ().ShowArenasModal (Util.GetArenaLevel (gameData.clubData.gamePoints));
	}

	/// <summary>
	/// UserInfo is dereferenced without a check, while the SettingsPanel badge is refreshed only
	/// when that panel is currently active.
	/// </summary>
	public void ResetSupportNotificationCount()
	{
		gameData.numSupportMsgs = 0;

		UpdateSupportNotificationImage(GameObject.Find ("UserInfo").transform);

		GameObject actionPanel = GameObject.Find ("SettingsPanel");
		if(actionPanel != null)
		{
			UpdateSupportNotificationImage(actionPanel.transform);
		}
	}

	/// <summary>
	/// The parent needs a child named SupportNotificationImage. The badge shows the count only when
	/// it is above zero.
	/// </summary>
	public void UpdateSupportNotificationImage(Transform parent)
	{
		Transform img = parent.Find ("SupportNotificationImage");
		if(gameData.numSupportMsgs > 0)
		{
			img.gameObject.SetActive (true);
			img.GetComponentInChildren<Text> ().text = gameData.numSupportMsgs.ToString();
		}
		else
		{
			img.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// The squad badge count is new players plus upgrades, so 2 new and 1 upgrade shows "3".
	/// GetComponentInChildren(true) also finds the Text while the badge is inactive.
	/// </summary>
	private void UpdateSquadNotificationImg()
	{
		GameObject navbar = GameObject.Find ("NavigationBarSlide");
		GameObject squadIcon = (navbar
			.transform.Find("NavImageLayer")
			.transform.Find("SquadImage")
			.transform.Find("NewPlayerNotificationImage")).gameObject;

		squadIcon.GetComponentInChildren<Text> (true).text = "0";
		int count = gameData.clubData.newPlayerCount + gameData.clubData.newPlayerUpgrades;
		squadIcon.GetComponentInChildren<Text> (true).text = count.ToString();

		if (count > 0) {
			squadIcon.SetActive (true);
		} else {
			squadIcon.SetActive (false);
		}
	}

	/// <summary>
	/// Disabling dims the navigation bar to half alpha and blocks its input. It also turns off
	/// horizontal swiping on the TouchInput object, so screens cannot be swiped while the bar is
	/// off.
	/// </summary>
	public void ToggleNavBarSlideEnabled(bool enabled)
	{
		GameObject panel = GameObject.Find ("OverlayCanvas").transform.Find ("NavigationBarSlide").gameObject; 
		panel.GetComponent<CanvasGroup>().alpha = enabled?1f:.5f;
		panel.GetComponent<CanvasGroup>().interactable = enabled;

		GameObject.Find("TouchInput").GetComponent<MobileInput>().SetHorizontalSwipeState(enabled);
	}
}
