/*
 * Drives reward feedback and the server round-trips for player upgrades, purchases, releases,
 * transfer lists and achievements. Each server action adds an AjaxRequest component and posts a
 * dictionary keyed by "postaction", plus an id where one is needed. A matching callback parses the
 * JSON into gameData and rebuilds the squad, tactics and transfer views. Screens are instantiated
 * under "OverlayCanvas" and stretched to fill it. The player upgrade flow spans three calls that
 * share fields: DrawPlayerUpgradeScreen stores upgradePlayerId and managerPointsBefore,
 * PlayerUpgradeCallback wires the screen's click handler, and ReturnFromPlayerUpgrade reads those
 * fields to work out the reward and any achievement.
 */
using BRITEVEX.Player.PlayerFunctions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using SimpleJSON;

public partial class GameManager : MonoBehaviour {

    #region Feedback

    /// <summary>
    /// balance is the new total and newCredits is the amount just added. A coins particle effect is
    /// spawned under the top bar coin image and then moved to the event source, or to a toast found
    /// on it.
    /// </summary>
    public void UpdateCreditsBalanceFeedback(int balance, int newCredits = 0, GameObject eventSource = null) {
        PlayClip(mac.CoinsBuy, false);
        // The counter counts up over 2 seconds from the old balance to the new one. For example,
        // balance 500 with newCredits 120 animates from 380 to 500.
        Util.updateIntTextAnimation(balance - newCredits, balance, 2.0f, GameObject.Find("TopBarCoinsText"));
        MenuPrefabController mpc = GameObject.Find("SceneManager").GetComponent<MenuPrefabController>();
        GameObject coins = Instantiate(mpc.coinsFlying, mpc.GetFromDictionary("topBar").transform.Find("TopBarLayer1").Find("TopBarCoinImage").transform, false);

        // Small rewards get an emission rate matched to the amount. Amounts at or above
        // REWARDS_PARTICLES_LIMIT keep the prefab's own emission.
        if (newCredits < Constants.REWARDS_PARTICLES_LIMIT) {
            ParticleSystem ps = coins.GetComponent<ParticleSystem>();
            SetParticleEmission(ps, newCredits);
        }

        // EventFirer is a shared field and stays set after this call; UpdateLevelPointsFeedback
        // places its billboard there.
        if (eventSource != null) {
            EventFirer = eventSource;
            coins.transform.position = EventFirer.transform.position;
        } else {
            // With no source, the coins start at the centre of the screen, in pixel units.
            coins.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        }

        // The toast lookups run after the default placement and move the coins again. The direct
        // CreditsTextToast child is checked last, so if both toasts exist the coins end up on it.
        if (eventSource != null) {
            var rewardPanel = eventSource.transform.Find("RewardsPanel");
            if (rewardPanel) {
                var toast = rewardPanel.Find("CreditsTextToast").gameObject;
                toast.GetComponent<Toast>().ShowSelf();
                coins.transform.position = toast.transform.position;
            }

            var superStarToast = eventSource.transform.Find("CreditsTextToast");
            if (superStarToast) {
                var toast = superStarToast.gameObject;
                toast.GetComponent<Toast>().ShowSelf();
                coins.transform.position = toast.transform.position;
            }
        }
    }

    /// <summary>
    /// Spreads particleCount particles over one cycle of the system. The rate is count divided by
    /// duration, plus an eighth of that. For example, 40 particles over 2 seconds gives 20 per
    /// second, plus 2.5, so 22.5 per second, which emits about 45 over the cycle.
    /// </summary>
    private void SetParticleEmission(ParticleSystem ps, int particleCount) {
        ParticleSystem.MinMaxCurve emissionRate = new ParticleSystem.MinMaxCurve();
        // ps.duration is a float, so this is float division and fractional rates survive.
        emissionRate.constantMax = particleCount / ps.duration;
        emissionRate.constantMax += emissionRate.constantMax / 8;

        ParticleSystem.EmissionModule em = ps.emission;
        // EmissionModule writes through to the particle system, so changing this local copy
        // changes the live effect.
        em.rate = emissionRate;
    }

