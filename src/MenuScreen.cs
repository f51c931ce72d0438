using UnityEngine;

/// <summary>
/// Places one side-scrolling menu screen beside the others inside its parent scroller.
/// </summary>
public class MenuScreen : MonoBehaviour {

	//Which screen position this object is in the Screen Order - Start 0 - Left to Right - based on screen scroller prefabs
	public int screenPos;

	//Sets the screen position and screen size
	public void SetupScreenPosAndSize()
	{
		//Getting the parents Rect Transform - Screenscroller
		RectTransform parentTransform = transform.parent.GetComponent<RectTransform> ();
		//Getting this Rect Transform - this screen
		RectTransform thisTransform = GetComponent<RectTransform> ();

		//Setting the size of the current screen as the height of screenscoller / aspect ratio */
		float sizeX = parentTransform.rect.height / GetComponentInParent<ScreenController> ().getAspectRatio ();
		//Offsetting the current screen in multiples of the screen width
		thisTransform.anchoredPosition = new Vector2 (sizeX * screenPos, 0);
	}
}
