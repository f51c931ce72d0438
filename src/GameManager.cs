/*
 * A persistent singleton that sets up the menu session and resolves player names and images from
 * the active data pack. Start authenticates, creates the purchase manager, starts the loading bar,
 * sets default audio prefs and loads two combined atlas textures. Player images come from the
 * shared PlayerFunctions caches, from a sprite cut out of a loaded atlas, or from a download
 * coroutine. Top-bar buttons are wired to shop links and tooltips. Loading-bar and counting-number
 * animations keep their state in fields and move one step per call, using Time.deltaTime.
 * createDPTexture must run for a pack before getSpriteFromDPTexture is asked for that pack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using BRITEVEX.Player.PlayerFunctions;


public partial class GameManager : MonoBehaviour {
	public const int ACTION_UPGRADE_PLAYER = 0;
	public const int ACTION_OPEN_PACK = 1;
	public const int ACTION_RETURN_FROM_MATCH = 2;
	public ConfigData configData;
	public GameData gameData;
	public GameObject gameCanvas;
	public GameObject PlayerCard;
	public GameObject TacticPlayerCard;
	public GameObject TacticsPowerCard;
	public List<GameObject> spawnedPlayerCards;
	public GameObject[] spawnedTransferCards;
	public List<GameObject> spawnedTacticsCards;
	public List<GameObject> spawnedTacticsPowerCards;
	float cardPosX;
	float cardPosY;
	private GameObject EventFirer;
	public GameObject challengeRowPanel;
	public GameObject dataPackChangePanel;
	//Screens
	public GameObject helpScreenPrefab;
	public int serverTimeDifference;

	public GoalPackState goalPackState;
	public PackState freePackState;
	public PackState requestPlayerState;

	public GameObject playerUpgradeScreen;
	public GameObject managerLevelUpScreen;
	public GameObject loadingActionScreen;
	private GameObject upgradeScreen;
	private GameObject levelUpScreen;
	private GameObject loadingScreen;
	public GameObject initScreenTemplate;
	private GameObject initScreen;
	public GameObject endTutorialStageScreen;
	private GameObject endTutorialStageScreenObj;
	public GameObject endMatchScreen;
	private GameObject helpScreen;

	public Transform squadList, squadHeading, squadCollectionHeading, swapList, tacticsImage, formationWrapper, subsBench;
	public GameObject PlayerMatchCardTemplate, PowerCardMatchTemplate;

	public GameObject openPackScreen;
	private GameObject openPackScreenTemp;

	private bool packReady = false;
	public GameObject OpenPackScreenCashOutter;
	public GameObject OpenPackScreenCreditOutter;
	public GameObject OpenPackScreenLevelOutter;
	public GameObject CashCardTemplate, CreditCardTemplate, NewCardTemplate, LevelCardTemplate;
	public int packLevel;
	public int infoNotificationCount;
	public GameObject PowerCardPackNewTemplate, PowerCardPackLevelTemplate;
	private GameObject[] packSlotPacks;
	public GameObject packSlotOpen, packSlotLocked, packSlotUnlock, packSlotCountDown;
	private bool packSlotReady = true;
	/// <summary>
	/// The Unix epoch in UTC, kept as a fixed reference point for converting second counts into
	/// DateTime values.
	/// </summary>
	private System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);


	//FreePack Timer
	private double freePackTimer1 = 0f; //until free pack is opened
	private double freePackTimer2 = 0f; //until free pack is used up.
	private bool freePackStart = false;
	private double freepackSecController = 0f;

	private GameObject fpOpen, fpOpenButton, fpNextIn;
	private GameObject FreePackTimerMinuteOutter, FreePackTimerSecondsOutter;

	//Request timer
	private double requestPlayerTimer = 0f;
	private bool requestPlayerStart = false;
	private double requestPlayerSecController = 0f;

	private GameObject RequestClock;
	private GameObject RequestTimerMinuteOutter, RequestTimerSecondsOutter;

	private GameObject rpDisabledButton, rpRequestButton;
	private GameObject clubNotificationImage;
	private bool requestNotificationSet = false;

	//Countdown to next goal pack
	private bool[] timerStates = new bool[3] {false, false, false};
	private double goalPackTimer1 = 0f;
	private bool goalPackStart = false;
	private double goalpackSecController = 0f;

	private GameObject gpOpen, gpOpenButton, gpNextIn, gpNextInText, gpToOpenText;
	private GameObject gpProgressBall, gpProgressBar, gpProgressInner, gpProgressGrid;
	private GameObject goalPackTimerMinuteOutter, goalPackTimerSecondsOutter;

	//Slot Pack Timers
	private double slotPackTimer1 = 0f;
	private int slotPackLevel = 0;
	private bool slotPackStart = false;
	private bool slotPackPauseDisplay = false;
	private double slotpackSecController = 0f;

	//Slot Pack Pause Objects
	private GameObject slotPackCreditAmount;

	private GameObject slotPackTimerMinuteOutter, slotPackTimerSecondsOutter;

	private double TransferTimer = 0f;
	private bool transferTimerStart = false;

	private GameObject TransferTimerMinuteOutter, TransferTimerSecondsOutter;
	private double transferSecController = 0f;

	bool getTransferNewData = false;

	private int upgradePlayerId;

	int managerPointsBefore;

	private IDictionary<string, Color> colorDict = new Dictionary<string, Color>();

	private List<Sprite> playerImages = new List<Sprite>();

	public List<GameObject> playerCards = new List<GameObject>();
	public GameObject clanPageFriendlyButton, clanPageHostingFriendly, clanPageHeadingDefault;
	private bool firstClickOnPack = true;
	public SeFixtureInfo g_fixInfo;
	private bool doLoadingScreen = true;
	public List<string> hostedMatchNetworkIds = new List<string>();

	//Field Settings
	public Dictionary<string, List<int>>[] powerCardAttributes;

	//State
	public bool inMatch = false;
	public bool initialized = false;
	public bool onMenuScreens = false;
	public bool matchJustFinished = false;
	public bool rejoinMatch = false;
	int authenticationAttempts = 0;

	int cashJustWon = 0;

	//Animations
	//pause goal pack countdown when packReady
	private GoalPackState previousGoalPackState = GoalPackState.Undefined;
	private int goalsJustScored = 0;

	int previousGoalPackLevel = 0;
	bool pauseGoalPackCountdown = false;
	bool pauseDrawPackSlots = false;
	//set manager level bar to 0 if arena just changed level
	bool arenaJustChangedLevel = false;
	public static int[] specialPacks = new int[] { 0, 1, 21 };

	string googleServerAuthCode, iosCode, platformID;
	int platformType;

	//Loading Screen
	Translation translation;
	bool loadingInProgress = false;
	private bool[] currentState = new bool[3] {false, false, false};
	private bool loadingBarFinished = false;
	/// <summary>
	/// Width of the outer loading bar, read once in setupLoadingBar when an InitScreen is present.
	/// </summary>
	private float fullWidth;
	float t = 0f;
	float animateTime;
	/// <summary>
	/// barStart and barEnd are clamped to barTotal, so the bar never grows past full. barTextStart
	/// and barTextEnd are not clamped, so the percentage text can go above the total.
	/// </summary>
	int barStart;
	int barEnd;
	int barTextStart;
	int barTextEnd;
	string barTextAppend;
	/// <summary>
	/// moveProgressBar multiplies bar values by this to get pixel widths, so a bar value of N gives
	/// an inner width of N times this.
	/// </summary>
	float progressChunkWidth;
	int barTotal;
	RectTransform barInner;
	Text barText;

	/// <summary>
	/// State for updateIntTextField: a number counts from amountStartAnimation to
	/// amountEndAnimation in amountComponent while tAnimation runs from 0 to 1.
	/// </summary>
	public bool updateAmountAnimation = false;
	public float amountStartTime;
	public int amountStartAnimation;
	public int amountEndAnimation;
	public GameObject amountComponent;
	public float tAnimation = 0.0f;

	public MatchAudioController mac;
	GameObject ap;
	AudioSource asource;
	AudioSource asource2;

	float timeSinceLastTimerUpdate;

	MyIAPManager iapManager;

	/// <summary>
	/// Set by the first Awake. A later GameManager that finds it already set destroys its own
	/// GameObject.
	/// </summary>
	public static GameManager instance = null;

	public Sprite spriteNoPlayer;
	public Sprite spriteNoPlayerAction;

	public bool tutorialMode = false;

	public bool tutorialHandPack = false;
	public bool tutorialHandSquad = false;
	public bool tutorialHandPlayer = false;
	public bool tutorialHandPlayerPopup = false;

	float delta = 0;
	float days, hours, minutes, seconds;

	private DateTime currentDateTime;

	#region dataPack

	Dictionary<int, PlayerDataPackData> dataPackPlayerData;
	/// <summary>
	/// dpTextureCombinedDict maps a pack name to its atlas texture. dpTextureCombinedIndexDict maps
	/// the same name to a table from frame filename to that frame's rectangle in the atlas.
	/// </summary>
	Dictionary<string, DataPackTextureInfo> dpTextureCombinedIndex;
	Texture2D dpTextureCombined;
	Dictionary<string, Dictionary<string, DataPackTextureInfo>> dpTextureCombinedIndexDict = new Dictionary<string, Dictionary<string, DataPackTextureInfo>>();
	Dictionary<string, Texture2D> dpTextureCombinedDict = new Dictionary<string, Texture2D>();

	#endregion

	/// <summary>
	/// The ScreenScroller object is looked up inside each listener, so it only has to exist when a
	/// button is clicked, not when this runs.
	/// </summary>
	void SetUpShopLinks()
	{
		GameObject cashButton = GameObject.Find("TopBarCashButtonImage");
		GameObject coinsButton = GameObject.Find("TopBarCoinButtonImage");

		cashButton.GetComponent<Button>().onClick.AddListener(() => {
			GameObject.Find("ScreenScroller").GetComponent<ScreenController>().MoveCameraToShopLink("CashBuySection");
		});

		coinsButton.GetComponent<Button>().onClick.AddListener(() => {
			GameObject.Find("ScreenScroller").GetComponent<ScreenController>().MoveCameraToShopLink("CoinsBuySection");
		});
	}

	void SetUpInAppPurchasing()
	{
		iapManager = new MyIAPManager();
	}

	/// <summary>
	/// If no InitScreen exists, the bar references keep their previous values, but a transition is
	/// still started.
	/// </summary>
	public void setupLoadingBar() {
		GameObject initScreen = GameObject.Find("InitScreen");
		if (initScreen)
		{
			doLoadingScreen = true;

			fullWidth = initScreen.transform.Find("LoadingBar-Outter").GetComponent<RectTransform>().rect.width;
			barInner = initScreen.transform.Find ("LoadingBar-Outter").transform.Find ("LoadingBar").GetComponent<RectTransform>();
			barText = initScreen.transform.Find ("LoadingBar-Outter").transform.Find ("LoadingText").GetComponent<Text>();
		}
		// Starts a 0.5 second move from 1 to 10 out of 100. The bar grows from 1 to 10 chunk
		// widths and the text counts from 1% to 10%.
		startProgressBarTransition(1,10,100, 0.5f);
	}
	public void setupToolTips ()
	{
		// Manager Level Panel Stuff
		Transform managerLevelPanel = GameObject.Find ("TopBarLevelPanel").transform;
		// The placeholder token is removed from the translated text because the coloured heading
		// placed in front of it takes its place.
		string resultText = Translation.GetText ("tooltip-managerlevel1").Replace("{Manager Level}", string.Empty);
		string managerLevelToolTipString = "<color=#88850FFF>" + Translation.GetText ("manager-level") + "</color>" + resultText;
		managerLevelToolTipString += "\n\n";
		managerLevelToolTipString += Translation.GetText ("tooltip-managerlevel2");

		managerLevelPanel.GetComponent<Button>().onClick.AddListener(() => {
			DrawManagerScreen(gameData.clubData.level);
		});

		SetManagerLevelPointsNotification();

		// Cash Tool Tip
		Transform cashTrans = GameObject.Find ("TopBarCashPanel").transform;
		resultText = Translation.GetText ("tooltip-cash1").Replace("{Cash}", string.Empty);
		string cashToolTipString = "<color=#44862BFF>" + Translation.GetText ("shopScreen-cash") + "</color>" + resultText;
		cashToolTipString += "\n\n";
		cashToolTipString += Translation.GetText ("tooltip-cash2");
		// Each tooltip is created once here. The click listener only shows that same object again,
		// so repeated clicks do not build new tooltips.
		GameObject cashToolTip = ToolTipController.Instance().CreateToolTip(cashToolTipString, cashTrans);

		cashTrans.GetComponent<Button>().onClick.AddListener(() => {
			ToolTipController.Instance().ShowToolTip(cashToolTip, cashTrans);
		});

		// Coins Tool Tip
		Transform coinsTrans = GameObject.Find ("TopBarCoinsPanel").transform;
		resultText = Translation.GetText ("tooltip-credits").Replace("{Credits}", string.Empty);
		string coinsToolTipString = "<color=#E3A80CFF>" + Translation.GetText ("shopScreen-credits") + "</color>" + resultText;
		GameObject coinsToolTip = ToolTipController.Instance().CreateToolTip(coinsToolTipString, coinsTrans);

        coinsTrans.GetComponent<Button>().onClick.AddListener(() => {
			ToolTipController.Instance().ShowToolTip(coinsToolTip, coinsTrans);
		});

		//Trophies Tool Tip
        Transform trophiesTrans = GameObject.Find("TrophyPanel").transform;
        resultText = Translation.GetText("tooltip-trophies1").Replace("{Trophies}", string.Empty);
        string trophiesToolTipString = "<color=#E3A80CFF>" + Translation.GetText("trophies") + "</color>" + resultText;
        trophiesToolTipString += "\n\n";
        trophiesToolTipString += Translation.GetText("tooltip-trophies2");
        GameObject trophiesToolTip = ToolTipController.Instance().CreateToolTip(trophiesToolTipString, trophiesTrans);

        trophiesTrans.GetComponent<Button>().onClick.AddListener(() => {
            ToolTipController.Instance().ShowToolTip(trophiesToolTip, trophiesTrans);
        });
    }

	/// <summary>
	/// Points earned by level, minus every point already spent on unlocks. Example: level 4 gives
	/// (3*2)+1 = 7; unlocks of {2,1,0} leave 4. The result goes negative if the unlocks add up to
	/// more than was earned.
	/// </summary>
	public int GetAvailableManagerLevelPoints ()
	{
		//(level-1) X 2 + 1= Points
		int totalNumManagerLevelPoints = ((gameData.clubData.level-1) * 2) + 1;
		for (int j = 0; j < gameData.managerLevelUnlocksData.Length; j++) {
            totalNumManagerLevelPoints -= gameData.managerLevelUnlocksData[j];
		}
		return totalNumManagerLevelPoints;
	}

	/// <summary>
	/// The badge is shown only when points remain and both tutorial counters are at least 2. If
	/// points remain but the tutorial is not that far on, the badge is left as it was. Zero or
	/// negative points always hide it. This needs a "TopBar2(Clone)" object in the scene.
	/// </summary>
	public void SetManagerLevelPointsNotification()
	{
		int availableManagerLevelPoints = GetAvailableManagerLevelPoints();

		if (availableManagerLevelPoints > 0) {
			if (gameData.clubData.tutorialWins >= 2 && gameData.clubData.tutorialStage >= 2) {
				Transform panel = GameObject.Find ("TopBar2(Clone)").transform.Find ("TopBarLevelPanel").Find ("ManagerLevelNotification");
				panel.gameObject.SetActive (true);
				panel.GetComponentInChildren<Text>().text = availableManagerLevelPoints.ToString();
			}
		} else {
			GameObject panel = GameObject.Find ("TopBar2(Clone)").transform.Find("TopBarLevelPanel").Find("ManagerLevelNotification").gameObject;
			panel.SetActive (false);
		}
	}

	/// <summary>
	/// The static instance keeps the first GameManager. Destroy is deferred to the end of the
	/// frame, so a duplicate still runs the rest of this method before it is removed.
	/// </summary>
	void Awake()
	{
		//prevents double audio sources being spawned
		if(instance == null)
			instance = this;
		else if(instance != this)
			Destroy(this.gameObject);

		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// createDPTexture runs last. Any atlas sprite lookup made before Start has loaded these packs
	/// would miss the pack dictionaries.
	/// </summary>
	void Start ()
	{
		AuthenticateUser();
		SetUpInAppPurchasing();
		translation = GameObject.Find("Startup").GetComponent<Translation>();
		setupLoadingBar();

		//Set up default prefs
		if (!PlayerPrefs.HasKey ("Music")) {
			PlayerPrefs.SetInt ("Music", 1);
		}
		if (!PlayerPrefs.HasKey ("Sfx")) {
			PlayerPrefs.SetInt ("Sfx", 1);
		}

		// The music volume is the 0 or 1 preference used as a float, so music is either full
		// volume or silent.
		GameObject.Find ("MainScreen").transform.Find ("Audio Source").GetComponent<AudioSource> ().volume = PlayerPrefs.GetInt ("Music");

		//Generate Texture links
		createDPTexture("gd");
		createDPTexture("arena-legends-pack");

	}

	public void ToggleBadConnectionFeedback (bool show)
	{
		GameObject.Find ("PersistantCanvas").transform.FindChild ("BadConnectionImage").gameObject.SetActive (show);
	}

	#region LOADING SCREEN GET PLAYER IMAGE METHODS		
	/// <summary>
	/// The "gd" asset is one text holding two base64 parts split by a comma: first the JSON frame
	/// list, then the image bytes. Other packs use separate ".b64" image and ".json" frame
	/// resources. A 1x1 texture is created first because LoadImage replaces its size and contents
	/// with the decoded image.
	/// </summary>
	public void createDPTexture(string packName)
	{
		DPTextureDataList dataPackData = null;
		

		if (packName == "gd")
		{
			//Used for OG packs - without the .b64 sufix
			TextAsset dataPackImageFile = Resources.Load<TextAsset>(packName);
			string[] resArray = dataPackImageFile.text.Split(',');
			string base64dataPackData = resArray[1];
			byte[] dataPackDataBytes = System.Convert.FromBase64String(base64dataPackData);

			dpTextureCombinedDict[packName] = new Texture2D(1,1);
			dpTextureCombinedDict[packName].LoadImage(dataPackDataBytes);

			string base64dataPackJSON = resArray[0];
			byte[] dataPackJSONBytes = System.Convert.FromBase64String(base64dataPackJSON);
			// Encoding.Default decodes the JSON bytes with the platform's default encoding.
			string dataPackJSON = System.Text.Encoding.Default.GetString(dataPackJSONBytes);		

			dataPackData = JsonUtility.FromJson<DPTextureDataList>(dataPackJSON);
		}
		else
		{
			//.b64 converted to texture
			TextAsset dataPackImageFile = Resources.Load<TextAsset>(packName+".b64");
			byte[] dataPackDataBytes    = System.Convert.FromBase64String(dataPackImageFile.text);

			dpTextureCombinedDict[packName] = new Texture2D(1,1);
			dpTextureCombinedDict[packName].LoadImage(dataPackDataBytes);

			//.json for position and size within the larger texture
			TextAsset dataPackFile      = Resources.Load<TextAsset>(packName+".json");
			string dataPackJSON         = dataPackFile.text;

			dataPackData = JsonUtility.FromJson<DPTextureDataList>(dataPackJSON);
		}

		dpTextureCombinedIndexDict[packName] = new Dictionary<string, DataPackTextureInfo>();
		// Frames are keyed by filename. A filename that appears twice keeps the last frame read.
		for (int i = 0; i < dataPackData.frames.Length; i++)
		{
			DPTextureData fileData = dataPackData.frames[i];
			dpTextureCombinedIndexDict[packName][fileData.filename] = new DataPackTextureInfo {
				fileName = fileData.filename,
				h        = fileData.frame.h,
				w        = fileData.frame.w,
				x        = fileData.frame.x,
				y        = fileData.frame.y,
			};
		}

	}

	/// <summary>
	/// Replaces every data pack field on gameData, then calls recreateGameCanvas so the views are
	/// rebuilt from the new pack.
	/// </summary>
	public void setPlayerDataPack(DataPackData[] pd, int dataPackID, string dataPackName, int dataPackVote, int dataPackRating, int dataPackChanged = 1, int numPackEditSlots = 0)
	{	
		gameData.dataPackData = pd;
		gameData.dataPackID   = dataPackID;
		gameData.dataPackName = dataPackName;
		gameData.dataPackVote = dataPackVote;
		gameData.dataPackRating = dataPackRating;
		gameData.dataPackChanged = dataPackChanged;
		gameData.numPackEditSlots = numPackEditSlots;

		recreateGameCanvas();
	}

	/// <summary>
	/// The empty-string return depends on gameData.playerData, not on dataPackData. The search
	/// takes the first entry with a matching PlayerDataID. Callers must pass an id that exists in
	/// gameData.dataPackData, or the null entry throws NullReferenceException when its URL is read.
	/// </summary>
	public string getPlayerUrl(int playerDataID, bool isActionImg=false)
	{
		if (gameData.playerData.Length == 0)
		{
			return string.Empty;
		}

		DataPackData dataPackData = null;
		for (int i = 0; i < gameData.dataPackData.Length; i++)
		{
			if (gameData.dataPackData[i].PlayerDataID == playerDataID)
			{
				dataPackData = gameData.dataPackData[i];
				break;
			}
		}

		string url = dataPackData.ImageURL;

		if (isActionImg)
		{
			url = dataPackData.ImageURLAction;
		}

		return (url);
	}

	/// <summary>
	/// For big images the normal-size image is requested first, with caching, so go shows something
	/// while the big one downloads. The returned texture comes from the second call and is null
	/// unless that image was already cached.
	/// </summary>
	public Texture2D getPlayerImage(int playerID, GameObject go = null, bool isActionImg = false, bool isBigImg = false)
	{
		Texture2D playerImage = null;

		string url = getPlayerUrl(playerID, isActionImg);

		if (isBigImg) {
			getPlayerImageFromURL (url, go, isActionImg, false, true);
		}

		playerImage = getPlayerImageFromURL (url, go, isActionImg, isBigImg);
		return (playerImage);
	}

	/// <summary>
	/// Nickname is used only when there is no surname. With a surname, "f" gives the forename and
	/// "" or "s" gives the surname. Without one, "f" gives an empty string and "" or "s" gives the
	/// nickname. Example: a player with only a nickname and type "f" returns "".
	/// </summary>
	public string getPlayerName(int playerDataID, string type = "")
	{
		if (gameData.playerData.Length == 0)
		{
			return string.Empty;
		}

		DataPackData dataPackData = null;
		for (int i = 0; i < gameData.dataPackData.Length; i++)
		{
			if (gameData.dataPackData[i].PlayerDataID == playerDataID)
			{
				dataPackData = gameData.dataPackData[i];
				break;
			}
		}
		
		string playerName = dataPackData.Nickname;

		if (dataPackData.Surname != string.Empty && dataPackData.Surname != null)
		{
			playerName = dataPackData.Surname;

			if (type == "f")
			{
				playerName = dataPackData.Forename;
			}
			else if (type == "s")
			{
				playerName = dataPackData.Surname;
			}
		}
		else
		{
			if (type == "f")
			{
				playerName = string.Empty;
			}
			else if (type == "s")
			{
				playerName = dataPackData.Nickname;
			}
		}

		return playerName;

	}

	/// <summary>
	/// When the image is not cached yet, getPlayerImage returns null, so a blank 256x256 texture is
	/// wrapped instead. The caller always gets a sprite with a centred pivot.
	/// </summary>
	public Sprite getPlayerImageSprite(int playerID, bool isAction = false)
	{
		Texture2D tex2d = getPlayerImage(playerID, null, isAction);

		Sprite sprite = null;

		if (tex2d != null) {
			sprite	= Sprite.Create(tex2d, new Rect(new Vector2(0, 0), new Vector2(tex2d.width, tex2d.height)), new Vector2(0.5f, 0.5f));

		} else {
			tex2d = new Texture2D (256, 256, TextureFormat.RGB24, false);
			sprite = Sprite.Create(tex2d, new Rect(new Vector2(0, 0), new Vector2(256, 256)), new Vector2(0.5f, 0.5f));
		}

		return sprite;
	}

	/// <summary>
	/// The cache key is the URL, with "-big" added for big images, so both sizes of one URL are
	/// cached apart. The branches are tried in order: empty URL, texture cache, sprite cache, then
	/// loading. Only the empty-URL and cached branches return a texture. The loading branches
	/// return null and set go's sprite themselves, or leave it to the coroutine.
	/// </summary>
	public Texture2D getPlayerImageFromURL (string url, GameObject go = null, bool isActionImg = false, bool isBigImg = false, bool cache = true)
	{
		string urlFilepath = string.Empty;
		string keyValue = url;

		if (isBigImg) {
			keyValue += "-big";
		}

		// urlFilepath is the file name from the URI path with no extension. Example: a path ending
		// in p12-action.png gives "p12-action". A URL that cannot be parsed leaves it empty, and
		// the exception is swallowed.
		try {
			Uri uri = new System.Uri (url);
			urlFilepath = System.IO.Path.GetFileNameWithoutExtension (uri.AbsolutePath);
		} catch {
		}

		Texture2D returnTexture = null;
		Sprite returnSprite = null;	

		// An empty URL gets a fresh 256x256 texture to return. Any target image shows the
		// placeholder sprite for action or normal images instead.
		if (url.Length == 0)
		{
			returnTexture = new Texture2D(256, 256);
			
			if (go != null)
			{
				Sprite playerSprite = Sprite.Create(returnTexture, new Rect(new Vector2(0, 0), new Vector2(returnTexture.width, returnTexture.height)), new Vector2(0.5f, 0.5f));
				
				if (isActionImg)
				{
					go.GetComponent<UnityEngine.UI.Image>().sprite = spriteNoPlayerAction;
				}
				else
				{
					go.GetComponent<UnityEngine.UI.Image>().sprite = spriteNoPlayer;
				}
			}
		}
		else if (PlayerFunctions.playerTextures.ContainsKey(keyValue))
		{
			returnTexture = PlayerFunctions.playerTextures[keyValue];

			if (go != null)
			{
				Sprite playerSprite = Sprite.Create(returnTexture, new Rect(new Vector2(0, 0), new Vector2(returnTexture.width, returnTexture.height)), new Vector2(0.5f, 0.5f));
				go.GetComponent<UnityEngine.UI.Image>().sprite = playerSprite;
			}			
		}
		else if (PlayerFunctions.playerSprites.ContainsKey(keyValue))
		{
			returnSprite = PlayerFunctions.playerSprites[keyValue];
			returnTexture = returnSprite.texture;

			if (go != null)
			{
				go.GetComponent<UnityEngine.UI.Image>().sprite = returnSprite;
			}
		}
		else
		{
			// Both checks use case-sensitive string.Contains. A name containing both
			// "Default_Action" and "-action" takes the arena-legends-pack branch, because that
			// check comes first.
			bool isDefaultAction = urlFilepath.Contains("Default_Action");
			bool isActionFile = urlFilepath.Contains("-action");
			// Big images always go to the download coroutine, even when their name matches an
			// atlas frame.
			if (isBigImg)
			{
				StartCoroutine (PlayerFunctions.UpdateDPImage (url, go, 0, isBigImg, true));
			}
			else if (isDefaultAction)
			{
				// The extension is added back because atlas frames are indexed by full file name.
				Sprite sprite = getSpriteFromDPTexture("arena-legends-pack", urlFilepath+".png");
				if (go != null)
				{
					go.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
				}
				if (cache)
				{
					PlayerFunctions.playerSprites[keyValue] = sprite;
				}
			}
			else if (isActionFile)
			{
				Sprite sprite = getSpriteFromDPTexture("gd", urlFilepath+".png");
				if (go != null)
				{
					go.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
				}
				if (cache)
				{
					PlayerFunctions.playerSprites[keyValue] = sprite;
				}
			}
			else
			{
				StartCoroutine (PlayerFunctions.UpdateDPImage (url, go, 0, isBigImg, cache));
			}
		}

		return returnTexture;
	}

	/// <summary>
	/// The pack must already be loaded by createDPTexture, or the dictionary indexer throws
	/// KeyNotFoundException. A file name missing from the pack returns null. The y coordinate is
	/// flipped because frame y counts from the top while Unity Rects count from the bottom.
	/// Example: atlas height 1024, frame y 100 and h 200 give a Rect y of 724. The pivot is the
	/// bottom-left corner.
	/// </summary>
	public Sprite getSpriteFromDPTexture(string packName, string fileName)
	{
		Sprite outSprite = null;

		if (dpTextureCombinedIndexDict[packName].ContainsKey(fileName))
		{
			DataPackTextureInfo dpti = dpTextureCombinedIndexDict[packName][fileName];
			outSprite = Sprite.Create(dpTextureCombinedDict[packName], 
			                          new Rect(dpti.x, dpTextureCombinedDict[packName].height-dpti.y-dpti.h, dpti.w, dpti.h),
			                          new Vector2(0,0));
		}

		return outSprite;
	}
	#endregion

	/// <summary>
	/// amountStartTime works as the duration in seconds. Example: 100 to 200 over 2 seconds shows
	/// 150 once tAnimation reaches 0.5. Lerp clamps t, so an overshoot still shows 200. The
	/// animation stops on the first call after t reaches 1, and that call has already shown the end
	/// value. A null amountComponent stops it at once.
	/// </summary>
	private void updateIntTextField()
	{
		if (amountComponent == null) {
			updateAmountAnimation = false;
		} else {
			int currentAmount = (int)Mathf.Round(Mathf.Lerp(amountStartAnimation, amountEndAnimation, tAnimation));
			amountComponent.GetComponent<Text>().text = Util.NumberFormatter (currentAmount);

			if (tAnimation < 1)
			{ 
				tAnimation += Time.deltaTime / amountStartTime;
			}
			else {
				updateAmountAnimation = false;
			}
		}
	}
		
	/// <summary>
	/// After a 0.5 second delay it hides the init screen and plays the reward animation. It then
	/// branches on tutorial progress. With no wins and stage 0, the first pack is set up. With no
	/// wins but a later stage, the tutorial match resumes at that stage. Otherwise nothing more
	/// happens.
	/// </summary>
	private System.Collections.IEnumerator hideSplashScreen()
	{
		yield return new WaitForSeconds(0.5f);

		GameObject.Find ("InitScreen").SetActive (false);
		MatchRewardsAnimation ();

		if (gameData.clubData.tutorialWins == 0 && gameData.clubData.tutorialStage == 0) {
			setupInitialPack ();
		} else if (gameData.clubData.tutorialWins == 0 && gameData.clubData.tutorialStage > 0) {
			PlayerIOMultiplayer mp = GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>();
			mp.StartTutorialGame(0, gameData.clubData.tutorialStage); // zero for tutorial
		}
	}
		
	/// <summary>
	/// loadingInProgress is set even when start equals end, but then the previous targets are kept.
	/// Example: 90 to 120 out of 100 moves the bar from 90 to 100 while the text counts from 90% to
	/// 120%.
	/// </summary>
	public void startProgressBarTransition(int startVal, int endVal, int totalVals, float time){
		loadingInProgress = true;
		if (startVal != endVal) {
			animateTime = time;
			t = 0;
			barTextStart = startVal;
			barTextEnd = endVal;
			barStart = startVal > totalVals ? totalVals : startVal;
			barEnd = endVal > totalVals ? totalVals : endVal;
			barTotal = totalVals;
			barTextAppend = "%";
		}
	}

	/// <summary>
	/// Each call moves t forward by one frame's share of animateTime. Lerp clamps t at 1, so the
	/// bar settles on its end value. loadingBarFinished is set only when a finished transition's
	/// text end equals barTotal, so only a move that ends exactly at the total completes loading.
	/// </summary>
	void moveProgressBar()
	{
		barInner.sizeDelta = new Vector2(Mathf.Lerp(barStart*progressChunkWidth, barEnd*progressChunkWidth, t), barInner.sizeDelta.y);
		barText.text = Mathf.Round(Mathf.Lerp(barTextStart, barTextEnd, t)).ToString()+barTextAppend;

		if(t<1){
			t+= Time.deltaTime/animateTime;
		} else {
			if (barTotal == barTextEnd) {
				loadingBarFinished = true;
			}
		}
	}

	/// <summary>
	/// Destroying the object named GameManager and reloading the active scene starts a new session.
	/// Because Unity's == null is true for destroyed objects, the new scene's GameManager can take
	/// over the static instance in its Awake.
	/// </summary>
	public void RestartApp()
	{
		Util.DebugLog ("###GameManager.RestartApp()");

		matchJustFinished = false;
		authenticationAttempts = 0;
		Destroy(GameObject.Find ("GameManager"));
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	/// <summary>
	/// Nothing plays unless the Sfx preference is 1. Two sources let a second clip play without
	/// cutting off the first. Assigning a clip to a playing source and calling Play restarts that
	/// source with the new clip.
	/// </summary>
	public void PlayClip(AudioClip audioClip, bool useAudioSource2 = false)
	{
		if (PlayerPrefs.GetInt ("Sfx") == 1) {
			if (useAudioSource2) {
				asource2.clip = audioClip;
				asource2.Play ();
			} else {
				asource.clip = audioClip;
				asource.Play ();
			}
		}
	}
}