    /// <summary>
    /// points is the manager's total and newPoints is the amount just earned. If the total reaches
    /// the threshold for the current club level, the level goes up once and the threshold is
    /// subtracted. For example, at level 4 with a threshold of 1000, 1150 points becomes level 5
    /// with 150 points. Only one level can be gained per call.
    /// </summary>
    public void UpdateLevelPointsFeedback(int points, int newPoints, GameObject eventSource = null) {
        if (eventSource != null) {
            // With no source, EventFirer keeps the object from an earlier call, and the billboard
            // is positioned there.
            EventFirer = eventSource;
        }

        int currentManagerXPToNextLevel = Util.GetNextManagerLevelXP(gameData.clubData.level);

        if (points >= currentManagerXPToNextLevel) {
            gameData.clubData.level++;
            points -= currentManagerXPToNextLevel;
        }

        PlayClip(mac.Upgrade_03, false);
        // The top bar level panel animates to the new points and level over 5 seconds.
        GameObject.Find("TopBarLevelPanel").GetComponent<ManagerPointsController>().StartManagerPointsTransition(points, gameData.clubData.level, 5.0f);
        MenuPrefabController mpc = GameObject.Find("SceneManager").GetComponent<MenuPrefabController>();
        GameObject billboard = Instantiate(mpc.ManagerLevelBillboard, mpc.GetFromDictionary("topBar").transform.Find("TopBarLayer1").Find("TopBarLevelButtonImage").transform, false);
        billboard.transform.position = EventFirer.transform.position;
        // The same rule as for credits: only amounts under the limit retune the emission rate.
        if (newPoints < Constants.REWARDS_PARTICLES_LIMIT) {
            ParticleSystem ps = billboard.GetComponent<ParticleSystem>();
            SetParticleEmission(ps, newPoints);
        }

        if (eventSource != null) {
            var rewardPanel = eventSource.transform.Find("RewardsPanel");
            // Unlike the credits version, this also checks that LevelTextToast exists before using
            // it.
            if (rewardPanel && rewardPanel.Find("LevelTextToast")) {
                var toast = rewardPanel.Find("LevelTextToast").gameObject;
                toast.GetComponent<Toast>().ShowSelf();
                billboard.transform.position = toast.transform.position;
            }

            // The direct MPTextToast child is checked last, so it wins if both toasts exist.
            var superStarToast = eventSource.transform.Find("MPTextToast");
            if (superStarToast) {
                var toast = superStarToast.gameObject;
                toast.GetComponent<Toast>().ShowSelf();
                billboard.transform.position = toast.transform.position;
            }
        }
    }

    /// <summary>
    /// Coroutine that downloads an image and yields until the request finishes. On success the
    /// bytes are loaded into a texture, which is resized from 0x0 to the image size. A sprite with
    /// a centre pivot is then set on the club card's "CardTemplate-Club" image. On error nothing
    /// changes.
    /// </summary>
    private IEnumerator updateClubImage(string url, GameObject club) {

        WWW www = new WWW(url);
        yield return www;

        if (www.error == null) {
            Texture2D tempTex = new Texture2D(0, 0);
            www.LoadImageIntoTexture(tempTex);
            Sprite tempSprite = Sprite.Create(tempTex, new Rect(new Vector2(0, 0), new Vector2(tempTex.width, tempTex.height)), new Vector2(0.5f, 0.5f));
            club.transform.Find("CardTemplate-Club").GetComponent<Image>().sprite = tempSprite;
        }
    }

    #endregion Feedback

    /// <summary>
    /// Opens the player upgrade prefab under the name "PowerCardUpgradeScreen" and posts an
    /// upgradeplayer request. Unlike DrawPlayerUpgradeScreen, it leaves the tutorial flags alone
    /// and does not set upgradePlayerId or managerPointsBefore.
    /// </summary>
    public void DrawPowerCardUpgradeScreen(PlayerData playerData) {
        RectTransform mainScreenTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
        upgradeScreen = Instantiate(playerUpgradeScreen, mainScreenTransform, false);
        upgradeScreen.transform.name = "PowerCardUpgradeScreen";
        // Stretches the screen to the overlay canvas size with a zero anchored offset, so it
        // covers the whole canvas.
        upgradeScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(mainScreenTransform.rect.width, mainScreenTransform.rect.height);
        upgradeScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        int[] grpAttr = PlayerAttributes.Instance().getGroupedPlayerAttributes(playerData);
        upgradeScreen.GetComponent<PlayerUpgradeScreen>().DrawUpgradeStart(playerData.playerDataID, GameObject.Find("GameManager").GetComponent<GameManager>().getPlayerName(playerData.playerDataID, string.Empty), playerData.level, playerData.levelProgress, playerData.rating,
            playerData.playerPhotoFilename, playerData.positionID, grpAttr);
        AjaxRequest playerUpgradeRequest = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> upgradePlayerParamDict = new Dictionary<string, string>();
        upgradePlayerParamDict.Add("postaction", "upgradeplayer");
        upgradePlayerParamDict.Add("pid", playerData.playerDataID.ToString());
        playerUpgradeRequest.Post(upgradePlayerParamDict, PlayerUpgradeCallback);
    }

