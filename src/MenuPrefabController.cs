using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Builds the menu scene at start and keeps every created object in sceneDictionary under a string
/// key. Later lookups depend on these keys, including their exact casing.
/// </summary>
public class MenuPrefabController : MonoBehaviour {

	public GameObject gameCanvas;
	public GameObject overlayCanvas;
	public GameObject generalCanvas;
	public GameObject persistantCanvas;
	public GameObject initScreen;
	public GameObject sceneBackground;
	public GameObject screenScroller;
	public GameObject mainScreen;
	public GameObject squadScreen;
	public GameObject shopScreen;
	public GameObject clubsScreen;
	public GameObject tvScreen;
	public GameObject navBar;
	public GameObject topBar;
	public GameObject gameManager;
	public GameObject startup;
	public GameObject modalController;
	public GameObject toolTip;
	public GameObject cashFlying;
	public GameObject coinsFlying;
	public GameObject ballFlying;
	public GameObject ManagerLevelBillboard;
	public GameObject clubOverlay;
	public GameObject challengeOverlay;
	public GameObject packReward;

	//Objects we want in the scene
	private IDictionary<string, GameObject> sceneDictionary = new Dictionary<string, GameObject>();
	private bool runOnlyOnce = true;

	// Use this for initialization
	void Start () {
		// The camera Animator must have a "SkipZoom" trigger, and Camera.main must exist, or Start
		// fails before any canvas is built.
		Camera.main.transform.GetComponent<Animator> ().SetTrigger ("SkipZoom");

		createCanvas ();
	}

	//Creates the canvases and adds the menu prefabs to them
	void createCanvas () 
	{
		//Adding the Game Manager prefab to the scene
		GameObject gameManagerClone = GameObject.Find("GameManager");

		// A GameManager found by name is reused rather than duplicated. The renaming at the end of
		// this method gives new clones that name, so later loads of this scene find it here.
		if (gameManagerClone == null ) 
		{
			sceneDictionary ["gameManager"] = GameObject.Instantiate (gameManager);
		}
		else
		{
			sceneDictionary ["gameManager"] = gameManagerClone;
		}

		//Adding the General Canvas to the scene
		GameObject generalCanvasClone = GameObject.Instantiate (generalCanvas);
		generalCanvasClone.name = "GeneralCanvas";
		// The general canvas is not stored in sceneDictionary, so it cannot be fetched by key.
		generalCanvasClone.GetComponent<Canvas>().worldCamera = GetComponentInChildren<Camera>();



		//Adding the Game Canvas to the scene, this holds the overall canvas that all other prefabs get laid on
		GameObject gameCanvasClone = GameObject.Instantiate(gameCanvas);
		gameCanvasClone.GetComponent<Canvas> ().worldCamera = GetComponentInChildren<Camera> ();
		sceneDictionary ["gameCanvas"] = gameCanvasClone;
		gameCanvasClone.name = "GameCanvas";

		//Adding the Overlay Canvas to the scene, this holds the SceneBackground, NavBar, TopBar, and ModalController elements
		GameObject overlayCanvasClone = GameObject.Instantiate(overlayCanvas);
		overlayCanvasClone.GetComponent<Canvas>().worldCamera = GetComponentInChildren<Camera>();
		sceneDictionary ["overlayCanvas"] = overlayCanvasClone;
		overlayCanvasClone.name = "OverlayCanvas";


		//Added check not to recreate persistant canvas if already created.
		GameObject persistCanvas = GameObject.Find("PersistantCanvas");
		// Relies on the name set below. When the canvas already exists, no "persistantCanvas" key
		// is added, and looking that key up throws KeyNotFoundException.
		if(persistCanvas == null)
		{
			//Adding the Persistant Canvas to the scene, it is kept between scene loads
			GameObject persistantCanvasClone = GameObject.Instantiate(persistantCanvas);
			persistantCanvasClone.GetComponent<Canvas>().worldCamera = GetComponentInChildren<Camera>();
			sceneDictionary["persistantCanvas"] = persistantCanvasClone;
			persistantCanvasClone.name = "PersistantCanvas";

			// DontDestroyOnLoad keeps this canvas across scene loads, which is why the name check
			// above is needed.
			GameObject.DontDestroyOnLoad(persistantCanvasClone);
		}


		//*Adding non-persistant Prefabs to Canvas Prefabs->add child- should only be ones displayed for only this scene */
		AddToCanvas ("gameCanvas", screenScroller, "screenScroller");

		//*Adding Menu Screens to the Screen Scroller Prefab->add child */
		AddToCanvas ("screenScroller", mainScreen, "mainScreen");
		// Call order does not set screen order; each MenuScreen's screenPos does.
		AddToCanvas ("screenScroller", squadScreen, "squadScreen");
		AddToCanvas ("screenScroller", shopScreen, "shopScreen");
		AddToCanvas ("screenScroller", clubsScreen, "clubsScreen");
		AddToCanvas ("screenScroller", tvScreen, "tvScreen");

		//*Adding prefabs to Overlay Prefab->Add children */
		AddToCanvas ("overlayCanvas", initScreen, "initScreen");
		AddToCanvas ("overlayCanvas", sceneBackground, "sceneBackground");
		AddToCanvas ("overlayCanvas", navBar, "navBar");
		AddToCanvas ("overlayCanvas", topBar, "topBar");
		AddToCanvas ("overlayCanvas", modalController, "modalController");
		AddToCanvas ("overlayCanvas", toolTip, "toolTip");
		AddToCanvas ("overlayCanvas", clubOverlay, "ClubOverlay");
		AddToCanvas ("overlayCanvas", challengeOverlay, "ChallengeOverlay");

		//Adding the Startup prefab to the scene
		sceneDictionary ["startup"] = GameObject.Instantiate(startup);

		//Setting the gameManager gameCanvas field
		sceneDictionary ["gameManager"].GetComponent<GameManager> ().gameCanvas = gameCanvasClone;

		//Change the names of the prefabs to take 'Clone' off of it
		sceneDictionary["initScreen"].name = "InitScreen";
		sceneDictionary["screenScroller"].name = "ScreenScroller";
		sceneDictionary["squadScreen"].name = "SquadScreen";
		sceneDictionary["gameManager"].name = "GameManager";
		sceneDictionary["startup"].name = "Startup";
		sceneDictionary["shopScreen"].name = "ShopScreenScroll";
		sceneDictionary["mainScreen"].name = "MainScreen";
		sceneDictionary["clubsScreen"].name = "ClubsScreen";
		// The key "ClubOverlay" is capitalised to match its AddToCanvas call above.
		sceneDictionary["ClubOverlay"].name = "ClubOverlay";
			
		sceneDictionary["navBar"].name = "NavigationBarSlide";
		sceneDictionary["tvScreen"].name = "ChallengeScreen";
	}

