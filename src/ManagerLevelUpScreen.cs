/*
 * Shows the manager's level, the special-ability recharge bonus and seven attribute perks that
 * take level points. Awake caches child objects, sets translated labels, wires the row, reset and
 * close buttons, and hides the detail panels. Both entry points call InitData first.
 * DrawLevelUpScreen arms an Update-driven sequence that reveals the level image, then the recharge
 * change, then the perk panels; DrawScreen shows all of them at once. Spending or resetting points
 * edits the game data's unlock array, posts it, and the callback redraws the totals.
 */
using System;
using System.Collections.Generic;
using BRITEVEX.Player.PlayerAttributeFunctions;
using UnityEngine;
using UnityEngine.UI;

public class ManagerLevelUpScreen : MonoBehaviour
{
	/// <summary>
	/// Perk rows and unlock slots; each slot takes at most maxManagerUnlockPts points.
	/// </summary>
	private const int numManagerUnlocks = 7;

	private const int maxManagerUnlockPts = 5;

	private GameObject managerLevelText;

	private GameObject closeButton;

	private GameObject managerLevelImage;

	private GameObject playerPowerRecharge;

	private Text playerPowerRechargeText;

	private Text playerPowerRechargeChange;

	private GameObject ptsPanel;

	private Transform perksPanel;

	private List<Transform> perksRows;

	private int oldManagerLevel;

	private int managerLevel;

	private float startPlayerPowerRecharge;

	private float endPlayerPowerRecharge;

	private float diffPlayerPowerRecharge;

	private int availablePts;

	/// <summary>
	/// Replaced in InitData by the total points the level grants, (level - 1) * 2 + 1; for example,
	/// level 4 gives 7.
	/// </summary>
	private int maxAvailablePts = 1;

	private int[] managerLevelUnlocks;

	private bool transitionInProgress;

	/// <summary>
	/// Normalized 0..1 progress of the current animation step, shared by all three steps and reset
	/// to 0 when a step ends.
	/// </summary>
	private float t;

	/// <summary>
	/// Step index for UpdateScreen: 0 is the level image, 1 is the recharge count-up, 2 is the perk
	/// panels, and 3 or more ends the transition.
	/// </summary>
	private int progress;

	/// <summary>
	/// Makes each step's setup run only on its first frame; it is cleared when the step hands over
	/// to the next one.
	/// </summary>
	private bool runOnceOnly;

	/// <summary>
	/// Seconds per step, since t grows by deltaTime / animateTime each frame.
	/// </summary>
	private float animateTime = 2f;

