/*
 * Fills a power card modal from the public powerCardDataID, level and levelProgress fields, which
 * must be set before FillPlayerModal runs. FillCardData writes the name, description, cost and
 * image, and it adds one boost row per power plus a duration row. AddProgressBar creates and
 * starts a progress bar. AddFooter adds an upgrade footer only when an upgrade is available. The
 * same availability check drives both the highlighted duration row and the footer, so the two
 * appear together.
 */
using UnityEngine;
using UnityEngine.UI;
using BRITEVEX.Player.PlayerFunctions;

public class PowerCardModal : MonoBehaviour {

	public int powerCardDataID;
	public int level;
	public int levelProgress;
	public GameObject progressBarPrefab;
	public GameObject powerInfoPrefab;
	public GameObject upgradePlayerFooter;
	public RuntimeAnimatorController greenBox;

	protected GameObject footer;

	public void FillPlayerModal(){
		FillCardData();
		AddProgressBar();
		AddFooter();

	}

	public void FillCardData(){

		transform.Find("CardTemplate-Name").GetComponent<Text>().text = Util.getPowerCardName(powerCardDataID);


		AddBoostInfo();

		transform.Find ("CardTemplate-BoostDescription").GetComponent<Text> ().text = Util.getPowerCardDescription(powerCardDataID);

		transform.Find("CardTemplate-PowerCostText").GetComponent<Text>().text = Util.getPowerCardCost(powerCardDataID).ToString();

		PowerCardImageController powerCardImageController = GameObject.Find ("MenuGlobals").GetComponent<PowerCardImageController> ();

		// Sprites are indexed by data ID minus one, so ID 1 uses powerCardImages[0]. The image
		// list comes from the controller on MenuGlobals.
		transform.Find ("CardTemplate-Image").GetComponent<Image> ().sprite = powerCardImageController.powerCardImages[powerCardDataID-1];
	}

	protected void AddProgressBar(){
		GameObject progressBarInstance;

		
		Transform progressbarContainer = transform.Find ("CardTemplate-ProgressBar").transform;
		
		progressBarInstance = Instantiate<GameObject>(progressBarPrefab);

		progressBarInstance.transform.SetParent(progressbarContainer,false);

		progressBarInstance.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);


		// Start and end are both levelProgress, over 2 seconds. The upgrade screen passes 0 as its
		// second value.
		int levelProgressTarget = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetLevelProgressTarget (level, Constants.POWERCARD_RATING);

		progressBarInstance.transform.FindChild ("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().fillProgressBar (level, Constants.POWERCARD_RATING, levelProgress);

		progressBarInstance.transform.FindChild ("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController> ().startProgressBarTransition (levelProgress, levelProgress, levelProgressTarget, 2.0f);


	}

	protected void AddBoostInfo(){
		GameObject powerInfoInstance;

		// powerCardPowers is indexed by powerCardDataID. A card with N powers fills the slots
		// CardTemplate-BoostInfo1 to BoostInfoN, so t+1 maps loop index 0 to the suffix 1.
		int[] powerTypes = PlayerFunctions.powerCardPowers [powerCardDataID].ToArray ();

		for (int t = 0; t < powerTypes.Length; t++) {

			powerInfoInstance = Instantiate<GameObject> (powerInfoPrefab);

			powerInfoInstance.GetComponentInChildren<Text>().text = Util.getPowerBoostInfo(powerTypes[t]);


			powerInfoInstance.transform.SetParent (transform.Find ("CardTemplate-BoostInfo"+(t+1)),false);
			
			powerInfoInstance.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			
		}


		//now put duration info in
		Transform container = transform.Find ("CardTemplate-BoostDuration");

		// Example: a duration of 10 at this level and 12 at the next gives "Duration: 10s +2s"
		// when an upgrade is available, and otherwise "Duration: 10s".
		float currDuration = Util.getPowerCardDuration (powerCardDataID, level);
		float addedSeconds = 0f;
		string durationText = "Duration: " + currDuration + "s";
		powerInfoInstance = Instantiate<GameObject> (powerInfoPrefab);

		powerInfoInstance.transform.SetParent (container, false);
		
		powerInfoInstance.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);

		if (BRITEVEX.Player.PlayerFunctions.PlayerFunctions.IsUpgradeAvailable (level, Constants.POWERCARD_RATING, levelProgress)) {
			// The greenBox animator is attached to the duration container only when an upgrade is
			// available, which marks the extra seconds.
			container.gameObject.AddComponent<Animator> ();
			container.gameObject.GetComponent<Animator> ().runtimeAnimatorController = greenBox;

			addedSeconds = Util.getPowerCardDuration(powerCardDataID, level + 1) - currDuration;
			durationText = durationText + " +" + addedSeconds + "s";

		}

			

		powerInfoInstance.GetComponentInChildren<Text>().text = durationText;




	}

	protected void AddFooter(){

		// Without an available upgrade, no footer is created, footer stays unset and
		// AddFooterButtonsOnClick is not called.
		if (BRITEVEX.Player.PlayerFunctions.PlayerFunctions.IsUpgradeAvailable (level, Constants.POWERCARD_RATING, levelProgress)==true) {
			Transform footerContainer = transform.Find ("CardTemplate-Footer").transform;
			//add the footer
			footer = (GameObject) Instantiate(upgradePlayerFooter, footerContainer, false);
			
			int upgradeReward = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetLevelUpgradeXPGained(level,Constants.POWERCARD_RATING);
			
			int upgradeCost = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetLevelUpgradeCost(level,Constants.POWERCARD_RATING);
			
			// The release button is hidden, which leaves the upgrade button as the footer's
			// action. Reward and cost both come from the level and the fixed rating.
			footer.transform.Find("ButtonPanel").Find("PlayerModal-ReleaseBtn").gameObject.SetActive(false);
			
			footer.transform.Find("UpgradeInfo").Find("PlayerModal-UpgradeReward").GetComponent<Text>().text = upgradeReward.ToString();
			
			footer.transform.Find("ButtonPanel").Find("PlayerModal-UpgradeBtn").Find("PlayerModal-UpgradeAmount").GetComponent<Text>().text = upgradeCost.ToString();
			
			AddFooterButtonsOnClick();
			
			footer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
		}
	}

	protected void AddFooterButtonsOnClick(){
		
		Transform btnUpgrade = footer.transform.Find("ButtonPanel").Find("PlayerModal-UpgradeBtn");
		
		// Skips wiring when the footer has no upgrade button. Listeners are cleared first, so they
		// do not stack on the button.
		if (btnUpgrade != null) {
			btnUpgrade.GetComponent<Button>().onClick.RemoveAllListeners();
			
			btnUpgrade.GetComponent<Button>().onClick.AddListener(
				() => {

					// The lambda reads the fields when it is clicked, so it uses whatever values
					// the modal holds at that time.
					BRITEVEX.Player.PlayerFunctions.PlayerFunctions.UpgradePowerCard(powerCardDataID, level, levelProgress);

				}
			);
		}
	}

}