	//Positioning the menu screens once, on the first frame
	void Update () 
	{
		// This runs on the first Update instead of in Start, and the flag stops it from repeating
		// on later frames.
		if (runOnlyOnce) {
			sceneDictionary ["mainScreen"].GetComponent<MenuScreen> ().SetupScreenPosAndSize ();
			sceneDictionary ["squadScreen"].GetComponent<MenuScreen> ().SetupScreenPosAndSize ();
			sceneDictionary ["shopScreen"].GetComponent<MenuScreen> ().SetupScreenPosAndSize ();
			sceneDictionary ["clubsScreen"].GetComponent<MenuScreen> ().SetupScreenPosAndSize ();
			sceneDictionary ["tvScreen"].GetComponent<MenuScreen> ().SetupScreenPosAndSize ();
			runOnlyOnce = false;
		}
	}

	//Instantiates a prefab into a Canvas object
	//Parameter:
	//		canvasName - the dictionary key of the parent object of the prefabBeingAdded
	//		prefabBeingAdded - the prefab that is being added to the scene
	//		arrayElementName - the dictionary key the new element is stored under
	public void AddToCanvas(string canvasName, GameObject prefabBeingAdded, string arrayElementName)
	{
		//Dynamic instantiation from object, parent ->is canvas var instantiated above
		GameObject clone = GameObject.Instantiate(prefabBeingAdded, sceneDictionary[canvasName].transform, false);
		//Add the child element to the dictionary - so it is accessable to us later
		sceneDictionary[arrayElementName] = clone;
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unknown key.
	/// </summary>
	public GameObject GetFromDictionary(string elementID)
	{
		return sceneDictionary [elementID];
	}

	/// <summary>
	/// An existing entry with the same ID is replaced.
	/// </summary>
	public void AddToDictionary(GameObject newElement, string newElementID)
	{
		sceneDictionary [newElementID] = newElement;
	}
}
