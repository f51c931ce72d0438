/*
 * Builds the main menu once game data has loaded. It localises labels, attaches button handlers
 * for modals and in-app purchases, and caches UI references for the squad screen and the pack and
 * transfer timers. It then draws the squad, transfer list, pack slots, clan page and challenge
 * panel, and finally applies tutorial or post-tutorial state. Timer deadlines, cached timer
 * objects and the start flags are all set before runAllTimers is called, so those steps must stay
 * in that order. updateDPPlayerImages refreshes names and images on every tagged player card
 * through the scene's GameManager instance. GetChallengeData requests fresh challenge data, and
 * its callback redraws the challenge panel for the arena level derived from gamePoints.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic; 
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;


public partial class GameManager : MonoBehaviour {

    public void drawInitialScreens()
    {		
        UpdateSupportNotificationImage(GameObject.Find("UserInfo").transform);
        setupToolTips();         
		SetUpShopLinks();

        // Upgradable players are checked here for the normal menu, and checked again in the
        // one-win tutorial branch further down.
        CheckForUpgradablePlayers(gameData.playerData);

        GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>().HideTempInitScreen();

        ap = GameObject.Find("AudioPlayer");
        asource = ap.GetComponent<AudioSource>();
        // The AudioPlayer object must carry at least two AudioSource components, otherwise the
        // index [1] throws; asource is the first one and asource2 the second.
        asource2 = ap.GetComponents<AudioSource>()[1];

        mac = ap.GetComponent<MatchAudioController>();

        GameObject.Find("PlayMatch").GetComponentInChildren<Text>().text = Translation.GetText("string-play-match").ToUpper();

        GameObject cardslots = GameObject.Find("CardSlots");
        // Every direct child of CardSlots gets the same pack-slot label, written into the first
        // Text found under that child.
        foreach (Transform child in cardslots.transform)
        {                  
            Util.DebugLog(child.name);
            child.GetComponentInChildren<Text>().text = Translation.GetText("pack-slot");
        }

        GameObject mainpacks = GameObject.Find("MainPacks");
        Transform freepack = mainpacks.transform.Find("FreePack");
        Transform goalpack = mainpacks.transform.Find("GoalPack");

        (freepack.transform.Find("FreePack-Title")).GetComponent<Text>().text = Translation.GetText("pack-free-pack");
        (freepack.transform.Find("FreePack-Open")).GetComponent<Text>().text = Translation.GetText("pack-open").ToUpper();
        (freepack.transform.Find("FreePack-NextIn")).GetComponent<Text>().text = Translation.GetText("pack-next-in");
        (goalpack.transform.Find("GoalPack-Title")).GetComponent<Text>().text = Translation.GetText("pack-goal-pack");
        (goalpack.transform.Find("GoalPack-Open")).GetComponent<Text>().text = Translation.GetText("pack-open").ToUpper();
        (goalpack.transform.Find("GoalPack-NextInText")).GetComponent<Text>().text = Translation.GetText("pack-next-in");
        (goalpack.transform.Find("GoalPack-ToOpenText")).GetComponent<Text>().text = Translation.GetText("pack-to-open");

		// The arena level is computed once from gamePoints. The arenas-modal listener captures
		// this value, so the modal opens on the level that was current when the menu was drawn.
		int ArenaLevel = Util.GetArenaLevel (gameData.clubData.gamePoints);
		GameObject.Find ("ArenaName").GetComponent<Text> ().text = Util.GetArenaName(ArenaLevel);
		GameObject.Find ("ArenaLevel").GetComponent<Text> ().text = Util.GetArenaLevelName(ArenaLevel);
		(GameObject.Find ("ArenaInfo").transform.Find("ArenaLevel")).GetComponent<Text> ().text = Util.GetArenaLevelName(null);

		// AddListener appends rather than replaces, so every run of this method adds one more
		// handler to each button wired here and below.
		GameObject.Find ("ArenaInfo").transform.Find ("ArenaImageTemplate").GetComponent<ArenaImageController>().LoadArenaImage(ArenaLevel);
		(GameObject.Find ("ArenaInfo").transform.Find ("ArenaImageTemplate").GetComponent<Button> ()).onClick.AddListener(() => ModalController.Instance().ShowArenasModal(ArenaLevel));

		(GameObject.Find ("AchievementsButton").GetComponent<Button> ()).onClick.AddListener(() => ModalController.Instance().ShowAchievementsModal());
		(GameObject.Find ("LeaderboardsButton").GetComponent<Button> ()).onClick.AddListener(() => ModalController.Instance().ShowLeaderboardModal());

		(GameObject.Find ("UpdatesButton").GetComponent<Button> ()).onClick.AddListener(() => ModalController.Instance().ShowFixtureListModal());

		// The counter is reset before counting so the badge reflects only this draw. Items are
		// counted only when the first entry is newer than infoViewedDate; for example, a viewed
		// date of 100 with info dates 300, 200 and 50 gives 2. If the first entry is not newer,
		// the count stays 0. infoData must have at least one entry.
		infoNotificationCount = 0;
		if (gameData.clubData.infoViewedDate < gameData.infoData [0].InfoDate) {
			for (int i = 0; i < gameData.infoData.Length; i++) {
				if (gameData.clubData.infoViewedDate < gameData.infoData [i].InfoDate) {
					infoNotificationCount++;
				}
			}
		}
		// The badge is only switched on here when the count is positive; nothing in this method
		// switches it off.
		if (infoNotificationCount > 0) {
			GameObject.Find ("UpdatesButton").transform.Find ("InfoNotification").gameObject.SetActive (true);
			GameObject.Find ("UpdatesButton").transform.Find ("InfoNotification").Find("Text").GetComponent<Text>().text = infoNotificationCount.ToString();
		}

		checkUnClaimedAchievements ();

		(GameObject.Find ("TVScreenButton").GetComponent<Button> ()).onClick.AddListener(() => ModalController.Instance().ShowTVListModal());

        GameObject.Find("ShopPlayerCardsHeading").GetComponent<Text>().text = Translation.GetText("string-shop").ToUpper();

        GameObject.Find("ShopCashHeading").GetComponent<Text>().text = Translation.GetText("shopScreen-cash").ToUpper();

        // Cash slots are labelled with Util.GetCashName for indices 1 to 3, in slot order.
        GameObject.Find("Shop-CashSlot1").transform.Find("PackSlot1-Name").GetComponent<Text>().text = Util.GetCashName(1);
        GameObject.Find("Shop-CashSlot2").transform.Find("PackSlot2-Name").GetComponent<Text>().text = Util.GetCashName(2);
        GameObject.Find("Shop-CashSlot3").transform.Find("PackSlot3-Name").GetComponent<Text>().text = Util.GetCashName(3);

        GameObject.Find("ShopCashHeading").GetComponent<Text>().text = Translation.GetText("shopScreen-cash").ToUpper();

        GameObject.Find("ShopHeadingPlayerCardPacks").GetComponent<Text>().text = Translation.GetText("shopScreen-player-cards").ToUpper();

        GameObject.Find("ShopHeadingCardPacks").GetComponent<Text>().text = Translation.GetText("pack-card-packs").ToUpper();
        GameObject.Find("NewCardTimeTitle").GetComponent<Text>().text = Translation.GetText("shop-card-time-title");
        GameObject.Find("Shop-PackOpeningInfo").GetComponent<Text>().text = Translation.GetText("shop-card-packs-open-title");

        GameObject.Find("PackSlot1").GetComponentInChildren<Text>().text = Translation.GetText("pack-slot");
        GameObject.Find("PackSlot2").GetComponentInChildren<Text>().text = Translation.GetText("pack-slot");
        GameObject.Find("PackSlot3").GetComponentInChildren<Text>().text = Translation.GetText("pack-slot");
        GameObject.Find("PackSlot4").GetComponentInChildren<Text>().text = Translation.GetText("pack-slot");

        // Shop slots 1 to 3 show pack types 5, 6 and 7. The amounts below come from
        // GetBuyPackAmount with the same types and 0 as the second argument.
        GameObject.Find("Shop-PackSlot1").transform.Find("PackSlot1-Name").GetComponent<Text>().text = Util.GetPackName(5, true).ToUpper();
        GameObject.Find("Shop-PackSlot2").transform.Find("PackSlot2-Name").GetComponent<Text>().text = Util.GetPackName(6, true).ToUpper();
        GameObject.Find("Shop-PackSlot3").transform.Find("PackSlot3-Name").GetComponent<Text>().text = Util.GetPackName(7, true).ToUpper();

        GameObject.Find("Shop-PackSlot1").transform.Find("PackSlot1-Amount").GetComponent<Text>().text = Util.NumberFormatter( Util.GetBuyPackAmount(5, 0) );
        GameObject.Find("Shop-PackSlot2").transform.Find("PackSlot2-Amount").GetComponent<Text>().text = Util.NumberFormatter( Util.GetBuyPackAmount(6, 0) );
        GameObject.Find("Shop-PackSlot3").transform.Find("PackSlot3-Amount").GetComponent<Text>().text = Util.NumberFormatter( Util.GetBuyPackAmount(7, 0) );

        // All three shop slots show the same arena level name, recomputed from gamePoints.
        GameObject.Find("Shop-PackSlot1").transform.Find("PackSlot1-ArenaName").GetComponent<Text>().text = Util.GetArenaLevelName(Util.GetArenaLevel(gameData.clubData.gamePoints));
        GameObject.Find("Shop-PackSlot2").transform.Find("PackSlot2-ArenaName").GetComponent<Text>().text = Util.GetArenaLevelName(Util.GetArenaLevel(gameData.clubData.gamePoints));
        GameObject.Find("Shop-PackSlot3").transform.Find("PackSlot3-ArenaName").GetComponent<Text>().text = Util.GetArenaLevelName(Util.GetArenaLevel(gameData.clubData.gamePoints));

        GameObject.Find("ShopHeading-Credits").GetComponentInChildren<Text>().text = Translation.GetText("shopScreen-credits").ToUpper();

        (GameObject.Find("credits_fistful").GetComponent<Button>()).onClick.AddListener(() => iapManager.OnPurchaseClicked("credits_fistful"));
        (GameObject.Find("credits_wallet").GetComponent<Button>()).onClick.AddListener(() => iapManager.OnPurchaseClicked("credits_wallet"));
        (GameObject.Find("credits_stack").GetComponent<Button>()).onClick.AddListener(() => iapManager.OnPurchaseClicked("credits_stack"));
        (GameObject.Find("credits_briefcase").GetComponent<Button>()).onClick.AddListener(() => iapManager.OnPurchaseClicked("credits_briefcase"));
        (GameObject.Find("credits_vault").GetComponent<Button>()).onClick.AddListener(() => iapManager.OnPurchaseClicked("credits_vault"));
        (GameObject.Find("credits_mountain").GetComponent<Button>()).onClick.AddListener(() => iapManager.OnPurchaseClicked("credits_mountain"));

		// Prices are drawn after the credit purchase buttons have been wired.
		iapManager.DrawShopPrices ();

        // The squad size limit is Constants.NUMBER_OF_PLAYERS, 106.
        GameObject.Find("SquadTotalPlayers").GetComponent<Text>().text = "/ " + Constants.NUMBER_OF_PLAYERS;

        // Builds a heading in the form "levels: good , superb and elite", with each level name
        // passed through Util.ChangeStringColour with its own hex colour. The Text component must
        // accept that markup for the colours to show.
        string colours = Translation.GetText("card-levels") + ": "
            + Util.ChangeStringColour("#43830F",  Translation.GetText("card-level-good"))
            + " , " + Util.ChangeStringColour("#0683dd", Translation.GetText("card-level-superb"))
            + " " + Translation.GetText("string-and") + " "
            + Util.ChangeStringColour("#740092", Translation.GetText("card-level-elite"));

        GameObject.Find("SquadCollectionHeading").GetComponentInChildren<Text>().text = colours;

        // These transforms are cached under SquadScreen/ScrollView/Viewport/Content before
        // drawSquadScreen runs. The path must match the scene exactly, because any missing step
        // makes the next Find call throw.
        swapList = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SwapList");
        tacticsImage = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("TacticsPitchTemplate");
        subsBench = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("TacticsPitchTemplate").Find("SubBenchImage");
        formationWrapper = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("TacticsHeading").Find("TacticsHeadingText").Find("FormationWrapper");

        squadList = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SquadList");
        squadHeading = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SquadHeading");
        squadCollectionHeading = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SquadCollectionHeading");

        (GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("SwapList").Find("SwapBoxText") ).GetComponent<Text>().text = Translation.GetText("select-player");

        // The squad and transfer lists are drawn from the data already loaded into gameData, not
        // fetched here.
        drawSquadScreen(gameData.playerData);
        drawTransferList(gameData.transferData);

        // The pause display flag is cleared before the pack slots are drawn with 0 as the
        // argument.
        slotPackPauseDisplay = false;
        drawPackSlots(0);

        Util.DebugLog( gameData.clubData.clanRoleID + " clan role id");
        DrawClanPage();

        // The donation message is shown when the first donation entry has a positive player data
        // ID; the array must not be empty.
        if (gameData.donationMessageData.dm_PlayerDataID[0] > 0) ModalController.Instance().showDonationsMessage();

		// The swap list stays hidden until a swap is started, and is only hidden after the squad
		// screen has been drawn.
		swapList.gameObject.SetActive(false);

        Clan clan = GameObject.Find("Clan").GetComponent<Clan>();

        (GameObject.Find("SettingsButton").GetComponent<Button>()).onClick.AddListener(() => ModalController.Instance().ShowSettingsModal());

        (GameObject.Find("ProfileButton").GetComponent<Button>()).onClick.AddListener(() => ModalController.Instance().ShowPlayerProfileModal(false));

        // The top bar is filled from clubData; tapping the club name opens the rename modal with a
        // null argument.
        GameObject.Find("TopBarLevelPanel").GetComponent<ManagerPointsController>().SetManagerPoints(gameData.clubData.level, gameData.clubData.managerPoints);	
        GameObject.Find("TopBarCashText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.cash);
        GameObject.Find("TopBarCoinsText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.credits);
        GameObject.Find("TrophyPoints").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.gamePoints);
        GameObject.Find("Name").GetComponent<Text>().text = gameData.clubData.clubName;
        (GameObject.Find("Name").GetComponent<Button>()).onClick.AddListener(() => ModalController.Instance().ShowChangeNameModal(null) );

        // The free pack deadlines are freePackDate plus 14400 and plus 28800, in the same units as
        // the stored date. For example, a date of 1000 gives 15400 and 29800.
        freePackTimer1 = gameData.clubData.freePackDate + 14400;
        freePackTimer2 = gameData.clubData.freePackDate + 28800;
        fpOpen = GameObject.Find("FreePack-Open");
        fpOpenButton = GameObject.Find("FreePack");
        fpNextIn = GameObject.Find("FreePack-NextIn");
        FreePackTimerMinuteOutter = GameObject.Find("FreePack-Timer-Digital");
        FreePackTimerSecondsOutter = GameObject.Find("FreePack-Timer-Digital-seconds");
        freePackStart = true;

        // The goal pack has a single deadline, 86400 after goalPackDate.
        goalPackTimer1 = gameData.clubData.goalPackDate + 86400;
        gpOpen = GameObject.Find("GoalPack-Open");
        gpOpenButton = GameObject.Find("GoalPack");
        gpNextIn = GameObject.Find("GoalPack-NextIn");
        gpNextInText = GameObject.Find("GoalPack-NextInText");
        gpToOpenText = GameObject.Find("GoalPack-ToOpenText");
		gpProgressBall = GameObject.Find ("GoalPack-Ball");
		gpProgressBar = GameObject.Find ("GoalPack-ProgressBar");
		gpProgressInner = GameObject.Find ("GoalPack-ProgressInner");
		gpProgressGrid = GameObject.Find ("GoalPack-ProgressGrid");
        goalPackTimerMinuteOutter = GameObject.Find("GoalPack-Timer-Digital");
        goalPackTimerSecondsOutter = GameObject.Find("GoalPack-Timer-Digital-seconds");
        goalPackStart = true;

        // The per-timer second counters restart at zero so each timer begins from a clean tick.
        freepackSecController = 0;
        goalpackSecController = 0;
        slotpackSecController = 0;

        // The transfer timer is taken from the first transfer entry only, so transferData must not
        // be empty.
        TransferTimer = gameData.transferData[0].TransferTime;
        TransferTimerMinuteOutter = GameObject.Find("Tl-Timer-Digital");
        TransferTimerSecondsOutter = GameObject.Find("Tl-Timer-Digital-Seconds");
        transferSecController = 0;
        transferTimerStart = true;

		DrawChallengeScreen ();

        // A rejoin is attempted only when a room ID is stored and non-empty and no match has just
        // finished. This keeps a player who has just finished a match from being pulled back into
        // that room.
        if (gameData.clubData.roomID != null && gameData.clubData.roomID != "" && matchJustFinished == false)
        {
            Util.DebugLog("Attempting rejoin of " + gameData.clubData.roomID + ", matchJustFinished = " + matchJustFinished );
            PlayerIOMultiplayer pio = GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>();
            pio.AttemptReJoinGame();
        }           

		// Server time in seconds since epochStart, truncated to int so it can be compared with the
		// stored server-date timer values. An int overflows for moments past the year 2038 when
		// epochStart is the Unix epoch.
		int newepoch = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds + serverTimeDifference;
		// The goal pack button is drawn with the server-adjusted time computed just above and true
		// as the second argument.
		drawGoalPackButton (newepoch, true);

		// Timers start only after every deadline, cached object and start flag above has been set.
		runAllTimers ();
		startProgressBarTransition (50, 100, 100, 3);

		// The help screen is created only once and reused on later calls. It is parented to
		// OverlayCanvas without keeping world position, placed at the anchor origin and left
		// inactive.
		if (helpScreen == null) {
			helpScreen = Instantiate (helpScreenPrefab, GameObject.Find ("OverlayCanvas").transform, false);
			helpScreen.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			helpScreen.gameObject.SetActive (false);
		}

        updateDPPlayerImages();


        // Fewer than two tutorial wins means the tutorial is still running. With exactly one win,
        // tutorial mode is on, a pack in slot 1 enables the pack hint, and PlayMatch is hidden
        // while upgrades or a slot 1 pack are pending; otherwise tutorial mode is turned off.
        // GameObject.Find does not return inactive objects, so a hidden PlayMatch cannot be found
        // by name afterwards.
        if (gameData.clubData.tutorialWins < 2)
        {
            drawTutorialScreens();

            if (gameData.clubData.tutorialWins == 1) {

                tutorialMode = true;

                if (gameData.clubData.slot1PackLevel > 0) tutorialHandPack = true;

                CheckForUpgradablePlayers(gameData.playerData);

                if (tutorialHandPlayer) redrawSquadScreen();

                if ((gameData.clubData.newPlayerUpgrades > 0) || (gameData.clubData.slot1PackLevel > 0))
                {
                    GameObject.Find("PlayMatch").SetActive(false);
                }
                else tutorialMode = false;
            }

			// During the tutorial, the no-data-pack modal appears only at the set tutorial win
			// count. After the tutorial it appears on every draw while no data pack is chosen or
			// changed.
			if (gameData.clubData.tutorialWins == Constants.DATA_PACK_TUTORIAL_WINS && gameData.dataPackID == 0 && gameData.dataPackChanged == 0) {
				ModalController.Instance ().ShowDataPackNoDataPackModal ();
			}
            if (gameData.clubData.tutorialWins == Constants.NAME_CHANGE_TUTORIAL_WINS && gameData.clubData.changeNameCounter == 0) ModalController.Instance().ShowChangeNameModal(null);
        }
        else
        {
			if (gameData.dataPackID == 0 && gameData.dataPackChanged == 0) {
				ModalController.Instance ().ShowDataPackNoDataPackModal ();
			}
            // Once the tutorial is over, its placeholder panels for the shop, challenges and
            // tutorial are turned off.
            GameObject.Find("NoShopSection").SetActive(false);
            GameObject.Find("NoChallengePanel").SetActive(false);
            GameObject.Find("TutorialPanel").SetActive(false);
        }        
    }

    /// <summary>
    /// Does nothing when no GameManager object is in the scene. Otherwise it sets the name and
    /// image on every object tagged CardTemplate through that instance.
    /// </summary>
    public static void updateDPPlayerImages() {

        GameObject gm = GameObject.Find("GameManager");
        if(gm)
        {
            GameManager man = gm.GetComponent<GameManager>();

            foreach (GameObject player in GameObject.FindGameObjectsWithTag("CardTemplate"))
            {
                // An inactive card is switched on while its name is written and then restored,
                // because GetComponentInChildren skips inactive objects by default. The image is
                // set after the card has been restored.
                bool wasActive = true;
                if(!player.activeInHierarchy) {
                    player.SetActive(true);
                    wasActive = false;
                }
                PlayerCard playerdisplay = player.GetComponentInChildren<PlayerCard>();
                int playerDataID = playerdisplay.PlayerData.playerDataID;
                Transform ptext = playerdisplay.transform.FindChild("CardTemplate-Name");
                GameObject text = ptext.gameObject;
                Text textObj = text.GetComponent<Text>();
                textObj.text = man.getPlayerName(playerDataID, string.Empty);
                if(!wasActive) {
                    player.SetActive(false);
                }           

                Transform pimage = playerdisplay.transform.FindChild("CardTemplate-Image");
                GameObject image = pimage.gameObject;
                // The image is loaded into the card's CardTemplate-Image child, with true and
                // false passed as the flags.
                man.getPlayerImage(playerDataID, image, true, false);
            }
        }
    }

    /// <summary>
    /// Each call adds a new AjaxRequest component to this object and posts the postaction
    /// "challengesdata", with the result sent to the callback below.
    /// </summary>
    private void GetChallengeData() {
        AjaxRequest post = this.gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> postData = new Dictionary<string, string>();

        postData.Add("postaction", "challengesdata");
        post.Post(postData, GetChallengeDataCallback);
    }

    /// <summary>
    /// The whole response is parsed as GameData, but only challengeData is copied into the live
    /// data; every other field in the response is discarded.
    /// </summary>
    private void GetChallengeDataCallback(WWW response) {

        string json = response.text;

        GameData dataTemp = JsonUtility.FromJson<GameData>(json);
        gameData.challengeData = dataTemp.challengeData;
        ShowChallengePanel( Util.GetArenaLevel(gameData.clubData.gamePoints) );
    }

	/// <summary>
	/// Shows the challenge panel for the arena level that the current gamePoints map to.
	/// </summary>
	private void DrawChallengeScreen(){
		ShowChallengePanel (Util.GetArenaLevel (gameData.clubData.gamePoints));
	}

	private void ShowLeaderboardPanelClick()
	{
		// Plays the button sound before showing the same panel that DrawChallengeScreen shows.
		PlayClip (mac.Button1, false);
		ShowChallengePanel (Util.GetArenaLevel (gameData.clubData.gamePoints));
	}
		 
}
