/*
 * Handles the pack-opening reveal, squad card spawning and upgrade highlighting, cash and coin
 * purchases, and the reward animations that follow matches. Purchases and rewards go out as
 * AjaxRequest posts. Their callbacks replace gameData.clubData with the server's JSON and then
 * drive on-screen feedback: balance text, flying cash particles and toasts, achievement checks,
 * and a recount of affordable upgrades, which in turn refreshes the card shimmers. The pack screen
 * advances one step per call of openInitialPack, with packReady as the gate between steps. The
 * goal pack coroutine sets pauseGoalPackCountdown while its animation runs.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using PlayerIOClient;

using BRITEVEX.Player;

public partial class GameManager : MonoBehaviour {

	/// <summary>
	/// Each call advances the open-pack screen one step, and packReady makes calls that arrive
	/// while a step is unfinished do nothing. The first call rips the pack and recurses once, so
	/// the same tap also reveals the first card. Each later call decrements rewardCount and shows
	/// playerData at the new count, until a call with rewardCount already 0 closes the screen.
	/// Example: rewardCount 3 shows playerData[2], then [1], then [0], and the fourth later call
	/// starts the tutorial game.
	/// </summary>
	public void openInitialPack() {
		Util.DebugLog("openInitialPack - firstClickOnPack:" + firstClickOnPack);
		Util.DebugLog("rewardCount: " + gameData.packData.rewardCount);
		Util.DebugLog("packReady: " + packReady);
		// The gate is closed at the start of a step and reopened only at the end of a branch that
		// finished building its card, so if no card is built it stays closed and further calls
		// return at once.
		if (packReady) {
			packReady = false;

			if (firstClickOnPack == true) {
				firstClickOnPack = false;
				openPackScreenTemp.transform.FindChild("CardBackImage").GetComponent<CanvasGroup>().alpha = 1;
				openPackScreenTemp.transform.FindChild("PackOpenModel").GetChild(0).GetComponent<Animator>().SetTrigger("Rip");
				openPackScreenTemp.transform.FindChild("PackOpenModel").GetChild(1).GetComponent<ParticleSystem>().Play();
				// The gate must be reopened before the recursive call, or that call would be
				// ignored and no first card would appear.
				packReady = true;

				openPackScreenTemp.transform.Find("IntiPackSetText").gameObject.SetActive(false);
				openPackScreenTemp.transform.Find("IntiPackTitle").gameObject.SetActive(false);
				// firstClickOnPack is now false, so this call takes the reveal branch.
				openInitialPack();
			}
			else {
				openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").GetComponent<Animator>().SetTrigger("Move");
				// With one reward left, the card revealed in this step is the last, so no card
				// back should remain visible behind it.
				if (gameData.packData.rewardCount == 1) {
					openPackScreenTemp.transform.FindChild("CardBackImage").GetComponent<CanvasGroup>().alpha = 0;
				}
				// Zero remaining means every card has been shown. The pack screen is destroyed and
				// the tutorial match starts at the club's current tutorialStage.
				if (gameData.packData.rewardCount == 0) {
					Destroy(openPackScreenTemp);
					gameData.packData.rewardCount = 0;
					packReady = false;
					PlayerIOMultiplayer mp = GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>();
					mp.StartTutorialGame(0, gameData.clubData.tutorialStage);
				}
				else {
					PlayClip(mac.Upgrade_02, true);
					Transform DetailsHolder = openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("OpenPackScreen-DetailsHolder");

					// The previous level panel and previous card are removed first, so each holder
					// keeps a single child at index 0 for the next step to find.
					Destroy(DetailsHolder.FindChild("OpenPackScreen-InfoHolder").GetChild(0).gameObject);
					Destroy(openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("OpenPackScreen-InfoAnchor").GetChild(0).gameObject);

					// Decrementing before indexing makes the shown index run from the original
					// count minus one down to 0.
					gameData.packData.rewardCount--;
					openPackScreenTemp.transform.FindChild("RewardOuter-Text").FindChild("RewardCount-Text").GetComponent<Text>().text = gameData.packData.rewardCount.ToString();
					// instantiate next card in pack
					if (gameData.playerDataIDs.Length > 0) {
						// The index is into playerData, so playerData must hold at least as many
						// entries as the pack's reward count.
						int i = gameData.packData.rewardCount;
						PlayerData data = gameData.playerData[i];

						GameObject card = Instantiate(PlayerCard, openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("OpenPackScreen-InfoAnchor"), false);

						RectTransform rectTransform = card.transform.GetComponent<RectTransform>();
						// Offsets the card by half its size from its anchor, for example a 200×300
						// rect gets (100, -150).
						rectTransform.anchoredPosition = new Vector2(rectTransform.rect.width/2, -rectTransform.rect.height/2);
						card.GetComponent<PlayerCard>().PlayerData = data;
						card.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.PackPlayer);
						card.transform.Find("CardTemplate-ProgressBar").gameObject.SetActive(false);

						string cardColour = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetPlayerCardColour(gameData.playerData[i].rating);
						Color cardColour_ = Util.HexToColour(cardColour);

						// Fireflies are stopped first, so a card type other than 0, 1 or 2 leaves
						// both particle systems off. Types 0, 1 and 2 restart them with an orange,
						// cyan or magenta tint at half alpha.
						openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Stop();
						int playerCardType = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetPlayerCardType(data.rating);
						if (playerCardType == 0) {
							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(1, 0.7f, 0.27f,0.5f);

							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().Play();
							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().startColor = new Color(1, 0.7f, 0.27f,0.5f);
						}
						if (playerCardType == 1) {
							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(0,1,1,0.5f);

							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().Play();
							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().startColor = new Color(0,1,1,0.5f);
						}
						if (playerCardType == 2) {
							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().Play();
							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesFireflies").GetComponent<ParticleSystem>().startColor = new Color(1, 0, 1, 0.5f);

							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().Play();
							openPackScreenTemp.transform.FindChild("OpenPackScreen-CardHolder").FindChild("ParticlesNewCard2").GetComponent<ParticleSystem>().startColor = new Color(1, 0, 1, 0.5f);
						}

						DetailsHolder.FindChild("OpenPackScreen-Upgrade").GetComponent<Text>().text = Translation.GetText("string-new");
						DetailsHolder.FindChild("OpenPackScreen-TypeHolder").GetComponent<Text>().color = (cardColour_);
						// The name is fetched through the scene object called GameManager, not
						// through this instance directly.
						DetailsHolder.FindChild("OpenPackScreen-TitleHolder").GetComponent<Text>().text = GameObject.Find("GameManager").GetComponent<GameManager>().getPlayerName(gameData.playerData[i].playerDataID);
						DetailsHolder.FindChild("OpenPackScreen-TypeHolder").GetComponent<Text>().text = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetPlayerCardName(gameData.playerData[i].rating);

						// The new level panel takes the place of the one destroyed above,
						// positioned at the InfoHolder's anchor.
						GameObject levelOutter = Instantiate(OpenPackScreenLevelOutter);
						levelOutter.transform.SetParent(DetailsHolder.FindChild("OpenPackScreen-InfoHolder"), false);

						RectTransform rectTransform_ = levelOutter.transform.GetComponent<RectTransform>();
						rectTransform_.anchoredPosition = new Vector2(0, 0);

						levelOutter.transform.Find("xp").GetComponent<Text>().text = Translation.GetText("string-xp");

						ProgressBarController pbc = levelOutter.transform.Find("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>();
						
						int levelTotalProgress = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetLevelProgressTarget(data.level, data.rating);
						// The bar is filled from the card's level, rating and current progress.
						pbc.fillProgressBar(data.level, data.rating, data.levelProgress);
						
						// The next tap is accepted only once the card, details and level panel are
						// all in place.
						packReady = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds a squad card and a matching tactics card for gameData.playerData[key], named "squad"
	/// and "tactics" plus the player's ID. A non-negative i overwrites that slot in both lists, so
	/// i must be below their Count or the List indexer throws. A negative i appends to both lists
	/// and uses the last index, so the two lists must keep equal length for their slots to stay
	/// paired.
	/// </summary>
	public void addPlayerToSpawnedArray(int key, int i) {
		Transform tacticsContent = GameObject.Find("SquadScreen").transform.FindChild("ScrollView").FindChild("Viewport").FindChild("Content").FindChild("TacticsPitchTemplate");
		squadList = GameObject.Find("SquadScreen").transform.FindChild("ScrollView").FindChild("Viewport").FindChild("Content").FindChild("SquadList");

		int spawnCount = 0;
		if(i >= 0) {
			spawnCount = i;
			spawnedPlayerCards[spawnCount] = Instantiate(PlayerCard);
			spawnedTacticsCards[spawnCount] = Instantiate(TacticPlayerCard);
		}else{
			spawnedPlayerCards.Add(Instantiate(PlayerCard));
			spawnedTacticsCards.Add(Instantiate(TacticPlayerCard));
			spawnCount = spawnedPlayerCards.Count-1;
		}

		spawnedTacticsCards[spawnCount].name = "tactics" + gameData.playerData[key].playerDataID.ToString();
		spawnedTacticsCards[spawnCount].GetComponent<PlayerCard>().PlayerData = gameData.playerData[key];
		spawnedTacticsCards[spawnCount].GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.TacticsPlayer);
		spawnedTacticsCards[spawnCount].transform.SetParent(tacticsContent, false);

		RectTransform Trect = spawnedTacticsCards[spawnCount].transform.GetComponent<RectTransform>();
		// Same half-size anchor offset as the pack card, applied to both card kinds.
		Trect.anchoredPosition = new Vector2(Trect.rect.width/2, -Trect.rect.height / 2);

		spawnedPlayerCards[spawnCount].name = "squad" + gameData.playerData[key].playerDataID.ToString();
		spawnedPlayerCards[spawnCount].GetComponent<PlayerCard>().PlayerData = gameData.playerData[key];
		spawnedPlayerCards[spawnCount].GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.SquadPlayer);
		spawnedPlayerCards[spawnCount].transform.SetParent(squadList, false);

		RectTransform Srect = spawnedPlayerCards[spawnCount].transform.GetComponent<RectTransform>();
		Srect.anchoredPosition = new Vector2(Srect.rect.width/2, -Srect.rect.height / 2);
	}

	/// <summary>
	/// Runs only when the SquadList object has children. For each index it first turns both
	/// shimmers off, then turns them on when an upgrade is available and cash covers its cost.
	/// Example: cost 500 with cash 499 leaves them off. The spawned card lists are read by the same
	/// index as squadList and must have at least as many entries; a null card is skipped.
	/// </summary>
	public void setShimmerOnUpgradablePlayers(PlayerData[] squadList) {
		if (GameObject.Find("SquadList").transform.childCount > 0) {
			for(int i = 0; i < squadList.Length; i++){
				if (spawnedPlayerCards[i] != null) spawnedPlayerCards[i].transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBar(Clone)").Find("Shimmer").gameObject.SetActive(false);
				if (spawnedTacticsCards[i] != null) spawnedTacticsCards[i].transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBarSmall(Clone)").Find("Shimmer").gameObject.SetActive(false);

				if (BRITEVEX.Player.PlayerFunctions.PlayerFunctions.IsUpgradeAvailable(squadList[i].level, squadList[i].rating, squadList[i].levelProgress)) {
					int upgradeCost = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetLevelUpgradeCost(squadList[i].level, squadList[i].rating);
					if (gameData.clubData.cash >= upgradeCost) {
						if (spawnedPlayerCards[i] != null) spawnedPlayerCards[i].transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBar(Clone)").Find("Shimmer").gameObject.SetActive(true);
						if (spawnedTacticsCards[i] != null) spawnedTacticsCards[i].transform.Find("CardTemplate-ProgressBar").Find("CardTemplateProgressBarSmall(Clone)").Find("Shimmer").gameObject.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds both club counters from scratch on each call, so repeated calls don't accumulate.
	/// Only affordable upgrades are counted, while new players are counted whether or not they can
	/// upgrade. The notification image is updated before the shimmers are refreshed.
	/// </summary>
	public void CheckForUpgradablePlayers(PlayerData[] squadList) {
		gameData.clubData.newPlayerUpgrades = 0;
		gameData.clubData.newPlayerCount = 0;

		for(int i = 0; i < squadList.Length; i++){
			if (BRITEVEX.Player.PlayerFunctions.PlayerFunctions.IsUpgradeAvailable(squadList[i].level, squadList[i].rating, squadList[i].levelProgress)) {
				int upgradeCost = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetLevelUpgradeCost(squadList[i].level, squadList[i].rating);
				if (gameData.clubData.cash >= upgradeCost) {
					gameData.clubData.newPlayerUpgrades++;
				}

				// In tutorial mode the hand hints turn on for any player whose upgrade is
				// available, even one the club can't yet afford.
				if (tutorialMode) {
					tutorialHandPlayer = true;
					tutorialHandSquad = true;
				}
			}

			if(squadList[i].newPlayer == 1){
				gameData.clubData.newPlayerCount++;
			}
		}

		UpdateSquadNotificationImg();
		setShimmerOnUpgradablePlayers(squadList);
	}

	/// <summary>
	/// Posts the new-player action for this ID. The callback ignores the reply body and recounts
	/// upgrades and new players from the local gameData.playerData.
	/// </summary>
	public void SetNewPlayer(int PlayerDataID) {
		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("postaction", "setNewPlayer");
		dict.Add("pid", "" + PlayerDataID);
		ajax.Post(dict, SetNewPlayerCallback);
	}

	void SetNewPlayerCallback(WWW response) {
		CheckForUpgradablePlayers(gameData.playerData);
	}

	/* Coins Stuffs */
	public void buyCash(int cashLevel) {
		// Levels 1–3 map to a credit cost that is checked locally before anything is sent. The
		// server's reply in buyCashCallback carries the resulting club data.
		int cost = 0;
		switch(cashLevel) {
			case 1: cost = 60; break;
			case 2: cost = 500; break;
			case 3: cost = 4500; break;
		}

		if (gameData.clubData.credits >= cost) {
			AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("postaction", "buycash");
			dict.Add("pl", cashLevel.ToString());
			ajax.Post(dict, buyCashCallback);

			// The purchase sound plays when the request is sent, before the server answers.
			PlayClip(mac.CashBuy);
		} else {
			string title = Translation.GetText("not-enough-credits");
			string message = Translation.GetText("youre-out-of-credits-message");
			string buttonText = Translation.GetText("go-to-shop");
			ModalController.Instance().showNoCreditsModal(title, message, buttonText);
		}
	}

	/// <summary>
	/// startCash is captured before clubData is replaced, so the animation and the analytics amount
	/// can use the difference. Example: 1000 before and 1500 after reports 500. The reply is parsed
	/// twice: once for success and, when it is positive, again for clubData.
	/// </summary>
	public void buyCashCallback(WWW response) {
		string json = response.text;

		int startCash = gameData.clubData.cash;
		gameData.success = JsonUtility.FromJson<GameData>(json).success;

		if (gameData.success > 0) {
			gameData.clubData = JsonUtility.FromJson<GameData>(json).clubData;

			// The success value doubles as the shop slot number, so success 2 looks up
			// "Shop-CashSlot2". If no such object exists the feedback gets null and the flying
			// cash starts at screen center.
			GameObject shopSlotObject = GameObject.Find("Shop-CashSlot"+gameData.success);

			UpdateCashBalanceFeedback(startCash, gameData.clubData.cash, shopSlotObject);
			GameObject.Find("TopBarCoinsText").GetComponent<Text>().text = Util.NumberFormatter(gameData.clubData.credits);

			int increment =  gameData.clubData.cash - startCash;
			Analytics.CustomEvent("InGamePurchase", new Dictionary<string, object>(){
				{ "Type", "Cash"},
				{ "Amount", increment}
			});
		}
	}

	/// <summary>
	/// Records the shop object named after the product ID as the event source, then forwards the
	/// store's product ID, purchase token, localized price, currency code, transaction ID and
	/// receipt for the server to verify.
	/// </summary>
	public void buyCoins(Product product, string purchaseToken) {
		Util.DebugLog("###GameManager.buyCoins() unityProductID: " + product.definition.id);
		EventFirer = GameObject.Find(product.definition.id);

		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("postaction", "buycredits");
		dict.Add("productid", product.definition.id);
		dict.Add("transactionid", purchaseToken);
		// decimal.ToString formats with the current culture, and the callback parses the echoed
		// value back with decimal.Parse.
		dict.Add("localprice", product.metadata.localizedPrice.ToString());
		dict.Add("currencycode", product.metadata.isoCurrencyCode);
		dict.Add("orderid", product.transactionID);
		dict.Add("receipt", product.receipt);
		ajax.Post(dict, buyCoinsCallback);
	}

	/// <summary>
	/// The reply is read twice: with SimpleJSON for the verified flag and the echoed purchase
	/// fields, and with JsonUtility for clubData and success. Club data changes only when verified
	/// is true.
	/// </summary>
	public void buyCoinsCallback(WWW response) {

		var N = SimpleJSON.JSON.Parse(response.text);
		bool verified = N["verified"].AsBool;
		if (verified) {
			int startCoins = gameData.clubData.credits;
			string json = response.text;
			gameData.clubData = JsonUtility.FromJson<GameData>(json).clubData;
			gameData.success = JsonUtility.FromJson<GameData>(json).success;

			int increment =  gameData.clubData.credits - startCoins;

			GameObject eventSource = GameObject.Find("CoinsBuySection");
			// Unlike the cash version, this feedback takes the new balance and the increment
			// rather than the start and end balances.
			UpdateCreditsBalanceFeedback(gameData.clubData.credits, increment, eventSource);

			// The node's ToString is trimmed of surrounding double quotes so that plain values
			// reach the log and the analytics transaction.
			string productIDNoQuotes = N["productid"].ToString().Trim(new char[] { '"' });
			string localPriceNoQuotes = N["localprice"].ToString().Trim(new char[] { '"' });
			string currencyCodeNoQuotes = N["currencycode"].ToString().Trim(new char[] { '"' });
			string receiptNoQuotes = N["receipt"].ToString().Trim(new char[] { '"' });

			Util.DebugLog("buyCoinsCallback() data: ");
			Util.DebugLog("productID: " + productIDNoQuotes);
			Util.DebugLog("localPrice: " + localPriceNoQuotes);
			Util.DebugLog("currencyCode: " + currencyCodeNoQuotes);
			Util.DebugLog("receipt present: " + !string.IsNullOrEmpty(receiptNoQuotes));

			// decimal.Parse throws on a non-numeric price, and by this point the balance feedback
			// has already run.
			decimal localPriceDec = decimal.Parse(localPriceNoQuotes);
			Analytics.Transaction(productIDNoQuotes, localPriceDec, currencyCodeNoQuotes, receiptNoQuotes, null);
		} else {
			// An unverified purchase only shows a toast. clubData and credits stay as they were.
			ShowToast("Purchase could not be verified.");
		}
	}

	public void giveRewardVideoCash() {
		Util.DebugLog("###GameManager.giveRewardVideoCash()");
		AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add("postaction", "rewardvideo");
		ajax.Post(dict, giveRewardVideoCashCallback);
	}

	/// <summary>
	/// success is stored even on failure, but clubData is kept unless success is positive and the
	/// reply carries club data. The gained cash goes into mpData.cashWon, shows as "+amount" in the
	/// result panel, and sets up particles under CashWonPanel that ShowCashFlying then positions at
	/// the ContinueButton. It uses the match scene's prefab controller, whereas the menu paths use
	/// MenuPrefabController.
	/// </summary>
	public void giveRewardVideoCashCallback(WWW response) {
		int startCash = gameData.clubData.cash;

		string json = response.text;
		GameData reply = JsonUtility.FromJson<GameData>(json);
		gameData.success = reply.success;
		if (gameData.success <= 0 || reply.clubData == null) {
			return;
		}
		gameData.clubData = reply.clubData;
		GameObject continueButton = GameObject.Find("ContinueButton");
		Transform resultCashWon = GameObject.Find("RewardPanel").transform.Find("CashWonPanel").transform;

		int increment =  gameData.clubData.cash - startCash;
		gameData.mpData.cashWon = increment;

		MatchPrefabController prefabs = GameObject.Find("SceneManager").GetComponent<MatchPrefabController>();
		GameObject cashFlying = Instantiate(prefabs.cashFlying, resultCashWon, false);

		ShowCashFlying(increment, cashFlying, continueButton);

		resultCashWon.Find("CashWonText").GetComponent<Text>().text = "+" + gameData.mpData.cashWon;

		Analytics.CustomEvent("RewardVideo", new Dictionary<string, object>(){
			{ "Amount", increment}
		});
	}

	public void ShowSlotPackWonAnimation() {
		StartCoroutine(ShowSlotPackWonAnimationRoutine());
	}

	/// <summary>
	/// After a 1.5 second delay it spawns the pack reward under ArenaImageTemplate. packLevelWon
	/// and packSlot are read after the wait, so they reflect gameData at that moment, and the
	/// animator uses the slot number to pick its target.
	/// </summary>
	private IEnumerator ShowSlotPackWonAnimationRoutine() {
		yield return new WaitForSeconds(1.5f);
		MenuPrefabController prefabs = GameObject.Find("SceneManager").GetComponent<MenuPrefabController>();
		GameObject packAnimObj = Instantiate(prefabs.packReward, GameObject.Find("ArenaImageTemplate").transform, false);

		packAnimObj.name = "packAnimObj";
		packAnimObj.transform.FindChild("PackImageAnimate").GetComponent<PackImageController>().LoadPackImage(gameData.mpData.packLevelWon);
		packAnimObj.transform.FindChild("PackImageAnimate").GetComponent<Animator>().SetInteger("SlotNumber", gameData.mpData.packSlot);
	}

	/// <summary>
	/// Zero or negative goal counts start no animation.
	/// </summary>
	public void ShowGoalPackAnimation(int numberGoals) {
		if (numberGoals > 0) {
			StartCoroutine(GoalPackAnimationRoutine(numberGoals));
		}
	}

	/// <summary>
	/// The goal count is clamped so progress never passes GOAL_PACK_GOALS_REQ. Example: a
	/// requirement of 5 with previous level 3 and 4 goals gives 2. The loop runs numberGoals + 1
	/// times and spawns a ball on all but the last pass. The first pass waits 0.8 s and later
	/// passes flash the border for 0.5 s plus 0.3 s, with progress set after each wait. For 2 goals
	/// that is prev+1 at 0.8 s, prev+2 at 1.6 s, and the loop ends at 2.4 s.
	/// </summary>
	private IEnumerator GoalPackAnimationRoutine(int numberGoals) {

		pauseGoalPackCountdown = true;

		List<GameObject> animObjs = new List<GameObject>();

		// When the pack is already full, the clamp gives 0: the toast reads "+0", the loop runs
		// once, and progress is left unchanged.
		if (previousGoalPackLevel + numberGoals > Constants.GOAL_PACK_GOALS_REQ) {
			numberGoals = Constants.GOAL_PACK_GOALS_REQ - previousGoalPackLevel;
		}

		Transform goalToast = GameObject.Find("ArenaImageTemplate").transform.Find("GoalTextToast");
		goalToast.GetComponent<Text>().text = "+" + numberGoals;
		goalToast.GetComponent<Toast>().ShowSelf();

		for (int i = 0; i <= numberGoals; i++) {
			if (i < numberGoals) {
				GameObject animObj = GoalPackAnimation();
				animObjs.Add(animObj);
			}
			if (i == 0) {
				yield return new WaitForSeconds(0.8f);
			} else {
				GameObject borderGlow = GameObject.Find("GoalPack").transform.Find("borderglow").gameObject;
				borderGlow.SetActive(true);

				//Yellow Glow Dur
				yield return new WaitForSeconds(0.5f);
				borderGlow.SetActive(false);
				yield return new WaitForSeconds(0.3f);
			}

			if (i < numberGoals && previousGoalPackLevel+i+1 <= Constants.GOAL_PACK_GOALS_REQ){
				setGoalPackProgress(previousGoalPackLevel+i+1);
			}
		}

		foreach (GameObject goalAnimObj in animObjs) {
			Destroy(goalAnimObj);
		}
		// The countdown resumes only after all balls are destroyed. An arena change waits a
		// further 0.5 s, then checks achievements and opens the arenas modal for the new level.
		pauseGoalPackCountdown = false;
		if (arenaJustChangedLevel) {
			yield return new WaitForSeconds(0.5f);
			CheckMatchDayAchievements();
			ModalController.Instance().ShowArenasModal(Util.GetArenaLevel(gameData.clubData.gamePoints));
		}
	}

	/// <summary>
	/// Thresholds are nested, so each call grants every tier up to the current value, not only the
	/// newly reached one. Example: 120 wins grants NovicePlayer and SupremePlayer. The win checks
	/// at 1, 25 and 500 grant nothing by themselves and only gate the deeper checks.
	/// </summary>
	private void CheckMatchDayAchievements() {
		int arenaNumber = Util.GetArenaLevel(gameData.clubData.gamePoints);
		if (arenaNumber >= 2) {
			AchievementAchieved(Achievement.type.Arena2);
			if (arenaNumber >= 4) {
				AchievementAchieved(Achievement.type.Arena4);
				if (arenaNumber >= 8) {
					AchievementAchieved(Achievement.type.Arena8);
				}
			}
		}
		if (gameData.clubData.wins >= 1) {
			if (gameData.clubData.wins >= 5) {
				AchievementAchieved(Achievement.type.NovicePlayer);
				if (gameData.clubData.wins >= 25) {
					if (gameData.clubData.wins >= 100) {
						AchievementAchieved(Achievement.type.SupremePlayer);
						if (gameData.clubData.wins >= 500) {
							if (gameData.clubData.wins >= 1000) {
								AchievementAchieved(Achievement.type.UltimatePlayer);
							}
						}
					}
				}
			}
		}
		if (gameData.clubData.winsThreeGoal >= 1) {
			AchievementAchieved(Achievement.type.ThreeGoalWin);
		}
		if (gameData.clubData.consecutiveWinsThreeGoal >= 5) {
			AchievementAchieved(Achievement.type.Attacker);
			if (gameData.clubData.consecutiveWinsThreeGoal >= 10) {
				AchievementAchieved(Achievement.type.SuperAttacker);
			}
		}
		if (gameData.clubData.cleanSheets >= 1) {
			AchievementAchieved(Achievement.type.CleanSheet);
		}
		if (gameData.clubData.consecutiveCleanSheets >= 5) {
			AchievementAchieved(Achievement.type.TightAtTheBack);
		}
		if (gameData.clubData.consecutiveWin >= 5) {
			AchievementAchieved(Achievement.type.WinningStreak);
			if (gameData.clubData.consecutiveWin >= 10) {
				AchievementAchieved(Achievement.type.Unbeatable);
				if (gameData.clubData.consecutiveWin >= 20) {
					AchievementAchieved(Achievement.type.Invincible);
				}
			}
		}
	}

	/// <summary>
	/// Spawns one flying ball under ArenaImageTemplate and returns it, so the goal pack coroutine
	/// can destroy it when the sequence ends.
	/// </summary>
	private GameObject GoalPackAnimation() {
		MenuPrefabController prefabs = GameObject.Find("SceneManager").GetComponent<MenuPrefabController>();
		GameObject ballFlyingObj = Instantiate(prefabs.ballFlying, GameObject.Find("ArenaImageTemplate").transform, false);

		Animator ballFlyingAnim = ballFlyingObj.transform.Find("Ball-Animation").GetComponent<Animator>();

		GameObject rootObject = GameObject.Find("ArenaImageTemplate");

		return ballFlyingObj;
	}

	/// <summary>
	/// EventFirer is replaced only when a source is given. The top bar count animates from
	/// startCash to the balance over 2 seconds, and the text is also set to the formatted final
	/// balance right away. Cash particles spawn under the top bar cash image, sized by the
	/// increment.
	/// </summary>
	public void UpdateCashBalanceFeedback(int startCash, int balance, GameObject eventSource = null) {
		if (eventSource != null) {
			EventFirer = eventSource;
		}

		PlayClip(mac.CashBuy);

		Util.updateIntTextAnimation(startCash, balance, 2f, GameObject.Find("TopBarCashText"));
		GameObject.Find("TopBarCashText").GetComponent<Text>().text = Util.NumberFormatter(balance);

		Transform cashImage = GameObject.Find("TopBar2(Clone)").transform.Find("TopBarLayer1").Find("TopBarCashImage").transform;
		int increment = balance - startCash;
		MenuPrefabController prefabs = GameObject.Find("SceneManager").GetComponent<MenuPrefabController>();
		GameObject cashFlying = Instantiate(prefabs.cashFlying, cashImage, false);

		ShowCashFlying(increment, cashFlying, eventSource);

		// Achievements
		if (balance >= 10000) {
			AchievementAchieved(Achievement.type.Saver);
			if (balance >= 50000) {
				AchievementAchieved(Achievement.type.SuperSaver);
				if (balance >= 100000) {
					AchievementAchieved(Achievement.type.Hoarder);
				}
			}
		}
		
		// A changed balance can make upgrades affordable or unaffordable, so the counters and
		// shimmers are recomputed.
		CheckForUpgradablePlayers(gameData.playerData);
	}

	/// <summary>
	/// Emission is set from the amount only below REWARDS_PARTICLES_LIMIT; larger amounts keep the
	/// prefab's own emission. The particles start at the source's CashTextToast child, which also
	/// shows "+amount". Failing that they start at the source itself, and with no source at the
	/// screen center computed with integer division.
	/// </summary>
	public void ShowCashFlying(int cashAmount, GameObject cashFlyingObject, GameObject sourceObject) {
		if (cashAmount < Constants.REWARDS_PARTICLES_LIMIT) {
			ParticleSystem ps = cashFlyingObject.GetComponent<ParticleSystem>();
			SetParticleEmission(ps, cashAmount);
		}

		if (sourceObject != null) {
			Transform CashTextToast = sourceObject.transform.Find("CashTextToast");
			if (CashTextToast) {
				CashTextToast.GetComponent<Text>().text = "+" + cashAmount;
				GameObject CashTextToastObj = CashTextToast.gameObject;
				CashTextToastObj.GetComponent<Toast>().ShowSelf();

				cashFlyingObject.transform.position = CashTextToastObj.transform.position;
			} else {
				cashFlyingObject.transform.position = sourceObject.transform.position;
			}
		} else {
			cashFlyingObject.transform.position = new Vector3(Screen.width/2, Screen.height/2, 0);
		}
	}
}
