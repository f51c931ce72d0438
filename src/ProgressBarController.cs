/*
 * Drives a card's XP progress bar. fillProgressBar draws a fixed state from level, rating and
 * progress. startProgressBarTransition starts an animation that Update steps each frame through
 * moveProgressBar, and completeProgressBarTransition sets the final colour and text. The bar uses
 * fullColour when an upgrade is available and inProgressColour otherwise; at max level it shows
 * translated text. Awake finds the text, arrow and star siblings by name in the parent.
 */
using BRITEVEX.Player.PlayerFunctions;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarController : MonoBehaviour {

	public Color inProgressColour;
	public Color fullColour;
	public Sprite greenArrow;
	public Sprite greenStar;
	public Sprite blueArrow;
	public Sprite blueStar;

	private int playerRating;
	private int playerLevel;
	private int playerLevelProgress;
	private bool isUpgrade;
	private bool changeColour;
	private bool transitionInProgress;
	private RectTransform barInner;
	private RectTransform barOuter;
	private Image barImage;
	private Text barText;
	private Image barArrow;
	private Image barStar;
	private Text barStarText;
	private float fullWidth;
	/// <summary>
	/// t is the normalised animation progress from 0 to 1; animateTime is the duration in seconds.
	/// </summary>
	private float t, animateTime;
	/// <summary>
	/// The bar values are clamped to totalVals, while the text values are not.
	/// </summary>
	private int barStart, barEnd, barTextStart, barTextEnd, barTextTotal;
	private string barTextAppend;
	/// <summary>
	/// Width of one progress unit. It is computed on the first Update of a transition from
	/// fullWidth, so fillProgressBar must run first; if fullWidth is still 0 the chunk stays 0 and
	/// the bar draws with no width.
	/// </summary>
	private float progressChunkWidth;
	private int barTotal;

	// Use this for initialization
	void Awake () {
		if (this.transform.parent.Find ("xp")) {
			this.transform.parent.Find ("xp").GetComponent<Text> ().text = Translation.GetText("string-xp");
		}
		barInner = this.transform.FindChild ("ProgressBarInner").GetComponent<RectTransform> ();
		barOuter = this.transform.GetComponent<RectTransform>();
		barImage = barInner.GetComponent<Image> ();
		barText = this.transform.parent.Find ("CardTemplate-LevelProgress").GetComponent<Text> ();
		barArrow = this.transform.parent.Find ("CardTemplate-LevelArrow").GetComponent<Image> ();
		barStar = this.transform.parent.Find ("CardTemplate-LevelStar").GetComponent<Image> ();
		barStarText = this.transform.parent.Find ("CardTemplate-LevelStar").GetComponentInChildren<Text> ();
		barArrow.gameObject.SetActive (false);
		barStar.gameObject.SetActive (false);
		barStarText.gameObject.SetActive (false);
	}
				
	void Update () {
		if (transitionInProgress) {
			if (progressChunkWidth == 0f) {
				progressChunkWidth = fullWidth / barTotal;
			}
			moveProgressBar ();
		}
	}

	public void fillProgressBar(int level, int rating, int levelProgress) {
		// Assumes the starting position of is 95% of the full width
		fullWidth = (barOuter.GetComponent<RectTransform>().rect.width) * 0.95f;
		playerRating = rating;
		playerLevel = level;
		playerLevelProgress = levelProgress;
		bool currentLevelIsMax = level == PlayerFunctions.GetMaximumLevel(rating);
		int levelProgressTarget = PlayerFunctions.GetLevelProgressTarget (level, rating);
		string progressText = levelProgress.ToString() + " / " + levelProgressTarget.ToString();

		barText.text = progressText;
		float newWidth = 1f;
		// At max level the bar is full. Otherwise it is capped at 1, so 30 of 40 gives 0.75 of
		// fullWidth.
		if (!currentLevelIsMax) {
			newWidth = (float)levelProgress / (float)levelProgressTarget;
			newWidth = newWidth > 1f ? 1f : newWidth;
		} 

		barInner.sizeDelta = new Vector2(fullWidth * newWidth, barInner.sizeDelta.y);

		// An available upgrade takes precedence over max level, and max level over in progress.
		if (PlayerFunctions.IsUpgradeAvailable(level, playerRating, levelProgress)) {
			setUpgradeAvailable ();
		}  else if (currentLevelIsMax) {
			setMaxLevel ();
		} else {
			setInProgress ();
		}
	}

	/// <summary>
	/// Equal start and end values do nothing, and a call made while a transition is running is
	/// ignored. Example: start 35, end 50, total 40 gives a bar from 35 to 40 and text from 35 to
	/// 50.
	/// </summary>
	public void startProgressBarTransition(int startVal, int endVal, int totalVals, float time) {
		if (startVal == endVal) {
			return;
		}
		if (transitionInProgress) {
			print ("A transition is already in progress for this bar");
			return;
		}
		transitionInProgress = true;
		animateTime = time;
		t = 0f;
		barTextStart = startVal;
		barTextEnd = endVal;
		barTextTotal = totalVals;
		barStart = startVal > totalVals ? totalVals : startVal;
		barEnd = endVal > totalVals ? totalVals : endVal;
		barTotal = totalVals;
		barTextAppend = " / " + totalVals.ToString ();
		// Starting full and ending at 0 marks a level-up, where the bar resets.
		if (barStart >= barTotal && barEnd == 0) {
			isUpgrade = true;
		} else {
			isUpgrade = false;
		}
	}

	private void moveProgressBar() {
		// The width moves from the clamped start toward the unclamped text end, then is capped at
		// barTotal.
		float newHeight = Mathf.Lerp (barStart, barTextEnd, t);
		newHeight = newHeight < barTotal ? newHeight : barTotal;
		barInner.sizeDelta = new Vector2(newHeight * progressChunkWidth, barInner.sizeDelta.y);

		float newScore = Mathf.Round(Mathf.Lerp (barTextStart, barTextEnd, t));
		barText.text = newScore.ToString () + barTextAppend;

		// Switches to the full colour once the shown score reaches the total, except in the
		// level-up case or when the bar started full.
		if (!isUpgrade && barStart < barTotal && newScore >= barTextTotal) {
			setUpgradeAvailable();
		}

		// The frame that reaches t ≥ 1 draws the end values first, because Lerp clamps t, and only
		// then completes.
		if (t < 1) {
			t += Time.deltaTime / animateTime;
		} else {
			transitionInProgress = false;
			completeProgressBarTransition ();
		}
	}

	private void completeProgressBarTransition() {
		// Level-up: the colour resets, then either the max-level text or "0 / target" for the next
		// level is shown.
		if (barStart >= barTotal && barEnd == 0) {
			barImage.color = inProgressColour;
			int nextLevel = playerLevel + 1;
			if (nextLevel == PlayerFunctions.GetMaximumLevel(playerRating)) {
				setMaxLevel();
			} else {
				setInProgress ();
				barText.text = "0 / " + PlayerFunctions.GetLevelProgressTarget (playerLevel + 1, playerRating);
			}

		} else if (barEnd >= barTotal) {
			setUpgradeAvailable ();
		}
	}

	private void setInProgress() {
		barImage.color = inProgressColour;
	}

	private void setUpgradeAvailable() {
		barImage.color = fullColour;
	}

	private void setMaxLevel() {
		barImage.color = inProgressColour;
		barText.text = getMaxLevelText();
	}

	private string getMaxLevelText() {
		return Translation.GetText("card-upgrade-max");
	}
}
