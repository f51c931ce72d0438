/*
 * Draws the upgrade screen for one power card: the level text, the name, a resized image with a
 * grey outline, and a newly created progress bar. The bar is filled with the current progress and
 * then started with levelProgress and 0 as its two values over 5 seconds. Each call creates
 * another progress bar under the container.
 */
using UnityEngine;
using UnityEngine.UI;
using BRITEVEX.Player.PlayerFunctions;

public class PowerCardUpgradeScreen : MonoBehaviour {

	public GameObject progressBarPrefab;
	protected GameObject progressBar;

	public void DrawUpgradeStart(int powerCardDataID, int level, int levelProgress){
		
		transform.Find ("Upgrade-Level").GetComponent<Text> ().text = "Level "+level;
		transform.Find ("Upgrade-PlayerName").GetComponent<Text> ().text = Util.getPowerCardName(powerCardDataID);

		PowerCardImageController powerCardImageController = GameObject.Find ("MenuGlobals").GetComponent<PowerCardImageController> ();

		GameObject img = transform.Find ("CardTemplate-Image").gameObject;

		float height = img.GetComponent<RectTransform> ().rect.height;
		// The width is 86% of the current height, rounded. Example: an image 200 tall becomes 172
		// wide.
		float width = Mathf.Round(height * 0.86f);

		img.GetComponent<RectTransform> ().sizeDelta = new Vector2 (width, height);

		// Data ID 1 maps to powerCardImages[0], the same indexing the modal uses.
		img.GetComponent<Image>().sprite = powerCardImageController.powerCardImages[powerCardDataID-1];

		img.GetComponent<Outline> ().effectColor = Util.HexToColour ("B4B4B4FF");



		Transform progressbarContainer = transform.Find ("CardTemplate-ProgressBar").transform;

		progressBar = Instantiate<GameObject>(progressBarPrefab);

		progressBar.transform.SetParent(progressbarContainer,false);

		progressBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);

		int levelProgressTarget = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetLevelProgressTarget (level, Constants.POWERCARD_RATING);
		
		progressBar.transform.FindChild ("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController>().fillProgressBar (level, Constants.POWERCARD_RATING, levelProgress);
		
		progressBar.transform.FindChild ("CardTemplate-LevelOutterImage").GetComponent<ProgressBarController> ().startProgressBarTransition (levelProgress, 0, levelProgressTarget, 5.0f);
		


	}
}
