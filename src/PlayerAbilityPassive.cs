/*
 * Shows a passive ability's name and icon. SetAbility stores the ability and its player UI
 * element, then writes the name from a fresh GetCurrentState snapshot into PassiveText. It also
 * loads the icon into PassiveImage through the PlayerAbilityImageController on "MenuGlobals".
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerAbilityPassive : MonoBehaviour {

	private PlayerAbility currentPassive;
	private PlayerUIElement associatedPlayer;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetAbility(PlayerAbility passive, PlayerUIElement playerUIElement)
	{
		currentPassive = passive;
		associatedPlayer = playerUIElement;

		UpdateAbilityAppearance();
	}

	private void UpdateAbilityAppearance()
	{
		PlayerAbilityImageController abilityImageController = GameObject.Find("MenuGlobals").GetComponent<PlayerAbilityImageController>();

		transform.FindChild("PassiveText").GetComponent<Text>().text = currentPassive.GetCurrentState().name;
		abilityImageController.LoadAbilityImage(currentPassive.GetCurrentState().abilityID, transform.FindChild("PassiveImage"));
	}
}
