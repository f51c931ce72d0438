using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades text out over timeToDisplay seconds, starting at 75%: with 3 s, the text stays solid for
/// 2.25 s and then fades.
/// </summary>
public class PackTextAnimator : MonoBehaviour {

	private string textToDisplay = string.Empty; //sentences with newline \n
	private GameObject textObj; //obj to assign text to
	private float timeToDisplay = 3.0f; //time animation lasts
	private bool doDisplayText;
	private float timeDisplayed;
	
	private Color startColor;
	private Color currentColor;
	

	// Use this for initialization
	void Start () {
		
		GameObject noPackText = GameObject.Find("NoPackText");
		
		// Without "NoPackText" in the scene, textObj stays null and Update throws once DisplayText
		// is called.
		if(noPackText != null){
			textObj = noPackText.gameObject;		
			textObj.GetComponent<Text>().text = string.Empty;
			startColor = textObj.GetComponent<Text>().color;
		}

	}//eom
	
	// Update is called once per frame
	void Update () {
		
		
		if(doDisplayText)
		{
			
			if(timeDisplayed < timeToDisplay)
			{
				
				timeDisplayed += Time.deltaTime;

				if(timeDisplayed >= (timeToDisplay * 0.75f) ) //fades out text in the last quarter of the animation
				{
					// Lerping toward clear by 2·deltaTime each frame gives an exponential fade,
					// which may not reach fully clear by the end.
					currentColor = Color.Lerp(currentColor, Color.clear, 2.0f * Time.deltaTime);
					textObj.GetComponent<Text>().color = currentColor;
				}
				else
				{
					currentColor = startColor;
					textObj.GetComponent<Text>().color = startColor;
				}
			
			}
			else
			{
				doDisplayText = false;
				textToDisplay = string.Empty;
			}
			textObj.GetComponent<Text>().text = textToDisplay;
		
		}
		
	}//eom
	
	public void DisplayText(string text)
	{
		doDisplayText = true;
		// textToDisplay is assigned to the Text component in Update.
		textToDisplay = text;
		timeDisplayed = 0.0f;
		currentColor = startColor;
	}
	
}
