/*
 * Shows one of four reusable drop-down panels under a tapped power card and moves that panel back
 * to the squad screen when it is hidden. The four panels are created once, on the first
 * ShowHideDropDown call. They are parented to the object named SquadScreen and left inactive.
 * ShowHideDropDown toggles the panels: a tap on the card that is already open closes it, and a tap
 * on another card closes the old panel and opens one for the new card. ShowDropDown chooses the
 * panel, moves it under the card and rewires its buttons. HideDropDown deactivates the panel and
 * returns it to SquadScreen. showDropDownOpts and dropDownOpts carry the shared state between
 * these calls.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BRITEVEX.Player.PlayerFunctions;

public class PowerCardDropDownController : MonoBehaviour {

	public GameObject dropDownSquadInfoPrefab;
	public GameObject dropDownSquadUpgradePrefab;
	public GameObject dropDownTacticsInfoPrefab;
	public GameObject dropDownTacticsUpgradePrefab;
	public GameObject overlay;

	private GameObject dropDownSquadInfo;
	private GameObject dropDownSquadUpgrade;
	private GameObject dropDownTacticsInfo;
	private GameObject dropDownTacticsUpgrade;
	private GameObject dropDownOpts;

	private bool runOnceOnly;
	private GameObject parentContainer;
	private int lastPowerCardDataID;
	private PowerCardType cardType;
	private bool showDropDownOpts;
	private GameObject powerCardSelected;
	

	/// <summary>
	/// Needs an object named SquadScreen in the scene. Each panel keeps its local layout when
	/// parented (SetParent with false) and then sits at (0,0) under its anchor, inactive.
	/// </summary>
	public void createInstances(){
		
		parentContainer = GameObject.Find("SquadScreen");
		
		//instantiate dropdowns
		dropDownSquadInfo = Instantiate<GameObject>(dropDownSquadInfoPrefab);
		dropDownSquadInfo.transform.SetParent(parentContainer.transform,false);
		dropDownSquadInfo.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0, 0);
		dropDownSquadInfo.SetActive (false);

		dropDownSquadUpgrade = Instantiate<GameObject>(dropDownSquadUpgradePrefab);
		dropDownSquadUpgrade.transform.SetParent(parentContainer.transform,false);
		dropDownSquadUpgrade.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0, 0);
		dropDownSquadUpgrade.SetActive(false);

		dropDownTacticsInfo = Instantiate<GameObject>(dropDownTacticsInfoPrefab);
		dropDownTacticsInfo.transform.SetParent(parentContainer.transform,false);
		dropDownTacticsInfo.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0, 0);
		dropDownTacticsInfo.SetActive (false);

		dropDownTacticsUpgrade = Instantiate<GameObject>(dropDownTacticsUpgradePrefab);
		dropDownTacticsUpgrade.transform.SetParent(parentContainer.transform,false);
		dropDownTacticsUpgrade.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2(0, 0);
		dropDownTacticsUpgrade.SetActive (false);
	}

	public GameObject ShowHideDropDown(GameObject powercard){

		// Guards createInstances, so every later tap reuses the same four panels instead of
		// instantiating new ones.
		if (!runOnceOnly) {
			createInstances ();
			runOnceOnly = true;
		}

		int powerCardDataID = powercard.GetComponent<PowerCard>().powerCardDataID;


		// Example: with card 7 open, another tap on card 7 only hides its panel, while a tap on
		// card 9 hides card 7's panel and shows card 9's. lastPowerCardDataID is compared before
		// it is overwritten below.
		if (showDropDownOpts == true) {
			HideDropDown();
			if (powerCardDataID != lastPowerCardDataID) {
				ShowDropDown (powercard);
			}
		} else {

			ShowDropDown(powercard);
		}

		lastPowerCardDataID = powerCardDataID;

		return dropDownOpts;

	}

	private void ShowDropDown(GameObject powercard){

		powerCardSelected = powercard;

		cardType = powerCardSelected.GetComponent<PowerCard>().cardType;

		//set which dropdown to pick
		int level = powerCardSelected.GetComponent<PowerCard>().level;
		int levelProgress = powerCardSelected.GetComponent<PowerCard>().levelProgress;
		// The modal and upgrade screen pass the same fixed rating in their level calls, so all
		// three screens agree on whether an upgrade is available.

		//check if upgrade is available
		if (BRITEVEX.Player.PlayerFunctions.PlayerFunctions.IsUpgradeAvailable (level, Constants.POWERCARD_RATING, levelProgress)) {
			// Any card type other than SquadPowerCard uses one of the tactics panels.
			if (cardType == PowerCardType.SquadPowerCard) {
				dropDownOpts = dropDownSquadUpgrade;
			} else {
				dropDownOpts = dropDownTacticsUpgrade;
			}
		} else {
			if (cardType == PowerCardType.SquadPowerCard) {
				dropDownOpts = dropDownSquadInfo;
			} else {
				dropDownOpts = dropDownTacticsInfo;
			}
		}

		RectTransform powerCardRect = (RectTransform)powercard.transform;
		RectTransform dropDownRect = (RectTransform)dropDownOpts.transform;

		// Parented under the card, the panel moves with it. It is placed 50 units below the card's
		// anchor and made as wide as the card, and it keeps its own height.
		dropDownOpts.transform.SetParent(powercard.transform,false);

		dropDownRect.anchoredPosition = new Vector2 (0, -50);
		dropDownRect.sizeDelta = new Vector2 (powerCardRect.rect.width , dropDownRect.rect.height);

		showDropDownOpts = true;

		dropDownOpts.SetActive(true);

		// The same panel serves different cards, so its button handlers are rebuilt on every show.
		SetupDropDownOnClick (dropDownOpts);
	}

	/// <summary>
	/// Does nothing when no panel is shown. Otherwise it moves the panel back under SquadScreen at
	/// (0,0), so the panel no longer sits under the card.
	/// </summary>
	public void HideDropDown(){
		//need to reset parent
		if (showDropDownOpts == true) {
			dropDownOpts.SetActive (false);

			dropDownOpts.transform.SetParent (parentContainer.transform, false);
			dropDownOpts.transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
			
			showDropDownOpts = false;
		}
	}

	private void SetupDropDownOnClick(GameObject dropDownOpts){

		// Either button may be absent from a given panel; when Find returns null, that button is
		// skipped. RemoveAllListeners runs first, so handlers from earlier shows do not stack.
		if (dropDownOpts.transform.Find ("CardTemplateInfoButton")) {

			dropDownOpts.transform.Find ("CardTemplateInfoButton").GetComponent<Button>().onClick.RemoveAllListeners();
			
			dropDownOpts.transform.Find ("CardTemplateInfoButton").GetComponent<Button>().onClick.AddListener(
				() => {

					//get level and level progress for card
					int level = powerCardSelected.GetComponent<PowerCard>().level;
					int levelProgress = powerCardSelected.GetComponent<PowerCard>().levelProgress;

					// Level values are read from the selected card when clicked. The ID comes from
					// lastPowerCardDataID, which ShowHideDropDown set to this card right after
					// showing it.
					ModalController.Instance().showPowerCardModal(lastPowerCardDataID, level, levelProgress);

					HideDropDown();
				}
			);
		
		}

		if (dropDownOpts.transform.Find ("CardTemplateUseButton")) {
			dropDownOpts.transform.Find ("CardTemplateUseButton").GetComponent<Button>().onClick.RemoveAllListeners();
			
			dropDownOpts.transform.Find ("CardTemplateUseButton").GetComponent<Button>().onClick.AddListener(
				() => {
					
					HideDropDown();

					// Sets SquadScreen's world y position to 0 and keeps its x and z.
					Vector3 pos = GameObject.Find("SquadScreen").GetComponent<RectTransform>().position;
					GameObject.Find("SquadScreen").GetComponent<RectTransform>().position = new Vector3(pos.x, 0, pos.z);

				}
				);
		}

	}
	
}
