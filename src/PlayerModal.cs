/*
 * Fills a player card modal from the inherited PlayerData: FillPlayerModal sets the header and
 * info bar, adds a progress bar, builds the attributes panel and ability rows, then adds a footer
 * chosen by the modal type. The attributes panel and the squad footer both call
 * PlayerFunctions.IsUpgradeAvailable. When an upgrade is available, the panel previews upgraded
 * attribute values and the footer shows the upgrade button. AddSquadFooter stores the new footer
 * in a field that AddFooterButtonsOnClick reads to wire the release, upgrade and disabled-upgrade
 * buttons, so the footer must exist before the buttons are wired.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using BRITEVEX.Player.PlayerFunctions;
using BRITEVEX.Player.PlayerAttributeFunctions;

public class PlayerModal : Player {

	/// <summary>
	/// Prefabs cloned under the card: one of the two attribute layouts, depending on whether the
	/// player is a goalkeeper; one abilityPrefab per ability; and the upgrade footer for squad
	/// players.
	/// </summary>
	public GameObject 				goalkeeperAttributes,	outfieldAttributes,	abilityPrefab,	upgradePlayerFooter;
	/// <summary>
	/// Handed to drawAttributesUpgrade when an upgrade preview is drawn.
	/// </summary>
	public RuntimeAnimatorController greenBox;
	/// <summary>
	/// Set by AddSquadFooter and read by AddFooterButtonsOnClick; it stays null until a squad
	/// footer has been added.
	/// </summary>
	protected GameObject			footer;
	/// <summary>
	/// Holds a translated string while its placeholder is replaced; the disabled-upgrade click
	/// handler also writes it.
	/// </summary>
	private string					transStr;
	private static Dictionary<string, int> ve;

	/// <summary>
	/// Only SquadPlayer and ShopPlayer choose a footer; any other type leaves the footer area
	/// empty.
	/// </summary>
	public void FillPlayerModal (PlayerModalType type) {
		FillCardData();
		AddPlayerProgressBar();
		AddAttributesPanel();
		AddPlayerAbilities();
		
		if(type == PlayerModalType.SquadPlayer) 		{ AddSquadFooter(); } 
		else if(type == PlayerModalType.ShopPlayer)		{ AddShopFooter(); }
	}

	public void FillCardData () {

		var clr	= PlayerFunctions.GetPlayerCardColour(PlayerData.rating);
		var bgd	= "43830F";

		// The background matches the card colour for the three listed values; any other colour
		// falls back to the first value as the background.
		switch(clr) 
		{
			case "43830F": 	bgd = "43830F"; break;
			case "0683dd": 	bgd = "0683dd"; break;
			case "740092": 	bgd = "740092"; break;
			default: 		bgd = "43830F"; break;
		}

		var colour		= Util.HexToColour(clr);
		var background	= Util.HexToColour(bgd);
		Transform header	= transform.Find("CardTemplate-Header");
		Transform infoBar	= transform.Find("CardTemplate-InfoBar");

		transform.Find("CardTemplate-Background").GetComponent<Outline>().effectColor	= colour;
		transform.Find("CardTemplate-Background").GetComponent<Image>().color			= background;
		infoBar.GetComponent<Image>().color												= colour;

		header.Find("PanelColor").				GetComponent<Image>().color	= colour;
		// GameManager is looked up by object name on every fill, so the scene needs an object with
		// that exact name.
		header.Find("CardTemplate-Name").		GetComponent<Text>().text	= GameObject.Find("GameManager").GetComponent<GameManager>().getPlayerName(PlayerData.playerDataID, string.Empty);
		header.Find("CardTemplate-Type").		GetComponent<Text>().text	= PlayerFunctions.GetPlayerCardName(PlayerData.rating);
		header.Find("CardTemplate-Type").		GetComponent<Outline>().effectColor = Util.HexToColour(clr);

		GameObject.Find("MenuGlobals").GetComponent<CountryFlagImageController>().LoadFlagImage(PlayerData.countryDataID, header.Find("CardTemplate-Country"));

		GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
		gm.getPlayerImage( PlayerData.playerDataID, gameObject.transform.Find("CardTemplate-Image").gameObject, true, true );
		infoBar.Find("CardTemplate-PositionOutter").Find("CardTemplate-Position").	GetComponent<Text>().text	= PlayerData.positionString;

		// A positionDescription of 0 means no description was stored, so one is derived from
		// positionID instead.
		if(PlayerData.positionDescription == 0) {
			var description = PlayerAttributes.Instance().getPlayerDescriptionFromPosition(PlayerData.positionID);
			infoBar.Find("CardTemplate-PositionOutter").Find("CardTemplate-PlayStyle").	GetComponent<Text>().text	= PlayerFunctions.GetPlayerDescriptionName(description);
		} else {
			infoBar.Find("CardTemplate-PositionOutter").Find("CardTemplate-PlayStyle").	GetComponent<Text>().text	= PlayerFunctions.GetPlayerDescriptionName(PlayerData.positionDescription);
		}

		infoBar.Find("CardTemplate-AgeOutter").Find("Text").							GetComponent<Text>().text	= Translation.GetText("player-age");		
		infoBar.Find("CardTemplate-AgeOutter").Find("CardTemplate-Age").			GetComponent<Text>().text	= PlayerData.age.ToString();

		// The translated template carries a {1} placeholder that becomes the player's level.
		transStr = Translation.GetText("card-level-num"); transStr = transStr.Replace("{1}",PlayerData.level.ToString());
		infoBar.Find("CardTemplate-LevelOutter").Find("CardTemplate-Level").		GetComponent<Text>().text	= transStr;
	}

	protected void AddPlayerAbilities () {
		Transform abilityPanel	= transform.Find("CardTemplate-Abilities");
		Transform abilityText	= abilityPanel.Find("Cost");

		abilityText.Find("Text").GetComponent<Text>().text						= Translation.GetText("special-abilities");
		abilityText.Find("PowerBarRecharge").GetComponent<Text>().text	= Translation.GetText("recharge-time");
		abilityText.Find("Time").GetComponent<Text>().text						= PlayerFunctions.GetAbilityRechargeTime(PlayerData.rating).ToString("F0") + Translation.GetText("string-time-sec");

		// The ability count comes from the card type, which depends on rating, and the loop below
		// reads PlayerData.abilities[0..count-1], so that array needs at least that many entries.
		int totalAbilities = PlayerFunctions.GetNumberOfPlayerAbilities(PlayerFunctions.GetPlayerCardType(PlayerData.rating));

		// With a single ability, the panel is moved to a fixed y of -195.6 and its height is set
		// to 118.8, so it fits one row.
		if(totalAbilities == 1)
		{
			Vector2 pos = abilityPanel.GetComponent<RectTransform>().anchoredPosition;
			abilityPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, -195.6f);

			Vector2 size = abilityPanel.GetComponent<RectTransform>().sizeDelta;
			abilityPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, 118.8f); 
		}

		for(int i = 0; i < totalAbilities; i++) {
			// Passing false for worldPositionStays keeps the prefab's local layout under the
			// panel; anchoredPosition is then reset to the panel's anchor.
			GameObject ability = (GameObject) Instantiate(abilityPrefab, abilityPanel, false);
			ability.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);
			ability.GetComponent<PlayerAbilityController>().fillAbility(PlayerData.playerDataID, PlayerData.abilities[i], PlayerData.level, PlayerData.levelProgress, PlayerData.rating, PlayerData.positionID);
		}
	}

	protected void AddAttributesPanel () {

		GameObject	attributes;
		Transform	panel 		= transform.Find("CardTemplate-Attributes").transform;
		// This is the same check AddSquadFooter uses, so the preview here and the upgrade button
		// there appear together.
		bool		available	= PlayerFunctions.IsUpgradeAvailable(PlayerData.level, PlayerData.rating, PlayerData.levelProgress);
		// A positionID of 1 picks the goalkeeper prefab and the goalkeeper layout in both draw
		// calls.
		bool		goalkeeper	= (PlayerData.positionID == 1);

		if(goalkeeper) {
			attributes = (GameObject) Instantiate(goalkeeperAttributes, panel, false);
		} else {
			attributes = (GameObject) Instantiate(outfieldAttributes, panel, false);
		}

		attributes.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);

		int[]	currentAttributes 	= PlayerAttributes.Instance().getGroupedPlayerAttributes(PlayerData);
		PlayerAttributeFunctions.drawAttributes(goalkeeper, currentAttributes, attributes);
		
		if(available) {
			int[] upgradedAttributes;
			// The +2 is applied to the Clone result, not to PlayerData. Both are passed in to get
			// the previewed values; for example, a levelRating of 10 is previewed as 12.
			PlayerData upgradedData = (PlayerData) PlayerData.Clone();
			upgradedData.levelRating += 2;
			upgradedAttributes = PlayerAttributes.Instance().getGroupedPlayerAttributes(PlayerData, upgradedData);

			PlayerAttributeFunctions.drawAttributesUpgrade(goalkeeper, currentAttributes, upgradedAttributes, attributes, greenBox);
		}

		int counter	= 0;
		// Rows alternate colours: counter++ yields 0 for the first child, which takes the first
		// colour, 1 for the second child, and so on.
		foreach(Transform child in attributes.transform) {
			child.GetComponent<Image>().color = (counter++%2==0 ? Util.HexToColour("66666666") : Util.HexToColour("FFFFFF33"));

			// Only rows that contain an Animator can shine, and only when an upgrade is available.
			if(available && child.GetComponentInChildren<Animator>()) {
				child.GetComponentInChildren<Animator>().SetTrigger("startShine");
			}
		}
	}

	protected void AddSquadFooter () {
		Transform panel	= transform.Find("CardTemplate-Footer").transform;
		footer			= (GameObject) Instantiate(upgradePlayerFooter, panel, false);
		// Both values are read before the branch; the cost is shown on whichever upgrade button
		// stays visible, and the XP gain only in the available case.
		int xpGain		= PlayerFunctions.GetLevelUpgradeXPGained (PlayerData.level, PlayerData.rating);
		int upgradeCost	= PlayerFunctions.GetLevelUpgradeCost     (PlayerData.level, PlayerData.rating);

		if(PlayerFunctions.IsUpgradeAvailable(PlayerData.level, PlayerData.rating, PlayerData.levelProgress)) {
			footer.transform.Find("UpgradeInfo").Find("Text").									GetComponent<Text>().text	= Translation.GetText("upgrade-gives");
			footer.transform.Find("UpgradeInfo").Find("PlayerModal-UpgradeReward").				GetComponent<Text>().text	= xpGain.ToString();
			footer.transform.Find("ButtonPanel").Find("PlayerModal-UpgradeBtn").Find("Text").	GetComponent<Text>().text	= Translation.GetText("string-upgrade");
			footer.transform.Find("ButtonPanel").Find("PlayerModal-UpgradeBtn").Find("PlayerModal-UpgradeAmount").GetComponent<Text>().text  = upgradeCost.ToString();
			
			// When an upgrade is available, the greyed button is hidden, so only the active
			// upgrade button shows.
			footer.transform.Find("ButtonPanel").Find("PlayerModal-DisabledUpgradeBtn")							.gameObject.SetActive(false);
			
			// In tutorial mode, a pointer hand is shown on the modal itself, not inside the
			// footer.
			if(GameManager.Instance().tutorialMode) {
				transform.Find("TutorialHand-Upgrade").gameObject.SetActive(true);
			}
		} else {
			// Without an upgrade, the reward text and the active button are hidden, and the greyed
			// button is used instead.
			footer.transform.Find("UpgradeInfo")												.gameObject.SetActive(false);
			footer.transform.Find("ButtonPanel").Find("PlayerModal-UpgradeBtn")					.gameObject.SetActive(false);

			// At level 5 the greyed button is hidden as well; below level 5 it shows the cost.
			if(PlayerData.level == 5)
				footer.transform.Find("ButtonPanel").Find("PlayerModal-DisabledUpgradeBtn")		.gameObject.SetActive(false);
			else
			{
				footer.transform.Find("ButtonPanel").Find("PlayerModal-DisabledUpgradeBtn").Find("Text").	GetComponent<Text>().text	= Translation.GetText("string-upgrade");
				footer.transform.Find("ButtonPanel").Find("PlayerModal-DisabledUpgradeBtn").Find("PlayerModal-UpgradeAmount").   GetComponent<Text>().text = upgradeCost.ToString();
			}
		}

		// Needs the footer field assigned above, because every button lookup goes through it.
		AddFooterButtonsOnClick();
		footer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);
	}

	protected void AddFooterButtonsOnClick () {
		// Find returns null when a child is missing, which is why each button is null-checked
		// before it is wired.
		var release		= footer.transform.Find("ButtonPanel").Find("PlayerModal-ReleaseBtn");
		var upgrade		= footer.transform.Find("ButtonPanel").Find("PlayerModal-UpgradeBtn");
		var greyed		= footer.transform.Find("ButtonPanel").Find("PlayerModal-DisabledUpgradeBtn");

		if(release != null) {
			// Release is offered only above 18 players: a club of 19 gets the button, while one of
			// 18 has it hidden.
			if(GameManager.Instance().gameData.clubData.numPlayers > 18) { 
				// Script-added listeners are cleared first, so a repeated fill does not make one
				// click run the handler twice.
				release.GetComponent<Button>().onClick.RemoveAllListeners();
				release.GetComponent<Button>().onClick.AddListener (delegate {
					// The lambda captures this, so PlayerData is read when the button is clicked,
					// not when the listener is added.
					PlayerFunctions.ReleasePlayer(this.PlayerData);
				});
			} else {
				release.gameObject.SetActive(false);
			}
		}

		if(upgrade != null) {
			upgrade.GetComponent<Button>().onClick.RemoveAllListeners();
			upgrade.GetComponent<Button>().onClick.AddListener (delegate {
				PlayerFunctions.UpgradePlayer(this.PlayerData);
			});
		}

		if(greyed != null) {
			greyed.GetComponent<Button>().onClick.RemoveAllListeners();
			greyed.GetComponent<Button>().onClick.AddListener (delegate {
				// A click at level 5 explains the maximum level has been reached; below level 5,
				// it shows the XP target needed to unlock an upgrade.
				if(this.PlayerData.level == 5) {
					GameManager.Instance().ShowToast(Translation.GetText("upgrade-maxlevel"));
				} else {
					// The target depends on the current level and rating, and it replaces the {1}
					// placeholder of the low-XP message.
					var targetXP	= PlayerFunctions.GetLevelProgressTarget(this.PlayerData.level, this.PlayerData.rating);
					transStr		= Translation.GetText("upgrade-lowxp");
					transStr		= transStr.Replace("{1}",targetXP.ToString());
					GameManager.Instance().ShowToast(transStr);
				}
			});
		}
	}

	protected void AddShopFooter () {}
}
