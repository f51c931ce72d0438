using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;


public partial class GameManager : MonoBehaviour
{
    // Credits
    public void buyDataPackSlot(int neededCredits = 100)
    {
        // The credit check is local only, against the cached club credits; the server's reply
        // decides whether a slot was actually added.
        if (gameData.clubData.credits >= neededCredits)
        {
            // A fresh AjaxRequest component is added to this object for each request.
            AjaxRequest ajaxRequest = this.gameObject.AddComponent<AjaxRequest>();
            Dictionary<string, string> a_data = new Dictionary<string, string>();
            a_data.Add("postaction", "buyDataPackSlot");
            ajaxRequest.Post(a_data, new AjaxRequestWWWCallback(this.buyDataPackSlotCallback));
        }
        else
        {
            string title = Translation.GetText("not-enough-credits");
            string message = Translation.GetText("youre-out-of-credits-message");
            string buttonText = Translation.GetText("go-to-shop");
			ModalController.Instance().showNoCreditsModal(title, message, buttonText);
        }
    }

    public void buyDataPackSlotCallback(WWW response)
    {
        string rep = response.text;
		Util.DebugLog (rep);
        BuyDataPackSlotResponse a_data = JsonUtility.FromJson<BuyDataPackSlotResponse>(rep);
        // A slot count of zero or less is treated as a failed purchase, and nothing in the UI
        // changes.
        if (a_data.numPackEditSlots > 0)
        {
            Util.DebugLog("Data pack edit added");
            // close purchase panel, and open datapack screen
            GameObject purchasePanel = GameObject.Find("DataPackPaidEditPanel");
            // Find only returns active objects, so this expects the paid edit panel to still be
            // open when the reply arrives.
            purchasePanel.SetActive(false);
            ModalController.Instance().showDataPackEdit();

            string ge = "InGamePurchase";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("Type", "Datapack");
            UnityEngine.Analytics.Analytics.CustomEvent(ge, param);
        }
        else
        {
            Util.DebugLog("Data pack edit not added");
        }
    }

