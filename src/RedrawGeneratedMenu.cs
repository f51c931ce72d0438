using UnityEngine;
using BRITEVEX.Player.PlayerFunctions;
using UnityEngine.UI;

public class RedrawGeneratedMenu : MonoBehaviour
{

	void Start ()
	{
		GameManager gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();

		Util.DebugLog ("Start RedrawGeneratedMenu");

		// Set the volume of the music - The music is controlled from this object because it will always be in a higher level with the way we are loading scene after scene
		GameObject.Find ("MainScreen").transform.Find ("Audio Source").GetComponent<AudioSource> ().volume = PlayerPrefs.GetInt ("Music");
		
		// This is to allow user to continue the music if they are not changing scene
		if (gameManager.matchJustFinished) {

			Util.DebugLog ("matchJustFinished:" + gameManager.matchJustFinished);
			
			gameManager.setupLoadingBar();
			Util.DebugLog ("setupLoadingBar:");
			// The bar animates from 10 to 50, out of 100, over 1 second.
			gameManager.startProgressBarTransition(10, 50, 100, 1f);
			Util.DebugLog ("startProgressBarTransition:");
			
			// Create all the top bar widgets
			gameManager.drawInitialScreens ();
			Util.DebugLog ("drawInitialScreens:");
		} else {
			Util.DebugLog ("matchJustFinished:" + gameManager.matchJustFinished);
		}

	}

	void Update()
	{
		
	}
}
