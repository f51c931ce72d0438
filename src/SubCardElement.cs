/*
 * Handles a substitute card. Pointer-up sets or clears this card's shirt ID as the substitute
 * selection on PitchCardController, first clearing any ability selection. Update eases the fitness
 * bar toward the value last given to UpdateFitnessBar.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SubCardElement : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

	public int playerShirtID;

	private PitchCardController pitchCardController;
	private Image fitnessBar;
	private float currentFitness;
	private float fitnessVelocity;
	/// <summary>
	/// currentFitness starts at 0 and the target at 1, so the bar fills from empty once Start has
	/// cached the image.
	/// </summary>
	private float targetFitness = 1f;

	// Use this for initialization
	void Start () {
		pitchCardController = GameObject.Find ("PitchRaycastZone").GetComponent<PitchCardController> ();
		fitnessBar = this.transform.GetChild (1).GetComponent<Image> ();
	}

	void Update() {
		// SmoothDamp eases toward the target over about half a second, keeping its velocity in
		// fitnessVelocity between frames.
		if (currentFitness != targetFitness) {
			currentFitness = Mathf.SmoothDamp (currentFitness, targetFitness, ref fitnessVelocity, 0.5f);
			fitnessBar.fillAmount = currentFitness;
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		// Do nothing for now
	}

	public void OnPointerUp(PointerEventData eventData) {

		bool hasAbilitySet = pitchCardController.AbilitySet();
		if (hasAbilitySet) {
			pitchCardController.GetAbilitySource().transform.GetChild(0).GetComponent<Animator>().SetTrigger("Deselect");
			pitchCardController.ClearAbility ();
		}

		bool hasSubSet = pitchCardController.SubSet ();
		if (hasSubSet) { // something is already selected						
			// Tapping the selected substitute again deselects it. Choosing another swaps the
			// selection and animates both cards.
			if (pitchCardController.SameSubSelected(playerShirtID)) {
				this.transform.GetComponent<Animator> ().SetTrigger ("Deselect");
				pitchCardController.ClearSub ();
			} else {
				pitchCardController.GetSubSource().transform.GetComponent<Animator>().SetTrigger("Deselect");
				pitchCardController.ClearSub ();
				this.transform.GetComponent<Animator> ().SetTrigger ("Select");
				pitchCardController.SetSub(playerShirtID, this);
			}
		} else {
			this.transform.GetComponent<Animator> ().SetTrigger ("Select");
			pitchCardController.SetSub(playerShirtID, this);
		}
	}

	/// <summary>
	/// Fill is on a 0–100 scale, so 80 becomes a target of 0.8, which Update then eases toward.
	/// </summary>
	public void UpdateFitnessBar(float fill) {
		targetFitness = fill / 100f;
	}


}
