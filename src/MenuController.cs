/*
 * Slides menu tabs sideways between five screens. For the TV screen it also prepares match data
 * and loads the Match scene. ChangeScreen records start and end positions for every child tagged
 * MenuTab and sets slideMoving. Update then calls UpdateScreensSlide each frame until the slide
 * completes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour {
	public const int SHOP_SCREEN_ID = 0;
	public const int SQUAD_SCREEN_ID = 1;
	public const int MAIN_SCREEN_ID = 2;
	public const int TV_SCREEN_ID = 3;
	public const int CLUBS_SCREEN_ID = 4;

	public GameObject pack;
	private GameObject spawnedCard;

	private Vector3[] startPos = new Vector3[5];
	private Vector3[] endPos = new Vector3[5];
	private float currentPos;
	private float animateTime = 0.5f;
	private bool slideMoving;

	private float t;
	private int i;
	private int screenID = MAIN_SCREEN_ID;

	private int previousScreen = MAIN_SCREEN_ID;

	// Update is called once per frame
	void Update () 
	{
		if (slideMoving) {
			UpdateScreensSlide ();
		}
	}

	public void ChangeScreen(int passedscreenID)
	{
		Destroy (spawnedCard);

		screenID = passedscreenID;
		
		// Each screen step is 375 units. Going from MAIN (2) to SHOP (0) gives -750, so the tabs
		// move 750 to the right.
		float moveAmount = (screenID - previousScreen) * 375f;
		
		//Get a ref to each tab child
		i = 0;
		foreach (Transform child in transform)
		{
			if(child.tag == "MenuTab") {
				startPos[i] = child.gameObject.GetComponent<RectTransform>().localPosition;
				// If a slide is still running, the new target builds on the old target rather than
				// the current position, so the moves add up.
				Vector3 basePos = slideMoving ? endPos[i] : startPos[i];
				endPos[i] = basePos - new Vector3(moveAmount, 0f, 0f);
				i++;
			}
		}

		switch (passedscreenID)
		{
			case SHOP_SCREEN_ID:
			break;

			case SQUAD_SCREEN_ID:
			break;

			case MAIN_SCREEN_ID:
			break;

			case TV_SCREEN_ID:
            GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();

			GameData gd = gm.gameData;
			SeUtil seu = new SeUtil();
			// Stores the loaded fix info on GameManager, then the Match scene is loaded.
			gm.g_fixInfo = seu.GAME_loadToSE(gd, 0, 0, 0);
			
            changeScene("Match");
			break;

			case CLUBS_SCREEN_ID:
			break;
		}
		
		previousScreen = screenID;
		t = 0;
		slideMoving = true;
	}

    private void changeScene(string sceneName) {
		SceneManager.LoadScene(sceneName);
	}

	private void UpdateScreensSlide() 
	{
		i = 0;
		foreach (Transform child in transform)
		{
			if(child.tag == "MenuTab") {
				RectTransform thisRect = child.gameObject.GetComponent<RectTransform>();
				thisRect.localPosition = Vector3.Lerp (startPos[i], endPos[i], t);
				i++;
			}
		}

		if (t < 1) {			
			// t grows by deltaTime over 0.5 s and is applied before the increment. On the last
			// frame, Lerp gets a t at or above 1 and clamps it, so the tabs land exactly on
			// endPos.
			t += Time.deltaTime / animateTime;
		} 
		else 
		{
			slideMoving = false;
			switch (screenID)
			{
				case SHOP_SCREEN_ID:
				break;

				case SQUAD_SCREEN_ID:
				break;

				case MAIN_SCREEN_ID:
				break;

				case TV_SCREEN_ID:
				break;

				case CLUBS_SCREEN_ID:
				break;
			}
		}
	}
}
