/*
 * Draws a level progress bar. The coloured inner image is stretched to the share of the level
 * target reached, and the star and label show the level and the "progress / target" text.
 */
using UnityEngine;
using UnityEngine.UI;
using BRITEVEX.Player.PlayerFunctions;

public class LevelProgressBar : MonoBehaviour {

	public Sprite greenArrow;
	public Sprite greenStar;

	//Public variable so we can test what setting the progress bar works with, etc
	public int playerRating;
	public int playerLevel;
	public int playerLevelProgress;

	public void drawProgressBar(int level, int playerRating, int levelProgress){

		Transform levelBarInfo = base.transform;
		RectTransform colouredRect = (RectTransform) levelBarInfo.Find("CardTemplate-LevelOutterImage").transform;
		int levelProgressTarget = PlayerFunctions.GetLevelProgressTarget(level,playerRating);
		string levelProgressText = levelProgress+" / "+levelProgressTarget;
		float levelProgressWidth = this.getLevelProgressWidth(levelProgress, levelProgressTarget);
		float outterHeight = colouredRect.rect.height;

		colouredRect.sizeDelta = new Vector2(levelProgressWidth,outterHeight);
		levelBarInfo.Find("CardTemplate-LevelStar").Find("CardTemplate-LevelStarRating").GetComponent<Text>().text = (level).ToString();
		levelBarInfo.Find("CardTemplate-LevelProgress").GetComponent<Text>().text = levelProgressText;
	}

	protected float getLevelProgressMaxWidth(){
		float maxWidth = ((RectTransform)this.transform).rect.width;
		// The inner image's x offset is treated as an equal inset on both sides; e.g. a 300-wide
		// bar with the image at x 10 gives 280.
		maxWidth -= ((RectTransform)this.transform.Find("CardTemplate-LevelOutterImage")).anchoredPosition.x*2;
		return maxWidth;
	}

	protected float getLevelProgressWidth(int levelProgress, int levelProgressTarget){
		float maxWidth = this.getLevelProgressMaxWidth();
		float progressWidth = ((float)levelProgress)/((float)levelProgressTarget);
		// Clamped at 1 so the bar never overflows, e.g. 30 of 60 gives 0.5 and 90 of 60 gives 1; a
		// zero target also gives 1, since the float division yields infinity or NaN and neither is
		// below 1.
		progressWidth = progressWidth<1?progressWidth:1;
		return maxWidth * progressWidth;
	}
}