	private void Awake()
	{
		// Each lookup depends on the prefab's child names; if Find returns null, the chained
		// member access throws.
		managerLevelText = base.transform.Find("LevelUpText").gameObject;
		managerLevelImage = base.transform.Find("ManagerLevelImg").gameObject;
		playerPowerRecharge = base.transform.Find("PlayerPowerRecharge").gameObject;
		ptsPanel = base.transform.Find("PtsPanel").gameObject;
		playerPowerRechargeText = playerPowerRecharge.transform.Find("Value").GetComponent<Text>();
		playerPowerRechargeChange = playerPowerRecharge.transform.Find("Change").GetComponent<Text>();
		base.transform.Find("PlayerPowerRecharge").Find("Name").GetComponent<Text>()
			.text = Translation.GetText("special-abilities") + " " + Translation.GetText("recharge-time");
		ptsPanel.transform.Find("PtsDesc").GetComponent<Text>().text = Translation.GetText("manager-levelup-reward");
		ptsPanel.transform.Find("PtsResetButton").Find("Text").GetComponent<Text>().text = Translation.GetText("string-reset");
		perksPanel = base.transform.Find("PerksPanel");
		perksRows = new List<Transform>();
		// Rows are collected as PerksRowPanel1..7, so list index i is unlock slot i. The title
		// order below (goalkeeping, tackling, passing, dribbling, shooting, strength, pace) must
		// match the switch in DrawAttributeRewards.
		for (int i = 0; i < numManagerUnlocks; i++)
		{
			perksRows.Add(perksPanel.Find("PerksRowPanel" + (i + 1)));
		}
		perksRows[0].Find("TitleText").GetComponent<Text>().text = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetAttributeString(GroupedGKAttributes.Goalkeeping);
		perksRows[1].Find("TitleText").GetComponent<Text>().text = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Tackling);
		perksRows[2].Find("TitleText").GetComponent<Text>().text = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Passing);
		perksRows[3].Find("TitleText").GetComponent<Text>().text = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Dribbling);
		perksRows[4].Find("TitleText").GetComponent<Text>().text = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Shooting);
		perksRows[5].Find("TitleText").GetComponent<Text>().text = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Strength);
		perksRows[6].Find("TitleText").GetComponent<Text>().text = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetAttributeString(GroupedOutfieldAttributes.Pace);
		for (int j = 0; j < numManagerUnlocks; j++)
		{
			// Copies the loop variable so each listener keeps its own row index; capturing j
			// directly would give every closure the final value 7, which is out of range.
			int temp = j;
			perksRows[j].GetComponent<Button>().onClick.AddListener(delegate
			{
				SetManagerUnlockPts(temp);
			});
		}
		ptsPanel.transform.Find("PtsResetButton").GetComponent<Button>().onClick.AddListener(delegate
		{
			ResetManagerUnlockPts();
		});
		// These panels start hidden: DrawScreen shows them at once, and the Update steps reveal
		// them in turn.
		managerLevelImage.SetActive(value: false);
		playerPowerRecharge.SetActive(value: false);
		ptsPanel.SetActive(value: false);
		perksPanel.gameObject.SetActive(value: false);
		base.transform.Find("CloseButton").Find("Text").GetComponent<Text>()
			.text = Translation.GetText("close");
		base.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(delegate
		{
			// Nothing is saved on close because every point change has already been posted.
			UnityEngine.Object.Destroy(base.gameObject);
		});
	}

	/// <summary>
	/// startLevel is the level before the level-up and selects the starting recharge value.
	/// progress, t and runOnceOnly are not reset here, so the sequence starts at step 0 only on a
	/// fresh component.
	/// </summary>
	public void DrawLevelUpScreen(int startLevel)
	{
		oldManagerLevel = startLevel;
		InitData();
		base.transform.Find("LevelUpText").GetComponent<Text>().text = Translation.GetText("string-levelup");
		base.transform.Find("LevelUpTextDesciption").GetComponent<Text>().text = Translation.GetText("tooltip-managerlevel2");
		DrawAttributeRewards();
		GameManager gameManager = GameManager.Instance();
		gameManager.PlayClip(gameManager.mac.Pack_Open, false);
		transitionInProgress = true;
	}

	/// <summary>
	/// Static view with no animation: the recharge change shows the final level's value, rounded,
	/// and every panel is made visible.
	/// </summary>
	public void DrawScreen(int startLevel)
	{
		oldManagerLevel = startLevel;
		InitData();
		managerLevelImage.transform.Find("ManagerLevelText").GetComponent<Text>().text = managerLevel.ToString();
		base.transform.Find("LevelUpText").GetComponent<Text>().text = Translation.GetText("manager-level");
		playerPowerRechargeChange.GetComponent<Text>().text = "+" + Math.Round(endPlayerPowerRecharge) + "%";
		DrawAttributeRewards();
		managerLevelImage.SetActive(value: true);
		playerPowerRecharge.SetActive(value: true);
		ptsPanel.SetActive(value: true);
		perksPanel.gameObject.SetActive(value: true);
	}

	private void Update()
	{
		if (transitionInProgress)
		{
			UpdateScreen();
		}
	}

	private void InitData()
	{
		GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		managerLevel = gameManager.gameData.clubData.level;
		// The config holds a multiplier per level, turned into a percentage gain: 1.25 * 100 - 100
		// = 25. Both oldManagerLevel and managerLevel must be valid indexes.
		startPlayerPowerRecharge = gameManager.configData.configManagerLevel.playerPowerRecharge[oldManagerLevel] * 100f - 100f;
		endPlayerPowerRecharge = gameManager.configData.configManagerLevel.playerPowerRecharge[managerLevel] * 100f - 100f;
		// An empty unlock array is replaced by seven zeroed slots, so slot indexing in the click
		// and draw code stays in range.
		if (gameManager.gameData.managerLevelUnlocksData.Length == 0)
		{
			gameManager.gameData.managerLevelUnlocksData = new int[numManagerUnlocks];
		}
		// This is the same array object held by the game data, so the increments and resets below
		// change the game data directly.
		managerLevelUnlocks = gameManager.gameData.managerLevelUnlocksData;
		availablePts = gameManager.GetAvailableManagerLevelPoints();
		// availablePts comes from GameManager, while the total here is recomputed from the club
		// level.
		maxAvailablePts = (gameManager.gameData.clubData.level - 1) * 2 + 1;
	}

	private void SetManagerUnlockPts(int type)
	{
		// A click is silently ignored when no points remain or the slot already holds 5. Each
		// accepted point is posted on its own.
		if (availablePts > 0 && managerLevelUnlocks[type] < maxManagerUnlockPts)
		{
			perksRows[type].GetComponent<Animator>().SetTrigger("startbounce");
			availablePts--;
			managerLevelUnlocks[type]++;
			saveManagerUnlockPts();
		}
	}

	/// <summary>
	/// Refunds every point: available becomes the level's total (level 3 gives 5), all seven slots
	/// go to 0, and the result is posted.
	/// </summary>
	private void ResetManagerUnlockPts()
	{
		GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		ptsPanel.transform.Find("PtsResetButton").GetComponent<Animator>().SetTrigger("startbounce");
		maxAvailablePts = (gameManager.gameData.clubData.level - 1) * 2 + 1;
		availablePts = (gameManager.gameData.clubData.level - 1) * 2 + 1;
		for (int i = 0; i < numManagerUnlocks; i++)
		{
			managerLevelUnlocks[i] = 0;
		}
		saveManagerUnlockPts();
	}

	private void saveManagerUnlockPts()
	{
		AjaxRequest request = GetComponent<AjaxRequest>();
		Dictionary<string, string> postData = new Dictionary<string, string>();
		postData.Add("postaction", "setManagerLevelUnlocks");
		// Slots are sent comma-separated in row order; for example, {2,0,1,0,0,0,0} becomes
		// "2,0,1,0,0,0,0".
		postData.Add("pts", string.Join(",", new List<int>(managerLevelUnlocks).ConvertAll((int i) => i.ToString()).ToArray()));
		request.Post(postData, SetManagerUnlockPtsCallBack);
	}

	/// <summary>
	/// Redraws the totals and row highlights from current data, then has GameManager refresh its
	/// level-points notification.
	/// </summary>
	public void SetManagerUnlockPtsCallBack(WWW response)
	{
		SimpleJSON.JSONNode responseJson = SimpleJSON.JSON.Parse(response.text);
		GameManager gameManager = GameManager.instance;
		DrawAttributeRewards();
		gameManager.SetManagerLevelPointsNotification();
	}

	private void DrawAttributeRewards()
	{
		// Shows the counter as, for example, "3 / 5".
		ptsPanel.transform.Find("PtsTotal").GetComponent<Text>().text = availablePts + " / " + maxAvailablePts;
		int[] managerLevelUnlocksData = GameManager.instance.gameData.managerLevelUnlocksData;
		for (int i = 0; i < numManagerUnlocks; i++)
		{
			// Each row's boost comes from GetManagerLevelAttributeBoost applied to the whole
			// unlock array. The row shows boost / 5, and its ImageActive highlight is on only when
			// the boost is positive.
			int boost = 0;
			switch (i)
			{
			case 0:
				boost = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetManagerLevelAttributeBoost(GroupedGKAttributes.Goalkeeping, managerLevelUnlocksData);
				break;
			case 1:
				boost = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetManagerLevelAttributeBoost(GroupedOutfieldAttributes.Tackling, managerLevelUnlocksData);
				break;
			case 2:
				boost = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetManagerLevelAttributeBoost(GroupedOutfieldAttributes.Passing, managerLevelUnlocksData);
				break;
			case 3:
				boost = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetManagerLevelAttributeBoost(GroupedOutfieldAttributes.Dribbling, managerLevelUnlocksData);
				break;
			case 4:
				boost = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetManagerLevelAttributeBoost(GroupedOutfieldAttributes.Shooting, managerLevelUnlocksData);
				break;
			case 5:
				boost = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetManagerLevelAttributeBoost(GroupedOutfieldAttributes.Strength, managerLevelUnlocksData);
				break;
			case 6:
				boost = BRITEVEX.Player.PlayerAttributeFunctions.PlayerAttributeFunctions.GetManagerLevelAttributeBoost(GroupedOutfieldAttributes.Pace, managerLevelUnlocksData);
				break;
			}
			perksRows[i].Find("TotalOuter").GetComponentInChildren<Text>().text = boost + " / " + maxManagerUnlockPts;
			if (boost > 0)
			{
				perksRows[i].Find("ImageActive").gameObject.SetActive(value: true);
			}
			else
			{
				perksRows[i].Find("ImageActive").gameObject.SetActive(value: false);
			}
		}
	}

	private void UpdateScreen()
	{
		// Called every frame while transitionInProgress is set; each step raises progress after t
		// reaches 1, so the whole sequence takes about three times animateTime.
		switch (progress)
		{
		case 0:
			UpdateManagerLevel();
			break;
		case 1:
			UpdatePlayerPowerRecharge();
			break;
		case 2:
			UpdateManagerLevelPerks();
			break;
		default:
			transitionInProgress = false;
			break;
		}
	}

	private void UpdateManagerLevel()
	{
		if (!runOnceOnly)
		{
			managerLevelImage.SetActive(value: true);
			runOnceOnly = true;
			managerLevelImage.transform.Find("ManagerLevelText").GetComponent<Text>().text = managerLevel.ToString();
		}
		// t is checked before it is incremented, so a step ends on the first frame after t reaches
		// 1; at 60 fps, 2 seconds is roughly 120 frames.
		if (t < 1f)
		{
			t += Time.deltaTime / animateTime;
			return;
		}
		t = 0f;
		progress++;
		runOnceOnly = false;
	}

	private void UpdatePlayerPowerRecharge()
	{
		if (!runOnceOnly)
		{
			playerPowerRecharge.SetActive(value: true);
			runOnceOnly = true;
		}
		// Mathf.Lerp clamps t, so the final frame shows exactly the end value; with a start of 10,
		// an end of 20 and t = 0.5, it shows "+15%".
		playerPowerRechargeChange.text = "+" + Mathf.Round(Mathf.Lerp(startPlayerPowerRecharge, endPlayerPowerRecharge, t)) + "%";
		if (t < 1f)
		{
			t += Time.deltaTime / animateTime;
			return;
		}
		t = 0f;
		progress++;
		runOnceOnly = false;
	}

	private void UpdateManagerLevelPerks()
	{
		if (!runOnceOnly)
		{
			ptsPanel.SetActive(value: true);
			perksPanel.gameObject.SetActive(value: true);
			runOnceOnly = true;
		}
		if (t < 1f)
		{
			t += Time.deltaTime / animateTime;
			return;
		}
		t = 0f;
		progress++;
		runOnceOnly = false;
	}
}
