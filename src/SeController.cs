using BRITEVEX.Player.PlayerFunctions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class SeController : MonoBehaviour
{
	// Holds data for a card so that the bot can randomly select a card
	public class CardData
	{
		public string cardName;
	}

    //Prefab of the player for home
    public GameObject playerPrefab1;
    //Prefab of the player for away
    public GameObject playerPrefab2;
    
    //Prefab of the keeper for home
    public GameObject keeperPrefab;
    //Prefab of the referee
    public GameObject refereePrefab;
    //Prefab of the pitch
    public GameObject pitchPrefab;
    //Prefab of the ball
    public GameObject newBallPrefab;
    //Mesh of the ball
    public Material ballYellowMat;
    //Prefab for on pitch details
    public GameObject playerDetailsPrefab;
    //Prefab for on pitch player info
    public GameObject playerInfoPrefab;
    //Prefab for on bottom player info
    public GameObject playerBottomBarPrefab;
    //Prefab for the subs player info
    public GameObject playerBottomBarSubPrefab;
    //Animator for the injured icon
    public RuntimeAnimatorController pulseAnimator;

    //Ghost player
    public GameObject playerPreview;

    //Goal clicked target
    public GameObject tapPreview;
    /// <summary>
    /// Instance of tapPreview made in Start and parented to this object; ShowTargetPoint moves it
    /// and picks which sprite shows, HideTargetPoint hides it.
    /// </summary>
    private GameObject target;

    /// <summary>
    /// Start overwrites both colours from the fixture's hex colour strings, so inspector values
    /// only matter before Start; they tint detail circles, fitness bars and the two team highlight
    /// materials.
    /// </summary>
    public Color homeColour;
	public Color awayColour;

    //PowerWalkCircle
    public GameObject powerupCircle;

	//Track player data
	private const int NUM_PLAYERS = 12;
	/// <summary>
	/// Start hides generated outfield objects whose array index is above this value, i.e. index 8
	/// onward; after that the engine's onPitch flags decide visibility every frame through
	/// setActive.
	/// </summary>
	private const int STARTING_PLAYERS = 7;
	/// <summary>
	/// In Start, bottom-bar entries with fixture index up to this value get a hidden sub icon;
	/// higher entries are placed into slots Sub1, Sub2 and so on (entry 6 goes into Sub1).
	/// </summary>
	private const int PITCH_PLAYERS = 5;
	/// <summary>
	/// Seeds prevClock so the first clock comparison in Update treats the clock as not yet having
	/// crossed the 30 s or 0 s thresholds.
	/// </summary>
	private const int INIT_MATCH_TIME_SECS = 180;
	/// <summary>
	/// Outfield scene objects indexed by shirt minus 2. Start fills indices 0 to 10 from fixture
	/// entries 2 to 12 where those entries are not null, so index 11 is left empty.
	/// </summary>
	private GameObject[] team1Players = new GameObject[NUM_PLAYERS];
	private GameObject[] team2Players = new GameObject[NUM_PLAYERS];
	/// <summary>
	/// Detail-circle objects parented under the matching player object, using the same
	/// shirt-minus-2 indexing as the player arrays.
	/// </summary>
	private GameObject[] team1PlayerPlayerDetails = new GameObject[NUM_PLAYERS];
	private GameObject[] team2PlayerPlayerDetails = new GameObject[NUM_PLAYERS];
	/// <summary>
	/// Controllers found in the children of each detail object; every per-shirt UI update in Update
	/// and the getters below goes through these.
	/// </summary>
	private PlayerDetailsCircleController[] team1PlayerPlayerDetailsController = new PlayerDetailsCircleController[NUM_PLAYERS];
	private PlayerDetailsCircleController[] team2PlayerPlayerDetailsController = new PlayerDetailsCircleController[NUM_PLAYERS];
	/// <summary>
	/// Indexed directly by shirt number, hence the extra slot: Start fills index 1 for the keeper
	/// and index i + 1 for each present fixture entry of the local side, while index 0 is never
	/// filled.
	/// </summary>
	private GameObject[] playerGhosts = new GameObject[NUM_PLAYERS + 1];
	public GameObject[] team1PlayerUIObjects = new GameObject[NUM_PLAYERS];
	/// <summary>
	/// Bottom-bar sub icons indexed by fixture entry number; Update reads index playerNum for every
	/// cached home player to refresh its fitness bar, so each such entry needs an icon.
	/// </summary>
	public GameObject[] team1PlayerUISubs = new GameObject[NUM_PLAYERS];
	private PlayerUIElement[] team1PlayerUIElements = new PlayerUIElement[NUM_PLAYERS];

    //Track keeper data
    private GameObject team1Keeper;
    private GameObject team2Keeper;
    private GameObject team1KeeperPlayerDetails;
    private GameObject team2KeeperPlayerDetails;
    /// <summary>
    /// Keeper detail controllers sit outside the outfield arrays, so every lookup by shirt must
    /// branch on shirt 1 before subtracting 2.
    /// </summary>
    private PlayerDetailsCircleController team1KeeperPlayerDetailsController;
    private PlayerDetailsCircleController team2KeeperPlayerDetailsController;

    //Track referee data
    private GameObject referee;

    //Track ball data
    public GameObject ball;


	//Track pitch data
	private GameObject pitch;

    //Fitness colours 
    public Color[] fitnessColour;

	//Track formation data
    private int homeFormationIndex = 0;
    /// <summary>
    /// Rows of [x, y] board coordinates taken from formationdata.arenaFormations; row 0 places the
    /// keeper and rows 1 to 4 the first four outfield objects, scaled in updatePlayerPositions.
    /// </summary>
    private int[][] homeFormation;
    private int[][] awayFormation;

  	private float pitchWidth;
	private float pitchHeight;

    /// <summary>
    /// Set only through IsHome. When true, player positions, the ball position and ball spin are
    /// negated on both axes, which turns the pitch by 180 degrees for an away viewer.
    /// </summary>
    private bool flipPitch = false;
    /// <summary>
    /// Copied into the match on every frame; when true Update also sets the match's aheadTime to
    /// MP_DELAY before stepping it.
    /// </summary>
    public bool isMaster;

    public cSoccerEngine sm;
    /// <summary>
    /// Running time returned by the engine's update. Subtracting match.time gives the live time
    /// that every position, speed, rotation and ball query in this class uses.
    /// </summary>
    public float time = 0f;
    /// <summary>
    /// Card ID (above 1000) of the last player card played, or 0 for none; drawPlayerOnBallName
    /// counts justSubbedCountdown down from 2 s while it is set.
    /// </summary>
    private int justSubbed = 0;

    public int timeInt = 0;
    public int timeIntPrev = 0;

    int cardCounter = 0;
	float selCardslotOppenentTime = 0f;

	private bool doneCards = false;

    private GameManager gm;

    public GameObject popUpGameText;
    public GameObject goalPopup;
    GameObject currentPopup = null;

    public bool matchEnded = false;

    private bool matchStarted = false;

    /// <summary>
    /// Latches once either side's score reaches 5, so the max-goal popup and whistle run a single
    /// time per match.
    /// </summary>
    private bool maxGoalWinDisplayed;

    #region Bot Mode Vars
	// Bool to signal that the match is being played by a bot
    private bool botMode = false;
	// Bot that will interact with the match
    private Bot bot;
    #endregion

    #region CameraMoveVars
	/// <summary>
	/// SmoothDamp velocity state for the camera rig, carried between frames; each is tied to the
	/// rig axis it damps in Update.
	/// </summary>
	float dampedCameraPosY;
	float dampedCameraPosX;
    #endregion

    float maxTimeToProceedTo;

	/// <summary>
	/// Seconds. Used as the master's aheadTime and also as the factor the loose ball's angular
	/// velocity is scaled by in Update.
	/// </summary>
	public const float MP_DELAY = 0.3f;

    /// <summary>
    /// Starts at the 2 s maximum and is reset to it by doCardUI and by drawPlayerOnBallName once it
    /// runs below zero.
    /// </summary>
    private float justSubbedCountdown = 2f;
    private const float SUBBED_DISP_COUNT_MAX = 2f;

    //Util dependent structure
	public Quaternion ballRot = new Quaternion(0, 0, 0, 1);

    // Match Card templates
    public GameObject attackCardPrefab;
    public GameObject defenceCardPrefab;
    public GameObject keeperCardPrefab;
    public GameObject fitnessCardPrefab;
    public GameObject powerCardPrefab;
    public GameObject speedCardPrefab;
    public GameObject teamFitnessCardPrefab;
    public GameObject shotCardPrefab;
	public GameObject powerUpTextPrefab;
    public GameObject playerCardPrefab;

    GameObject ap;
    /// <summary>
    /// First, second and third AudioSource components on the AudioPlayer object: asource carries
    /// whistles, boos, misses and goal cheers; asource2 the end whistle and cheer sequence;
    /// backgroundAudioSource the looping crowd whose volume follows the ball.
    /// </summary>
    AudioSource asource;
    AudioSource asource2;
    AudioSource backgroundAudioSource;
    MatchAudioController mac;
    /// <summary>
    /// Grows by the engine delta each frame outside the interactive tutorial; the miss clip can
    /// only replay after it exceeds 10 s, except in the case checked separately.
    /// </summary>
    float missSoundLastPlayed = 0f;

    // Used for calculating the position of cards on screen
	private float screenWidthScale;
	/// <summary>
	/// Screen pixels per canvas unit, set once in OnGUI; PlayBotCard multiplies canvas points by
	/// these before converting to world space and divides by them to place floating text.
	/// </summary>
	private float screenHeightScale;

    private MatchCardCycler cardController;
    private PlayerBottomBarController playerController;

    /// <summary>
    /// Shirt last shown in the card cycler and bottom bar; Update only re-shows cards and resets
    /// the ability buttons when the selected shirt differs from this.
    /// </summary>
    int lastClosestPlayer = 0;
    /// <summary>
    /// Mirrors whether PitchInputHandler currently has ability buttons set up, so Update calls
    /// SetupButtonAbility or ClearButtonAbility only on a change.
    /// </summary>
    private bool showingAbilityOnButtons;
    public bool tutorialTackleButtonsHidden = false;

    //Trying to work out if the player on ball has changed
    GameObject lastInPossession;
    GameObject lastHighlightedPlayer;

    public Material homeTeamHighlightMaterial;
    public Material awayTeamHighlightMaterial;

    /// <summary>
    /// When above zero it replaces the nearest home player as the selected shirt in Update; Update
    /// resets it to 0 on any frame where the local side has the ball.
    /// </summary>
    public int barOverridingPlayerNum = 0;
    public int shotDirection = 0;
    /// <summary>
    /// Set by ShowTargetPoint type 0 and cleared by Update once timeSinceShotDirectionGiven reaches
    /// shotDirectionTime; Update advances that timer only while this flag is set.
    /// </summary>
    public bool shotDirectionSet = false;
    public float shotDirectionTime = 2f;
    public float timeSinceShotDirectionGiven = 0f;

    //power-up stuff
    GameObject CardPowerBackGame, CardPowerFront, CardPowerFront2;
    public GameObject countdownTimer;

	public RectTransform cpb { get; private set; }
	public RectTransform cpf { get; private set; }
	/// <summary>
	/// Its fillAmount is set every frame to team power divided by the maximum of 10.
	/// </summary>
	public Image cpf2 { get; private set; }//sprite image fill

    Text cardTimeText;

    /// <summary>
    /// Edge flag so the blink animator bool is written only when power reaches or leaves the full
    /// value of 10, not on every frame.
    /// </summary>
    public bool cardPowerFullShimmer = false;

    // On Ball and Off Ball buttons
    GameObject onBallButtons;
    GameObject offBallButtons;

    float prevClock;

    /// <summary>
    /// Defaults to true; the IsHome setter keeps flipPitch as its opposite.
    /// </summary>
    private bool isHome = true;

    /// <summary>
    /// Read from an integer preference in Start, so it can only be a whole number. 0 mutes all
    /// effects and 1 is full volume.
    /// </summary>
    private float sfxVolume;

    int awayFormationIndex = 1;

    /// <summary>
    /// Shared generator for spawn and celebration randomness, so repeated calls within one frame
    /// still get different values.
    /// </summary>
    System.Random globalRand = new System.Random();

    /// <summary>
    /// Starts at 0.02 and Start adds the pitch quad's local y to it; pitchToWorld adds it to every
    /// mapped y and worldToPitch subtracts it again.
    /// </summary>
    float playerOffsetY = 0.02f;
    float cameraCos = 0.81915f;
    /// <summary>
    /// World-space size of the drawn pitch. Start divides length by cameraCos, so 7 becomes about
    /// 8.545 before any mapping uses it.
    /// </summary>
    float width = 4.75f;
    float length = 7f;
    /// <summary>
    /// Depth of the pitch quad. Players start at zPos - 0.5, formation placement uses zPos + 0.5,
    /// engine moves use zPos - 0.93 and the ball zPos - 1.
    /// </summary>
    float zPos = 12f;

    /// <summary>
    /// Pitch size in engine units. pitchToWorld maps engine y across realPitchWidth to world x and
    /// engine x along realPitchLength to world y, e.g. engine y 39 becomes 39 / 78 * 4.75 = 2.375.
    /// </summary>
    float realPitchWidth = 78;
    float realPitchLength = 104;

    /// <summary>
    /// Start overwrites this with 7529 before passing it to the cSoccerEngine constructor.
    /// </summary>
    public int debugSeed = 11234567;

    int countMax = 10;

    /// <summary>
    /// Read only by MouseToPitch, which multiplies its pitch x result by this factor.
    /// </summary>
    float pitchScaleY = 1.2f;
    bool passShootButtonsShown = true;

    /// <summary>
    /// Start at -1 so the first Update always sees a change of team in possession and marks the
    /// player on the ball.
    /// </summary>
    int teamLastInPossession = -1;
    int playerLastInPossession = -1;

    /// <summary>
    /// Anchored position the inactive on-ball or off-ball button panel is parked at.
    /// </summary>
    Vector2 offScreenLoc = new Vector2(0f, -200f);

    /// <summary>
    /// SmoothDamp velocity state per player, indexed by shirt minus 1 so the keeper uses index 0;
    /// the rotation arrays below work the same way.
    /// </summary>
    float[] team1PlayerSpeeds = new float[NUM_PLAYERS];
	float[] team2PlayerSpeeds = new float[NUM_PLAYERS];
	float[] team1PlayerRotations = new float[NUM_PLAYERS];
	float[] team2PlayerRotations = new float[NUM_PLAYERS];
    List<CardData> availableCards = new List<CardData> {
        new CardData { cardName = "BoostCardAttack" },
        new CardData { cardName = "BoostCardDefence" },
        new CardData { cardName = "BoostCardKeepeer" },
        new CardData { cardName = "BoostCardPlayerFitness" },
        new CardData { cardName = "BoostCardPower" },
        new CardData { cardName = "BoostCardSpeed" },
        new CardData { cardName = "BoostCardTeamFitness" }
	};

    /// <summary>
    /// Lets OnGUI compute the screen scale on its first call only.
    /// </summary>
    bool runOnce = true;

    #region Width Height Scale Calculations
    public float xScale = 1027f;
	public float xOffset = 3f;
	public float yScale = 987f;
	public float yOffset = -486;
	#endregion


	#region IsHome Property
	/// <summary>
	/// Setting it also sets flipPitch to the opposite value, which getPlayerPosition, the ball code
	/// in Update and GetCurrentPlayersTeamPower read. Start reads isHome to choose which side gets
	/// click hitboxes, ghosts and bottom-bar entries, so it must be set before Start runs to affect
	/// those.
	/// </summary>
	public bool IsHome
	{
		get { return isHome; }
		set
		{
			isHome = value;

			if (isHome)
			{
				flipPitch = false;
			}
			else
			{
				flipPitch = true;
			}
		}
	}
	#endregion


	#region MatchStarted Property
	/// <summary>
	/// Read-only view of the flag set by StartMatch and PauseMatchToggle; while it is false Update
	/// steps the engine with a zero delta.
	/// </summary>
	public bool MatchStarted
	{
		get { return matchStarted; }
	}
	#endregion


    //========================================================================================================================


    void Start()
    {
		// Set the camera padding based on camera position at 75 degree angle
		length = length / cameraCos;

        // Start runs once per match scene. The length has just been stretched by 1 / cameraCos (7
        // becomes about 8.545), which widens every y mapping in pitchToWorld, worldToPitch and
        // updatePlayerPositions.
        ballRot = Quaternion.identity;

        // A GameObject named GameManager must exist; startMatch is called on it before the engine
        // is built, and its g_fixInfo supplies the teams, players, colours and config used
        // throughout Start.
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        gm.startMatch();

        //Set the initial clock variable for seeing when the clock has changed
        prevClock = INIT_MATCH_TIME_SECS;
        //AudioListener
        ap = GameObject.Find("AudioPlayer");
        asource = ap.GetComponent<AudioSource>();
        // The AudioPlayer object needs at least three AudioSource components; indices 1 and 2 are
        // taken by position, so their order on the object matters.
        asource2 = ap.GetComponents<AudioSource>()[1];
        backgroundAudioSource = ap.GetComponents<AudioSource>()[2];
        mac = ap.GetComponent<MatchAudioController>();
        // PlayerPrefs returns 0 when the key is missing, which mutes both effect sources and,
        // later, the crowd loop that Update scales by this value.
        sfxVolume = PlayerPrefs.GetInt("Sfx");
        asource.volume = sfxVolume;
        asource2.volume = sfxVolume;
        
        backgroundAudioSource.clip = mac.Crowd;
        // The crowd loop starts silent; Update sets its volume from the ball's distance to either
        // goal outside the interactive tutorial.
        backgroundAudioSource.volume = 0f;
        backgroundAudioSource.loop = true;
        backgroundAudioSource.Play();

        SeFixtureInfo fixInfo = gm.g_fixInfo;

        // The seed is fixed, then passed with gm and 0 into the engine; setController hands the
        // match a reference to this controller.
        debugSeed = 7529;

        sm = new cSoccerEngine(debugSeed, gm, 0);
        sm.match.setController(this);

        //Set colours (Will need to be pulled in from data)
        homeColour = Util.HexToColour(gm.g_fixInfo.fixtureInfo.home.colour);
		awayColour = Util.HexToColour(gm.g_fixInfo.fixtureInfo.away.colour);

        // Generator types used below: 2 for both keepers, 0 for home outfield players, 1 for away
        // outfield players. Keepers come from fixture entry 1 and outfield players from entries 2
        // to 12.
        PlayerModelGenerator playerGenerator = GameObject.Find("PlayerGenerator").GetComponent<PlayerModelGenerator>();

        // Created once and reused by ShowTargetPoint and HideTargetPoint.
        target = (GameObject)Instantiate(tapPreview, transform, false);

        #region TEAM 1 KEEPER START LOCATION SETUP
        //Create keeper team1
        team1Keeper = playerGenerator.GeneratePlayer(gm.g_fixInfo.fixtureInfo.home.players[1], 2);
        team1Keeper.name = "KeeperSprite1";
        team1Keeper.transform.SetParent(transform, false);
        team1Keeper.transform.Translate(Vector2.left * 2);

		team1KeeperPlayerDetails = Instantiate(playerDetailsPrefab);
		team1KeeperPlayerDetailsController = team1KeeperPlayerDetails.GetComponentInChildren<PlayerDetailsCircleController>();
		team1KeeperPlayerDetails.name = "team1KeeperPlayerDetails";
		team1KeeperPlayerDetails.transform.SetParent(team1Keeper.transform, false);
		team1KeeperPlayerDetails.transform.localPosition = new Vector3(0, 0, 0);
		// The details prefab needs at least three children: child 0 holds FeetCircle, child 1 the
		// usable-player highlight toggled by ShowUsablePlayers, child 2 the possession marker
		// whose children 0 and 1 take the team colour sprite and highlight material.
		team1KeeperPlayerDetails.transform.GetChild(2).GetChild(0).GetComponent<SpriteRenderer>().color = homeColour;
		team1KeeperPlayerDetails.transform.GetChild(2).GetChild(1).GetComponent<MeshRenderer>().material = homeTeamHighlightMaterial;
		team1KeeperPlayerDetailsController.setFitnessColour(homeColour);
		// Only the home keeper gets an enabled click hitbox, set up with shirt 1 and the keeper
		// flag; the away keeper's hitbox stays as the prefab has it.
		Transform clickHitboxKeeper = team1KeeperPlayerDetails.transform.FindChild("ClickHitbox");
		clickHitboxKeeper.GetComponent<SubPitchButton>().SetSubButton(1, true);
		clickHitboxKeeper.GetComponent<PlayerPitchButton>().SetPlayer(1, true);
		clickHitboxKeeper.GetComponent<BoxCollider2D>().enabled = true;
        
		// Ghost slot 1 is created for the keeper whichever side is local. Speed 16 with animator
		// playback speed 0 holds the ghost in a paused running pose.
		playerGhosts[1] = (GameObject)Instantiate(playerPreview, transform, false);
		playerGhosts[1].SetActive(false);
		Animator playerGhostAnimatorKeeper = playerGhosts[1].transform.GetChild(0).GetComponent<Animator>();
		playerGhostAnimatorKeeper.SetFloat("Speed", 16);
		playerGhostAnimatorKeeper.speed = 0;
        #endregion

        #region TEAM 2 KEEPER START LOCATION SETUP
        //Create keeper team2
        team2Keeper = playerGenerator.GeneratePlayer(gm.g_fixInfo.fixtureInfo.away.players[1], 2);
        team2Keeper.name = "KeeperSprite2";
        team2Keeper.transform.SetParent(transform, false);
        team2Keeper.transform.Translate(Vector2.left * 2);

		team2KeeperPlayerDetails = Instantiate(playerDetailsPrefab);
		team2KeeperPlayerDetailsController = team2KeeperPlayerDetails.GetComponentInChildren<PlayerDetailsCircleController>();
		team2KeeperPlayerDetails.name = "team2KeeperPlayerDetails";
		team2KeeperPlayerDetails.transform.SetParent(team2Keeper.transform, false);
		team2KeeperPlayerDetails.transform.localPosition = new Vector3(0, 0, 0);
		team2KeeperPlayerDetails.transform.GetChild(2).GetChild(0).GetComponent<SpriteRenderer>().color = awayColour;
		team2KeeperPlayerDetails.transform.GetChild(2).GetChild(1).GetComponent<MeshRenderer>().material = awayTeamHighlightMaterial;
		team2KeeperPlayerDetailsController.setFitnessColour(awayColour);
        #endregion

        #region TEAM 1 PLAYER START LOCATION SETUP
        //Set the colours of the team selection circles and matchday people
        homeTeamHighlightMaterial.color = homeColour;
		// Every detail circle of a side shares these materials, so tinting them here colours all
		// of that side's highlights, including the keepers set up above.
		awayTeamHighlightMaterial.color = awayColour;
		//Test generation for home
		for (int i = 1; i < NUM_PLAYERS+1; i++)
		{
			// i reaches NUM_PLAYERS but this check skips that last pass, so fixture entries 2 to
			// 12 map to array indices 0 to 10; the fixture players array therefore needs at least
			// 13 entries.
			if (i < NUM_PLAYERS)
			{
				//Get the player type
				SeFixtureInfo.SePlayerInfo pinfoH = gm.g_fixInfo.fixtureInfo.home.players[i+1];
				if (pinfoH != null)
				{
					team1Players[i - 1] = playerGenerator.GeneratePlayer(pinfoH, 0);
					team1Players[i - 1].transform.SetParent(transform, false);
					// Each player is nudged left by i world units and pushed to depth zPos - 0.5;
					// updatePlayerPositions in initMatch and movePlayer in Update later replace
					// this position.
					team1Players[i - 1].transform.Translate(Vector2.left * (i * 1f));
					team1Players[i - 1].transform.localPosition = new Vector3(team1Players[i - 1].transform.localPosition.x, team1Players[i - 1].transform.localPosition.y, zPos - 0.5f);
					// An index above STARTING_PLAYERS means fixture entry 10 onward starts hidden
					// along with its detail circle.
					if (i - 1 > STARTING_PLAYERS)
						team1Players[i - 1].SetActive(false);

					team1PlayerPlayerDetails[i - 1] = Instantiate(playerDetailsPrefab);
					team1PlayerPlayerDetailsController[i - 1] = team1PlayerPlayerDetails[i - 1].GetComponentInChildren<PlayerDetailsCircleController>();


					team1PlayerPlayerDetails[i - 1].transform.SetParent(team1Players[i - 1].transform, false);
					team1PlayerPlayerDetails[i - 1].transform.localPosition = new Vector3(0, 0, 0);
					team1PlayerPlayerDetails[i - 1].transform.GetChild(2).GetChild(0).GetComponent<SpriteRenderer>().color = homeColour;
					team1PlayerPlayerDetails[i - 1].transform.GetChild(2).GetChild(1).GetComponent<MeshRenderer>().material = homeTeamHighlightMaterial;
					if (i - 1 > STARTING_PLAYERS)
						team1PlayerPlayerDetails[i - 1].SetActive(false);
					
					// Only the local side's outfield hitboxes are enabled; SetSubButton and
					// SetPlayer receive i + 1, the fixture entry number that serves as the shirt
					// number elsewhere.
					if (isHome)
					{
						Transform clickHitbox = team1PlayerPlayerDetails[i - 1].transform.FindChild("ClickHitbox");
						clickHitbox.GetComponent<SubPitchButton>().SetSubButton(i+1, false);
						clickHitbox.GetComponent<BoxCollider2D>().enabled = true;
						clickHitbox.GetComponent<PlayerPitchButton>().SetPlayer(i+1, false);
					}
					// With i + 1 running from 2 to 12, this check skips only entry 12, whose
					// controller keeps the prefab's fitness colour.
					if (i + 1 < NUM_PLAYERS && i + 1 > 1)
					{
						team1PlayerPlayerDetailsController[i - 1].setFitnessColour(homeColour);
					}
				}
			}
		}
        #endregion

        #region TEAM 2 PLAYER START LOCATION SETUP
        //Test generation for away
        for (int i = 1; i < NUM_PLAYERS+1; i++)
		{
			if (i < NUM_PLAYERS)
			{
				//Get the player type
				SeFixtureInfo.SePlayerInfo pinfoA = gm.g_fixInfo.fixtureInfo.away.players[i+1];

				if (pinfoA != null)
				{
					team2Players[i - 1] = playerGenerator.GeneratePlayer(pinfoA, 1);
					team2PlayerPlayerDetails[i - 1] = Instantiate(playerDetailsPrefab);
					team2PlayerPlayerDetailsController[i - 1] = team2PlayerPlayerDetails[i - 1].GetComponentInChildren<PlayerDetailsCircleController>();

					team2Players[i - 1].name = "PitchPlayer2Sprite" + i;
					team2Players[i - 1].transform.SetParent(transform, false);
					team2Players[i - 1].transform.Translate(Vector2.left * (i * 1f));
					team2Players[i - 1].transform.localPosition = new Vector3(team2Players[i - 1].transform.localPosition.x, team2Players[i - 1].transform.localPosition.y, zPos - 0.5f);
					team2PlayerPlayerDetails[i - 1].transform.SetParent(team2Players[i - 1].transform, false);
					team2PlayerPlayerDetails[i - 1].transform.localPosition = new Vector3(0, 0, 0);
					team2PlayerPlayerDetails[i - 1].transform.GetChild(2).GetChild(0).GetComponent<SpriteRenderer>().color = awayColour;
					team2PlayerPlayerDetails[i - 1].transform.GetChild(2).GetChild(1).GetComponent<MeshRenderer>().material = awayTeamHighlightMaterial;
					if (!isHome)
					{
						Transform clickHitbox = team2PlayerPlayerDetails[i - 1].transform.FindChild("ClickHitbox");
						clickHitbox.GetComponent<SubPitchButton>().SetSubButton(i+1, false);
						clickHitbox.GetComponent<BoxCollider2D>().enabled = true;
						clickHitbox.GetComponent<PlayerPitchButton>().SetPlayer(i+1, false);
					}
					if (i + 1 < NUM_PLAYERS && i + 1 > 1)
					{
						team2PlayerPlayerDetailsController[i - 1].setFitnessColour(awayColour);
					}
					if (i - 1 > STARTING_PLAYERS)
					{
						team2Players[i - 1].SetActive(false);
						team2PlayerPlayerDetails[i - 1].SetActive(false);
					}
				}
            }
		}
        #endregion

		//Assign ghosts for the subs of the controlled team.
		for (int i = 1; i < NUM_PLAYERS; i++)
		{
			//Get the player type
			SeFixtureInfo.SePlayerInfo pinfo = null;
            // Ghosts cover the same fixture entries 2 to 12 but only for the side this device
            // controls, stored at index i + 1 so GetPlayerGhost and ShowPlayerGhost can index by
            // shirt.
            if (isHome)
            {
                pinfo = gm.g_fixInfo.fixtureInfo.home.players[i + 1];
            }
            else
            {
                pinfo = gm.g_fixInfo.fixtureInfo.away.players[i + 1];
            }

			if (pinfo != null)
			{
				playerGhosts[i+1] = (GameObject)Instantiate(playerPreview, transform, false);
				playerGhosts[i+1].SetActive(false);
				Animator playerGhostAnimator = playerGhosts[i+1].transform.GetChild(0).GetComponent<Animator>();
				playerGhostAnimator.SetFloat("Speed", 16);
				playerGhostAnimator.speed = 0;
			}
		}

		//Get match plyers from engine and hide / show players
		cMatch thisMatch = sm.match;

		// Index 0 is always home and 1 away; teamCounter follows that order and is the team
		// argument passed to setActive, and in Update to movePlayer.
		string[] teams = new string[] { "home", "away" };
		int teamCounter = 0;
		foreach (string teamString in teams)
		{
			cTeam team = thisMatch.teams[teamString];
			foreach (KeyValuePair<int, cPlayer> entry in team.playerCache)
			{
				cPlayer player = entry.Value;

				// playerNum - 1 converts a shirt into setActive's index, where 0 is the keeper and
				// k is team array index k - 1; shirt 5 therefore reaches team1Players[3].
				setActive(teamCounter, player.playerNum - 1, player.onPitch);
			}

			//this adds an object link to the player class so that the animation changes are applied to the correct player
			foreach (KeyValuePair<int, cPlayer> entry in team.playerCache)
			{
				cPlayer player = entry.Value;

				if (teamString == "home")
				{
					if (player.playerNum == 1)
					{
						player.currentObject = team1Keeper;
					}
					else
					{
						// The engine player keeps this reference; every MakePlayer* method finds
						// the animator through child 0 of it, so a player missing here cannot be
						// animated by those methods.
						player.currentObject = team1Players[player.playerNum - 2];
					}
				}
				else
				{
					if (player.playerNum == 1)
					{
						player.currentObject = team2Keeper;
					}
					else
					{
						player.currentObject = team2Players[player.playerNum - 2];
					}
				}

				// Runs once per cached player of both sides, each with its own random spawn speed.
				MakePlayerSpawn(player);
			}
			teamCounter++;
		}



		//Add home players and keeper to player bottom bar (for cards)
		//move all to location 1

		Transform mySubHolder = GameObject.Find("SubHolder").transform;
        
		//do cards
		cardController = GameObject.Find("AbilitySlot").GetComponent<MatchCardCycler>();

		//player icon bottom bar
		playerController = GameObject.Find("PlayerCardHolder").GetComponent<PlayerBottomBarController>();



		// Bottom-bar cards, ability cards and the pitch circles' ability costs are built from the
		// local side's fixture players.
		SeFixtureInfo.SePlayerInfo[] playersInfo = gm.g_fixInfo.fixtureInfo.home.players;

		if (isHome == false)
		{
			playersInfo = gm.g_fixInfo.fixtureInfo.away.players;
		}

		// Starts at 1 (keeper) and stops at Length - 2, so with 13 entries it covers entries 1 to
		// 11 and the last entry gets no bottom-bar card.
		for (int i = 1; i < playersInfo.Length - 1; i++)
		{
			if (playersInfo[i] != null)
			{
				//sub icon prefab
				GameObject subGameObject = (GameObject)Instantiate(playerBottomBarSubPrefab);

				// Entries 1 to 5 get a hidden sub icon left directly under SubHolder; entry 6 goes
				// into Sub1, entry 7 into Sub2 and so on, so SubHolder needs a SubN child for
				// every bench entry present.
				if (i <= PITCH_PLAYERS)
				{
					subGameObject.transform.SetParent(mySubHolder, false);
					subGameObject.SetActive(false);
				}
				else
				{
					subGameObject.transform.SetParent(mySubHolder.FindChild("Sub" + (i - PITCH_PLAYERS)), false);
					subGameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
				}

				string playerName = playersInfo[i].surname;
				subGameObject.transform.FindChild("PlayerNameText").GetComponent<Text>().text = playerName;
                subGameObject.transform.FindChild("PlayerPos").FindChild("PosText").GetComponent<Text>().text = playersInfo[i].positionString;
                
                // Records the fixture entry number on the icon.
                subGameObject.GetComponent<SubCardElement>().playerShirtID = i;

				//Set card colouring
				int cardTypeInt = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetPlayerCardType(playersInfo[i].ratingOrig);

				// The card type from the player's original rating selects one of three colour
				// sets; any other type leaves all four colours white.
				Color backgroundColor = Color.white;
				Color barFillColor = Color.white;
                Color barBackgroundColor = Color.white;
                Color posColor = Color.white;

				//gold
				if (cardTypeInt == 0)
				{
					ColorUtility.TryParseHtmlString("#FFFABFFF", out backgroundColor);
					ColorUtility.TryParseHtmlString("#CEC224FF", out barFillColor);
					ColorUtility.TryParseHtmlString("#F1F1E5FF", out barBackgroundColor);
					ColorUtility.TryParseHtmlString("#DDBA27FF", out posColor);
				}
				//blue
				else if (cardTypeInt == 1)
				{
					ColorUtility.TryParseHtmlString("#BFFFFEFF", out backgroundColor);
					ColorUtility.TryParseHtmlString("#4194A5FF", out barFillColor);
					ColorUtility.TryParseHtmlString("#E5EFF1FF", out barBackgroundColor);
					ColorUtility.TryParseHtmlString("#55BBBBFF", out posColor);
				}
				//purple
				else if (cardTypeInt == 2)
				{
					ColorUtility.TryParseHtmlString("#EBBFFFFF", out backgroundColor);
					ColorUtility.TryParseHtmlString("#9F41A5FF", out barFillColor);
					ColorUtility.TryParseHtmlString("#EDE5F1FF", out barBackgroundColor);
					ColorUtility.TryParseHtmlString("#B455BBFF", out posColor);
				}

				subGameObject.transform.FindChild("BackgroundPanel").GetComponent<Image>().color = backgroundColor;
				subGameObject.transform.FindChild("BarFill").GetComponent<Image>().color = barFillColor;
				subGameObject.transform.FindChild("BarBackground").GetComponent<Image>().color = barBackgroundColor;
                subGameObject.transform.FindChild("PlayerPos").GetComponent<Image>().color = posColor;

				// Stored at the fixture entry number, which Update later reads through playerNum
				// for fitness bars; entries skipped because their fixture slot is null stay empty.
				team1PlayerUISubs[i] = subGameObject;
               
				if (gm == null)
				{
					gm = GameObject.Find("GameManager").GetComponent<GameManager>();
				}

				ConfigPowerCardData[] allConfigPowerCards = gm.configData.configPowerCards;
				// Only the first ability's cost is shown on the pitch circle below, while every
				// ability gets its own PlayerAbility object.
				int abilityIndex = playersInfo[i].abilities[0];
				int abilityTeamIndex = 0;
				if (isHome == false)
				{
					abilityTeamIndex = 1;
				}

				//create 3 new ability objects and stick them in allploayer abilities of the controller
				PlayerAbility[] pAb = new PlayerAbility[playersInfo[i].abilities.Length];
				for (int j = 0; j < playersInfo[i].abilities.Length; ++j)
				{
					// Each PlayerAbility receives the ability ID, its config entry, entry i as
					// shirt and target, the side index, the engine player cached under key i for
					// that side, and the player's level; each ability ID must be a valid index
					// into configPowerCards.
					PlayerAbility playerAb = new PlayerAbility(playersInfo[i].abilities[j], allConfigPowerCards[playersInfo[i].abilities[j]], i, abilityTeamIndex, sm.match.teams[teams[abilityTeamIndex]].playerCache[i], playersInfo[i].level);
					playerAb.SetTargetPlayer(i);
					playerAb.SetCardRarity(BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetPlayerCardType(playersInfo[i].ratingOrig));
					pAb[j] = playerAb;
				}

				// Abilities are registered under the shirt number, which ShowCard and
				// UpdateCardRechargeFill later use to look them up.
				cardController.AddAbility(pAb, i);

				playerController.AddPlayer(playersInfo[i], i);

				// Shirt 1 is the keeper, whose controller is a separate field. Outfield shirt i
				// uses controller slot i - 2 of the local side.
				if (i > 1)
                {
                    (isHome ? team1PlayerPlayerDetailsController : team2PlayerPlayerDetailsController)[i - 2].setAbilityCost(allConfigPowerCards[abilityIndex].powerCardCost[0]);
                }
            }
		}

		// Both bars open on shirt 2, the first outfield player; Update switches them as the
		// nearest player changes.
		cardController.SetInitialCard(2);
		playerController.ShowPlayer(2);

		// Get the connections directly
		onBallButtons = GameObject.Find("MatchCanvas").transform.FindChild("HomeMatchSlots").FindChild("BallControls").FindChild("OnBallButtons").gameObject;
		offBallButtons = GameObject.Find("MatchCanvas").transform.FindChild("HomeMatchSlots").FindChild("BallControls").FindChild("OffBallButtons").gameObject;

        CardPowerBackGame = GameObject.Find("CardPowerBack");
        CardPowerFront = GameObject.Find("CardPowerFront");
        CardPowerFront2 = GameObject.Find("CardPowerFront2");
        countdownTimer = GameObject.Find("Time");
		cpb = CardPowerBackGame.GetComponent<RectTransform>();
		cpf = CardPowerFront.GetComponent<RectTransform>();
        cpf2 = CardPowerFront2.GetComponent<Image>();

        fitnessColour = new Color[2];
        fitnessColour[0] = Util.HexToColour("551A8B");
        fitnessColour[1] = Util.HexToColour("EED2EE");


        #region BALL CREATION
        ball = Instantiate(newBallPrefab);
        ball.name = "BallSprite";
        ball.transform.SetParent(transform, false);
        ball.transform.Translate(Vector2.left);

        // Arena level comes from the club's game points in bot matches and from the home club's
        // points otherwise; only level 5 swaps in the yellow ball material.
        int showYellowBall = 0;

        // PvE doesn't have any clubData
        if (gm.gameData.mpData.isBotMatch)
        {
            showYellowBall = Util.GetArenaLevel(gm.gameData.clubData.gamePoints);
        }
        else
        {
            // PvP, show arena-level ball
            MPClubData homeClubData = gm.gameData.mpData.GetHomeClubData();
            int homeArenaLevel = Util.GetArenaLevel(homeClubData.gamePoints);
            showYellowBall = homeArenaLevel;
        }
        switch (showYellowBall)
        {
            case 5: // temporary ball override
                ball.GetComponent<MeshRenderer>().material = ballYellowMat;
                break;
            default:
                break;
        }
		#endregion

      
		#region PITCH CREATION
		GameObject pitchGo = Instantiate(pitchPrefab);
		pitchGo.name = "PitchQuad";
		pitchGo.transform.SetParent(transform, false);

		pitchWidth = pitchGo.transform.localScale.x;
		pitchHeight = pitchGo.transform.localScale.y;

		//Fix line renderer
		pitchGo.transform.localPosition = new Vector3(pitchGo.transform.localPosition.x, pitchGo.transform.localPosition.y, zPos);
		
		// Offset the players' vertical height since the camera is now angled
		playerOffsetY += pitchGo.transform.localPosition.y;
		#endregion

		// Formations are applied last because updatePlayerPositions writes directly to both
		// keepers and the team arrays, which must exist by then.
		initMatch(fixInfo);
	}


    /// <summary>
    /// Runs before Start and asks Unity for 30 frames per second, which sets how often Update steps
    /// the engine.
    /// </summary>
    public void Awake() {
		Application.targetFrameRate = 30;
	}


	/// <summary>
	/// A null fixInfo falls back to formation 0 for both sides. Each formation change repositions
	/// every player at once, and the integer clock counters are zeroed afterwards.
	/// </summary>
	public void initMatch(SeFixtureInfo fixInfo)
    {
        SeUtil util = new SeUtil();
        
        int homeFormationID = 0;
        int awayFormationID = 0;

        if (fixInfo != null)
        {
            homeFormationID = fixInfo.fixtureInfo.home.formationID;
            awayFormationID = fixInfo.fixtureInfo.away.formationID;
        }
        changeHomeFormation(homeFormationID);
        changeAwayFormation(awayFormationID);
        
        timeInt = 0;
        timeIntPrev = 0;
    }


    /// <summary>
    /// Until this runs Update passes a zero delta, so the engine is stepped without time moving.
    /// isBot is copied onto the away team only, and the kick-off whistle plays on the first effects
    /// source.
    /// </summary>
    public void StartMatch(bool isBot)
    {
		Debug.Log("SeController StartMatch isMaster = " + isMaster);
        matchStarted = true;
        botMode = isBot;
        sm.match.teams["away"].isBot = isBot;
        asource.clip = mac.Ref_Whistle_01;
        asource.Play();
    }


    /// <summary>
    /// Pausing clears matchStarted, so Update steps the engine with a zero delta until the toggle
    /// is called with false.
    /// </summary>
    public void PauseMatchToggle(bool pause)
	{
		matchStarted = !pause;
    }


    /// <summary>
    /// formationIndex must be a valid index of arenaFormations; both sides are repositioned on each
    /// call, not only home.
    /// </summary>
    public void changeHomeFormation(int formationIndex) {
		formationdata arenaFormation = new formationdata();
		homeFormationIndex = formationIndex;

		//the formation we are using
		homeFormation = arenaFormation.arenaFormations[homeFormationIndex];
	
		updatePlayerPositions ();
	}


	public void changeAwayFormation(int formationIndex) {
		formationdata arenaFormation = new formationdata();

		awayFormationIndex = formationIndex;
 
        //the formation we are using
        awayFormation = arenaFormation.arenaFormations[awayFormationIndex];

		updatePlayerPositions ();
	}


    public void shuffleCards() {
	}

    //Changes the top 4 cards after the final card is played
    public void doCards(int teamID) {
		//The first 4 are visible
		for (int n = 0; n < 4; ++n) {

			// Each pass asks getNextCard with -1, meaning nothing was just played; earlier passes
			// have already parented their card into a slot, so later picks see them and skip their
			// IDs.
			int cnt = getNextCard(-1, teamID);

			string cardName = Util.getPowerCardName(cnt);

            GameObject card = getCardPrefab(cardName, cnt, teamID);

            if (teamID == 0)
            {
                // Home cards go to PackSlot1 to 4 and away cards to AwayPackSlot1 to 4; the slot
                // ID passed to SetupData is 1-based to match those names.
                card.transform.SetParent(GameObject.Find("PackSlot" + (n + 1)).transform, false);
            }
            else
            {
                card.transform.SetParent(GameObject.Find("AwayPackSlot" + (n + 1)).transform, false);
            }

            card.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            
			int id = (n + 1);
			card.GetComponent<CardInputHandler>().SetupData(id, cardName, cnt);
		}

		//The next card is shown inactive in the next pack slot
		int cntTmr = getNextCard(-1, teamID);

		string cardNameTmr = Util.getPowerCardName(cntTmr);

		GameObject cardTmr = getCardPrefab(cardNameTmr, cntTmr, teamID);

        if (teamID == 0)
        {
            cardTmr.transform.SetParent(GameObject.Find("NextPackSlot").transform, false);
        }
        else
        {
            cardTmr.transform.SetParent(GameObject.Find("AwayNextPackSlot").transform, false);
        }
        
        // The queued card is made non-interactive and shrunk to 35 by 47 in the next-card slot;
        // playCard later moves its ID into whichever slot is played.
        cardTmr.GetComponent<Animator>().enabled = false;
        cardTmr.GetComponent<CardInputHandler>().enabled = false;
        RectTransform rs = cardTmr.GetComponent<RectTransform>();
        rs.anchoredPosition = new Vector2(17.5f, -23.5f);
        rs.sizeDelta = new Vector2(35, 47);
    }

    //Gets the string name of the player
    public string getPlayerSurname(int teamID, int cardID) {
        // cardID is a player card ID, so subtracting 1000 gives the fixture entry: card 1003 reads
        // players[3].
        if (teamID == 0)
        {
            return gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].surname;
        }
			
	    return gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].surname;
    }


	// Returns the power cost of a card
	public int getPowerCost(int cardIndex)
	{
		// Power cards read configPowerCards at cardIndex - 1 (card 1 is entry 0); player cards
		// read playerCost from home fixture entry cardIndex - 1000. The starting 4 is replaced by
		// both branches. cardClicked, processCard and getCardPrefab compute cost the same way.
		int pcost = 4;
		if(cardIndex < 1000) 
		{
			pcost = gm.configData.configPowerCards[cardIndex - 1].powerCardCost[0];
		}
		else 
		{
            pcost = gm.g_fixInfo.fixtureInfo.home.players[cardIndex - 1000].playerCost;

        }
		return pcost;
	}


    /// <summary>
    /// Gets the team power of home or away. Currently all contained within the home teamdata, so teamID isn't used as too much refactoring.
    /// </summary>
    /// <param name="teamID"></param>
    /// <returns></returns>
    public float getTeamsPower(int teamID)
	{
		float teamPower = 0f;
		if(teamID == 0) 
		{
			teamPower = sm.match.teams["home"].power;
		}
		else 
		{
			teamPower = sm.match.teams["home"].power;
		}
		return teamPower;
	}


    //Attempts to play the card ot 
    public bool cardClicked(int slot, string cardName, int cardIndex) {
		// Returns true only when home power is strictly greater than the card's cost, so with
		// power 4 a card costing 4 is refused. The side is fixed to home.
		int teamID = 0;
		int cnt = getNextCard(cardIndex, teamID);

		string newCardName = Util.getPowerCardName(cnt);

		int pcost = 4;
		if(cardIndex < 1000) {
			pcost = gm.configData.configPowerCards[cardIndex - 1].powerCardCost[0];
		}
		else {
            pcost = gm.g_fixInfo.fixtureInfo.home.players[cardIndex - 1000].playerCost;

        }

		float teamPower = sm.match.teams["home"].power;

		if (teamPower > pcost) {
			return true;
		}

        return false;
    }


    //Generate a random card based upon lineup
    public int getNextCard(int playedCardID, int teamID) {

		// Builds a candidate list from the side's chosen power card IDs and player card IDs 1001
		// to 1008, dropping any ID shown in the four pack slots or the next slot, and any player
		// whose key is in the engine team's players. It picks uniformly from all candidates, then
		// re-picks from one type to balance the hand. Without fixture data it returns 0.
		string type = "";

        System.Random rnd = new System.Random();
        int r = 0;

		if (gm!=null && gm.g_fixInfo != null && gm.g_fixInfo.fixtureInfo != null)
        {
            TacticsData tactics;

            if (teamID == 0)
            {
                tactics = gm.g_fixInfo.fixtureInfo.home.tacticsData;
            }
            else
            {
                tactics = gm.g_fixInfo.fixtureInfo.away.tacticsData;
            }

            //Select from available cards that are not in slots
            //Use the lineup to only pick power cards that have been selected
            int[] powerSlots = tactics.powerCards;

			//populate power cards
			List<int> pickedCards = new List<int>();
            bool inSlot = false;
			// Every slot lookup goes through GameObject.Find, which only finds active objects, so
			// all four pack slots and the next slot of the side must exist and be active when this
			// runs.
			for (int n = 0; n < powerSlots.Length; ++n) {
				int newPowerSelectedCardID = powerSlots [n];

				inSlot = false;
				//Check if power up card is not in any deck slot
				for(int q = 1; q < 5; ++q) {
                    GameObject slotWithCard;

                    if (teamID == 0)
                    {
                        slotWithCard = GameObject.Find("PackSlot" + q.ToString());
                    }
                    else
                    {
                        slotWithCard = GameObject.Find("AwayPackSlot" + q.ToString());
                    }
					
					// A slot's first child must carry BoostCardController; its cardID is what gets
					// compared with each candidate.
					if (slotWithCard.transform != null && slotWithCard.transform.childCount > 0) {

                        Transform cr = slotWithCard.transform.GetChild(0);
						if (cr != null) {
							GameObject card = cr.gameObject;

							BoostCardController cntrl = card.GetComponent<BoostCardController> ();
							int vl = cntrl.cardID;

							if (vl == newPowerSelectedCardID) {
								inSlot = true;
								break;
							}
						}
					}
				}

                //Check for deploying slot
                GameObject deployingSlot;
                if (teamID == 0)
                {
                    deployingSlot = GameObject.Find("NextPackSlot");
                }
                else
                {
                    deployingSlot = GameObject.Find("AwayNextPackSlot");
                }
                
				// The queued card in the next slot counts as in use too, so its ID is excluded
				// like a visible one.
				if (deployingSlot.transform && deployingSlot.transform.childCount > 0) {

                    Transform cr = deployingSlot.transform.GetChild(0);
					GameObject card = cr.gameObject;

					BoostCardController cntrl = card.GetComponent<BoostCardController> ();
					int vl = cntrl.cardID;

					if (vl == newPowerSelectedCardID) {
						inSlot = true;
					}
				}

				if (inSlot == false) {
					//Just add the power id
					pickedCards.Add (newPowerSelectedCardID);
				}
			}

			int[] lineup = tactics.lineup;
			//ignore the keeper for now
			for (int z = 1001; z < 1009; ++z) {
				// Candidate player IDs run from 1001 to 1008, which are fixture entries 1 to 8
				// after subtracting 1000.
				inSlot = false;
				//Check if player in card in any deck slot
				for (int j = 1; j < 5; ++j) {
                    GameObject slotWithCard;
                    if (teamID == 0)
                    {
                        slotWithCard = GameObject.Find("PackSlot" + j.ToString());
                    }
                    else
                    {
                        slotWithCard = GameObject.Find("AwayPackSlot" + j.ToString());
                    }
					
					if (slotWithCard.transform && slotWithCard.transform.childCount > 0) {

                        Transform cr = slotWithCard.transform.GetChild(0);
						if (cr != null) {
							GameObject card = cr.gameObject;

							BoostCardController cntrl = card.GetComponent<BoostCardController> ();
							int vl = cntrl.cardID;

							if (vl == z) {
								inSlot = true;
								break;
							}
						}
					}
				}

				//Check if player in card in deck slot
                GameObject deploySlot;
                if (teamID == 0)
                {
                    deploySlot = GameObject.Find("NextPackSlot");
                }
                else
                {
                    deploySlot = GameObject.Find("AwayNextPackSlot");
                }
                
				if (deploySlot.transform && deploySlot.transform.childCount > 0) {

                    Transform cr = deploySlot.transform.GetChild(0);
					GameObject card = cr.gameObject;

					BoostCardController cntrl = card.GetComponent<BoostCardController> ();
					int vl = cntrl.cardID;
					if (vl == z) {
						inSlot = true;
					}
				}

                
                if (teamID == 0)
                {
                    // pr.Key + 1000 turns an engine key into a card ID, so a player under key 3
                    // excludes card 1003.
                    foreach (KeyValuePair<int, cPlayer> pr in sm.match.teams["home"].players)
                    {
                        if ((pr.Key + 1000) == z) inSlot = true;
                    }
                }
                else
                {
                    foreach (KeyValuePair<int, cPlayer> pr in sm.match.teams["away"].players)
                    {
                        if ((pr.Key + 1000) == z) inSlot = true;
                    }
                }

				if (inSlot == false) {
					pickedCards.Add (z);
				}
					
			}

			// Counts of power and player cards visible in the four pack slots; the next slot is
			// not counted.
			int countPwOnPitch = 0;
			int countPlOnPitch = 0;
			//Check if player in card in any deck slot
			for (int j = 1; j < 5; ++j) {
                GameObject slotWithCard;
                if (teamID == 0)
                {
                    slotWithCard = GameObject.Find("PackSlot" + j.ToString());
                }
                else
                {
                    slotWithCard = GameObject.Find("AwayPackSlot" + j.ToString());
                }
                
				if (slotWithCard.transform != null && slotWithCard.transform.childCount > 0) {

                    Transform cr = slotWithCard.transform.GetChild(0);
					if (cr != null) {
						GameObject card = cr.gameObject;

						BoostCardController cntrl = card.GetComponent<BoostCardController> ();
						int toCheck = cntrl.cardID;
						if (toCheck < 1000) {
							countPwOnPitch++;
						} else {
							
							countPlOnPitch++;
						}
					}
				}
			}

			//take the card out we just played
			if (playedCardID != -1) {
				// Subtracts the played card from its type's count, matching callers that ask for a
				// replacement while that card is still in its slot.
				if (playedCardID < 1000) {
					--countPwOnPitch;
				} else {
					--countPlOnPitch;
				}
			}


			List<int> RemainingPowerCards = new List<int>();
            List<int> RemainingPlayerCards = new List<int>();
            for (int z = 0; z < pickedCards.Count; ++z) {

				//Group card types
				if (pickedCards[z] < 1000)
				{
					RemainingPowerCards.Add(pickedCards[z]);
				} 
				else 
				{
					RemainingPlayerCards.Add(pickedCards[z]);
				}
			}
			
			//get a random position of those remaining cards
			int rndIndx = rnd.Next (0, pickedCards.Count);
			// With no candidates left, Next(0, 0) returns 0 and reading index 0 of the empty list
			// throws, so at least one candidate must remain.
			r = pickedCards [rndIndx];

			// Example: slots hold 1003, 1005, 2 and 4, so both counts are 2; this first test wins
			// and a power card is drawn if any remain. A player card is forced only when fewer
			// than two player cards show and two or more power cards do.
			if (countPlOnPitch >= 2 && RemainingPowerCards.Count > 0) {
				//find the remaining power cards only and select from those
				rndIndx = rnd.Next (0, RemainingPowerCards.Count);
				r = RemainingPowerCards[rndIndx];
                
			} else if (countPwOnPitch >= 2 && RemainingPlayerCards.Count > 0) {

				//find the player cards  only and select from
				rndIndx = rnd.Next (0, RemainingPlayerCards.Count);
				r = RemainingPlayerCards[rndIndx];
			}
		}

		return r;
	}


    /// <summary>
    /// Plays a card for the home side with no pitch position, using the same cost rule as
    /// getPowerCost.
    /// </summary>
    public void processCard(int cardID, string cardName) {
        Debug.Log("PC " + cardID + " " + cardName);

		int pcost = 4;
		if(cardID < 1000) {
			pcost = gm.configData.configPowerCards[cardID - 1].powerCardCost[0];
		}
		else {
            pcost = gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].playerCost;

        }
        sm.match.playCard(0, cardID, pcost, null);
    }


    //Plays the selected card inside the power slot
    public void playCard(int slot, string cardName, int cardID, int clickedCardID, string clickedCardName, Vector3 cardPos, int teamID, int cardCost) {
        // Rotates the deck for one slot: the played slot's card is destroyed after 1 s, a fresh
        // copy of the queued card takes the played slot, and the card given by cardID and cardName
        // becomes the new queued card. clickedCardID is what reaches the pitch through
        // PlaceCardAtLocation. Both the played slot and the next slot must hold a child with
        // BoostCardController.
        GameObject newGO = null;
        
        GameObject playingSlot;
        if (teamID == 0)
        {
            playingSlot = GameObject.Find("PackSlot" + slot.ToString());
        }
        else
        {
            playingSlot = GameObject.Find("AwayPackSlot" + slot.ToString());
        }

        Transform cr = playingSlot.transform.GetChild(0);
		GameObject cgo = cr.gameObject;
		BoostCardController cntrl = cgo.GetComponent<BoostCardController> ();

		//get the intial card from the slot and its details
		int nextCardID = cntrl.cardID;
		string nextCardName = cntrl.cardName;
		int nextPlayerID = cntrl.playerID;
	
		// The old card stays in the slot for that second, so it remains child 0 while the new card
		// sits behind it; slot scans in getNextCard and playCard read child 0 until it is gone.
		Destroy(cgo, 1);

        GameObject deployingSlot;
        if (teamID == 0)
        {
            deployingSlot = GameObject.Find("NextPackSlot");
        }
        else
        {
            deployingSlot = GameObject.Find("AwayNextPackSlot");
        }

        Transform wr = deployingSlot.transform.GetChild(0);
		GameObject wgo = wr.gameObject;
		BoostCardController wcntrl = wgo.GetComponent<BoostCardController> ();
		int warningCardID = wcntrl.cardID;

		//Move object into slot
		string cardsCardName = Util.getPowerCardName(warningCardID);

		GameObject card = getCardPrefab (cardsCardName, warningCardID, teamID);
	
		card.transform.SetParent (playingSlot.transform,false);

		card.GetComponent<CardInputHandler> ().SetupData (slot, cardsCardName, warningCardID);

		//Destroy last prefab
		Destroy(wgo);

		//Show the queued object in the next pack slot / inactive state
		newGO = getCardPrefab (cardName, cardID, teamID);
	
		newGO.transform.SetParent (deployingSlot.transform,false);

		newGO.GetComponent<Animator> ().enabled = false;
		newGO.GetComponent<CardInputHandler> ().enabled = false;

		RectTransform rss = newGO.GetComponent<RectTransform>();
		rss.anchoredPosition = new Vector2(17.5f, -23.5f);
        rss.sizeDelta = new Vector2(35, 47);

        // Starts the name display for player cards before the card is sent to the engine.
        doCardUI(clickedCardID);

        PlaceCardAtLocation(clickedCardID, cardPos, teamID, cardCost);
    }


    /// <summary>
    /// Only player cards (ID above 1000) start the 2 s name-display countdown that
    /// drawPlayerOnBallName reads.
    /// </summary>
    private void doCardUI(int cardID)
    {
        if (cardID > 1000) {
            justSubbed = cardID;
            justSubbedCountdown = SUBBED_DISP_COUNT_MAX;
        }
    }


    //Returns a card instantiation
    private GameObject getCardPrefab(string cardName, int cardID, int teamID) {
        // IDs above 1000 build a player card from fixture entry cardID - 1000 of the chosen side,
        // with a 256 by 256 player image. Anything else, including 1000 itself, builds a power
        // card whose cost comes from config entry cardID - 1; ID 1000 skips that lookup and keeps
        // cost 4. Both kinds store cardName and cardID on BoostCardController for the slot scans.
        GameObject nextCard = null;
        if (cardID > 1000) {
            //players
            nextCard = (GameObject)Instantiate (gm.PlayerMatchCardTemplate);

            if (teamID == 0)
            {
                int cardTypeInt = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetPlayerCardType(gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].ratingOrig);
                nextCard.transform.Find("CardTemplate-Background").GetComponent<CardImageController>().LoadCardTypeImage(cardTypeInt);

                nextCard.transform.Find("CardTemplate-Name").GetComponent<Text>().text = gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].surname;
                nextCard.transform.Find("CardTemplate-Position").GetComponent<Text>().text = gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].positionString;
                nextCard.transform.Find("CardTemplate-CostImage").Find("CardTemplate-CostText").GetComponent<Text>().text =
                    gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].playerCost.ToString();

                BRITEVEX.Player.PlayerFunctions.PlayerFunctions.UpdatePlayerImage(gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].playerImageUrl,
                    nextCard.transform.Find("CardTemplate-Image").gameObject,
                    gm.g_fixInfo.fixtureInfo.home.players[cardID - 1000].playerDataID,
                    256,
                    256);
            }
            else
            {
                int cardTypeInt = BRITEVEX.Player.PlayerFunctions.PlayerFunctions.GetPlayerCardType(gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].ratingOrig);
                nextCard.transform.Find("CardTemplate-Background").GetComponent<CardImageController>().LoadCardTypeImage(cardTypeInt);

                nextCard.transform.Find("CardTemplate-Name").GetComponent<Text>().text = gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].surname;
                nextCard.transform.Find("CardTemplate-Position").GetComponent<Text>().text = gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].positionString;
                nextCard.transform.Find("CardTemplate-CostImage").Find("CardTemplate-CostText").GetComponent<Text>().text =
                    gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].playerCost.ToString();

                BRITEVEX.Player.PlayerFunctions.PlayerFunctions.UpdatePlayerImage(gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].playerImageUrl,
                    nextCard.transform.Find("CardTemplate-Image").gameObject,
                    gm.g_fixInfo.fixtureInfo.away.players[cardID - 1000].playerDataID,
                    256,
                    256);
            }

			nextCard.transform.position = new Vector3(0,0,0);
        }
        else {
            //power cards
            nextCard = (GameObject)Instantiate (gm.PowerCardMatchTemplate);
			int pcost = 4;
			if(cardID < 1000) {
				pcost = gm.configData.configPowerCards[cardID - 1].powerCardCost[0];
			}

			PowerCard pwrCard = nextCard.GetComponent<PowerCard>();
			pwrCard.powerCardDataID = cardID;
			pwrCard.powerCost = pcost;
			pwrCard.FillCardData();

			GameObject lockedOverlay = nextCard.transform.FindChild("LockedImage").gameObject;
			lockedOverlay.SetActive(false);

			nextCard.transform.position = new Vector3(0,0,0);
        }
		
		
		nextCard.GetComponent<BoostCardController>().cardName = cardName;
		nextCard.GetComponent<BoostCardController>().cardID = cardID;

        return nextCard;
    }


    //Updates player positions from a formation
    public void updatePlayerPositions() {

		// Formation entries are cells on a 6 by 9 board: x spans the full width, y only half the
		// length. Example with width 4.75 and length 8.545: row [3, 9] gives x = 3 / 6 * 4.75 -
		// 2.375 = 0 and y = 9 / 9 * 4.2725 - 4.2725 = 0, the centre line; away y is negated into
		// the other half.
		float boardWidth = 6f;
		float boardLength = 9f;

		float zPosition = zPos+0.5f;

		//Move the player to outside screen until the game is ready (all players positioned then start)
		if(sm.match.firstStateReceived == false)
		{
			zPosition += 200f;
		}

		if (homeFormation != null) {
			// Only the first five rows are read: row 0 places the keeper and rows 1 to 4 move team
			// array indices 0 to 3, so each formation needs at least five rows.
			for (int i = 0; i < 5; ++i) {

					int[] loc = homeFormation[i];

					float x = (float)loc[0] / boardWidth * width - (width / 2);
					float y = (float)loc [1] / boardLength * (length / 2) - (length / 2);

					if (i == 0) {
						team1Keeper.transform.localPosition = new Vector3 (x, y, zPosition);
					} else 
					{
						team1Players [i - 1].transform.localPosition = new Vector3 (x, y, zPosition);
					}
			}
		}
		if (awayFormation != null) {
			for (int i = 0; i < 5; ++i) {

					int[] loc = awayFormation[i];

					float x = (float)loc[0] / boardWidth * width - (width / 2);
					float y = (float)loc [1] / boardLength * (length / 2) - (length / 2);
					y = -y;

					if (i == 0) {
						team2Keeper.transform.localPosition = new Vector3 (x, y, zPosition);
					} else 
					{
						team2Players [i - 1].transform.localPosition = new Vector3 (x, y, zPosition);
					}
			}
		}
    }


    //Passes in a Vector3 and converts the coordinates into a visual representation in game world space
    public Vector3 pitchToWorld(v3d v, float zOffset = 0.93f) {


        // Engine x runs along the pitch length and becomes world y; engine y becomes world x.
        // Example: vx 26, vy 19.5, vz 0 gives x = 19.5 / 78 * 4.75 ≈ 1.19 and y = 26 / 104 * 8.545
        // ≈ 2.14 plus playerOffsetY. Height lifts y by 0.1 per engine unit, and z is zPos minus
        // zOffset.
        float x = (v.vy / realPitchWidth) * width;
        float y = (v.vx / realPitchLength) * length + playerOffsetY + (v.vz * 0.1f); //Just a visual hack to make it feel 3d
        float z = zPos - zOffset; // Match the player z height - calculated based on 75 degree angle

        Vector3 loc3d = new Vector3(x, y, z);

        return loc3d;
    }


    //Converts a 3d world position into a pitch coordinate
    public v3d worldToPitch(Vector3 pos) {
        // Reverses pitchToWorld for ground points: removes playerOffsetY, swaps the axes back and
        // returns height 0, so any height lift added by pitchToWorld is not undone.
        float x = (pos.x * realPitchWidth) / width;
        float y = ((pos.y - playerOffsetY) * realPitchLength) / length;

        return new v3d(y, x, 0);
    }


    public v3d MouseToPitch(Vector3 pos) {
        // Same axis swap as worldToPitch, but pitch x subtracts a fixed 8.7 where worldToPitch
        // removes playerOffsetY, and is then multiplied by pitchScaleY (1.2).
        float x = (pos.x * realPitchWidth) / width;
		float y = ((pos.y * realPitchLength) / length - 8.7f) * pitchScaleY;
		return new v3d(y, x, 0);
    }


    /// <summary>
    /// Converts a position on screen to world coordinates
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    private Vector3 wToCanvas(Vector3 v) {
		float x = (v.x / realPitchWidth) * width;
		float y = ((v.y / realPitchLength) * length) * cameraCos + 0.5f;
		float z = zPos; //Match the player z height

		Vector3 loc3d = new Vector3(x * xScale + xOffset, (y * yScale) + yOffset, z);

		loc3d = new Vector3 (v.x * 68.0f, (v.y * 54.0f) + 12.0f, 0);

		return loc3d;
    }


    //##########################################################################################################################################

    private void movePlayer(int team, int index, v3d newPos)
	{
		// team 0 is home. index 0 moves the keeper and index k moves team array entry k - 1, which
		// is shirt k + 1. Before the first engine state arrives the point is pushed 200 units
		// deeper, as in updatePlayerPositions.
		Vector3 loc3d = pitchToWorld(newPos, 0.93f);

		//Move the player to outside screen until the game is ready (all players positioned then start)
		if (sm.match.firstStateReceived == false)
		{
			loc3d.z += 200f;
		}

		//This will need to be tweaked, the keeper index perhaps should be last instead of 1st
		if (team == 0)
		{
			if (index == 0)
			{
				team1Keeper.transform.localPosition = loc3d;
			}
			else
			{
				team1Players[index - 1].transform.localPosition = loc3d;
			}
		}
		else
		{
			if (index == 0)
			{
				team2Keeper.transform.localPosition = loc3d;
			}
			else
			{
				team2Players[index - 1].transform.localPosition = loc3d;
			}
		}
	}


	/// <summary>
	/// Uses the same index scheme as movePlayer and sets the flag on both the player object and its
	/// detail object.
	/// </summary>
	private void setActive(int team, int index, bool tf)
	{
		//This will need to be tweaked, the keeper index perhaps should be last instead of 1st
		if (team == 0)
		{
			if (index == 0)
			{
				team1Keeper.SetActive(tf);
				team1KeeperPlayerDetails.SetActive(tf);
			}
			else
			{
				team1Players[index - 1].SetActive(tf);
				team1PlayerPlayerDetails[index - 1].SetActive(tf);
			}
		}
		else
		{
			if (index == 0)
			{
				team2Keeper.SetActive(tf);
				team2KeeperPlayerDetails.SetActive(tf);
			}
			else
			{
				team2Players[index - 1].SetActive(tf);
				team2PlayerPlayerDetails[index - 1].SetActive(tf);
			}
		}
	}


	private v3d getPlayerPosition(cPlayer player, float liveTime)
	{
		// Negates x and y when flipPitch is set. Update moves players with this, while its
		// nearest-player search reads unflipped positions against the unflipped ball.
		v3d position = player.getPosition(liveTime);

		if (flipPitch == true)
		{
			position.vx *= -1;
			position.vy *= -1;
		}

		return position;
	}


    /// <summary>
    /// Runs each frame in a fixed order: step the engine, refresh the power bar, find the nearest
    /// players, then per side sync visibility, fitness, positions, rotations, animators and detail
    /// circles; then clock, popups and score, ball position and spin, camera, crowd and miss sound,
    /// possession, selection and ability buttons, and the shot-direction timer.
    /// </summary>
    private void Update()
	{
        float delta = 0;

        //once the match has started we use delta
        if(matchStarted) {
			// Before StartMatch, or while paused, delta stays 0, so engine time, ball spin, the
			// miss timer and the shot-direction timer all hold still.
			delta = Time.deltaTime;
        }

        cMatch m = sm.match;
		m.isMaster = isMaster;

		//Master gets time 0 and proceeds further in processing, slave is slightly delayed
		if (isMaster)
		{
			// A non-master keeps whatever aheadTime the match already holds.
			m.aheadTime = MP_DELAY;
		}
		// The engine returns the new running time, stored back into time for the next frame;
		// liveTime below is that minus the match's own time.
		this.time = m.update(time, true, delta);

		if (m.printString != string.Empty)
		{
			print("MATCH: " + m.printString);
            m.printString = string.Empty;
        }
		float liveTime = time - m.time;

		timeInt = (int)liveTime;

        //##################################################################################################################################################################
        //Display cards on selecters GUI
        float maxMatchPower = 10.0f;
		float teamPow = m.teams["home"].power;

		// Looked up by name on every frame, so an active object named CardTime must exist while
		// the match runs.
		cardTimeText = GameObject.Find("CardTime").GetComponent<Text>();

		// The cast truncates, so 7.9 power shows as 7 on the card time text.
		int roundedTeamPow = (int)teamPow;
        float width = cpb.sizeDelta.x - 10f;
        float psc = (width / 10f);

        //Update the sprite image representation of the card power
        float scaler = (1f / maxMatchPower) * teamPow;
        cpf2.fillAmount = scaler;

        // Power runs from 0 to 10, so power 4 fills 40% of the bar. The blink starts only when
        // power equals exactly 10 and stops on the first frame it is anything else.
        if (teamPow == maxMatchPower) // set the card power bar full colour change
        {
            if (cardPowerFullShimmer == false) // set the card power bar shimmer if full
            {
                cardPowerFullShimmer = true;
                CardPowerFront2.GetComponent<Animator>().SetBool("startBlinking", true);
            }
        }
        else
        {
            if (cardPowerFullShimmer == true) // set the card power bar shimmer if full
            {
                cardPowerFullShimmer = false;
                CardPowerFront2.GetComponent<Animator>().SetBool("startBlinking", false);
            }
        }

        float scale2 = (width * (teamPow / maxMatchPower));

		cardTimeText.text = roundedTeamPow.ToString();

		timeIntPrev = timeInt;

		string[] teams = new string[] { "home", "away" };
		int teamCounter = 0;

		v3d ballPos = null;

		ballPos = m.ball.getPosition(liveTime);
		
		//Closest player stuff
		//------------------------------------------------------------------------------
		float d = float.PositiveInfinity;
		float e = float.PositiveInfinity;

		float g = float.PositiveInfinity;
		float h = float.PositiveInfinity;

		// d and e hold the nearest and second-nearest home distances, g and h the away ones; a new
		// nearest pushes the old one into second place. Example: distances 5, 2, 3 in that order
		// leave the 2 as nearest and the 3 as second.
		int teamHomePlayerID = 0;
		int teamHomePlayer2ID = 0;

		int teamAwayPlayerID = 0;
		int teamAwayPlayer2ID = 0;

		foreach (string teamString in teams)
		{
			
			cTeam team = m.teams[teamString];

			foreach (KeyValuePair<int, cPlayer> entry in team.teamPos)
			{
				cPlayer player = entry.Value;

				v3d playerPos = player.getPosition(liveTime);

				float dista = v3d.dist(ballPos, playerPos);

				if (teamString == "home")
				{
					if (dista < d)
					{
						e = d;
						teamHomePlayer2ID = teamHomePlayerID;
						d = dista;
						teamHomePlayerID = player.playerNum;
						
					}
					else if (dista < e)
					{
						e = dista;
						teamHomePlayer2ID = player.playerNum;
					}
				}
				else
				{
					if (dista < g)
					{
						h = g;
						teamAwayPlayer2ID = teamAwayPlayerID;
						g = dista;
						teamAwayPlayerID = player.playerNum;
						
					}
					else if (dista < h)
					{
						h = dista;
						teamAwayPlayer2ID = player.playerNum;
					}
				}
			}
		}
		//------------------------------------------------------------------------------

		foreach (string teamString in teams)
		{
            cTeam team = m.teams[teamString];

			//Set the active state of player and store utitlisation of player objects in UI
			foreach (KeyValuePair<int, cPlayer> entry in team.playerCache)
			{
				cPlayer player = entry.Value;
				// Visibility follows onPitch each frame, overriding what Start set. Every cached
				// home playerNum needs a sub icon in team1PlayerUISubs for the fitness update.
				setActive(teamCounter, player.playerNum - 1, player.onPitch);
				//Update player fitness bar
				if (teamString == "home") 
				{
					team1PlayerUISubs[player.playerNum].GetComponent<SubCardElement>().UpdateFitnessBar(player.getFitness());
				}
			}

            foreach (KeyValuePair<int, cPlayer> entry in team.teamPos)
            {
                cPlayer player = entry.Value;
                v3d playerPos = getPlayerPosition(player, liveTime);

                // Speed and rotation are sampled now and one second ahead, and SmoothDamp moves
                // from the current towards the future value with 0.5 s smoothing; the per-player
                // velocity arrays carry its state between frames.
                float epsilon = 1f;

                float rotTarg1;
                float rotTarg2;

                // teamPos 1 always faces the ball; other positions face the ball only while
                // engineState is 101 and otherwise use their own engine rotation.
                if (player.teamPos == 1)
                {
                    rotTarg1 = player.getRotationToFaceBall(liveTime, flipPitch);
                    rotTarg2 = player.getRotationToFaceBall(liveTime + epsilon, flipPitch);
                }
                else
                {
                    if (m.engineState == 101)
                    {
                        rotTarg1 = player.getRotationToFaceBall(liveTime, flipPitch);
                        rotTarg2 = player.getRotationToFaceBall(liveTime + epsilon, flipPitch);
                    }
                    else
                    {
                        rotTarg1 = player.getRotation(liveTime, flipPitch);
                        rotTarg2 = player.getRotation(liveTime + epsilon, flipPitch);
                    }
                }

				float s1 = player.getSpeed(liveTime);
                float s2 = player.getSpeed(liveTime + epsilon);
                float dampedSpeed;
                float dampedRotation;

                if (teamString == "home")
                {
                    dampedSpeed = Mathf.SmoothDamp(s1, s2, ref team1PlayerSpeeds[player.playerNum - 1], epsilon / 2);
                    dampedRotation = Mathf.SmoothDamp(rotTarg1, rotTarg2, ref team1PlayerRotations[player.playerNum - 1], epsilon / 2);
                }
                else
                {
                    dampedSpeed = Mathf.SmoothDamp(s1, s2, ref team2PlayerSpeeds[player.playerNum - 1], epsilon / 2);
                    dampedRotation = Mathf.SmoothDamp(rotTarg1, rotTarg2, ref team2PlayerRotations[player.playerNum - 1], epsilon / 2);
                }

                //CHECK THE ROTATION VALUE
                float maximumSpeed = player.maxSpeed(); // get max speed of the player (need to find max speed per pitch half - temporary fix) 
                float animationSpeed = 16;
                // Animator speed scales 16 by the share of the player's maximum speed: at half of
                // it the parameter is 8.
                float calculatedAnimSpeed = animationSpeed * (dampedSpeed / maximumSpeed);

                //do a speed conversion
                if (playerPos.vy > -50.0f)
                {
                    // Positions with vy above -50 are clamped to the pitch, ±52 along the length
                    // and ±39 across; anything at or below -50 is sent to (200, 200), far outside
                    // the drawn pitch.
                    playerPos.vx = Mathf.Clamp(playerPos.vx, -realPitchLength / 2.0f, realPitchLength / 2.0f);
                    playerPos.vy = Mathf.Clamp(playerPos.vy, -realPitchWidth / 2.0f, realPitchWidth / 2.0f);
                }
                else
                {
                    playerPos.vx = 200;
                    playerPos.vy = 200;
                }

                movePlayer(teamCounter, player.playerNum - 1, playerPos);
                
                #region animationCode
                int playerHomeClosestID = 0; int playerAwayClosestID = 0;

                int[] myPlayers = m.teams["home"].getClosestPlayers(ballPos, null, null, null);

                SeFixtureInfo.SePlayerInfo[] playersInfo = null;
				int i = 0;

                // If the cycler was not found by name in Start, it is looked up once here by its
                // full canvas path.
                if(cardController == null)
                {
                    cardController = GameObject.Find("MatchCanvas").transform.FindChild("HomeMatchSlots").FindChild("AbilitySlot").GetComponent<MatchCardCycler>();
                }

               
				if (teamString == "home")
				{
					playersInfo = gm.g_fixInfo.fixtureInfo.home.players;

					// Names, levels and ability icons are refreshed every frame; names and levels
					// come from a search by playerDataID, while the icons read playersInfo at
					// playerNum, so fixture entry n is taken as shirt n.
					if(player.playerNum == 1)
					{
						team1KeeperPlayerDetailsController.UpdateCircleIcons(player);
						cardController.UpdateCardRechargeFill(player.playerNum);

						team1KeeperPlayerDetailsController.SetName(getPlayerSurname(player, team));
                        team1KeeperPlayerDetailsController.setPlayerLevelNumber(getPlayerLevel(player, team));

                        for (i = 0; i < playersInfo[player.playerNum].abilities.Length; ++i)
                        {
                            team1KeeperPlayerDetailsController.SetPlayerAbilityIcon(playersInfo[player.playerNum].abilities[i], i);
                        }
                    }
					else
                    {
						team1PlayerPlayerDetailsController[player.playerNum - 2].UpdateCircleIcons(player);
						cardController.UpdateCardRechargeFill(player.playerNum);
						team1PlayerPlayerDetailsController[player.playerNum - 2].SetName(getPlayerSurname(player, team));
                        team1PlayerPlayerDetailsController[player.playerNum - 2].setPlayerLevelNumber(getPlayerLevel(player, team));

                        for (i = 0; i < playersInfo[player.playerNum].abilities.Length; ++i)
                        {
                            team1PlayerPlayerDetailsController[player.playerNum - 2].SetPlayerAbilityIcon(playersInfo[player.playerNum].abilities[i], i);
                        }
                    }
                }
				else
                {
					playersInfo = gm.g_fixInfo.fixtureInfo.away.players;

					if(player.playerNum == 1)
					{
						team2KeeperPlayerDetailsController.UpdateCircleIcons(player);
						cardController.UpdateCardRechargeFill(player.playerNum);
						team2KeeperPlayerDetailsController.SetName(getPlayerSurname(player, team));
                        team2KeeperPlayerDetailsController.setPlayerLevelNumber(getPlayerLevel(player, team));

                        for (i = 0; i < playersInfo[player.playerNum].abilities.Length; ++i)
                        {
                            team2KeeperPlayerDetailsController.SetPlayerAbilityIcon(playersInfo[player.playerNum].abilities[i], i);
                        }
                    }
					else
                    {
						team2PlayerPlayerDetailsController[player.playerNum - 2].UpdateCircleIcons(player);
						cardController.UpdateCardRechargeFill(player.playerNum);
						team2PlayerPlayerDetailsController[player.playerNum - 2].SetName(getPlayerSurname(player, team));
                        team2PlayerPlayerDetailsController[player.playerNum - 2].setPlayerLevelNumber(getPlayerLevel(player, team));

                        for (i = 0; i < playersInfo[player.playerNum].abilities.Length; ++i)
                        {
                            team2PlayerPlayerDetailsController[player.playerNum - 2].SetPlayerAbilityIcon(playersInfo[player.playerNum].abilities[i], i);
                        }
                    }
				}

				Animator playerAnimator = null;
                
				if (teamString == "home")
				{
					if (player.playerNum == 1)
					{
						playerAnimator = team1Keeper.transform.GetChild(0).GetComponent<Animator>();
					}
					else
					{
						playerAnimator = team1Players[player.playerNum - 2].transform.GetChild(0).GetComponent<Animator>();
					}
				}
				else
				{
					if (player.playerNum == 1)
					{
						playerAnimator = team2Keeper.transform.GetChild(0).GetComponent<Animator>();
					}
					else
					{
						playerAnimator = team2Players[player.playerNum - 2].transform.GetChild(0).GetComponent<Animator>();
					}
				}

				//Play animation from user interaction
				switch (player.currentAction)
				{		
					// Each handled action fires its trigger once and resets currentAction to 0, so
					// the engine has to set it again for another trigger; unlisted actions keep
					// their value. Power 1 marks a shot, 0 a pass and 0.5 an aerial kick.
					case 5:	//shoot
						playerAnimator.SetFloat("Power", 1);
						playerAnimator.SetTrigger("Kick");
						// Only shots start the ball's trail particles, so the ball prefab needs a
						// child named ParticlesBallTrail.
						ball.transform.FindChild("ParticlesBallTrail").GetComponent<ParticleSystem>().Play();
						player.currentAction = 0;
						break;
					case 1:	//pass
						playerAnimator.SetFloat("Power", 0);
						playerAnimator.SetTrigger("Kick");
						player.currentAction = 0;
						break;
					case 2:	//Dribble
					case 11:
						playerAnimator.SetTrigger("Dribble");
						player.currentAction = 0;
						break;
					case 10: //Aerial Pass
					case 14: //AerialShot1
					case 16: //AerialShot2
						playerAnimator.SetFloat("Power", 0.5f);
						playerAnimator.SetTrigger("Kick");
						player.currentAction = 0;
						break;
					case 3: //lunge tackle
					case 8: //blocked shot
						playerAnimator.SetTrigger("Tackle");
						player.currentAction = 0;
						break;
				}

				//Update player rotation based upon ball loc and position in engine
				Vector3 rotVec3 = playerAnimator.transform.localEulerAngles;
				// dampedRotation is in radians; 57.29578 converts it to degrees about the model's
				// y axis while keeping its x and z tilt.
				playerAnimator.transform.localEulerAngles = new Vector3(rotVec3.x, dampedRotation * 57.29578f, rotVec3.z);

				//Update players location
				playerAnimator.SetFloat("Speed", calculatedAnimSpeed);

                //check to see if you just subbed
                if (player.justSubbed == true)
                {
                    //Add visual effect
                    PitchEffects pitchEffects = GameObject.Find("EffectsController").GetComponent<PitchEffects>();
                    // The sub effect is attached for 1.2 s on the frame the flag is seen; clearing
                    // justSubbed keeps it from being added again next frame.
                    pitchEffects.AddEffectToGameObject(playerAnimator.gameObject, pitchEffects.subTPEffect, 1.2f);

                    player.justSubbed = false;
                }
                #endregion

                //If you have a closest player
                if (myPlayers != null && myPlayers.Length > 0) {
					playerHomeClosestID = myPlayers[0];
					if (myPlayers.Length > 1) {
						playerAwayClosestID = myPlayers [1];
					}
				}
            }

            teamCounter++;
        }

        //##########
        GameObject homeScoreGo = GameObject.Find("HomeScore");
        Text homeScoreText = homeScoreGo.GetComponent<Text>();

        GameObject awayScoreGo = GameObject.Find("AwayScore");
        Text awayScoreText = awayScoreGo.GetComponent<Text>();

        GameObject timeGo = GameObject.Find("Time");
        Text timeText = timeGo.GetComponent<Text>();

        // Each threshold test compares this frame's clock with the previous frame's, so it fires
        // once on the crossing frame: prevClock 30.02 with clock 29.99 triggers the 30-second
        // popup.
        if (m.clock <= 30 && prevClock > 30)
        {
            doOtherActions("n-30s");
        }

        if (m.clock <= 0 && prevClock > 0)
        {
            // At zero in period 0, differing scores show full time while a level score shows the
            // sudden-death message.
            if (m.currentPeriod == 0)
            {
                if (m.matchStats.teams["home"].score != m.matchStats.teams["away"].score)
                {
                    doOtherActions("m-ft");
                }
                else
                {
                    doOtherActions("m-et");
                }
            }
        }
        else
        {
            // On frames where the clock is not crossing zero, the max-goal popup fires once when
            // either side's score equals 5.
            if (maxGoalWinDisplayed == false)
            {
                if (m.soccerEngine.matchStats.teams["home"].score == 5 || m.soccerEngine.matchStats.teams["away"].score == 5)
                {
                    maxGoalWinDisplayed = true;

                    doOtherActions("m-mgw");
                }
            }
        }

        TimeSpan t = TimeSpan.FromSeconds(m.clock);
        // Prints minutes and two-digit seconds: 95 s shows as 1:35.
        timeText.text = string.Format("{0:D1}:{1:D2}", t.Minutes, t.Seconds);

        if (m.clock <= 0 && prevClock > 0)
        {
            //Countdown timer
            countdownTimer.GetComponent<Animator>().SetBool("startBlinking", false);
        }
        else
        {
            // Countdown timer
            if (m.clock <= 30)
            {
                if (prevClock > 30)
                {
                    countdownTimer.GetComponent<Animator>().SetBool("startBlinking", true);
                }

                // Under 30 s the text is red on even whole seconds and white on odd ones, so it
                // changes colour once a second.
                if ((int)m.clock % 2 == 0)
                {
                    timeText.color = Color.red;
                }
                else
                {
                    timeText.color = Color.white;
                }
            }
        }
        prevClock = m.clock;

        int homeScore = m.matchStats.teams["home"].score;
        int awayScore = m.matchStats.teams["away"].score;

        homeScoreText.text = homeScore.ToString();
        awayScoreText.text = awayScore.ToString();

        if (botMode && !matchEnded)
        {
            // test if bot needs to update its target position
            if (sm.match.clock < 175f && m.nextEngineState < 100)
            {
                int[] players = sm.match.teams["away"].getClosestPlayers(m.ball.getPosition(0), null, null, null);
                int playerOnBall = sm.match.playerOnBall;
                string teamInPlay = sm.match.teamInPlay;
                float CC = sm.places.centreSpot.vy / 2;
                bool wingAR = (ballPos.vy > sm.places.centreSpot.vy + CC);
                bool wingAL = (ballPos.vy < sm.places.centreSpot.vy + CC);

                List<int> lastUsers = new List<int>();
            }
        }

        //Set the position of the ball on the pitch
        ballPos = m.ball.getPosition(liveTime);
        // The ball is mirrored the same way getPlayerPosition mirrors players.
        if (flipPitch == true)
        {
            ballPos.vx *= -1;
            ballPos.vy *= -1;
        }
        Vector3 ball3dPos = pitchToWorld(ballPos, 1.0f);

        cBall theBall = m.ball;
        // A loose ball spins about the cross product of the up axis and its velocity, scaled by
        // MP_DELAY; a held ball gets zero spin, and a flipped pitch negates the spin.
        if (theBall.player == null)
        {
            theBall.angVel = v3d.cross(new v3d(0, 0, 1), theBall.getVelocity(liveTime), true);
            v3d.scale(theBall.angVel, MP_DELAY, false);
        }
        else
        {
            theBall.angVel = new v3d(0f, 0f, 0f);
        }
        if (flipPitch == true)
        {
            v3d.scale(theBall.angVel, -1f, false);
        }

        // The spin is treated as a pure quaternion, with x and y swapped to match pitchToWorld's
        // axes, multiplied by the current rotation, and half of it times delta is added before
        // renormalising; with delta 0 the rotation stays put.
        Quaternion qu = new Quaternion(theBall.angVel.vy, theBall.angVel.vx, theBall.angVel.vz, 0);
        qu = qu * this.ballRot;

        float udiv = 0.5f * delta;
        this.ballRot.x += qu.x * udiv;
        this.ballRot.y += qu.y * udiv;
        this.ballRot.z += qu.z * udiv;
        this.ballRot.w += qu.w * udiv;
        this.ballRot = cQuat.Normalize(ballRot);

        ball.transform.localPosition = ball3dPos;
        ball.transform.localRotation = ballRot;
        //If the ball is higher it needs to scale to account for the camera perspective
        float ballZoomVal = 0.15f + (ballPos.vz * 0.015f);
        // Scale grows with height: a ball at vz 10 is drawn at 0.15 + 0.15 = 0.3, twice its ground
        // size.
        ball.transform.localScale = new Vector3(ballZoomVal, ballZoomVal, ballZoomVal);
        /////////////////////////////////////////////////////////////////////
        float maxMovSpdX = 1.40f;
        float maxMovSpdY = 0.15f;
        float moveCameraScaler = 10.0f;

        // The rig follows a tenth of the ball position, clamped to ±1.4 from engine x and ±0.15
        // from engine y; engine x drives the rig's y and engine y its x, as in pitchToWorld.
        // Example: ball at vx 30 gives 3.0, clamped to 1.4.
        float cameraPosVarX = ballPos.vx / moveCameraScaler;
        float cameraPosVarY = ballPos.vy / moveCameraScaler;

        if (cameraPosVarX > maxMovSpdX) cameraPosVarX = maxMovSpdX;
        if (cameraPosVarX < -maxMovSpdX) cameraPosVarX = -maxMovSpdX;

        if (cameraPosVarY > maxMovSpdY) cameraPosVarY = maxMovSpdY;
        if (cameraPosVarY < -maxMovSpdY) cameraPosVarY = -maxMovSpdY;


        Vector3 camTestLocation = Camera.main.transform.parent.localPosition; //Component (in parent)

        // Damps over 0.5 s and moves the parent of Camera.main, so the main camera must have a
        // parent transform.
        float finalCalPosY = Mathf.SmoothDamp(camTestLocation.y, cameraPosVarX, ref dampedCameraPosY, 0.5f);
        float finalCalPosX = Mathf.SmoothDamp(camTestLocation.x, cameraPosVarY, ref dampedCameraPosX, 0.5f);

        Camera.main.transform.parent.localPosition = new Vector3(finalCalPosX, finalCalPosY, camTestLocation.z);


        if (!gm.gameData.mpData.isInteractiveTutorial)
        {
            /////////////////////////////////////////////////////////////////////
            int rangeTwo = 25;
            float goalScaleTwo = 0.2f;
            float restScaleTwo = 1.0f - goalScaleTwo;

            int moveVarTwo = 52;

            // Crowd volume rises near the goal points at engine x ±52: base 0.2, plus up to 0.8 as
            // the ball comes within 25 units. Example: 10 units from the home point gives 0.2 +
            // (15 / 25) * 0.8 = 0.68, then scaled by sfxVolume.
            float distTwoH = v3d.dist(ballPos, new v3d(moveVarTwo, 0.0f, 0.0f));
            float distTwoA = v3d.dist(ballPos, new v3d(-moveVarTwo, 0.0f, 0.0f));

            float finalValueTwo = goalScaleTwo;

            if (distTwoH < rangeTwo)
            {
                finalValueTwo += ((rangeTwo - distTwoH) / rangeTwo) * (restScaleTwo);
            }
            else
            {
                if (distTwoA < rangeTwo)
                    finalValueTwo += ((rangeTwo - distTwoA) / rangeTwo) * (restScaleTwo);
            }

            backgroundAudioSource.volume = finalValueTwo * sfxVolume;
            /////////////////////////////////////////////////////////////////////

            missSoundLastPlayed += delta;

            // The miss clip plays when asource is idle and either engineState is 3, or engineState
            // is 62 with a loose ball and more than 10 s since the last miss sound.
            if ((missSoundLastPlayed > 10 && m.engineState == 62 && theBall.player == null) || m.engineState == 3)
            {
                if (asource.isPlaying == false)
                {
                    asource.clip = mac.Miss;
                    missSoundLastPlayed = 0;
                    asource.Play();
                }
            }
        }

        // Once engineState reads 210, matchEnded turns true and nothing in this class sets it
        // back; the bot block above stops running from then on.
        if (m.engineState == 210)
        {
            matchEnded = true;
            backgroundAudioSource.volume = 0;
        }


        // Computed from the home team and the mirrored ball position; element 0 must exist because
        // the selection code below reads it unconditionally.
        int[] closestHomePlayers = sm.match.teams["home"].getClosestPlayers(ballPos, null, null, null);

        if (sm.match.teamInPlay == GetTeamTypeString(isHome))
        {
            if (sm.match.playerOnBall == closestHomePlayers[0])
            {
                playerController.ShowInPossession();
            }
            else
            {
                playerController.HideInPossession();
            }

            // The on-ball and off-ball panels swap by anchoring one at the origin and parking the
            // other at offScreenLoc; passShootButtonsShown makes each swap happen once, and
            // tutorialTackleButtonsHidden can keep the off-ball panel from appearing.
            if (passShootButtonsShown == false)
            {
                onBallButtons.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
                offBallButtons.GetComponent<RectTransform>().anchoredPosition = offScreenLoc;

                passShootButtonsShown = true;
            }
        }
        else
        {
            playerController.HideInPossession();

            if (tutorialTackleButtonsHidden == false && passShootButtonsShown == true)
            {
                offBallButtons.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
                onBallButtons.GetComponent<RectTransform>().anchoredPosition = offScreenLoc;

                passShootButtonsShown = false;
            }
        }

        //Player in possession / selected stuff
        int newTeamLastInPossession = 0;
        int newPlayerLastInPossession = sm.match.playerOnBall;

        if(sm.match.teamInPlay == "away")
        {
            newTeamLastInPossession = 1;
        }

        // A change of team or of player on the ball moves the possession marker; only a team
        // change also clears the pitch input's player highlight.
        if (newTeamLastInPossession != teamLastInPossession)
        {
            ShowPlayerInPossession(newPlayerLastInPossession, newTeamLastInPossession);
            teamLastInPossession = newTeamLastInPossession;
            playerLastInPossession = newPlayerLastInPossession;

            PitchInputHandler pad = GameObject.Find("PitchInput").GetComponent<PitchInputHandler>();
            pad.HidePlayerHighlight(true);
        }
        else
        {
            if (sm.match.playerOnBall != playerLastInPossession)
            {
                ShowPlayerInPossession(newPlayerLastInPossession, newTeamLastInPossession);
                teamLastInPossession = newTeamLastInPossession;
                playerLastInPossession = newPlayerLastInPossession;
            }
        }

        //Player selected
        int teamID = 0;
        if(isHome == false)
        {
            teamID = 1;
        }

        // The selected shirt is the nearest home player unless barOverridingPlayerNum is set.
        // Cards and the bottom bar change only when the selection changes; for outfield shirts the
        // ability buttons toggle on that change, and the fitness check below then settles them.
        int overridenClosestPlayerIndex0 = closestHomePlayers[0];
        if(barOverridingPlayerNum > 0)
            overridenClosestPlayerIndex0 = barOverridingPlayerNum;

        if(overridenClosestPlayerIndex0 == 1)
        {
            if (lastClosestPlayer != overridenClosestPlayerIndex0)
            {
                cardController.ShowCard(overridenClosestPlayerIndex0);
                playerController.ShowPlayer(overridenClosestPlayerIndex0);

                PitchInputHandler pad = GameObject.Find("PitchInput").GetComponent<PitchInputHandler>();
                pad.ClearButtonAbility();
                showingAbilityOnButtons = false;

                lastClosestPlayer = overridenClosestPlayerIndex0;
            }
        }
        else
        {
            if (lastClosestPlayer != overridenClosestPlayerIndex0)
            {
                cardController.ShowCard(overridenClosestPlayerIndex0);
                playerController.ShowPlayer(overridenClosestPlayerIndex0);

                if (showingAbilityOnButtons == false)
                {
                    PitchInputHandler pad = GameObject.Find("PitchInput").GetComponent<PitchInputHandler>();
                    pad.SetupButtonAbility(m.teams["home"].players[overridenClosestPlayerIndex0], cardController.GetCurrentAbilities());

                    showingAbilityOnButtons = true;
                }
                else
                {
                    PitchInputHandler pad = GameObject.Find("PitchInput").GetComponent<PitchInputHandler>();
                    pad.ClearButtonAbility();
                    showingAbilityOnButtons = false;
                }

                lastClosestPlayer = overridenClosestPlayerIndex0;
            }
        }

        //Player selected Display
        if(sm.match.teamInPlay != GetTeamTypeString(isHome))
        {
            // The selection circle is drawn only while the other side has the ball; when the local
            // side has it, the bar override is dropped instead.
            ShowPlayerSelectedCircle(overridenClosestPlayerIndex0, teamID);
        }
        else
        {
            barOverridingPlayerNum = 0;
        }

        //If the player has fitness to use the abilities, they will go lit up
        float playerFitness = sm.match.teams["home"].players[overridenClosestPlayerIndex0].getFitness();
        if(playerFitness > cardController.GetCurrentAbilities()[0].GetAbilityCost())
        {
            if (showingAbilityOnButtons == false)
            {
                PitchInputHandler pad = GameObject.Find("PitchInput").GetComponent<PitchInputHandler>();
                pad.SetupButtonAbility(m.teams["home"].players[overridenClosestPlayerIndex0], cardController.GetCurrentAbilities());

                showingAbilityOnButtons = true;
            }
        }
        else
        {
            if (showingAbilityOnButtons == true)
            {
                PitchInputHandler pad = GameObject.Find("PitchInput").GetComponent<PitchInputHandler>();
                pad.ClearButtonAbility();
                showingAbilityOnButtons = false;
            }
        }

        // The flag clears on the first frame the timer has reached the limit; until then the timer
        // grows by the engine delta.
        if(shotDirectionSet)
        {
            if(timeSinceShotDirectionGiven >= shotDirectionTime)
            {
                shotDirectionSet = false;
            }

            if(timeSinceShotDirectionGiven < shotDirectionTime)
            {
                timeSinceShotDirectionGiven += delta;
            }
        }
    }

    
    /// <summary>
    /// Creates a new goal popup under MatchCanvas, fills it from the goal translation key, and
    /// plays a random cheer on the first effects source.
    /// </summary>
    public void doGoalActions() {
        
        currentPopup = (GameObject)Instantiate(goalPopup);
        currentPopup.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
        Animator anim = currentPopup.GetComponent<Animator>();
        anim.enabled = true;

        Text animText = currentPopup.transform.FindChild("Text").GetComponent<Text>();
        animText.text = Translation.GetText("goal");

        PlayCheerSound(false);
    }


    /// <summary>
    /// Next(0, 3) returns 0, 1 or 2, one per cheer clip, so every outcome sets a clip before
    /// playing.
    /// </summary>
    public void PlayCheerSound(bool useSource2)
    {
        AudioSource audioSource;
        if (useSource2)
        {
            audioSource = asource2;
        }
        else
        {
            audioSource = asource;
        }

        System.Random rng = new System.Random();

        int cheerSoundID = rng.Next(0, 3); // random choice of cheer
        switch (cheerSoundID)
        {
            case 0:
                audioSource.clip = mac.Cheer_01;
                break;
            case 1:
                audioSource.clip = mac.Cheer_02;
                break;
            case 2:
                audioSource.clip = mac.Cheer_03;
                break;
        }
        audioSource.Play();
    }


    /// <summary>
    /// Called through Invoke by its name from doOtherActions, so renaming it breaks that call. The
    /// popup needs at least two Text children: the first gets the message and the second is
    /// cleared.
    /// </summary>
    public void ShowMaxGoalWinMsg()
    {
        string maxGoalWin = Translation.GetText("m-3gw");

        currentPopup = (GameObject)Instantiate(popUpGameText);
        currentPopup.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);

        Text mytext = currentPopup.GetComponentInChildren<Text>();
        mytext.text = maxGoalWin;

        Animator anim = currentPopup.GetComponent<Animator>();
        anim.enabled = true;

        Text subText = currentPopup.GetComponentsInChildren<Text>()[1];
        subText.text = string.Empty;
    }


    /// <summary>
    /// Every type except card and m-mgw shows a popup at once; m-mgw delays its popup 1.1 s and
    /// m-et swaps in the sudden-death text. The switch adds sounds: boos plus a whistle on the
    /// background source for m-pen and m-fk, replacing its crowd clip, and the whistle-and-cheer
    /// sequence for m-ft and m-mgw.
    /// </summary>
    public void doOtherActions(string type, string subtype = "") {
		string tst = string.Empty;

        tst = Translation.GetText(type);

        if (type != "card") {

            if (type == "m-mgw")
            {
                Invoke("ShowMaxGoalWinMsg", 1.1f);
            }
            else
            {
                currentPopup = (GameObject)Instantiate(popUpGameText);
                currentPopup.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);

                Text mytext = currentPopup.GetComponentInChildren<Text>();
                mytext.text = tst;

                Animator anim = currentPopup.GetComponent<Animator>();
                anim.enabled = true;

                Text subText = currentPopup.GetComponentsInChildren<Text>()[1];

                if (type == "m-et")
                {
					mytext.text = Translation.GetText("m-sudden-death");
                    subText.text = Translation.GetText("m-ngw");
                }
                else
                {
                    subText.text = string.Empty;
                } 
            }
        }

		switch (type) {
		case "m-pen":
			asource.clip = mac.Boo_01;
			asource.Play();
            backgroundAudioSource.clip = mac.Ref_Whistle_01;
            backgroundAudioSource.Play();
            break;
		case "m-fk":
			asource.clip = mac.Boo_02;
			asource.Play();
        
			backgroundAudioSource.clip = mac.Ref_Whistle_02;
			backgroundAudioSource.Play();

			break;
		case "m-p2":
			break;
		case "card":
			tst = Translation.GetText("m-" + subtype);
			break;
			case "m-mgw":
				StartCoroutine(PlayWhistleAndCheer());
				break;
		case "m-ft":
			StartCoroutine(PlayWhistleAndCheer());
			break;
		}
	}

	/// <summary>
	/// Waits the whistle clip's full length before the cheer, so both play back to back on
	/// asource2.
	/// </summary>
	IEnumerator PlayWhistleAndCheer()
	{
		asource2.clip = mac.Ref_Whistle_03;
		asource2.Play();

		yield return new WaitForSeconds(mac.Ref_Whistle_03.length);

		asource2.clip = mac.Cheer_01;
		asource2.Play();
	}

    //Places a card on the scene based off a x and y value from a touchlocation
    public void PlaceCardAtLocation(int cardID, Vector3 cardPos, int teamID, int cardCost) {
		// cardPos is converted with worldToPitch, so it must be a position in this object's world
		// units; its height is dropped.
		sm.match.playCard(teamID, cardID, cardCost, worldToPitch(cardPos));
	}


    //Returns a world location based off a user passing in a click on pitch location. Used for updating move cards that need to stay around the player they are attached too
    public Vector3 getNearestPlayerPos(Vector3 pos, int teamID = 1) {
		// teamID defaults to 1, the away side. The nearest player is found in pitch coordinates,
		// then its unflipped engine position is mapped back to world space.
		float liveTime = this.time - sm.match.time;
		string[] teams = new string[] { "home", "away" };
		cTeam team = sm.match.teams[teams[teamID]];
		v3d p = worldToPitch(pos);
		int playerIndx = team.getClosePlayer(p, liveTime);

		p = team.players[playerIndx].getPosition(liveTime);
		Vector3 nearestPlayerPos = pitchToWorld(p, 0.93f);

		return nearestPlayerPos;
	}

	/// <summary>
	/// Same live time Update uses for its engine queries.
	/// </summary>
	public float GetLiveTime()
	{
		return (this.time - sm.match.time);
	}

    /// <summary>
    /// Bot cards land at a random canvas point: x in 120 to 249 and y in 200 to 449, or 350 to 449
    /// for player cards, scaled by the OnGUI factors. The replacement is drawn before playCard
    /// clears the slot. Power cards snap to the nearest away player with a blue circle and floating
    /// text; player cards show the surname. Both effects are destroyed after 3 s.
    /// </summary>
    public void PlayBotCard(int slotNumber, int cardID, string cardName, int cost) {

        System.Random rnd = new System.Random();

		float xPercentage = (float)rnd.Next(120, 250);
		float yPercentage = (float)rnd.Next(200, 450);

		if(cardID > 1000) {
			yPercentage = (float)rnd.Next(350, 450);
		}

		int cardIDPrev = getNextCard(cardID, 1);

		string cardNamePrev = Util.getPowerCardName(cardIDPrev);
        
		Vector3 localPos = new Vector3(xPercentage, yPercentage, 10);

		Vector3 localPosAdjusted = new Vector3(xPercentage * screenWidthScale, yPercentage * screenHeightScale, 10);


		if(cardID < 1000) {

			//Instantiate particle
			GameObject go = (GameObject)Instantiate(powerupCircle);
			go.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);

			Vector3 vPos = Camera.main.ScreenToWorldPoint(localPosAdjusted);

			//Set it to the nearest player
			vPos = getNearestPlayerPos(vPos, 1);
			vPos.z = 0;
			go.transform.position = vPos;

            Image goImg = go.GetComponent<Image>();
			goImg.color = new Color(0.2f, 0.5f, 1f, 0.4f);

			ParticleSystem ps = go.GetComponent<ParticleSystem> ();
			ps.startColor = new Color(0.3f, 0.7f, 1f);

			string localised = Translation.GetText("m-" + cardName);

			playCard(slotNumber, cardNamePrev, cardIDPrev, cardID, cardName, vPos, 1, cost);

			//Get power up card info and instantiate a floating text above the player
			Vector3 localPosWorld = Camera.main.WorldToScreenPoint(vPos);

			GameObject go2 = (GameObject)Instantiate(powerUpTextPrefab);
			Text goText = go2.GetComponent<Text>();
			goText.text = localised;
			go2.transform.SetParent( GameObject.Find("MatchCanvas").transform, false);

            RectTransform rt = go2.GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(localPosWorld.x / screenWidthScale, localPosWorld.y / screenHeightScale);
            goText.color = new Color(0.2f, 0.5f, 1f, 0.8f);

			Destroy(go, 3f);
			Destroy(go2, 3f);
		}
		else {

			Vector3 vPos = Camera.main.ScreenToWorldPoint(localPosAdjusted);

			playCard(slotNumber, cardNamePrev, cardIDPrev, cardID, cardName, vPos, 1, cost);
            
			GameObject go = (GameObject)Instantiate(powerUpTextPrefab);
			Text goText = go.GetComponent<Text>();
			goText.text = getPlayerSurname(1, cardID);
			go.transform.SetParent( GameObject.Find("MatchCanvas").transform, false);

            RectTransform rt = go.GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2 (localPos.x, localPos.y);
			goText.color = new Color(0.2f, 0.5f, 1f, 0.8f);

			Destroy(go, 3f);
		}
    }


    /// <summary>
    /// Computes the screen-to-canvas scale on the first OnGUI call only. Example: a 1920-pixel-wide
    /// screen over a 960-unit canvas gives 2. Until then both factors are 0, which PlayBotCard
    /// would pass on.
    /// </summary>
    void OnGUI() {
        if(runOnce)
        {
			//Calculate the scale of the screen compared to the designed canvas (the math behind it)
			Rect r = GameObject.Find("MatchCanvas").GetComponent<RectTransform>().rect;

			//Set Px locations
			screenWidthScale = Screen.width / r.width;
			screenHeightScale = Screen.height / r.height;

			runOnce = false;
        }
    }


    /// <summary>
    /// team 0 is home and 1 away, matching the teams array order used throughout.
    /// </summary>
    public void RequestSubstitution(int playerOn, int playerOff, int team)
	{
		string[] teams = new string[] { "home", "away" };
		cTeam t = sm.match.teams[teams [team]];
		t.subOn (playerOn, playerOff);
	}

	#region AbilityButtonCalls
	// Called by the player within range of the ball whose ability button is pressed
	public void UsePlayerAbility(AbilityState state)
	{
		print(gm.configData.configPowerCards[state.abilityID].abilityName);
		ActivateAbility(state);
	}
    #endregion


    //Ability event processed
    public void ActivateAbility(AbilityState state)
	{
		// Only rarity index 0 of the config arrays is read. The match receives the state and the
		// ability's config entry, so abilityID must be a valid index of configPowerCards.
		int abilityID = state.abilityID;
		int teamIndex = state.teamIndex;
		int playerIndex = state.playerIndex;

		int rarityIndex = 0;
		int cost = gm.configData.configPowerCards[abilityID].powerCardCost[rarityIndex];

		float duration = gm.configData.configPowerCards[abilityID].powerCardDuration[rarityIndex];
		float deploy = gm.configData.configPowerCards[abilityID].powerCardDeployTime[rarityIndex];

		ConfigPowerCardData ab = gm.configData.configPowerCards[abilityID];

		sm.match.playAbility(state, ab);
	}
	