	public void buyPackCallback(WWW response){

		string rep = response.text;
		// The same response text is parsed again for each field; only these five fields are copied
		// into gameData, so anything else in the response is dropped.
		gameData.packData = JsonUtility.FromJson<GameData>(rep).packData;
		gameData.playerData = JsonUtility.FromJson<GameData> (rep).playerData;
		gameData.playerDataIDs = JsonUtility.FromJson<GameData> (rep).playerDataIDs;
		gameData.clubData = JsonUtility.FromJson<GameData> (rep).clubData;	// for credits
		gameData.success = JsonUtility.FromJson<GameData> (rep).success;

        // Set any free pack timers
        freePackTimer1 = gameData.clubData.freePackDate + 14400;
        // Timers are offsets in seconds from the server pack dates: 14400 is 4 hours and 28800 is
        // 8 hours after freePackDate, and 86400 is one day after goalPackDate.
        freePackTimer2 = gameData.clubData.freePackDate + 28800;
        goalPackTimer1 = gameData.clubData.goalPackDate + 86400;
        slotPackPauseDisplay = false;

		// Slot drawing runs after the new club data and timers are set, so it draws against the
		// updated pack dates.
		drawPackSlots (0);

        // Chained assignment: addedPlayersNum and rewardCount both start at the number of added
        // players, so the pack count shown equals the reward total.
        gameData.packData.rewardCount = gameData.packData.addedPlayersNum = gameData.packData.addedPlayers.Length;
        // levelProgressPlayersNum is set to its array length and that length is added to
        // rewardCount, e.g. 3 added players plus 2 level-progress players gives 5 before bonuses.
        gameData.packData.rewardCount += gameData.packData.levelProgressPlayersNum = gameData.packData.levelProgressPlayers.Length;
        // Each non-zero bonus counts as one reward whatever its amount, so 3 players, 2
        // level-progress players, cash and credits give a count of 7.
        if (gameData.packData.CashBonus > 0) { gameData.packData.rewardCount += 1; }
        if (gameData.packData.CreditBonus > 0) { gameData.packData.rewardCount += 1; }
        openPackScreenTemp.transform.FindChild("RewardOuter-Text").FindChild("RewardCount-Text").GetComponent<Text>().text = gameData.packData.rewardCount.ToString();
        // Update the Cash and Resource value in the top bar
        GameObject.Find("TopBarCashText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.cash);
        GameObject.Find("TopBarCoinsText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.credits);
        // display pack has been opened
        packReady = true;

        // These two are the same (or should be)    gameData.packData.addedPlayersNum       gameData.packData.addedPlayers.Length     
        if (gameData.packData.addedPlayersNum  > 0){
            for (int p = 0; p < gameData.packData.addedPlayersNum; p++) {
                // pID is the player's position in playerDataIDs, or -1 when the ID is absent; it
                // is not read later in the loop.
                int pID = Array.IndexOf(gameData.playerDataIDs, gameData.packData.addedPlayers[p]);
                // Both image variants are requested for every added player; the third argument is
                // the only difference between the two calls.
                getPlayerImage (gameData.packData.addedPlayers [p],null,false,false);
                getPlayerImage (gameData.packData.addedPlayers [p],null,true,false);
            }
        }

        // Set after the reward count and images, so the first-click flag is only raised once the
        // opened pack's data is in place.
        firstClickOnPack = true;
        // In tutorial mode the pointer hand moves from the pack to the squad button once the pack
        // has been opened.
        if (tutorialMode)
        {
            tutorialHandPack = false;
            tutorialHandSquad = true;
        }
    }
	
    // Returns the level data array for a given manager level from the config data
	public float[] GetManagerLevelMatchData(int level)
	{
        // Manager levels are 1-based, so level 1 reads index 0 of each config array; level 0 or a
        // level above the array length throws.
        return new [] { configData.configManagerLevel.goalWidth[level - 1],
                configData.configManagerLevel.goalHeight[level - 1],
                configData.configManagerLevel.fitnessRegain[level - 1],
                configData.configManagerLevel.abilityCooldown[level - 1]};
    }

    public float[] GetPowerCardMatchData(int powerCardDataID, int level)
    {
        int index = powerCardDataID - 1;
        return new float[0];
    }
    
    public void FillPowerCardAttributes()
    {
        // Runs once; later calls keep the existing array even if the config changes.
        if (powerCardAttributes == null)
        {
            int numPowerCards = configData.configPowerCards.Length;
            // One dictionary slot per power card config entry, indexed in config order.
            powerCardAttributes = new Dictionary<string, List<int>>[numPowerCards];

            for (int i = 0; i < numPowerCards; i++)
            {
            }
        }
    }

    // Save tactics
    public void SaveTactics()
    {
        AjaxRequest ajaxRequest = this.gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> a_data = new Dictionary<string, string>();
        a_data.Add("postaction", "saveLineup");
        a_data.Add("tacticsdata", JsonUtility.ToJson(gameData.tacticsData));
        ajaxRequest.Post(a_data, new AjaxRequestWWWCallback(this.SaveTacticsCallback));
    }

    private void SaveTacticsCallback(WWW response)
    {
    }

	//Start of Match

	public void startMatch()
    {
        inMatch = true;
        GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		GameData gameData = gameManager.gameData;
		SeUtil seUtil = new SeUtil();
		// The seed is the current tick count reduced modulo 65536, so it always falls between 0
		// and 65535.
		int randSeed = (int)(DateTime.Now.Ticks % 65536L);
		// The match info is stored on the GameManager object in the scene, which this method looks
		// up by name instead of using this instance.
		gameManager.g_fixInfo = seUtil.GAME_loadToSE(gameData, 0, 0, randSeed);
		// Tactics are posted after the match data is loaded, so the saved lineup is the one the
		// match started with.
		SaveTactics ();

	}

    // Reset Match flags for paused boost items
    private void resetMatchFlags()
    {
        inMatch = false;
        arenaJustChangedLevel = false;
        matchJustFinished = true;
        // Pack countdown and slot drawing stay paused after a match until something else clears
        // these flags.
        pauseGoalPackCountdown = true;
        pauseDrawPackSlots = true;
        loadingBarFinished = false;
        // goalsJustScored goes back to zero here; drawEndMatchScreen sets it again only for normal
        // matches after the tutorial.
        goalsJustScored = 0;
    }

    public void drawTutorialStageEndScreen(int progress, bool tutorialComplete)
    {
        // Setting a reference for the parent element of the E-O-S popup/box
        RectTransform canvasTransform = (RectTransform)GameObject.Find("MatchCanvas").transform;
        // The end-of-stage screen is a child of MatchCanvas and is stretched to the canvas size
        // below, so it covers the whole match view.
        this.endTutorialStageScreenObj = Instantiate(this.endTutorialStageScreen, canvasTransform, false);

        // Setting the size of the popup box to the size of the parent transform and setting the position relative
        // to the parent transform
        RectTransform t1 = this.endTutorialStageScreenObj.transform.GetComponent<RectTransform>();
        // Stretches the stage-end popup to fill the match canvas.
        t1.sizeDelta = new Vector2(canvasTransform.rect.width, canvasTransform.rect.height);
        this.endTutorialStageScreenObj.transform.GetComponent<RectTransform>().anchoredPosition =  new Vector2(0, 0);

        // Setting the continue button text
        this.endTutorialStageScreenObj.transform.Find("ContinueButton").Find("Text").GetComponent<Text>().text = Translation.GetText("match-continue");
        // Add continue button listener
        this.endTutorialStageScreenObj.transform.Find("ContinueButton").GetComponent<Button>().onClick.AddListener(() => EndTutorialStageContinue(tutorialComplete));

        GameObject progressBar = this.endTutorialStageScreenObj.transform.Find("TutorialProgressBar").gameObject;
        RectTransform progressOuterBar = progressBar.GetComponent<RectTransform>();
        RectTransform progressInnerBar = progressBar.transform.Find("Tutorial-ProgressInner").GetComponent<RectTransform>();

        // The outer bar's width is read after the screen has been resized, so the inner bar scales
        // to the final layout.
        float totalWidth = progressOuterBar.GetComponent<RectTransform>().rect.width;
        float barWidth = 1;

        // progress = 0, 1, 2
        barWidth = (float)progress / 2;

        // Safeguard against overflow past 100%
        barWidth = barWidth > 1 ? 1 : barWidth;

        // Set the pointer box width relative to the rest of the boss bar and its value
        progressInnerBar.sizeDelta = new Vector2(totalWidth * barWidth - 8, progressInnerBar.sizeDelta.y);

        // Pointer text
        progressBar.transform.Find("Tutorial-ProgressText").GetComponent<Text>().text = progress + " / " + 2;

        // Start showing all of the stars from the progress bar after delayTime
        StartCoroutine(this.updateTutorialStars(0.5f, "TutStar1"));
        // Stars appear half a second apart: 0.5 s, 1 s and 1.5 s after the screen opens.
        StartCoroutine(this.updateTutorialStars(1f, "TutStar2"));
        StartCoroutine(this.updateTutorialStars(1.5f, "TutStar3"));

        if (tutorialComplete)
        {
            string ge = "TutorialCompleted";
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("Completed", true);
            UnityEngine.Analytics.Analytics.CustomEvent(ge, param);

            this.endTutorialStageScreenObj.transform.Find("MainText").GetComponent<Text>().text = Translation.GetText("tutorial-heading-stage4");
            // The stage-4 description is shown only while the club still has tutorialComplete at
            // 0; otherwise the description is left empty.
            if (gameData.clubData.tutorialComplete == 0) {
                this.endTutorialStageScreenObj.transform.Find("DescriptionText").GetComponent<Text>().text = Translation.GetText("tutorial-desc-stage4");
            } else {
                this.endTutorialStageScreenObj.transform.Find("DescriptionText").GetComponent<Text>().text = string.Empty;
            }
        } else
        {
            // Based on the stage the player has just finished, set the end of stage text appropriately
            switch (progress)
            {
                // Progress 1 pairs the stage-3 heading with the stage-2 description; any progress
                // outside 1 to 3 leaves the prefab's text unchanged.
                case 1:
                    this.endTutorialStageScreenObj.transform.Find("MainText").GetComponent<Text>().text = Translation.GetText("tutorial-heading-stage3");
                    this.endTutorialStageScreenObj.transform.Find("DescriptionText").GetComponent<Text>().text = Translation.GetText("tutorial-desc-stage2");
                    break;
                case 2:
                    this.endTutorialStageScreenObj.transform.Find("MainText").GetComponent<Text>().text = Translation.GetText("tutorial-heading-stage2");
                    this.endTutorialStageScreenObj.transform.Find("DescriptionText").GetComponent<Text>().text = Translation.GetText("tutorial-desc-stage2");
                    break;
                case 3:
                    this.endTutorialStageScreenObj.transform.Find("MainText").GetComponent<Text>().text = Translation.GetText("tutorial-heading-stage1");
                    this.endTutorialStageScreenObj.transform.Find("DescriptionText").GetComponent<Text>().text = Translation.GetText("tutorial-desc-stage3");
                    break;
            }
        }
    }

    IEnumerator updateTutorialStars(float delayTime, string objectName)
    {
        // Wait for delayTime before contining
        yield return new WaitForSeconds(delayTime);

        // Activate game object
        this.endTutorialStageScreenObj.transform.Find(objectName).gameObject.SetActive(true);
        // Display the star and apply the star bounce animation using Animator.SetTrigger
        this.endTutorialStageScreenObj.transform.Find(objectName).GetComponent<Animator>().SetTrigger("startbounce");
    }


    // When the player is on a tutorial end of stage screen, this method runs when the player hits continue
    public void EndTutorialStageContinue(bool tutorialComplete)
    {
        // The player has finished all of the stages, continue to the game
        if (tutorialComplete)
        {
            // Flags are reset before EndMatchContinue posts matchEndData, so the menu loads with
            // no match state active.
            resetMatchFlags();
            EndMatchContinue();
        }
        // The player has not yet finished this particular stage, go back to the tutorial menu
        else
        {
            GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>().TutorialContinue();
        }
        // The screen is destroyed after either branch, so each continue closes the popup exactly
        // once.
        Destroy(this.endTutorialStageScreenObj);
    }

	public void drawEndMatchScreen(){

        // Reset all of the match flags
        this.resetMatchFlags();

        // Setting a reference for the parent element of the E-O-S popup/box
        RectTransform canvasTransform = (RectTransform)GameObject.Find("MatchCanvas").transform;
        // Instantiate the E-O-M screen
		GameObject endMatchObj = Instantiate(this.endMatchScreen, canvasTransform, false);
       
        // Setting the size of the popup box to the size of the parent transform and setting the position relative
        // to the parent transform
        endMatchObj.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(canvasTransform.rect.width, canvasTransform.rect.height);
        endMatchObj.transform.GetComponent<RectTransform>().anchoredPosition =  new Vector2(0,0);

        // All of the game object references need created AFTER the endMatchScreen object has been instantiated
        GameObject challengePanel = endMatchObj.transform.Find("ChallengePanel").gameObject;
        endMatchObj.transform.Find("ChallengePanel").Find("Challenge").GetComponent<Text>().text = Translation.GetText("match-challenge");
        // The challenge panel starts hidden and is shown again only for challenge matches further
        // down.
        challengePanel.SetActive(false);

        // Setting the continue button text
        endMatchObj.transform.Find("ContinueButton").Find("Text").GetComponent<Text>().text = Translation.GetText("match-continue");

        endMatchObj.transform.Find("TrophiesPanel").Find("Trophies").GetComponent<Text>().text = Translation.GetText("match-trophies");

        GameObject rewardPanel = endMatchObj.transform.Find("RewardPanel").gameObject;
        rewardPanel.transform.Find("Reward").GetComponent<Text>().text = Translation.GetText("match-reward");

        Transform homePanel = endMatchObj.transform.Find("HomePanel");
        Transform awayPanel = endMatchObj.transform.Find("AwayPanel");

        GameObject homeWinner = homePanel.transform.Find("HomeWinner").gameObject;
        homeWinner.transform.GetComponent<Text>().text = Translation.GetText("match-winner");

        GameObject awayWinner = awayPanel.transform.Find("AwayWinner").gameObject;
        awayWinner.transform.GetComponent<Text>().text = Translation.GetText("match-winner");

        GameObject drawText = endMatchObj.transform.Find("DrawText").gameObject;
        drawText.transform.GetComponent<Text>().text = Translation.GetText("match-draw");

        GameObject packWon = rewardPanel.transform.Find("PackWon").gameObject;
        Transform packImage = packWon.transform.Find("PackImage");
        PackImageController packImageController = packImage.GetComponent<PackImageController>();


        MPClubData homeData = gameData.mpData.GetHomeClubData();
        MPClubData awayData = gameData.mpData.GetAwayClubData();
        int score1 = gameData.mpData.finalHomeScore;
        int score2 = gameData.mpData.finalAwayScore;

        // If the home team wins, set the away winner text and draw text game objects to false
        if (score1 > score2)
        {
            // Each result keeps exactly one of home winner, away winner or draw text active; the
            // last branch re-tests the scores, but with plain ints only that case can remain.
            awayWinner.SetActive(false);
            drawText.SetActive(false);
        }
        // Draw
        else if (gameData.mpData.finalHomeScore == gameData.mpData.finalAwayScore)
        {
            homeWinner.SetActive(false);
            awayWinner.SetActive(false);
        }
        // Away team wins - set the home winner and draw text game objects to false
        else if (gameData.mpData.finalHomeScore < gameData.mpData.finalAwayScore)
        {
            homeWinner.SetActive(false);
            drawText.SetActive(false);
        }

        // Set the scores using the text element we just got from the endMatchScreen GO.
        // Also set the clubnames in there
        homePanel.transform.Find("HomeScore").GetComponent<Text>().text = score1.ToString();
        awayPanel.transform.Find("AwayScore").GetComponent<Text>().text = score2.ToString();
        homePanel.transform.Find("HomeName").GetComponent<Text>().text = homeData.clubName;
        awayPanel.transform.Find("AwayName").GetComponent<Text>().text = awayData.clubName;

        // Load the ad panel but dont enable it - change the form button text
        GameObject adPanel = endMatchObj.transform.Find("AdsButton").gameObject;

        // If the match was a challenge
        if (gameData.mpData.isChallenge)
        {
            // Show the challenge text and make the reward panel inactive
            challengePanel.SetActive(true);
            rewardPanel.SetActive(false);
            adPanel.SetActive(false);

            // Set the challenge text based on the result of the challenge
            string text = string.Empty;
            // challengeResult values 0 to 3 map to failed, no progress, progress and complete; any
            // other value leaves the challenge text empty.
            switch (gameData.mpData.challengeResult)
            {
                // Failed
                case 0: 
                    text = Translation.GetText("match-failed");
                    break;
                // No progress
                case 1: 
                    text = Translation.GetText("match-noprogress");
                    break;
                // Progress, dont start new challenge
                case 2: 
                    text = Translation.GetText("match-progress");
                    break;
                // Completed, starting new challenge
                case 3: 
                    text = Translation.GetText("match-complete");
                    break;
            }
            challengePanel.transform.Find("ChallengeText").GetComponent<Text>().text = text;
        }
        // Match was not a challenge
        else
        {
            // Show the pack animation only if the match was a win and we're not in a friendly or a training game
            if (!gameData.mpData.isFriendly && !gameData.mpData.isSpectating && !gameData.mpData.isTraining && gameData.mpData.result == MatchResult.Win)
            {
                // Only display the ad button if tutorial is complete.
                if(gameData.clubData.tutorialComplete == 1) {
                    adPanel.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("match-adstext");
                    // The ad button slides in only after the tutorial is complete; before that it
                    // stays hidden even on a win.
                    adPanel.GetComponent<PanelSlideAnimator>().StartAnimation();
                } else {
                    // Hide the ad button because the tutorial is not complete
                    adPanel.SetActive(false);
                }

                // Slide the reward panel in
                rewardPanel.GetComponent<PanelSlideAnimator>().StartAnimation();
                // Only set a pack won text and pack image if the bot didn't win
                if (gameData.mpData.packLevelWon > 0)
                {
                    // Load a random pack image based upon the referenced pack level
                    packImageController.LoadPackImage(gameData.mpData.packLevelWon);
                    // Set the no pack overlay to false (removes red X overlay)
                    GameObject noPackOverlay = rewardPanel.transform.Find("NoPackOverlay").gameObject;
                    noPackOverlay.SetActive(false);
                    // Set the reward text to packname
                    rewardPanel.transform.Find("PackText").GetComponent<Text>().text = Util.GetPackName(gameData.mpData.packLevelWon, false);
                }
                // There was no pack to win, set the reward text without any pack name
                else
                {
                    rewardPanel.transform.Find("PackText").GetComponent<Text>().text = Translation.GetText("match-nopack");
                    // With no pack won, the level-1 pack image still loads behind the no-pack
                    // overlay, which stays active.
                    packImageController.LoadPackImage(1);
                }

                GameObject cashWonPanel = rewardPanel.transform.Find("CashWonPanel").gameObject;
                Transform cashWonText = cashWonPanel.transform.Find("CashWonText");
                cashWonText.GetComponent<Text>().text = "+" + gameData.mpData.cashWon;
            }
            // Match was a friendly, training or spectate game -- hide the pack panel
            // Also hide the ad button panel if the player didn't win
            else
            {
                rewardPanel.SetActive(false);
                adPanel.SetActive(false);
            }
        }
        GameObject contButton = endMatchObj.transform.Find("ContinueButton").gameObject;
        contButton.GetComponent<PanelSlideAnimator>().StartAnimation();
        // Add listener for continue button
        contButton.transform.GetComponent<Button>().onClick.AddListener(() => EndMatchContinue());

        GameObject trophiesPanel = endMatchObj.transform.Find("TrophiesPanel").gameObject;
        Transform trophiesText = trophiesPanel.transform.Find("TrophiesText");
        // Hide the trophies panel for all cases other than a normal match
        if (gameData.mpData.isFriendly || gameData.mpData.isSpectating || gameData.mpData.isChallenge || gameData.mpData.isTraining || gameData.clubData.tutorialComplete == 0)
        {
            trophiesPanel.SetActive(false);
        }
        else
        {
            string plus = string.Empty;
            if (gameData.mpData.gamePointsWon > 0)
                plus = "+";
            trophiesText.GetComponent<Text>().text = plus + gameData.mpData.gamePointsWon.ToString();

            // Check if our trophies won would take us to a new level
            int gamePointsArenaLevel = Util.GetArenaLevel(gameData.clubData.gamePoints);
            // The arena level is compared before and after adding this match's trophies; a loss
            // with negative points can also change the level and set the flag.
            int gamePointsWonArenaLevel = Util.GetArenaLevel(gameData.clubData.gamePoints + gameData.mpData.gamePointsWon);
            if (gamePointsWonArenaLevel != gamePointsArenaLevel)
            {
                arenaJustChangedLevel = true;
            }

            // Check if our score earnt the goal pack
            if (gameData.clubData.tutorialComplete == 1)
            {
                // The higher score is counted on a win and the lower on any other result, e.g. a
                // 3-1 loss counts 1 goal.
                int winScore = (score1 > score2) ? score1 : score2;
                int loseScore = (score1 > score2) ? score2 : score1;
                if (gameData.mpData.result == MatchResult.Win)
                {
                    goalsJustScored = winScore;
                }
                else
                {
                    goalsJustScored = loseScore;
                }
                // save what the current goal pack state is - so if the pack goal gets fulfilled just now, we can
                // display the end of match message -  for goal pack
                // ignores scenario where they won first pack, but never played to generate it and levelled up and played again
                previousGoalPackState = this.goalPackState;
                // The goal pack state and level are saved before the menu reloads, so the change
                // caused by this match can be detected there.
                previousGoalPackLevel = gameData.clubData.goalPackLevel;
            }
        }
        // Stop any timers -- prevents Data Pack Slot draw coroutine from running too
        this.stopAllTimers();

    }

	// Continue out of end of match screen if there was one...
	private void EndMatchContinue(){
        // The temporary init screen is shown before the post, covering the gap until the menu
        // scene loads in the callback.
        GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>().ShowTempInitScreen();
		AjaxRequest ajaxRequest = this.gameObject.AddComponent<AjaxRequest>();
		Dictionary<string,string> a_data = new Dictionary<string, string>();
		a_data.Add("postaction","matchEndData");
		ajaxRequest.Post(a_data, new AjaxRequestWWWCallback(this.EndMatchContinueCallback));
	}

	private void EndMatchContinueCallback(WWW response){
		string rep = response.text;
		// Only club, clan messages, challenge and donation data are refreshed before the menu
		// scene loads.
		gameData.clubData = JsonUtility.FromJson<GameData> (rep).clubData;
        gameData.clanData.clanMessages = JsonUtility.FromJson<GameData>(rep).clanData.clanMessages;
        gameData.challengeData = JsonUtility.FromJson<GameData>(rep).challengeData;
        gameData.donationMessageData = JsonUtility.FromJson<GameData>(rep).donationMessageData;

        SceneManager.LoadScene("GeneratedMenu");

    }

    // Exit match screen abruptly without any end of match actions
    //   Called by match events mostly  (clicks on Quit during match end, or error coming back from server. as when we requested to quit a spectating match on reopening the app)

    // Give it an override of whether we are really ok to remove the match state (ie. if they click quit while the match is running/you disconnect in middle of friendly/quit a spectate game)
    //  Called by Multiplayer (man,tempinithandlemessage)
    public void EndMatchAbrupt()
    {
        ToggleBadConnectionFeedback(false);
        // probably already did this when we started the match, but just to be safe
        resetMatchFlags();
        // If we are running quickplay, going to FriendlyTeams or Main Menu or friendly game or anything else shouldnt run if you happen to have your connection come back up in time.
        if (SceneManager.GetActiveScene().name != "GeneratedMenu")
        {
            SceneManager.LoadScene("GeneratedMenu");
        }
    }

    // Rejoin a match on app restart
    public void RejoinMatch()
    {
        EndMatchAbrupt();
        // Runs after EndMatchAbrupt, which sets matchJustFinished to true; clearing it here keeps
        // a rejoin from being treated as a finished match.
        matchJustFinished = false;
        AuthenticateUser();
    }

    IEnumerator updateIntTextAnimation(float delayTime, int startAmount, int endAmount, float time, GameObject componentName)
    {
        // Wait for the given duration              
        yield return new WaitForSeconds(delayTime);
        Util.updateIntTextAnimation(startAmount, endAmount, time, componentName);
    }

    // Close the pack, and remove the opened players from the gamedata players that is passed around
	public void OpenPackScreenCloseButton(){
		packReady = true;
        firstClickOnPack = false;   
        // The reward count is zeroed before openPack runs, so the closed pack starts with no
        // pending rewards.
        gameData.packData.rewardCount = 0;
		openPack();
    }
}
