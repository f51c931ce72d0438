/*
 * Handles one ability card slot in the match UI. Pointer-up sets or clears this card as the
 * ability selection on PitchCardController, first clearing any substitute selection so the two are
 * not both active. UpdateCooldownTimer greys the card out while the current power is below the
 * ability's cost. Select and deselect are shown through the Animator on the first child.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PowerCardElement : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

	public int slotIndex;
	public PlayerAbility ability;

	private PowerCardController controller;
	private PitchCardController pitchCardController;
	private bool available = true;

	// Use this for initialization
	void Start () {
		controller = transform.parent.GetComponent<PowerCardController>();
		pitchCardController = GameObject.Find ("PitchRaycastZone").GetComponent<PitchCardController> ();
	}

	public void OnPointerDown(PointerEventData eventData) {
		// Do nothing for now
	}

	public void OnPointerUp(PointerEventData eventData) {

		// The substitute selection is cleared first, with its card animated out, before the
		// ability selection changes.
		bool hasSubSet = pitchCardController.SubSet ();
		if (hasSubSet) {
			pitchCardController.GetSubSource ().transform.GetComponent<Animator> ().SetTrigger ("Deselect");
			pitchCardController.ClearSub ();
		}
		bool hasAbilitySet = pitchCardController.AbilitySet();
		if (hasAbilitySet) {
			// Tapping the selected ability again deselects it. Choosing a different one deselects
			// the previous card's first child and then selects this card.
			if (pitchCardController.SameAbilitySelected (ability)) {
				transform.GetChild (0).GetComponent<Animator> ().SetTrigger ("Deselect");
				pitchCardController.ClearAbility ();
			} else {
				pitchCardController.GetAbilitySource().transform.GetChild(0).GetComponent<Animator>().SetTrigger("Deselect");
				pitchCardController.ClearAbility ();
				transform.GetChild (0).GetComponent<Animator> ().SetTrigger ("Select");
				pitchCardController.SetAbility (ability, slotIndex, this);
			}
		} else {
			transform.GetChild (0).GetComponent<Animator> ().SetTrigger ("Select");
			pitchCardController.SetAbility (ability, slotIndex, this);
		}
	}

	/// <summary>
	/// The card counts as available when its cost is at most the current power. The "Available"
	/// trigger fires only on the change from unavailable, because the flag starts true. The grey
	/// timer fill is 1 - power/cost: a cost of 40 with power 10 gives 0.75. A cost of 0 always
	/// takes the available branch, so the division is never reached.
	/// </summary>
	public void UpdateCooldownTimer(float currentPower) {
		int playerPowerCost = ability.GetAbilityCost ();
		Transform cardSlot = transform.GetChild (0);
		if (!(playerPowerCost > currentPower)) { // available
			if (!available) {
				cardSlot.GetComponent<Animator> ().SetTrigger ("Available");
				available = true;
			}
			cardSlot.FindChild ("CooldownGreyTimer").GetComponent<Image> ().enabled = false;
			cardSlot.FindChild ("CooldownGreyLayer").GetComponent<Image> ().enabled = false;
		} else {
			available = false;
			cardSlot.FindChild("CooldownGreyTimer").GetComponent<Image>().enabled = true;
			cardSlot.FindChild("CooldownGreyLayer").GetComponent<Image>().enabled = true;
			cardSlot.FindChild("CooldownGreyTimer").GetComponent<Image>().fillAmount = 1f - (currentPower / playerPowerCost);
		}
	}
}