#region TEAM POWER GETTERS
	public float GetCurrentPlayersTeamPower()
	{
		// The side follows flipPitch, so it tracks IsHome: an away viewer gets the away team's
		// power.
		int i = 0;
		if (flipPitch == true)
		{
			i = 1;
		}

		string[] teams = new string[] { "home", "away" };
		cTeam t = sm.match.teams[teams[i]];

		return t.power;
	}
	#endregion
	

	public GameObject GetBallObject()
	{
		return ball;
	}


	/// <summary>
	/// Matches on playerDataID rather than array position; a player with no match in the team's
	/// info returns an empty string.
	/// </summary>
	string getPlayerSurname(cPlayer player, cTeam team) {
		SeFixtureInfo.SePlayerInfo pinfo = null;

		string myName = string.Empty;
		//find the corrct player id
		foreach (SeFixtureInfo.SePlayerInfo playerI in team.teamInfo.players)
		{
			if (playerI != null && playerI.playerDataID == player.playerSetup.playerDataID)
			{
				pinfo = playerI;
				break;
			}
		}

        if (pinfo != null)
        {
            myName = pinfo.surname;
        }

        return myName;
	}
    
    /// <summary>
    /// Same search as getPlayerSurname; a player with no match gets level 1.
    /// </summary>
    int getPlayerLevel(cPlayer player, cTeam team) {
        SeFixtureInfo.SePlayerInfo pinfo = null;

        int level = 1;
        //find the corrct player id
        foreach (SeFixtureInfo.SePlayerInfo playerI in team.teamInfo.players)
        {
            if (playerI != null && playerI.playerDataID == player.playerSetup.playerDataID)
            {
                pinfo = playerI;
                break;
            }
        }

        if (pinfo != null)
        {
            level = pinfo.level;
        }

        return level;
    }


    /// <summary>
    /// Writes the on-ball player's surname onto that side's detail circle, then, while a player
    /// card's countdown runs, writes it onto the home circle again. When the countdown drops below
    /// 0, justSubbed and the countdown both reset.
    /// </summary>
    void drawPlayerOnBallName(float deltaTime) {
        int currPlayer = sm.match.playerOnBall;
        string currTeam = sm.match.teamInPlay;

        SeFixtureInfo.SePlayerInfo[] teamPlayers = null;
        if(currTeam == "home") {
            teamPlayers = gm.g_fixInfo.fixtureInfo.home.players;
        } else {
            teamPlayers = gm.g_fixInfo.fixtureInfo.away.players;
        }

        if (currPlayer > 0 && teamPlayers[currPlayer].surname != null) {
			if (currTeam == "home") {
                
				if (currPlayer == 1)
				{
					team1KeeperPlayerDetailsController.SetName(teamPlayers[currPlayer].surname);
				}
				else
                {
					team1PlayerPlayerDetailsController[currPlayer - 2].SetName(teamPlayers[currPlayer].surname);
				}
            } else {

				if (currPlayer == 1)
				{
					team2KeeperPlayerDetailsController.SetName(teamPlayers[currPlayer].surname);
				}
				else
                {
					team2PlayerPlayerDetailsController[currPlayer - 2].SetName(teamPlayers[currPlayer].surname);
				}
            }
        }

        if (justSubbed > 0) {
            justSubbedCountdown -= deltaTime;
            if(justSubbedCountdown < 0) {
                justSubbed = 0;
                justSubbedCountdown = SUBBED_DISP_COUNT_MAX;
            } else {
                //Display time remaining
                cTeam team = sm.match.teams["home"];
									//Show player name
                if (currPlayer > 0 && team.teamInfo.players[currPlayer].name != null) {

					if (currPlayer == 1)
					{
						team1KeeperPlayerDetailsController.SetName(teamPlayers[currPlayer].surname);
					}
					else
                    {
						team1PlayerPlayerDetailsController[currPlayer - 2].SetName(teamPlayers[currPlayer].surname);
					}
                }
            }
        }
    }

	#region PLAYER GHOST METHODS
	/// <summary>
	/// Returns null for shirt 0 and for shirts with no ghost created in Start.
	/// </summary>
	public GameObject GetPlayerGhost(int shirtID) 
	{
		return playerGhosts[shirtID];
	}


	/// <summary>
	/// Places the ghost at endLoc in this object's local space and draws a line from the real
	/// player to the ghost, both ends moved 0.2 towards lower z; shirt 1 uses the keeper and shirt
	/// n the local side's team array at n - 2.
	/// </summary>
	public void ShowPlayerGhost(int shirtID, Vector3 endLoc) 
	{
		if (playerGhosts [shirtID] != null) {
			if (playerGhosts [shirtID].activeSelf == false)
				playerGhosts [shirtID].SetActive (true);

			Vector3 playerPosInScene;
			if (isHome)
			{
				if (shirtID == 1)
				{
					playerPosInScene = team1Keeper.transform.position;
				}
				else
				{
					playerPosInScene = team1Players[shirtID - 2].transform.position;
				}
			}
			else
			{
				if (shirtID == 1)
				{
					playerPosInScene = team2Keeper.transform.position;
				}
				else
				{
					playerPosInScene = team2Players[shirtID - 2].transform.position;
				}
			}
			playerGhosts [shirtID].transform.localPosition = endLoc;
			LineRenderer renderer = playerGhosts [shirtID].transform.GetChild (1).GetComponent<LineRenderer> ();
			playerPosInScene = playerPosInScene - new Vector3 (0, 0, 0.2f);
			Vector3 ghostPos = playerGhosts [shirtID].transform.position - new Vector3 (0, 0, 0.2f);
			renderer.SetPosition (0, playerPosInScene);
			renderer.SetPosition (1, ghostPos);

		}
	}

	// Stops displaying the movement ghost and the line
	public void ClearAllGhosts() 
	{
		for (int i = 0, il = playerGhosts.Length; i < il; ++i) {
			if (playerGhosts [i] != null) {
				HidePlayerGhost (i);
			}
		}
	}

	/// <summary>
	/// Hides the player ghost.
	/// </summary>
	/// <param name="shirtID">Shirt I.</param>
	public void HidePlayerGhost(int shirtID) 
	{
		// The ghost at shirtID must exist; ClearAllGhosts checks that before calling.
		if (playerGhosts [shirtID].activeSelf == true) {
			playerGhosts [shirtID].SetActive (false);
		}
	}
	#endregion


	/// <summary>
	/// Sets animator playback speed on both keepers and every non-null outfield object, active or
	/// not; 0 freezes their animations.
	/// </summary>
	public void SetAllPlayerAnimationSpeed(float speedWanted) {
		//Time stop / start, issue found in the keeper animation can not update from starting values
		team1Keeper.transform.GetChild(0).GetComponent<Animator>().speed = speedWanted;

		for(int i = 0, il = team1Players.Length; i < il; ++i) {
			if(team1Players[i] != null) {
				Animator currAnim = team1Players[i].transform.GetChild(0).GetComponent<Animator>();
				currAnim.speed = speedWanted;
			}
		}

		team2Keeper.transform.GetChild(0).GetComponent<Animator>().speed = speedWanted;
		for(int i = 0, il = team2Players.Length; i < il; ++i) {
			if(team2Players[i] != null) {
				Animator currAnim = team2Players[i].transform.GetChild(0).GetComponent<Animator>();
				currAnim.speed = speedWanted;
			}
		}
	}

	/// <summary>
	/// Type 0 shows the Cross, stores the direction and starts the shot-direction timeout in
	/// Update; type 1 shows the Crosshair and clears the shot direction. Other types only move the
	/// marker and show it.
	/// </summary>
	public void ShowTargetPoint(Vector3 location, int type = 0, int direction = 0) {

		target.transform.localPosition = location;

		switch(type) {
			case 0:
			target.transform.FindChild("Cross").GetComponent<SpriteRenderer>().enabled = true;
			target.transform.FindChild("Crosshair").GetComponent<SpriteRenderer>().enabled = false;

            shotDirectionSet = true;
            shotDirection = direction;
			break;
			
			case 1:
			target.transform.FindChild("Cross").GetComponent<SpriteRenderer>().enabled = false;
			target.transform.FindChild("Crosshair").GetComponent<SpriteRenderer>().enabled = true;

            shotDirectionSet = false;
            break;
		}
		
		if(target.activeSelf == false) {
			target.SetActive(true);
		}
	}

	public void HideTargetPoint() {
		target.transform.FindChild("Cross").GetComponent<SpriteRenderer>().enabled = false;
		target.transform.FindChild("Crosshair").GetComponent<SpriteRenderer>().enabled = false;


		if(target.activeSelf == true) {
			target.SetActive(false);
		}
	}


	#region CLICK HIGHLIGHTING
	/// <summary>
	/// Turns on child 1 of the home keeper's and home outfield players' detail objects;
	/// HideUsablePlayers turns all of them off again.
	/// </summary>
	public void ShowUsablePlayers(bool allowPlayers, bool allowKeeper)
	{
		GameObject itemToSetActive;

		if(allowKeeper)
		{
			itemToSetActive = team1KeeperPlayerDetails.transform.GetChild (1).gameObject;
			itemToSetActive.SetActive(true);
		}
		
		if(allowPlayers)
		{
			for(int i = 0; i < team1PlayerPlayerDetails.Length; ++i)
			{
				if(team1PlayerPlayerDetails[i] != null)
				{
					itemToSetActive = team1PlayerPlayerDetails[i].transform.GetChild (1).gameObject;
					itemToSetActive.SetActive(true);
				}
			}
		}
	}


	public void HideUsablePlayers()
	{
		GameObject itemToSetActive;

		//keeper
		itemToSetActive = team1KeeperPlayerDetails.transform.GetChild (1).gameObject;
		itemToSetActive.SetActive(false);

		//player
		for(int i = 0; i < team1PlayerPlayerDetails.Length; ++i)
		{
			if(team1PlayerPlayerDetails[i] != null)
			{
				itemToSetActive = team1PlayerPlayerDetails[i].transform.GetChild (1).gameObject;
				itemToSetActive.SetActive(false);
			}
		}
	}


	/// <summary>
	/// Shirt must be 2 or higher: shirt n uses the local side's detail index n - 2, and there is no
	/// keeper branch.
	/// </summary>
	public void SetPlayerHighlight(int playerShirtID, bool state)
	{

		if(isHome)
		{
			team1PlayerPlayerDetails[playerShirtID - 2].transform.FindChild("TargetEffect").GetComponent<SpriteRenderer>().enabled = state;
			team1PlayerPlayerDetails[playerShirtID - 2].transform.FindChild("TargetEffect").FindChild("TargetEffectSpikes").GetComponent<SpriteRenderer>().enabled = state;
		}
		else
		{
			team2PlayerPlayerDetails[playerShirtID - 2].transform.FindChild("TargetEffect").GetComponent<SpriteRenderer>().enabled = state;
			team2PlayerPlayerDetails[playerShirtID - 2].transform.FindChild("TargetEffect").FindChild("TargetEffectSpikes").GetComponent<SpriteRenderer>().enabled = state;
		}
	}


	/// <summary>
	/// Same shirt rule as SetPlayerHighlight, for the dashed target sprite.
	/// </summary>
	public void SetPlayerHighlightOverride(int playerShirtID, bool state)
	{
		if(isHome)
		{
			team1PlayerPlayerDetails[playerShirtID - 2].transform.FindChild("TargetEffectDashed").GetComponent<SpriteRenderer>().enabled = state;
		}
		else
		{
			team2PlayerPlayerDetails[playerShirtID - 2].transform.FindChild("TargetEffectDashed").GetComponent<SpriteRenderer>().enabled = state;
		}
	}


	/// <summary>
	/// Clears the previous marker first, so only one player at a time shows the one tracked here; a
	/// playerID of 0 or below only clears. The marker is child 2 plus the FeetCircle at alpha 0.57.
	/// </summary>
	public void ShowPlayerInPossession(int playerID, int teamID) 
	{
		if(lastInPossession != null){
			lastInPossession.transform.GetChild(2).gameObject.SetActive(false);
			lastInPossession.transform.GetChild(0).FindChild("FeetCircle").GetComponent<CanvasGroup>().alpha = 0;
			lastInPossession = null;
		}

		if (playerID > 0)
		{
			if (teamID == 0)
			{
				if(playerID == 1)
				{
					team1KeeperPlayerDetails.transform.GetChild(2).gameObject.SetActive(true);
					team1KeeperPlayerDetails.transform.GetChild(0).FindChild("FeetCircle").GetComponent<CanvasGroup>().alpha = 0.57f;

					lastInPossession = team1KeeperPlayerDetails;
				}
				else
				{
					team1PlayerPlayerDetails[playerID - 2].transform.GetChild(2).gameObject.SetActive(true);
					team1PlayerPlayerDetails[playerID - 2].transform.GetChild(0).FindChild("FeetCircle").GetComponent<CanvasGroup>().alpha = 0.57f;

					lastInPossession = team1PlayerPlayerDetails[playerID - 2];
				}
			}
			else
			{
				if(playerID == 1)
				{
					team2KeeperPlayerDetails.transform.GetChild(2).gameObject.SetActive(true);
					team2KeeperPlayerDetails.transform.GetChild(0).FindChild("FeetCircle").GetComponent<CanvasGroup>().alpha = 0.57f;

					lastInPossession = team2KeeperPlayerDetails;
				}
				else
				{
					team2PlayerPlayerDetails[playerID - 2].transform.GetChild(2).gameObject.SetActive(true);
					team2PlayerPlayerDetails[playerID - 2].transform.GetChild(0).FindChild("FeetCircle").GetComponent<CanvasGroup>().alpha = 0.57f;

					lastInPossession = team2PlayerPlayerDetails[playerID - 2];
				}
			}
		}
    }


    /// <summary>
    /// Shares the FeetCircle with the possession marker, so hiding the previous selection sets
    /// alpha 0 even if that player now holds the ball.
    /// </summary>
    public void ShowPlayerSelectedCircle(int playerID, int teamID) 
	{
		if(lastHighlightedPlayer != null) {
			lastHighlightedPlayer.transform.GetChild(0).FindChild("FeetCircle").GetComponent<CanvasGroup>().alpha = 0;
			lastHighlightedPlayer = null;
		}

		if (playerID > 0)
		{
			if (teamID == 0)
			{
				if(playerID == 1)
				{
					team1KeeperPlayerDetails.transform.GetChild(0).FindChild("FeetCircle").GetComponent<CanvasGroup>().alpha = 0.57f;

					lastHighlightedPlayer = team1KeeperPlayerDetails;
				}
				else
				{
					team1PlayerPlayerDetails[playerID - 2].transform.GetChild(0).FindChild("FeetCircle").GetComponent<CanvasGroup>().alpha = 0.57f;

					lastHighlightedPlayer = team1PlayerPlayerDetails[playerID - 2];
				}
			}
			else
			{
				if(playerID == 1)
				{
					team2KeeperPlayerDetails.transform.GetChild(0).FindChild("FeetCircle").GetComponent<CanvasGroup>().alpha = 0.57f;

					lastHighlightedPlayer = team2KeeperPlayerDetails;
				}
				else
				{
					team2PlayerPlayerDetails[playerID - 2].transform.GetChild(0).FindChild("FeetCircle").GetComponent<CanvasGroup>().alpha = 0.57f;

					lastHighlightedPlayer = team2PlayerPlayerDetails[playerID - 2];
				}
			}
		}
	}

    #endregion


    #region PLAYER ANIM METHODS

    /// <summary>
    /// Picks one of four save triggers from the two flags; player.currentObject must have been set
    /// in Start.
    /// </summary>
    public void MakePlayerDive(cPlayer player, bool diveToTheLeft, bool diveHigh = false)
	{
		Animator anim = player.currentObject.transform.GetChild(0).GetComponent<Animator>();

		if (diveToTheLeft == true)
		{
			if(diveHigh)
			{
				anim.SetTrigger("SaveAerialLeft");
			}
			else
			{
				anim.SetTrigger("SaveMidLeft");
			}
		}
		else
		{
			if(diveHigh)
			{
				anim.SetTrigger("SaveAerialRight");
			}
			else
			{
				anim.SetTrigger("SaveMidRight");
			}
		}
	}


	public void MakePlayerCatch(cPlayer player)
	{
		Animator anim = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
		anim.SetTrigger("SaveOverhead");
	}


	public void MakePlayerStrafe(cPlayer player)
	{
		Animator anim = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
		anim.SetTrigger("Strafe");
	}


	public void MakePlayerRoll(cPlayer player)
	{
		Animator anim = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
		anim.SetTrigger("Tackled");
	}


	/// <summary>
	/// Next(70, 130) / 100 gives a spawn speed from 0.70 to 1.29, so players do not appear in step.
	/// </summary>
	public void MakePlayerSpawn(cPlayer player)
	{
		Animator anim = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
		float spawnSpeed = ((float)globalRand.Next(70, 130) / 100);
		anim.SetFloat("SpawnSpeed", spawnSpeed);
		anim.SetTrigger("Spawn");
	}


	public void MakePlayerCelebrate(cPlayer player)
	{
		Animator anim = player.currentObject.transform.GetChild(0).GetComponent<Animator>();

		StartCoroutine(RandomiseCelebration(anim));
	}

	
	public void MakePlayerDribble(cPlayer player)
	{
		Animator anim = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
		anim.SetTrigger("Dribble");
	}


	public void MakePlayerSlideTackle(cPlayer player)
	{
		Animator anim = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
		anim.SetTrigger("Tackle");
	}


	public void MakePlayerShoot(cPlayer player)
	{
		Animator anim = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
		anim.SetFloat("Power", 1);
		anim.SetTrigger("Kick");
	}


	public void MakePlayerPass(cPlayer player)
	{
		Animator anim = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
		anim.SetFloat("Power", 0);
		anim.SetTrigger("Kick");
	}


	public void MakePlayerLob(cPlayer player)
	{
		Animator anim = player.currentObject.transform.GetChild(0).GetComponent<Animator>();
		anim.SetFloat("Power", 0.5f);
		anim.SetTrigger("Kick");
	}


	/// <summary>
	/// The delay is Next(0, 100) / 50, from 0 to 1.98 s, staggering the start of each player's
	/// celebration; speed is chosen as in MakePlayerSpawn.
	/// </summary>
	IEnumerator RandomiseCelebration(Animator playerAnimator) //trigger bursts added randomly to players
	{
		float randomAnimationDelay = ((float)globalRand.Next(0, 100) / 50);

		yield return new WaitForSeconds(randomAnimationDelay);

		float randomAnimationSpeed = ((float)globalRand.Next(70, 130) / 100);
		playerAnimator.SetFloat("CelebrateSpeed", randomAnimationSpeed);
		playerAnimator.SetTrigger("Celebrate");
	}

	#endregion


	#region PITCH DETAILS CONTROLLERS
	/// <summary>
	/// Shirt 1 returns the keeper's controller and shirt n the array entry at n - 2.
	/// </summary>
	public PlayerDetailsCircleController GetDetailsController(int playerid, int team)
	{
		if (team == 0)
		{
			if (playerid == 1)
			{
				return team1KeeperPlayerDetailsController;
			}
			else
			{
				return team1PlayerPlayerDetailsController[playerid - 2];
			}
		}
		else
		{
			if (playerid == 1)
			{
				return team2KeeperPlayerDetailsController;
			}
			else
			{
				return team2PlayerPlayerDetailsController[playerid - 2];
			}
		}
	}


	/// <summary>
	/// Returns 13 entries: the keeper at 0 and outfield index k at k + 1, so entry s - 1 belongs to
	/// shirt s; slots never filled in Start are null.
	/// </summary>
	public PlayerDetailsCircleController[] GetDetailsControllers(int team) 
	{
		PlayerDetailsCircleController[] dcs = new PlayerDetailsCircleController[team1PlayerPlayerDetailsController.Length + 1];

		if (team == 0)
		{
			dcs[0] = team1KeeperPlayerDetailsController;

			for (int i = 0; i < team1PlayerPlayerDetailsController.Length; ++i)
			{
				dcs[i + 1] = team1PlayerPlayerDetailsController[i];
			}
		}
		else
		{
			dcs[0] = team2KeeperPlayerDetailsController;

			for (int i = 0; i < team2PlayerPlayerDetailsController.Length; ++i)
			{
				dcs[i + 1] = team2PlayerPlayerDetailsController[i];
			}
		}

		return dcs;
	}


	#endregion


	/// <summary>
	/// Returns 0 before the engine or its match exist.
	/// </summary>
	public int GetPlayerOnBall()
	{
		if (sm != null)
		{
			if (sm.match != null)
				return sm.match.playerOnBall;
			else
				return 0;
		}
		else
			return 0;
	}


	#region Helpers
	/// <summary>
	/// Turns the local-side flag into the team key the engine uses for teamInPlay.
	/// </summary>
	private string GetTeamTypeString(bool isHome)
	{
		if (isHome)
			return "home";
		else
			return "away";
	}
	#endregion
}