    /// <summary>
    /// Ends the tutorial if one is running, draws the upgrade screen in its starting state, records
    /// what ReturnFromPlayerUpgrade needs, and posts the upgrade request. PlayerUpgradeCallback
    /// then draws the end state.
    /// </summary>
    public void DrawPlayerUpgradeScreen(PlayerData playerData) {
        // Upgrading a player ends the tutorial: all hand pointers are hidden and the PlayMatch
        // button is shown.
        if (tutorialMode) {
            tutorialHandSquad = false;
            tutorialHandPlayer = false;
            tutorialHandPlayerPopup = false;
            tutorialMode = false;
            GameObject.Find("MainScreen").transform.Find("TutorialHand-Pack").gameObject.SetActive(false);
            GameObject.Find("MainScreen").transform.Find("TutorialHand-Squad").gameObject.SetActive(false);
            GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("Parent-TutorialHand-Player").Find("TutorialHand-Player").gameObject.SetActive(false);
            GameObject.Find("MainScreen").transform.Find("Panel").Find("PlayMatch").gameObject.SetActive(true);
        }
        RectTransform mainScreenTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
        upgradeScreen = Instantiate(playerUpgradeScreen, mainScreenTransform, false);
        upgradeScreen.transform.name = "PlayerUpgradeScreen";
        upgradeScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(mainScreenTransform.rect.width, mainScreenTransform.rect.height);
        upgradeScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        int[] grpAttr = PlayerAttributes.Instance().getGroupedPlayerAttributes(playerData);
        upgradeScreen.GetComponent<PlayerUpgradeScreen>().DrawUpgradeStart(playerData.playerDataID, GameObject.Find("GameManager").GetComponent<GameManager>().getPlayerName(playerData.playerDataID, string.Empty),
            playerData.level, playerData.levelProgress, playerData.rating,
            playerData.playerPhotoFilename, playerData.positionID, grpAttr);
        // Saved for ReturnFromPlayerUpgrade. It uses the id to find the card and subtracts this
        // snapshot to get the manager points earned.
        upgradePlayerId = playerData.playerDataID;
        managerPointsBefore = gameData.clubData.managerPoints;

        // The request is posted after the start state is drawn, so the screen is visible while
        // waiting for the server.
        AjaxRequest playerUpgradeRequest = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> upgradePlayerParamDict = new Dictionary<string, string>();
        upgradePlayerParamDict.Add("postaction", "upgradeplayer");
        upgradePlayerParamDict.Add("pid", playerData.playerDataID.ToString());
        playerUpgradeRequest.Post(upgradePlayerParamDict, PlayerUpgradeCallback);
    }

    /// <summary>
    /// Draws a power card upgrade from local data, without any server request. Ids start at 1 and
    /// map to array index id - 1, so id 3 reads level[2] and levelProgress[2].
    /// </summary>
    public void DrawPowerCardUpgradeScreen(int powerCardDataID) {
        RectTransform mainScreenTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
        upgradeScreen = Instantiate(playerUpgradeScreen, mainScreenTransform, false);
        upgradeScreen.transform.name = "PowerCardUpgradeScreen";
        upgradeScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(mainScreenTransform.rect.width, mainScreenTransform.rect.height);
        upgradeScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        int index = powerCardDataID - 1;
        int level = gameData.powercardData.level[index];
        int progress = gameData.powercardData.levelProgress[index];
        upgradeScreen.GetComponent<PowerCardUpgradeScreen>().DrawUpgradeStart(powerCardDataID, level, progress);
    }

