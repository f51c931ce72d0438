/*
 * Fills this object's Text with the translated label for the chosen pitch button.
 */
using UnityEngine;
using UnityEngine.UI;

public class PitchButtonTranslations : MonoBehaviour {

	public TranslationString textToGet;
	public enum TranslationString{PASS, SHOOT, TACKLE, STANDINGTACKLE};


	// Use this for initialization
	void Start () {
		
		// If the enum value matches no case, the label is set to empty.
		string textStr = string.Empty;
		
		switch(textToGet)
		{
			
			case TranslationString.PASS:
				textStr = Translation.GetText("match-pass");
			break;
			case TranslationString.SHOOT:
				textStr = Translation.GetText("match-shoot");
			break;
			case TranslationString.TACKLE:
				// TACKLE uses the slide-tackle key, while STANDINGTACKLE uses the plain
				// "match-tackle" key.
				textStr = Translation.GetText("match-slide-tackle");
			break;
			case TranslationString.STANDINGTACKLE:
				textStr = Translation.GetText("match-tackle");
			break;

		}
		
		this.GetComponent<Text>().text = textStr;
	}//eom

}
