/*
 * Drives one player's marker on the pitch: a name shown in three TextMeshes, fitness-coloured
 * images, a level number, ability recharge icons, a blink animation and a short-lived toast. Start
 * caches the name TextMeshes from the parent's child at index 3, so SetName works only after Start
 * has run. setFitness and UpdateCircleIcons both set the CanvasGroup alpha of the "RechargeFill"
 * children. HideNameAndLevel sets a flag that makes UpdateCircleIcons hide every icon until
 * ShowPlayerAbility clears it. setFitness also passes the shirt ID to a MatchCardCycler, which it
 * looks up once and then caches.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerDetailsCircleController: MonoBehaviour {

	private bool isFlashing;
	public int numSprites;
	private TextMesh playerText;
	private TextMesh[] playerTextShadows;
	private MatchCardCycler cardCycler;
	private bool hideAbilityIcons;
	/// <summary>
	/// Starts at -1, so the first setFitness call counts as a change unless fitness is exactly
	/// -100.
	/// </summary>
	public float lastFitnessLevel = -1f;

	// Use this for initialization
	void Start () {
		// The parent's child at index 3 holds the name TextMesh and its two shadow children;
		// ShowPlayerName and HideNameAndLevel toggle the same child, so the sibling order of the
		// parent must stay fixed.
		Transform inGameStats = transform.parent.GetChild (3);
		playerText = inGameStats.GetComponent<TextMesh> ();
		playerTextShadows = new TextMesh[2];
		playerTextShadows [0] = inGameStats.FindChild ("NameTextShadow").GetComponent<TextMesh> ();
		playerTextShadows [1] = inGameStats.FindChild ("NameTextShadow2").GetComponent<TextMesh> ();
	}

	public void SetName(string name) {
		playerText.text = name;
		playerTextShadows [0].text = name;
		playerTextShadows [1].text = name;
	}

	public void setFitnessColour(Color colour) {
		transform.FindChild ("LevelPanel").GetComponent<Image> ().color = colour;
		transform.FindChild ("FeetCircle").GetComponent<Image> ().color = colour;
		transform.FindChild ("Highlight").GetComponent<Image> ().color = colour;
	}

	public void setPlayerLevelNumber(int level) {
		transform.FindChild ("LevelPanel").FindChild ("LevelText").GetComponent<Text> ().text = level.ToString ();
	}

	/// <summary>
	/// Index 0 targets RechargeFill1 and any other value targets RechargeFill2. The controller is
	/// looked up by name on every call.
	/// </summary>
	public void SetPlayerAbilityIcon(int abilityID, int index)
	{
		PlayerAbilityImageController controller = GameObject.Find ("MenuGlobals").GetComponent<PlayerAbilityImageController>();
		if (index == 0) {
			controller.LoadAbilityImage (abilityID, this.transform.FindChild ("RechargeFill1"));
		} else {
			controller.LoadAbilityImage (abilityID, this.transform.FindChild ("RechargeFill2"));
		}
	}

	public void setAbilityCost(float percentage) {
	    // This method does nothing as nothing needs to change on the icons for it
	}
		
	/// <summary>
	/// Fitness is taken on a 0–100 scale: 100 gives 1.0, above 0.99, so RechargeFill1 shows; 99
	/// gives 0.99, which hides it. A call with the same percentage as last time does nothing, so
	/// repeated calls with an unchanged value skip all lookups.
	/// </summary>
	public void setFitness(float fitness, int shirtID) {
		float fitnessPercentage = fitness / 100;
		if (fitnessPercentage != lastFitnessLevel) {
			if (fitnessPercentage > 0.99f) {
				transform.FindChild ("RechargeFill1").GetComponent<CanvasGroup> ().alpha = 1;	
			} else {
				transform.FindChild ("RechargeFill1").GetComponent<CanvasGroup> ().alpha = 0;
			}
			// The MatchCardCycler is searched for only on the first changed value and is reused
			// after that.
			if (cardCycler == null) {
				cardCycler = GameObject.Find ("MatchCanvas").transform.FindChild ("HomeMatchSlots").FindChild ("AbilitySlot").GetComponent<MatchCardCycler> ();
			}
			cardCycler.UpdateCardRechargeFill(shirtID);
			lastFitnessLevel = fitnessPercentage;
		}
	}

	/// <summary>
	/// Recharge entry i drives RechargeFill(i+1). A value of exactly 0 shows the icon and any other
	/// value hides it. A null array leaves the icons as they are.
	/// </summary>
	public void UpdateCircleIcons(cPlayer player) {
		if (hideAbilityIcons) {
			if (player.abilitiesRecharge != null) {
				for (int i = 0; i < player.abilitiesRecharge.Length; i++) {
					transform.FindChild ("RechargeFill" + (i + 1)).GetComponent<CanvasGroup> ().alpha = 0;
				}
			}
		} else {
			if (player.abilitiesRecharge != null) {
				for (int i = 0; i < player.abilitiesRecharge.Length; i++) {
					if (player.abilitiesRecharge [i] == 0.0f) {
						transform.FindChild ("RechargeFill" + (i + 1)).GetComponent<CanvasGroup> ().alpha = 1;
					} else {
						transform.FindChild ("RechargeFill" + (i + 1)).GetComponent<CanvasGroup> ().alpha = 0;
					}
				}
			}
		}

	}

	/// <summary>
	/// isFlashing mirrors the Animator's "startBlinking" bool, so SetBool runs only when the state
	/// actually changes.
	/// </summary>
	public void setFlashing(bool flash) {
		if (flash) {
			if (!isFlashing) {
				this.GetComponent<Animator> ().SetBool ("startBlinking", true);
				isFlashing = true;
			}
		} else {
			if (isFlashing) {
				this.GetComponent<Animator> ().SetBool ("startBlinking", false);
				isFlashing = false;
			}
		}

	}

	/// <summary>
	/// The toast is the parent's child at index 6. Each call starts its own 1.5 second coroutine,
	/// and the first one to finish hides the toast, whatever text a later call set.
	/// </summary>
	public void showAbilityToast(string abilityName) {
		this.transform.parent.GetChild (6).GetComponent<TextMesh> ().text = abilityName;
		this.transform.parent.GetChild (6).gameObject.SetActive (true);
		StartCoroutine (HideAbilityToast ());
	}

	IEnumerator HideAbilityToast() {
		yield return new WaitForSeconds(1.5f);
		this.transform.parent.GetChild (6).gameObject.SetActive (false);
	}

	/// <summary>
	/// Image.fillAmount works on a 0–1 range.
	/// </summary>
	public void SetPowerBarFill(float fillAmount) {
		Transform fillBar = transform.FindChild ("FitnessFill");
		Image fill = fillBar.GetComponent<Image>();
		fill.fillAmount = fillAmount;
	}

	/// <summary>
	/// Hides the name and the level panel right away. The ability icons are hidden only on the next
	/// UpdateCircleIcons call, which reads the flag.
	/// </summary>
	public void HideNameAndLevel() {
		transform.parent.GetChild (3).gameObject.SetActive (false);
		transform.FindChild ("LevelPanel").gameObject.SetActive (false);
		hideAbilityIcons = true;
	}

	public void ShowPlayerName() {
		transform.parent.GetChild (3).gameObject.SetActive (true);
	}

	public void ShowPlayerLevel() {
		transform.FindChild ("LevelPanel").gameObject.SetActive (true);
	}

	public void ShowPlayerAbility() {
		hideAbilityIcons = false;
	}
}