    /// <summary>
    /// Updates only clubData, playerData, playerDataIDs and success; the rest of gameData is kept.
    /// Each line parses the whole response again.
    /// </summary>
    public void PlayerUpgradeCallback(WWW response) {
        string jsonArray = response.text;

        gameData.clubData = JsonUtility.FromJson<GameData>(jsonArray).clubData;
        gameData.playerData = JsonUtility.FromJson<GameData>(jsonArray).playerData;
        gameData.playerDataIDs = JsonUtility.FromJson<GameData>(jsonArray).playerDataIDs;
        gameData.success = JsonUtility.FromJson<GameData>(jsonArray).success;

        int upgradedPlayerID = 0;

        // Only a success value of exactly 1 refreshes the squad. The click handler below is wired
        // in every case.
        if (gameData.success == 1) {//good.
            // DrawUpgradeEnd switches the screen to its end state and returns the id of the
            // upgraded player.
            upgradedPlayerID = upgradeScreen.GetComponent<PlayerUpgradeScreen>().DrawUpgradeEnd();
            syncSquadSpawnedList();
            // The player's position in the refreshed id list, which is -1 if the id is missing.
            int playerArrayPosition = Array.IndexOf(gameData.playerDataIDs, upgradedPlayerID);

            toggleAllPlayerObjects(true);
            string playerCardName = "squad" + upgradedPlayerID.ToString();
            string tacticsPlayerCardName = "tactics" + upgradedPlayerID.ToString();
            // Unity's Destroy takes effect at the end of the frame. So the loop below can still
            // match spawnedPlayerCards entries by these names.
            Destroy(GameObject.Find(playerCardName));
            Destroy(GameObject.Find(tacticsPlayerCardName));

            // Each spawned card whose name matches is rebuilt in its slot x from the player at
            // playerArrayPosition.
            for (int x = 0; x < spawnedPlayerCards.Count; x++) {
                if (spawnedPlayerCards[x].name == playerCardName) {
                    addPlayerToSpawnedArray(playerArrayPosition, x);
                }
            }
            redrawSquadScreen();
            drawTransferList(gameData.transferData);
            // Refreshes the cash display from the updated clubData.
            GameObject.Find("TopBarCashText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.cash);

            Analytics.CustomEvent("PlayerUpgrade", new Dictionary<string, object> { { "PlayerDataId", upgradedPlayerID } });
        }

        // SkipScreen moves the upgrade animation on. It returns true once the screen is finished,
        // and only then does the flow return to the squad.
        UnityEngine.Events.UnityAction clickHandler = () => {
            bool screenDone = upgradeScreen.GetComponent<PlayerUpgradeScreen>().SkipScreen();
            if (screenDone) {
                ReturnFromPlayerUpgrade();
            }
            return;
        };

        // Each click on the screen runs the handler and also re-checks which players can be
        // upgraded, whether or not the screen has finished.
        upgradeScreen.GetComponent<Button>().onClick.AddListener(() => {
            clickHandler();
            CheckForUpgradablePlayers(gameData.playerData);
            return;
        });
    }

    /// <summary>
    /// Closes the upgrade screen. Then, only when the last upgrade succeeded and a player id is
    /// set, it shows the manager points earned on that player's card and fires any level-based
    /// achievement.
    /// </summary>
    public void ReturnFromPlayerUpgrade() {
        Destroy(upgradeScreen);

        if (gameData.success == 1 && upgradePlayerId != 0) {
            GameObject playerCard;
            // A player in the lineup is shown by the tactics card; any other player by the squad
            // card.
            if (Array.IndexOf(gameData.tacticsData.lineup, upgradePlayerId) > -1) {
                playerCard = GameObject.Find("tactics" + upgradePlayerId.ToString());
            } else {
                playerCard = GameObject.Find("squad" + upgradePlayerId.ToString());
            }
            // The reward is the change since DrawPlayerUpgradeScreen. For example, 300 points
            // before and 345 now shows "+45".
            int manangerPointsRewarded = gameData.clubData.managerPoints - managerPointsBefore;
            playerCard.transform.Find("MPTextToast").GetComponent<Text>().text = "+" + manangerPointsRewarded.ToString();
            // Passing the card as the source makes UpdateLevelPointsFeedback show its MPTextToast
            // and put the billboard on it.
            UpdateLevelPointsFeedback(gameData.clubData.managerPoints, manangerPointsRewarded, playerCard);

            int playerRatingtype = PlayerFunctions.GetPlayerCardType(playerCard.transform.GetComponent<PlayerCard>().PlayerData.rating);// 0 - golden, 1 - coldblue, 2 - fireplum

            // Each card type has its own achievement levels: 3, 6 and 10 for type 0; 3, 6 and 8
            // for type 1; 3, 4 and 5 for type 2. Only an exact level match fires.
            // AchievementAchieved skips any type already recorded.
            if (playerRatingtype == 0) {
                if (playerCard.transform.GetComponent<PlayerCard>().PlayerData.level == 3) {
                    AchievementAchieved(Achievement.type.SquadPlayerGood);
                } else if (playerCard.transform.GetComponent<PlayerCard>().PlayerData.level == 6) {
                    AchievementAchieved(Achievement.type.ProfessionalPlayerGood);
                } else if (playerCard.transform.GetComponent<PlayerCard>().PlayerData.level == 10) {
                    AchievementAchieved(Achievement.type.VeteranPlayerGood);
                }
            } else if (playerRatingtype == 1) {
                if (playerCard.transform.GetComponent<PlayerCard>().PlayerData.level == 3) {
                    AchievementAchieved(Achievement.type.SquadPlayerSuperb);
                } else if (playerCard.transform.GetComponent<PlayerCard>().PlayerData.level == 6) {
                    AchievementAchieved(Achievement.type.ProfessionalPlayerSuperb);
                } else if (playerCard.transform.GetComponent<PlayerCard>().PlayerData.level == 8) {
                    AchievementAchieved(Achievement.type.VeteranPlayerSuperb);
                }
            } else if (playerRatingtype == 2) {
                if (playerCard.transform.GetComponent<PlayerCard>().PlayerData.level == 3) {
                    AchievementAchieved(Achievement.type.SquadPlayerElite);
                } else if (playerCard.transform.GetComponent<PlayerCard>().PlayerData.level == 4) {
                    AchievementAchieved(Achievement.type.ProfessionalPlayerElite);
                } else if (playerCard.transform.GetComponent<PlayerCard>().PlayerData.level == 5) {
                    AchievementAchieved(Achievement.type.VeteranPlayerElite);
                }
            }
        }
    }

    /// <summary>
    /// Removes one object named "LoadingActionScreen", which is the name DrawLoadingActionScreen
    /// gives. If none exists, nothing happens.
    /// </summary>
    public void RemoveLoadingActionScreen() {
        GameObject las = GameObject.Find("LoadingActionScreen");
        if (las != null) {
            Destroy(las);
        }
    }

    /// <summary>
    /// Shows a full-canvas loading overlay with the translated "loading" text followed by "...".
    /// </summary>
    public void DrawLoadingActionScreen() {
        RectTransform mainScreenTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
        loadingScreen = Instantiate(loadingActionScreen, mainScreenTransform, false);
        // The name is set after the text so that RemoveLoadingActionScreen can find this object.
        loadingScreen.transform.Find("Panel").Find("LoadingPanel").Find("LoadingText").GetComponent<Text>().text = Translation.GetText("loading") + "...";
        loadingScreen.transform.name = "LoadingActionScreen";
        loadingScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(mainScreenTransform.rect.width, mainScreenTransform.rect.height);
        loadingScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// Shows the manager level-up animation starting from startLevel.
    /// </summary>
    public void DrawManagerLevelUpScreen(int startLevel) {
        RectTransform mainScreenTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
        levelUpScreen = Instantiate(managerLevelUpScreen, mainScreenTransform, false);
        levelUpScreen.GetComponent<ManagerLevelUpScreen>().DrawLevelUpScreen(startLevel);
        levelUpScreen.transform.name = "ManagerLevelUpScreen";
        levelUpScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(mainScreenTransform.rect.width, mainScreenTransform.rect.height);
        levelUpScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// Uses the same prefab and field as DrawManagerLevelUpScreen but calls DrawScreen instead of
    /// the level-up animation. Both versions are named "ManagerLevelUpScreen".
    /// </summary>
    public void DrawManagerScreen(int startLevel) {
        RectTransform mainScreenTransform = (RectTransform)GameObject.Find("OverlayCanvas").transform;
        levelUpScreen = Instantiate(managerLevelUpScreen, mainScreenTransform, false);
        levelUpScreen.GetComponent<ManagerLevelUpScreen>().DrawScreen(startLevel);
        levelUpScreen.transform.name = "ManagerLevelUpScreen";
        levelUpScreen.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(mainScreenTransform.rect.width, mainScreenTransform.rect.height);
        levelUpScreen.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// Posts a sellplayer request; ReleasePlayerCallback handles the result.
    /// </summary>
    public void ReleasePlayer(int playerDataID) {
        AjaxRequest sellPlayerAjaxRequest = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> releasePlayerParamDict = new Dictionary<string, string>();
        releasePlayerParamDict.Add("postaction", "sellplayer");
        releasePlayerParamDict.Add("pid", playerDataID.ToString());
        sellPlayerAjaxRequest.Post(releasePlayerParamDict, ReleasePlayerCallback);
    }

    /// <summary>
    /// getTransferNewData stays true until fillTransferData receives the list.
    /// </summary>
    public void getNewTransferData() {
        getTransferNewData = true;
        AjaxRequest callFillTransferDataAjax = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> fillTransferFetchParamDict = new Dictionary<string, string>();
        fillTransferFetchParamDict.Add("postaction", "getTransferList");
        callFillTransferDataAjax.Post(fillTransferFetchParamDict, fillTransferData);
    }

    /// <summary>
    /// Stores the transfer list and draws it. The first entry's TransferTime is used as the timer,
    /// so the list must hold at least one player. Once the list is set, the timer is started.
    /// </summary>
    public void fillTransferData (WWW response) {
        string jsonArray = response.text;
        PlayerDataArray transferList = JsonUtility.FromJson<PlayerDataArray>(jsonArray);

        gameData.transferData = transferList.PlayerData;
        TransferTimer = gameData.transferData[0].TransferTime;
        drawTransferList(gameData.transferData);
        getTransferNewData = false;
        transferTimerStart = true;
    }

    /// <summary>
    /// Replaces all of gameData with the response. A positive success value is the id of the
    /// released player.
    /// </summary>
    public void ReleasePlayerCallback(WWW response) {
        string jsonArray = response.text;

        gameData = JsonUtility.FromJson<GameData>(jsonArray);

        if (gameData.success > 0) {//good.
            int releasedPlayerID = gameData.success;

            syncSquadSpawnedList();
            int playerArrayPosition = Array.IndexOf(gameData.playerDataIDs, releasedPlayerID);

            toggleAllPlayerObjects(true);
            string playerCardName = "squad" + releasedPlayerID.ToString();
            string tacticsPlayerCardName = "tactics" + releasedPlayerID.ToString();
            // The released player's squad and tactics cards are destroyed before the squad screen
            // is redrawn.
            Destroy(GameObject.Find(playerCardName));
            Destroy(GameObject.Find(tacticsPlayerCardName));

            redrawSquadScreen();
            drawTransferList(gameData.transferData);
        }
    }

    /// <summary>
    /// Both buy buttons are disabled until BuyPlayerCallback enables them again. multiBuy is sent
    /// as "True" or "False".
    /// </summary>
    public void BuyPlayer(int playerDataID, bool multiBuy) {
        GameObject.Find("BuyPlayerMulti").transform.Find("Image").GetComponent<Button>().interactable = false;
        GameObject.Find("BuyPlayer").transform.Find("Image").GetComponent<Button>().interactable = false;

        AjaxRequest buyPlayerAjaxRequest = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> buyPlayerParamDict = new Dictionary<string, string>();
        buyPlayerParamDict.Add("postaction", "buyplayer");
        buyPlayerParamDict.Add("multiBuy", multiBuy.ToString());
        buyPlayerParamDict.Add("pid", playerDataID.ToString());
        buyPlayerAjaxRequest.Post(buyPlayerParamDict, BuyPlayerCallback);
    }

    public void BuyPlayerCallback(WWW response) {
        // The buttons are enabled again whether the purchase succeeded or failed.
        GameObject.Find("BuyPlayerMulti").transform.Find("Image").GetComponent<Button>().interactable = true;
        GameObject.Find("BuyPlayer").transform.Find("Image").GetComponent<Button>().interactable = true;

        string jsonArray = response.text;

        // Copies six fields from the response, parsing it once per field; other gameData fields
        // are kept.
        gameData.packData = JsonUtility.FromJson<GameData>(jsonArray).packData;
        gameData.playerData = JsonUtility.FromJson<GameData>(jsonArray).playerData;
        gameData.playerDataIDs = JsonUtility.FromJson<GameData>(jsonArray).playerDataIDs;
        gameData.clubData = JsonUtility.FromJson<GameData>(jsonArray).clubData;
        gameData.success = JsonUtility.FromJson<GameData>(jsonArray).success;
        gameData.extraInfo = JsonUtility.FromJson<GameData>(jsonArray).extraInfo;

        // A positive success value is the id of the purchased player.
        if (gameData.success > 0) {//good.
            bool playerIsNew;
            int purchasedPlayerID = gameData.success;
            // A non-empty addedPlayers list means the player is a new card; otherwise the purchase
            // added XP to a player already in the squad.
            if (gameData.packData.addedPlayers.Length > 0) {
                playerIsNew = true;
                ShowToast(Translation.GetText("buyplayer-new-player"));

                Analytics.CustomEvent("InGamePurchase", new Dictionary<string, object> { { "Type", "NewPlayer" }, { "PlayerDataId", purchasedPlayerID } });
            } else {
                playerIsNew = false;
                ShowToast(Translation.GetText("buyplayer-increased-XP"));

                Analytics.CustomEvent("InGamePurchase", new Dictionary<string, object> { { "Type", "PlayerXP" }, { "PlayerDataId", purchasedPlayerID } });
            }

            GameObject.Find("TopBarCashText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.cash);
            int playerArrayPosition = 0;

            toggleAllPlayerObjects(true);

            // A new player is added as a new spawned card (slot -1). An existing player's cards
            // are destroyed and rebuilt in place, as in PlayerUpgradeCallback.
            if (playerIsNew) {
                playerArrayPosition = Array.IndexOf(gameData.playerDataIDs, purchasedPlayerID);
                addPlayerToSpawnedArray(playerArrayPosition, -1);
                syncSquadSpawnedList();
                CheckForUpgradablePlayers(gameData.playerData);
            } else {
                syncSquadSpawnedList();
                playerArrayPosition = Array.IndexOf(gameData.playerDataIDs, purchasedPlayerID);
                string playerCardName = "squad" + purchasedPlayerID.ToString();
                string tacticsPlayerCardName = "tactics" + purchasedPlayerID.ToString();
                Destroy(GameObject.Find(playerCardName));
                Destroy(GameObject.Find(tacticsPlayerCardName));

                for (int x = 0; x < spawnedPlayerCards.Count; x++) {
                    if (spawnedPlayerCards[x].name == playerCardName) {
                        addPlayerToSpawnedArray(playerArrayPosition, x);
                    }
                }
            }

            // The card type picks the colour of the firefly particles: 0, 1 and 2 each have their
            // own colour.
            int playerRatingtype = PlayerFunctions.GetPlayerCardType(gameData.playerData[playerArrayPosition].rating);// 0 - golden, 1 - coldblue, 2 - fireplum

            if (playerRatingtype == 0) {//gold
                GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().Play();
                GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().startColor = new Color(1f, 0.7f, 0.27f, 0.5f);
            }
            if (playerRatingtype == 1) {//cold blue
                GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().Play();
                GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().startColor = new Color(0f, 1f, 1f, 0.5f);
            }
            if (playerRatingtype == 2) {//fire plum
                GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().Play();
                GameObject.Find("ParticlesFireflies-BuyPlayer").GetComponent<ParticleSystem>().startColor = new Color(1f, 0f, 1f, 0.5f);
            }

            // extraInfo is the progress just gained. The bar animates over 1 second from
            // levelProgress - extraInfo up to levelProgress, against the target for the player's
            // level and rating. For example, progress 70 with extraInfo 20 animates from 50 to 70.
            int playerLevelProgressLevel = PlayerFunctions.GetLevelProgressTarget(gameData.playerData[playerArrayPosition].level, gameData.playerData[playerArrayPosition].rating);

            GameObject.Find("PlayerCardShopModal").transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBar(Clone)").Find("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().startProgressBarTransition(gameData.playerData[playerArrayPosition].levelProgress - gameData.extraInfo, gameData.playerData[playerArrayPosition].levelProgress, playerLevelProgressLevel, 1.0f);

            CheckForUpgradablePlayers(gameData.playerData);

            redrawSquadScreen();
            drawTransferList(gameData.transferData);

            // The NewCard badge is set after redrawSquadScreen, so it lands on the card that was
            // just drawn.
            if (playerIsNew) {
                GameObject.Find("squad" + gameData.playerData[playerArrayPosition].playerDataID.ToString()).transform.Find("NewCard").gameObject.SetActive(true);
            }
        } else {
            // On failure, the whole response replaces gameData.
            gameData = JsonUtility.FromJson<GameData>(jsonArray);
        }
    }

    public void showDataPackList() {
        ModalController.Instance().ShowDataPackSelectModal();
    }

    /// <summary>
    /// Shows a message on the ToastText child of GeneralCanvas. FindChild only looks at direct
    /// children.
    /// </summary>
    public void ShowToast(string message) {
        GameObject toast = GameObject.Find("GeneralCanvas").transform.FindChild("ToastText").gameObject;
        toast.GetComponent<Toast>().Show(message);
    }

    public void ShowTopToast(string message) {
        GameObject toast = GameObject.Find("GeneralCanvas").transform.FindChild("TopToastPanel").gameObject;
        toast.GetComponent<Toast>().ShowTop(message);
    }

    #region Achievements
    /// <summary>
    /// Checks the recorded achievements one by one and posts "achievementmade" only if this type is
    /// not there yet. The local list is only refreshed in AchievementAchievedCallback.
    /// </summary>
    public void AchievementAchieved(Achievement.type achievementType) {
        bool achieved = false;

        for (int i = 0; i < gameData.achievementsData.Length; i++) {
            if (gameData.achievementsData[i].achievementType == (int)achievementType) {
                achieved = true;
                break;
            }
        }

        if (!achieved) {
            AjaxRequest achievementAnalyticsAjaxRequest = gameObject.AddComponent<AjaxRequest>();
            Dictionary<string, string> achievementMadeParamDict = new Dictionary<string, string>();
            achievementMadeParamDict.Add("postaction", "achievementmade");
            achievementMadeParamDict.Add("achievementtype", ((int)achievementType).ToString());
            achievementAnalyticsAjaxRequest.Post(achievementMadeParamDict, AchievementAchievedCallback);
        }
    }

    /// <summary>
    /// Reads the achievement type from the response's "AchievementType" field. The stored list is
    /// replaced only when the response includes one. Then it shows a top toast and re-checks
    /// unclaimed achievements against the new list.
    /// </summary>
    public void AchievementAchievedCallback(WWW response) {
        JSONNode node = JSON.Parse(response.text);
        Achievement.type achievementType = (Achievement.type)node["AchievementType"].AsInt;

        GameData tempData = JsonUtility.FromJson<GameData>(response.text);
        if (tempData != null && tempData.achievementsData != null) {
            gameData.achievementsData = tempData.achievementsData;
        }

        ShowTopToast(Translation.GetText("completed") + " " + Achievement.GetAchievementName(achievementType));
        checkUnClaimedAchievements();

        Analytics.CustomEvent("AchievementAchieved", new Dictionary<string, object> { { "Achievement", Achievement.GetAchievementName(achievementType) } });
    }

    /// <summary>
    /// All listeners are removed from the claim button before posting, so further taps do nothing.
    /// The request sends the achievement type and both reward amounts.
    /// </summary>
    public void AchievementClaimed(GameObject greenButton, Achievement achievement) {
        greenButton.GetComponent<Button>().onClick.RemoveAllListeners();

        AjaxRequest claimRewardAjaxRequest = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> claimRewardParamDict = new Dictionary<string, string>();
        claimRewardParamDict.Add("postaction", "achievementclaimed");
        claimRewardParamDict.Add("achievementtype", ((int)achievement.AchievementType).ToString());
        claimRewardParamDict.Add("credits", achievement.CreditsReward.ToString());
        claimRewardParamDict.Add("managerpoints", achievement.ManagerPointsReward.ToString());
        claimRewardAjaxRequest.Post(claimRewardParamDict, AchievementClaimedCallback);
    }
    #endregion Achievements

}
