/*
 * Shows an options drop-down for a tapped card on the squad screen. The first ShowHideDropDown
 * call instantiates four drop-downs (squad or tactics, each as info or upgrade) and a
 * click-catching overlay. Showing one reparents it under the tapped card. Hiding moves it back
 * under SquadScreen and hides the overlay. Tapping the same card again closes the drop-down, while
 * tapping another card moves it there. The button listeners read the playerData and lastPlayerID
 * fields when clicked.
 */
using BRITEVEX.Player.PlayerFunctions;
using UnityEngine;
using UnityEngine.UI;

public class PlayerDropDownController : MonoBehaviour {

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
	private GameObject dropDownOptsOverlay;
	/// <summary>
	/// Guards createInstances so the lazy creation runs only once.
	/// </summary>
	private bool runOnceOnly;
	private GameObject parentContainer;
	private Transform overlayContainer;
	/// <summary>
	/// The playerDataID of the most recently tapped card; the Use button also passes it to
	/// tacticsSwapPlayer.
	/// </summary>
	private int lastPlayerID;
	private PlayerData playerData;
	private PlayerCardType cardType;

	private bool showDropDownOpts;

	public void createInstances()
	{
		parentContainer = GameObject.Find ("SquadScreen");
		dropDownSquadInfo = (GameObject)Instantiate (dropDownSquadInfoPrefab, parentContainer.transform, false);
		dropDownSquadInfo.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0f, 0f);
		dropDownSquadInfo.SetActive (false);

		dropDownSquadUpgrade = (GameObject)Instantiate (dropDownSquadUpgradePrefab, parentContainer.transform, false);
		dropDownSquadUpgrade.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0f, 0f);
		dropDownSquadUpgrade.SetActive (false);

		dropDownTacticsInfo = (GameObject)Instantiate (dropDownTacticsInfoPrefab, parentContainer.transform, false);
		dropDownTacticsInfo.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0f, 0f);
		dropDownTacticsInfo.SetActive (false);

		dropDownTacticsUpgrade = (GameObject)Instantiate (dropDownTacticsUpgradePrefab, parentContainer.transform, false);
		dropDownTacticsUpgrade.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0f, 0f);
		dropDownTacticsUpgrade.SetActive (false);

		// The overlay is parented inside the scroll content, so it scrolls with the cards.
		overlayContainer = parentContainer.transform.Find ("ScrollView").Find ("Viewport").Find ("Content");
		dropDownOptsOverlay = (GameObject)Instantiate(overlay, overlayContainer, false);
		dropDownOptsOverlay.GetComponent<RectTransform>().anchoredPosition = new Vector2 (0f, 0f);
		dropDownOptsOverlay.GetComponent<Button>().onClick.AddListener(HideDropDown);
		dropDownOptsOverlay.SetActive (false);
	}

	/// <summary>
	/// Example: tap card A and its drop-down shows; tap A again and it only hides; tap card B and
	/// it hides under A and reopens under B. The drop-down last chosen is returned even when this
	/// call closed it.
	/// </summary>
	public GameObject ShowHideDropDown(GameObject player) {
		if (!runOnceOnly) {
			createInstances();
			runOnceOnly = true;
		}
		int thisPlayerID = player.GetComponent<PlayerCard>().PlayerData.playerDataID;

		if (showDropDownOpts) {
			HideDropDown ();
			if (thisPlayerID == lastPlayerID) {
				// Don't need to show the same drop down twice so don't call anything
			} else {
				ShowDropDown (player);
			}
		} else {
			ShowDropDown (player);
		}
		// Recorded after the comparison so that the next call compares against this card.
		lastPlayerID = thisPlayerID;
		return dropDownOpts;
	}

	private void ShowDropDown(GameObject player) {
		if (dropDownOptsOverlay != null) {
			dropDownOptsOverlay.SetActive (true);
		}
		cardType = player.GetComponent<PlayerCard> ().cardType;
		playerData = player.GetComponent<PlayerCard> ().PlayerData;
		// The upgrade variant is used when an upgrade is available, and the info button's label
		// switches between "upgrade" and "info" to match.
		if (PlayerFunctions.IsUpgradeAvailable(playerData.level, playerData.rating, playerData.levelProgress)) {
			if (cardType == PlayerCardType.SquadPlayer) {
				dropDownOpts = dropDownSquadUpgrade;
			} else {
				dropDownOpts = dropDownTacticsUpgrade;
			}
			dropDownOpts.transform.Find ("CardTemplateInfoButton").GetComponentInChildren<Text> ().text = Translation.GetText("string-upgrade");
		} else {
			if (cardType == PlayerCardType.SquadPlayer) {
				dropDownOpts = dropDownSquadInfo;
			} else {
				dropDownOpts = dropDownTacticsInfo;
			}
			dropDownOpts.transform.Find ("CardTemplateInfoButton").GetComponentInChildren<Text> ().text = Translation.GetText("string-info");
		}
		dropDownOpts.transform.Find ("CardTemplateUseButton").GetComponentInChildren<Text> ().text = Translation.GetText("string-use");		

		RectTransform playerRefPos = (RectTransform)player.transform;
		RectTransform dropDownRefPos = (RectTransform)dropDownOpts.transform;
		// worldPositionStays is false, so the anchored position is read in the card's space: 6
		// units below its anchor and as wide as the card.
		dropDownOpts.transform.SetParent (playerRefPos, false);
		dropDownRefPos.anchoredPosition = new Vector2 (0f, -6f);
		dropDownRefPos.sizeDelta = new Vector2 (playerRefPos.rect.width, dropDownRefPos.rect.height);
		showDropDownOpts = true;
		dropDownOpts.SetActive (true);
		SetupDropDownOnClick(dropDownOpts);
	}

	public void HideDropDown() {
		if (dropDownOptsOverlay != null) {
			dropDownOptsOverlay.SetActive (false);
		}
		// Guarded because dropDownOpts is null until the first show, while the overlay can still
		// call this method.
		if (showDropDownOpts) {
			dropDownOpts.SetActive (false);
			dropDownOpts.transform.SetParent (parentContainer.transform, false);
			dropDownOpts.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0f, 0f);
			showDropDownOpts = false;
		}
	}

	private void SetupDropDownOnClick(GameObject dropDownOpts) {
		if (dropDownOpts.transform.Find("CardTemplateInfoButton")) {
			// Clearing listeners first keeps repeated shows from stacking handlers on the shared
			// button.
			dropDownOpts.transform.Find("CardTemplateInfoButton").GetComponent<Button>().onClick.RemoveAllListeners();
			dropDownOpts.transform.Find("CardTemplateInfoButton").GetComponent<Button>().onClick.AddListener (() => {
				// Always opens the modal with the SquadPlayer type, for tactics cards too.
				ModalController.Instance().showPlayerModal(playerData, PlayerModalType.SquadPlayer);
				HideDropDown ();
			});
		}
		if (dropDownOpts.transform.Find("CardTemplateUseButton")) {
			dropDownOpts.transform.Find("CardTemplateUseButton").GetComponent<Button>().onClick.RemoveAllListeners();
			dropDownOpts.transform.Find("CardTemplateUseButton").GetComponent<Button>().onClick.AddListener (() => {
				// Swaps the player in through the Tactics component on GameManager, then closes
				// the drop-down and resets the screen scroller.
				GameObject.Find("GameManager").GetComponent<Tactics>().tacticsSwapPlayer(playerData, lastPlayerID);
				HideDropDown ();
				ScreenController scroller = GameObject.Find ("ScreenScroller").transform.GetComponent<ScreenController> ();
				scroller.ResetScreenPositons();
			});
		}
	}
}
