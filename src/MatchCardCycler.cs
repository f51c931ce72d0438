/*
 * Keeps one ability card per player, keyed by shirt number, and shows only the selected player's
 * card. AddAbility stores the abilities and builds a hidden card: a single ability uses the first
 * prefab (name, level, icons, rarity colour), and any other count uses the second prefab with two
 * icons. SetInitialCard makes a card visible, and ShowCard swaps the visible card and sets
 * currentAbilities. Update ticks every registered ability each frame, and UpdateCardRechargeFill
 * sets the cooldown overlays from the players' recharge data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MatchCardCycler : MonoBehaviour
{
	public GameObject powerCardPrefab;

	public GameObject powerCardPrefabTwo;

	/// <summary>
	/// Both dictionaries share shirt-number keys; Dictionary.Add in AddAbility throws on a
	/// duplicate shirt.
	/// </summary>
	private Dictionary<int, GameObject> cardObjects = new Dictionary<int, GameObject>();

	private Dictionary<int, PlayerAbility[]> abilityObjects = new Dictionary<int, PlayerAbility[]>();

	/// <summary>
	/// This holds a shirt number, not a position, and starts at 0.
	/// </summary>
	private int currentDisplayedCardIndex;

	private PlayerAbility[] currentAbilities;

	private void Start()
	{
	}

	private void Update()
	{
		foreach (int key in abilityObjects.Keys)
		{
			for (int i = 0; i < abilityObjects[key].Length; i++)
			{
				abilityObjects[key][i].UpdateAbility();
			}
		}
	}

	/// <summary>
	/// The current id is set before ShowCard is called, so ShowCard returns false at once and
	/// currentAbilities stays unset until a later swap or UpdateCardRechargeFill loads it.
	/// </summary>
	public void SetInitialCard(int playerShirtID)
	{
		cardObjects[playerShirtID].SetActive(value: true);
		currentDisplayedCardIndex = playerShirtID;
		ShowCard(playerShirtID);
	}

	public void AddAbility(PlayerAbility[] newAbilities, int playerShirtID)
	{
		abilityObjects.Add(playerShirtID, newAbilities);
		cardObjects.Add(playerShirtID, GenerateNewPlayerCard(newAbilities));
	}

	private GameObject GenerateNewPlayerCard(PlayerAbility[] abilities)
	{
		AbilityState[] states = new AbilityState[abilities.Length];
		for (int i = 0; i < abilities.Length; i++)
		{
			states[i] = abilities[i].GetCurrentState();
		}
		GameObject card;
		// The two-ability branch reads only states[0] and states[1].
		if (states.Length == 1)
		{
			card = UnityEngine.Object.Instantiate(powerCardPrefab, base.transform, worldPositionStays: false);
			Transform backgroundPanel = card.transform.FindChild("BackgroundPanel");
			backgroundPanel.FindChild("NamePanel").FindChild("NameText").GetComponent<Text>()
				.text = states[0].name;
			// Fills the translated template's {1} placeholder with the ability level, so "Level
			// {1}" becomes "Level 3".
			string levelText = Translation.GetText("card-level-num");
			levelText = levelText.Replace("{1}", states[0].level.ToString());
			backgroundPanel.FindChild("LevelPanel").FindChild("LevelText").GetComponent<Text>()
				.text = levelText;
			PlayerAbilityImageController imageController = GameObject.Find("MenuGlobals").GetComponent<PlayerAbilityImageController>();
			imageController.LoadAbilityImage(states[0].abilityID, backgroundPanel.FindChild("AbilityIcon"));
			imageController.LoadAbilityImage(states[0].abilityID, card.transform.FindChild("CooldownGreyLayer1"));
			imageController.LoadAbilityImage(states[0].abilityID, card.transform.FindChild("CooldownGreyTimer1"));
			int rarity = states[0].rarity;
			Color rarityColor = Color.white;
			// Rarities 0 to 2 get a parsed colour; any other value leaves the background white.
			switch (rarity)
			{
			case 0:
				ColorUtility.TryParseHtmlString("#FFD62CFF", out rarityColor);
				break;
			case 1:
				ColorUtility.TryParseHtmlString("#00DFFFFF", out rarityColor);
				break;
			case 2:
				ColorUtility.TryParseHtmlString("#B100FFFF", out rarityColor);
				break;
			}
			backgroundPanel.GetComponent<Image>().color = rarityColor;
		}
		else
		{
			card = UnityEngine.Object.Instantiate(powerCardPrefabTwo, base.transform, worldPositionStays: false);
			Transform backgroundPanel = card.transform.FindChild("BackgroundPanel");
			string levelText = Translation.GetText("card-level-num");
			levelText = levelText.Replace("{1}", states[0].level.ToString());
			backgroundPanel.FindChild("LevelPanel").FindChild("LevelText").GetComponent<Text>()
				.text = levelText;
			PlayerAbilityImageController imageController = GameObject.Find("MenuGlobals").GetComponent<PlayerAbilityImageController>();
			imageController.LoadAbilityImage(states[0].abilityID, backgroundPanel.FindChild("AbilityIcon1"));
			imageController.LoadAbilityImage(states[0].abilityID, card.transform.FindChild("CooldownGreyLayer1"));
			imageController.LoadAbilityImage(states[0].abilityID, card.transform.FindChild("CooldownGreyTimer1"));
			imageController.LoadAbilityImage(states[1].abilityID, backgroundPanel.FindChild("AbilityIcon2"));
			imageController.LoadAbilityImage(states[1].abilityID, card.transform.FindChild("CooldownGreyLayer2"));
			imageController.LoadAbilityImage(states[1].abilityID, card.transform.FindChild("CooldownGreyTimer2"));
		}
		// Cards start hidden until SetInitialCard or ShowCard activates them.
		card.SetActive(value: false);
		return card;
	}

	public bool ShowCard(int playerShirtID)
	{
		// Returns true only on an actual swap; asking for the current id, or for either id when it
		// is not registered, returns false and changes nothing.
		if (playerShirtID == currentDisplayedCardIndex)
		{
			return false;
		}
		if (cardObjects.ContainsKey(playerShirtID) && cardObjects.ContainsKey(currentDisplayedCardIndex))
		{
			cardObjects[playerShirtID].SetActive(value: true);
			cardObjects[currentDisplayedCardIndex].SetActive(value: false);
			currentDisplayedCardIndex = playerShirtID;
			currentAbilities = abilityObjects[currentDisplayedCardIndex];
			return true;
		}
		return false;
	}

	private void UpdateCardAppearance()
	{
		// A zero recharge hides both overlays. Otherwise fill = (cost - recharge) / cost; for
		// example, cost 10 and recharge 4 give 0.6.
		for (int i = 0; i < currentAbilities.Length; i++)
		{
			if (!(currentAbilities[i] == null))
			{
				if (currentAbilities[i].GetCurrentPlayer().abilitiesRecharge[i] == 0f)
				{
					cardObjects[currentDisplayedCardIndex].transform.FindChild("CooldownGreyLayer" + (i + 1)).GetComponent<Image>().enabled = false;
					cardObjects[currentDisplayedCardIndex].transform.FindChild("CooldownGreyTimer" + (i + 1)).GetComponent<Image>().enabled = false;
					continue;
				}
				cardObjects[currentDisplayedCardIndex].transform.FindChild("CooldownGreyLayer" + (i + 1)).GetComponent<Image>().enabled = true;
				cardObjects[currentDisplayedCardIndex].transform.FindChild("CooldownGreyTimer" + (i + 1)).GetComponent<Image>().enabled = true;
				float fill = (currentAbilities[i].GetAbilityCost() - currentAbilities[i].GetCurrentPlayer().abilitiesRecharge[i]) / currentAbilities[i].GetAbilityCost();
				cardObjects[currentDisplayedCardIndex].transform.FindChild("CooldownGreyTimer" + (i + 1)).GetComponent<Image>().fillAmount = fill;
			}
		}
	}

	public void UpdateCardRechargeFill(int shirtID)
	{
		// Lazily loads the current player's abilities. This lookup is outside the try block, so an
		// unregistered current id throws to the caller.
		if (currentAbilities == null)
		{
			currentAbilities = abilityObjects[currentDisplayedCardIndex];
		}
		try
		{
			if (currentAbilities == null)
			{
				return;
			}
			for (int i = 0; i < currentAbilities.Length; i++)
			{
				if (!(currentAbilities[i] == null) && !(currentAbilities[i].GetCurrentPlayer() == null))
				{
					// Overlay j follows recharge slot j of the ability's player. Zero recharge
					// hides both overlays through CanvasGroup alpha; otherwise the timer fills to
					// percentage / 100, so 40 gives 0.4.
					for (int j = 0; j < currentAbilities[i].GetCurrentPlayer().abilitiesRecharge.Length; j++)
					{
						if (currentAbilities[i].GetCurrentPlayer().abilitiesRecharge[j] == 0f)
						{
							cardObjects[currentDisplayedCardIndex].transform.FindChild("CooldownGreyLayer" + (j + 1)).GetComponent<CanvasGroup>().alpha = 0f;
							cardObjects[currentDisplayedCardIndex].transform.FindChild("CooldownGreyTimer" + (j + 1)).GetComponent<CanvasGroup>().alpha = 0f;
							continue;
						}
						cardObjects[currentDisplayedCardIndex].transform.FindChild("CooldownGreyLayer" + (j + 1)).GetComponent<CanvasGroup>().alpha = 1f;
						cardObjects[currentDisplayedCardIndex].transform.FindChild("CooldownGreyTimer" + (j + 1)).GetComponent<CanvasGroup>().alpha = 1f;
						float fill = currentAbilities[i].GetCurrentPlayer().abilitiesPercentage[j] / 100f;
						cardObjects[currentDisplayedCardIndex].transform.FindChild("CooldownGreyTimer" + (j + 1)).GetComponent<Image>().fillAmount = fill;
					}
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Returns the array last set by ShowCard or UpdateCardRechargeFill, or null before either has
	/// set it.
	/// </summary>
	public PlayerAbility[] GetCurrentAbilities()
	{
		return currentAbilities;
	}
}
