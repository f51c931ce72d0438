/*
 * Runs the pack-opening overlay, showing one reward per call. setupInitialPack builds the overlay
 * from the openPack screen prefab, sets the remaining reward count and arms the packReady and
 * firstClickOnPack flags. Each later call to openPack shows the next reward from gameData.packData
 * in a fixed order: the cash bonus, then the credit bonus, then level-progress players, then newly
 * added players. Each reward is used up as it is shown. The packReady flag gates every call. When
 * a call finds the count already at zero, it destroys the overlay and rebuilds the squad, transfer
 * and upgrade views.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayerIOClient;
using System;
using System.Security.Cryptography;
using UnityEngine.Purchasing;
using BRITEVEX.Player.PlayerFunctions;

public partial class GameManager : MonoBehaviour
{

    /// <summary>
    /// Advances the pack overlay by one step. The first click plays the rip animation and then
    /// shows the first reward in the same call. Each later click shows the next reward, and the
    /// click after the last reward closes the overlay. The method does nothing unless packReady is
    /// true.
    /// </summary>
    public void openPack()
    {
        Util.DebugLog("rewardCount: " + gameData.packData.rewardCount);
        Util.DebugLog("packReady: " + packReady);
        // packReady is cleared at once and set again only at the end of a branch that showed a
        // reward. A branch that ends without setting it leaves the gate shut, so later clicks are
        // ignored; this is how the teardown branch stops further calls.
        if (packReady == true)
        {
            packReady = false;
            // firstClickOnPack is cleared before the recursive call so the inner call takes the
            // reveal branch instead of looping. packReady is set back to true just before that
            // call, because the inner call must pass the gate.
            if (firstClickOnPack == true)
            {
                firstClickOnPack = false;
                openPackScreenTemp.transform.FindChild("CardBackImage").GetComponent<CanvasGroup>().alpha = 1;
                openPackScreenTemp.transform.FindChild("PackOpenModel").GetChild(0).GetComponent<Animator>().SetTrigger("Rip");
                openPackScreenTemp.transform.FindChild("PackOpenModel").GetChild(1).GetComponent<ParticleSystem>().Play();
                packReady = true;
                openPack();
            }
            else
            {

                // The card holder's Move trigger fires on every call past the first, including the
                // one that tears the overlay down.
                openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").GetComponent<Animator>().SetTrigger("Move");
                // rewardCount is checked here before it is decremented, so a value of 1 means this
                // reveal is the last one. The card back image is hidden because no further card
                // follows.
                if (gameData.packData.rewardCount == 1)
                {
                    openPackScreenTemp.transform.FindChild("CardBackImage").GetComponent<CanvasGroup>().alpha = 0;
                }

                // A count of zero here means the last reward was shown on the previous click. This
                // click destroys the overlay, shows the player objects again and resyncs the
                // spawned list, squad screen, transfer list and upgrade check against the updated
                // gameData.
                if (gameData.packData.rewardCount == 0)
                {
                    Destroy(openPackScreenTemp);
                    gameData.packData.rewardCount = 0;
                    packReady = false;
                    toggleAllPlayerObjects(true);
                    syncSquadSpawnedList();
                    redrawSquadScreen();
                    drawTransferList(gameData.transferData);
                    CheckForUpgradablePlayers(gameData.playerData);
                }
                else
                {
                    // The previous reward's info panel and card are first child 0 of their holders
                    // and are destroyed before the new ones are added. Unity's Destroy takes
                    // effect at the end of the frame, so the old objects still exist while this
                    // call runs.
                    PlayClip(mac.Upgrade_02, true);
                    var infoHolderTransform = openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("OpenPackScreen-DetailsHolder");
                    Destroy(infoHolderTransform.FindChild("OpenPackScreen-InfoHolder").GetChild(0).gameObject);
                    Destroy(openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("OpenPackScreen-InfoAnchor").GetChild(0).gameObject);

                    // The count is decremented before a reward type is chosen, and the achievement
                    // checks run only on the call that brings it to zero. The collector checks are
                    // nested, so each higher tier also awards the lower ones. For example,
                    // numPlayers = 85 awards Collector and VeteranCollector, and SuperCollector
                    // only if 85 >= Constants.NUMBER_OF_PLAYERS.
                    gameData.packData.rewardCount--;
                    if (gameData.packData.rewardCount == 0)
                    {
                        if (gameData.success == 7)
                        {
                            AchievementAchieved(Achievement.type.UltimatePack);
                        }
                        if (gameData.clubData.numPlayers >= 50)
                        {
                            AchievementAchieved(Achievement.type.Collector);
                            if (gameData.clubData.numPlayers >= 80)
                            {
                                AchievementAchieved(Achievement.type.VeteranCollector);
                                if (gameData.clubData.numPlayers >= Constants.NUMBER_OF_PLAYERS)
                                {
                                    AchievementAchieved(Achievement.type.SuperCollector);
                                }
                            }
                        }
                    }
                    // The on-screen counter shows the count after the decrement, so it reads 0
                    // while the last reward is displayed.
                    openPackScreenTemp.transform.FindChild("RewardOuter-Text").FindChild("RewardCount-Text").GetComponent<Text>().text = gameData.packData.rewardCount.ToString();
                    // The cash reward is shown first. The text counts up from cash minus the bonus
                    // to the current cash, which means clubData.cash must already include the
                    // bonus. For example, cash 1500 with a bonus of 500 animates from 1000 to
                    // 1500.
                    if (gameData.packData.CashBonus > 0)
                    {
                        GameObject cashOutterClone = Instantiate(OpenPackScreenCashOutter, infoHolderTransform.FindChild("OpenPackScreen-InfoHolder"), false);
                        GameObject cashCardClone = Instantiate(CashCardTemplate, openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("OpenPackScreen-InfoAnchor"), false);

                        cashOutterClone.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                        cashOutterClone.transform.Find("OpenPackScreen-CashText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.cash - gameData.packData.CashBonus);
                        StartCoroutine(updateIntTextAnimation(1f, gameData.clubData.cash - gameData.packData.CashBonus, gameData.clubData.cash, 1f, cashOutterClone.transform.Find("OpenPackScreen-CashText").gameObject));
                        cashCardClone.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);


                        infoHolderTransform.FindChild("OpenPackScreen-TitleHolder").GetComponent<Text>().text = Translation.GetText("shopScreen-cash");
                        infoHolderTransform.FindChild("OpenPackScreen-TypeHolder").GetComponent<Text>().text = string.Empty;
                        // The upgrade line shows the bonus itself, such as "+ 500", formatted by
                        // Util.NumberFormatter.
                        infoHolderTransform.FindChild("OpenPackScreen-Upgrade").GetComponent<Text>().text = "+ " + Util.NumberFormatter(gameData.packData.CashBonus);
                        openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                        // A green tint marks cash rewards.
                        openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(0.1f, 1f, 0.1f, 0.5f);

                        // Zeroing CashBonus lets the next call fall through to the credit branch.
                        // Without it the cash card would repeat until the count ran out.
                        gameData.packData.CashBonus = 0;
                        packReady = true;
                    }
                    else if (gameData.packData.CreditBonus > 0)
                    {

                        // The credit reward uses the same pattern as cash: credits minus the bonus
                        // animate up to the current credits, and clubData.credits must already
                        // include the bonus.
                        GameObject creditOutterClone = Instantiate(OpenPackScreenCreditOutter, infoHolderTransform.FindChild("OpenPackScreen-InfoHolder"), false);
                        GameObject resourceClone = Instantiate(CreditCardTemplate, openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("OpenPackScreen-InfoAnchor"), false);

                        creditOutterClone.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                        creditOutterClone.transform.Find("OpenPackScreen-CreditText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.credits - gameData.packData.CreditBonus);
                        StartCoroutine(updateIntTextAnimation(1f, gameData.clubData.credits - gameData.packData.CreditBonus, gameData.clubData.credits, 1f, creditOutterClone.transform.Find("OpenPackScreen-CreditText").gameObject));
                        resourceClone.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);


                        infoHolderTransform.FindChild("OpenPackScreen-TitleHolder").GetComponent<Text>().text = Translation.GetText("shopScreen-credits");
                        infoHolderTransform.FindChild("OpenPackScreen-TypeHolder").GetComponent<Text>().text = string.Empty;
                        infoHolderTransform.FindChild("OpenPackScreen-Upgrade").GetComponent<Text>().text = "+ " + Util.NumberFormatter(gameData.packData.CreditBonus);
                        openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                        // A yellow tint marks credit rewards.
                        openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(1f, 1f, 0.1f, 0.5f);

                        // Zeroing CreditBonus moves the chain on to the player rewards on the next
                        // call.
                        gameData.packData.CreditBonus = 0;
                        packReady = true;
                    }
                    else if (gameData.packData.levelProgressPlayersNum > 0)
                    {
                        // Decrementing first makes levelProgressPlayersNum the index of the last
                        // unshown entry, so players are shown from the end of the array backward.
                        // For example, a count of 3 shows indices 2, 1 and 0 on successive calls.
                        // The ID must exist in playerDataIDs, and its position there is used
                        // directly as the index into playerData.
                        gameData.packData.levelProgressPlayersNum--;
                        int playerIndex = Array.IndexOf(gameData.playerDataIDs, gameData.packData.levelProgressPlayers[gameData.packData.levelProgressPlayersNum]);
                        PlayerData squadPd = gameData.playerData[playerIndex];
                        GameObject cardClone = Instantiate(PlayerCard, openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("OpenPackScreen-InfoAnchor"), false);
                        RectTransform cloneRect = cardClone.transform.GetComponent<RectTransform>();
                        // The card is shifted right and down by half its own size. The cash and
                        // credit cards are placed at zero instead.
                        cloneRect.anchoredPosition = new Vector2(cloneRect.rect.width / 2, -cloneRect.rect.height / 2);
                        cardClone.GetComponent<PlayerCard>().PlayerData = squadPd;
                        cardClone.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.PackPlayer);
                        // The card's built-in progress bar is hidden because a separate level bar
                        // is built in the info holder below.
                        cardClone.transform.Find("CardTemplate-ProgressBar").gameObject.SetActive(false);


                        string playerColour = PlayerFunctions.GetPlayerCardColour(gameData.playerData[playerIndex].rating);
                        Color playerColourObj = Util.HexToColour(playerColour);

                        // The XP gained is read from levelProgressPlayersCount at the same index
                        // as the player ID, so the two arrays must stay aligned.
                        infoHolderTransform.FindChild("OpenPackScreen-Upgrade").GetComponent<Text>().text = "+ " + gameData.packData.levelProgressPlayersCount[gameData.packData.levelProgressPlayersNum].ToString() + Translation.GetText("string-xp");
                        infoHolderTransform.FindChild("OpenPackScreen-TypeHolder").GetComponent<Text>().color = playerColourObj;
                        infoHolderTransform.FindChild("OpenPackScreen-TitleHolder").GetComponent<Text>().text = GameObject.Find("GameManager").GetComponent<GameManager>().getPlayerName(gameData.playerData[playerIndex].playerDataID, string.Empty);
                        infoHolderTransform.FindChild("OpenPackScreen-TypeHolder").GetComponent<Text>().text = PlayerFunctions.GetPlayerCardName(gameData.playerData[playerIndex].rating);
                        // The fireflies are stopped and restarted only for card types 0, 1 and 2,
                        // each with its own tint. Any other type value leaves them stopped for
                        // this reveal.
                        openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Stop();

                        int playerTypeInt = PlayerFunctions.GetPlayerCardType(squadPd.rating);
                        if (playerTypeInt == 0)
                        {
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(1f, 0.7f, 0.27f, 0.5f);
                        }
                        if (playerTypeInt == 1)
                        {
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(0, 1, 1, 1);
                        }
                        if (playerTypeInt == 2)
                        {
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(1, 0, 1, 1);
                        }

                        GameObject OpenPackScreenLevelOutterClone = Instantiate(OpenPackScreenLevelOutter);
                        OpenPackScreenLevelOutterClone.transform.SetParent(infoHolderTransform.FindChild("OpenPackScreen-InfoHolder"), false);
                        OpenPackScreenLevelOutterClone.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
                        OpenPackScreenLevelOutterClone.transform.Find("xp").GetComponent<Text>().text = Translation.GetText("string-xp");
                        ProgressBarController progressBar = OpenPackScreenLevelOutterClone.transform.Find("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>();
                        int pdPlayerLPTarget = PlayerFunctions.GetLevelProgressTarget(squadPd.level, squadPd.rating);
                        // The starting value subtracts the gain from the stored progress, so
                        // squadPd.levelProgress must already include this pack's XP. For example,
                        // progress 70 with a gain of 30 fills the bar to 40 and then animates it
                        // to 70 against the target from GetLevelProgressTarget.
                        int progressBarCurLPBefore = squadPd.levelProgress - gameData.packData.levelProgressPlayersCount[gameData.packData.levelProgressPlayersNum];
                        progressBar.fillProgressBar(squadPd.level, squadPd.rating, progressBarCurLPBefore);
                        progressBar.startProgressBarTransition(progressBarCurLPBefore, squadPd.levelProgress, pdPlayerLPTarget, 2f);
                        // Spawned squad cards are named "squad" plus the player ID. A match
                        // updates the progress bar and PlayerData on both spawnedPlayerCards and
                        // spawnedTacticsCards at the same index, which relies on the two lists
                        // being kept aligned by position.
                        string key = "squad" + gameData.playerData[playerIndex].playerDataID.ToString();
                        Util.DebugLog("found: " + key);
                        Util.DebugLog("addPlayerToSpawnedArray key: " + playerIndex);
                        for (int i = 0; i < spawnedPlayerCards.Count; ++i)
                        {
                            if (spawnedPlayerCards[i].name == key)
                            {
                                Util.DebugLog("updating: " + spawnedPlayerCards[i].name + "==" + key);
                                spawnedPlayerCards[i].transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBar(Clone)").FindChild("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().fillProgressBar(gameData.playerData[playerIndex].level, gameData.playerData[playerIndex].rating, gameData.playerData[playerIndex].levelProgress);
                                spawnedTacticsCards[i].transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBarSmall(Clone)").FindChild("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().fillProgressBar(gameData.playerData[playerIndex].level, gameData.playerData[playerIndex].rating, gameData.playerData[playerIndex].levelProgress);
                                spawnedTacticsCards[i].GetComponent<PlayerCard>().PlayerData = gameData.playerData[playerIndex];
                                spawnedPlayerCards[i].GetComponent<PlayerCard>().PlayerData = gameData.playerData[playerIndex];
                            }
                        }
                        Util.DebugLog("addPlayerToSpawnedArray done");
                        packReady = true;
                    }
                    else if (gameData.packData.addedPlayersNum > 0)
                    {
                        // Newly added players use the same backward consumption as level-progress
                        // players: the count is decremented and then used as the index into
                        // addedPlayers.
                        gameData.packData.addedPlayersNum--;
                        int playerIndex = Array.IndexOf(gameData.playerDataIDs, gameData.packData.addedPlayers[gameData.packData.addedPlayersNum]);
                        PlayerData squadPd = gameData.playerData[playerIndex];
                        GameObject cardClone = Instantiate(PlayerCard, openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("OpenPackScreen-InfoAnchor"), false);
                        RectTransform cloneRect = cardClone.transform.GetComponent<RectTransform>();
                        cloneRect.anchoredPosition = new Vector2(cloneRect.rect.width / 2, -cloneRect.rect.height / 2);
                        cardClone.GetComponent<PlayerCard>().PlayerData = squadPd;
                        cardClone.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.PackPlayer);
                        cardClone.transform.Find("CardTemplate-ProgressBar").gameObject.SetActive(false);


                        string playerColour = PlayerFunctions.GetPlayerCardColour(gameData.playerData[playerIndex].rating);
                        Color playerColourObj = Util.HexToColour(playerColour);

                        // The fireflies are stopped and, for types 0 to 2, restarted together with
                        // ParticlesNewCard2 in the same tint. The second system is what sets a new
                        // card apart from a level-up.
                        openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Stop();
                        int playerTypeInt = PlayerFunctions.GetPlayerCardType(squadPd.rating);
                        if (playerTypeInt == 0)
                        {
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(1f, 0.7f, 0.27f, 0.5f);
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().Play();
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().startColor = new Color(1f, 0.7f, 0.27f, 0.5f);
                        }
                        if (playerTypeInt == 1)
                        {
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(0f, 1f, 1f, 0.5f);
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().Play();
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().startColor = new Color(0f, 1f, 1f, 0.5f);
                        }
                        if (playerTypeInt == 2)
                        {
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(1f, 0, 1f, 0.5f);
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().Play();
                            openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().startColor = new Color(1f, 0, 1f, 0.5f);
                        }

                        // A new player has no XP gain to show, so the upgrade line carries the
                        // translated "new" text instead.
                        infoHolderTransform.FindChild("OpenPackScreen-Upgrade").GetComponent<Text>().text = Translation.GetText("string-new");
                        infoHolderTransform.FindChild("OpenPackScreen-TypeHolder").GetComponent<Text>().color = playerColourObj;
                        infoHolderTransform.FindChild("OpenPackScreen-TitleHolder").GetComponent<Text>().text = GameObject.Find("GameManager").GetComponent<GameManager>().getPlayerName(gameData.playerData[playerIndex].playerDataID, string.Empty);
                        infoHolderTransform.FindChild("OpenPackScreen-TypeHolder").GetComponent<Text>().text = PlayerFunctions.GetPlayerCardName(gameData.playerData[playerIndex].rating);


                        GameObject OpenPackScreenLevelOutterClone = Instantiate(OpenPackScreenLevelOutter);
                        OpenPackScreenLevelOutterClone.transform.SetParent(infoHolderTransform.FindChild("OpenPackScreen-InfoHolder"), false);
                        OpenPackScreenLevelOutterClone.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
                        OpenPackScreenLevelOutterClone.transform.Find("xp").GetComponent<Text>().text = Translation.GetText("string-xp");
                        ProgressBarController progressBar = OpenPackScreenLevelOutterClone.transform.Find("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>();
                        int pdPlayerLPTarget = PlayerFunctions.GetLevelProgressTarget(squadPd.level, squadPd.rating);
                        // The bar is filled at the player's current progress with no transition,
                        // unlike the level-progress branch, which animates from the earlier value.
                        progressBar.fillProgressBar(squadPd.level, squadPd.rating, squadPd.levelProgress);
                        // The new player is registered among the spawned cards, so the next
                        // level-progress reveal can find its "squad" plus ID card.
                        addPlayerToSpawnedArray(playerIndex, -1);
                        packReady = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the pack overlay under the scene object named OverlayCanvas and prepares it for an
    /// initial pack. It must run before openPack, which reads openPackScreenTemp and the flags set
    /// here.
    /// </summary>
    public void setupInitialPack()
    {
        // The fixed pack id 4 selects the pack material loaded by PackAppearance.
        int packId = 4;

        // The gate stays closed while the overlay is built, so openPack ignores clicks until setup
        // finishes.
        packReady = false;

        openPackScreenTemp = Instantiate(openPackScreen, GameObject.Find("OverlayCanvas").transform, false);
        openPackScreenTemp.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        openPackScreenTemp.transform.FindChild("PackOpenModel").GetComponent<PackAppearance>().LoadPackMaterial(packId);
        // The initialPack flag is passed to the overlay's OpenPackController.
        openPackScreenTemp.GetComponent<OpenPackController>().initialPack = true;
        slotPackPauseDisplay = false;

        // One reward is allotted for each entry in playerDataIDs; for example, 11 IDs start the
        // counter at 11. Each openPack call after the rip then reduces it by one.
        gameData.packData.rewardCount = gameData.playerDataIDs.Length;
        openPackScreenTemp.transform.FindChild("RewardOuter-Text").FindChild("RewardCount-Text").GetComponent<Text>().text = gameData.packData.rewardCount.ToString();
        packReady = true;
        // Setting firstClickOnPack makes the next openPack play the rip animation before the first
        // reveal.
        firstClickOnPack = true;

    }

}
