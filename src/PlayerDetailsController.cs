/*
 * Fills a player detail panel: a fitness bar whose width and colour follow fitness, plus rating
 * text, name text and the rating background colour. Awake caches the rating background, and Start
 * finds the Text children by name and caches the fitness bar. setFitness, setRating and setName
 * check their cached references for null and ignore calls made before Start; setColour relies only
 * on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerDetailsController : MonoBehaviour {

	public Color[] fitnessColour;
	private GameObject fitnessTextGO;
	private Text fitnessText;
	private GameObject ratingTextGO;
	private Text ratingText;
	private Text nameText;
	private Text cardTimeText;
	private Image ratingBGImage;
	private Transform ft;
	private RectTransform rt;
	private Image fi;

	void Awake() {
		ratingBGImage = gameObject.transform.FindChild ("RatingBG").GetComponent<Image>();		
	}

	// Use this for initialization
	void Start () {
		// Replaces any inspector colours at Start with three stops (green, orange, red), where
		// index 0 stands for full fitness.
		fitnessColour = new Color[] {Util.HexToColour("1C991D"), Util.HexToColour ("FF7A00"), Util.HexToColour("FF0000")};
		Text[] texts = gameObject.GetComponentsInChildren <Text> ();
		for (int i = 0; i < texts.Length; i++) {
			if (texts[i].name == "FitnessText") {
				fitnessText = texts[i];
			} else if (texts[i].name == "RatingText") {
				ratingText = texts [i];
			} else if (texts[i].name == "PlayerName") {
				nameText = texts [i];
			} else if (texts[i].name == "CardTime") {
				cardTimeText = texts [i];
			}
		}
		ft = gameObject.transform.FindChild ("FitnessBarOuter").FindChild ("FitnessBar");
		rt = ft.GetComponent<RectTransform> ();
		fi = ft.GetComponent<Image> ();
	}

	void Update () {
	
	}

	/// <summary>
	/// The bar width is set from the raw fitness value in layout units, before the clamp. Fitness
	/// below 1 becomes 1 so that scale stays under 2 and scale + 1 indexes the last colour at most.
	/// For example, fitness 75 gives percentFinish 0.25 and scale 0.5, halfway from green to
	/// orange; fitness 1 gives scale 1.98, almost red.
	/// </summary>
	public void setFitness(int fitness) {
		if (rt != null) {
			rt.sizeDelta = new Vector2 (fitness, rt.rect.height);
			if (fitness < 1) {
				fitness = 1;
			}
			float percentFinish = 1 - ((float)fitness / 100);
			float scale = (percentFinish * (fitnessColour.Length - 1));
			Color a = fitnessColour [(int)scale];
			Color b = fitnessColour [(int)(scale + 1)];
			float diff = scale - (int)scale;
			fi.color = Color.Lerp(a, b, diff);
		} 
	}

	public void setRating(int rating) {
		if (ratingText != null) {
			ratingText.text = rating.ToString ();
		} 
	}

	public void setName(string name) {
		if (nameText != null) {
			nameText.text = name;
		} 
	}

	public void setColour(Color colour) {
		ratingBGImage.color = colour;
	}

    public void SetupPlayerOnclick(PlayerUIElement element)
    {

    }
}
