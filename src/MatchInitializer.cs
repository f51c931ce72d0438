/*
 * Brings a multiplayer match scene up in stages once the server's initial data arrives, then
 * watches for the match's end. Update works as a chain of one-shot gates. The first sets up the
 * pitch, music, taunts and tutorial UI and starts the arena popup. When that popup closes, the
 * second fills the club panels, spawns the match controller and starts the club intro. When that
 * intro finishes, the match is started. While the match exists, each frame checks for the end and
 * raises the music pitch as the clock runs down. Taunts show one at a time through a shared flag.
 */
using PlayerIOClient;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MatchInitializer : MonoBehaviour 
{
	/// <summary>
	/// Set by ClubNamesIntro after its intro delays, or at once when rejoining.
	/// </summary>
	public bool MatchReadyToStart {get; private set;}
	/// <summary>
	/// True once the match controller exists; it gates the per-frame end check and the music
	/// speed-up.
	/// </summary>
	public bool MatchInstantiated { get; private set; }
	public bool PitchLoaded { get; private set; }
	/// <summary>
	/// Set when the end is handled and cleared only by ResetForTutorial.
	/// </summary>
	public bool MatchEnd { get; private set; }

	/// <summary>
	/// Pitch prefabs chosen by arena level in SetArenaPitch; the training one also serves training
	/// and tutorial matches.
	/// </summary>
	public GameObject trainingPitchPrefab;
	public GameObject parisPitchPrefab;
	public GameObject cairoPitchPrefab;
	public GameObject londonPitchPrefab;
	public GameObject rioPitchPrefab;
	public GameObject moscowPitchPrefab;
	public GameObject shanghaiPitchPrefab;
	public GameObject newYorkPitchPrefab;
	public GameObject tokyoPitchPrefab;
	public GameObject romePitchPrefab;

	public GameObject tutorialScreen;
	public GameObject tutorialScreenObj;
	public GameObject tauntPanel;
	private GameObject homeTauntBubble;
	private GameObject awayTauntBubble;
	private GameObject homeTaunt;
	private GameObject awayTaunt;
	private GameObject homeTextTaunt;
	private GameObject awayTextTaunt;

	/// <summary>
	/// Set at the end of ClubNamesIntro; Update then starts the match once, and matchStarted
	/// records that it has.
	/// </summary>
	private bool playerBarAvailable = false;
	private bool matchStarted = false;

	/// <summary>
	/// Set when the match ends. Update then eases the camera rig back to zero height, with
	/// dampedCameraPos holding SmoothDamp's velocity between frames.
	/// </summary>
	private bool resetCamera = false;
	private float dampedCameraPos;
	public GameObject matchControllerObj;
	private SeController matchController;
	private GameObject popupArenaIntro;
	private GameObject popupClubsIntro;

	private GameManager gameManager;

	private GameObject oppPanel;
	private GameObject playerPanel;

	/// <summary>
	/// Guards the first setup stage in Update so it runs only once after the initial data arrives.
	/// </summary>
	private bool initStarted = false;

	/// <summary>
	/// Set by ArenaNameIntro when its popup closes, or straight away when rejoining; it opens the
	/// second setup stage.
	/// </summary>
	private bool arenaPopupHasBeenDisplayed = false;
	private bool clubPopupDisplayed = false;

	/// <summary>
	/// Music speed step: 0 is normal pitch, 1 after the clock drops below 60, 2 below 30.
	/// </summary>
	private int matchSpeedIncreased = 0;

	private bool tutorialStarted = false;

	//AUDIO:
	private GameObject audioSourceObj;
	private AudioSource audioSource;
	private MatchMusicLoopController musicController;
	/// <summary>
	/// Shared by both taunt routines. While it is true, new taunts are dropped rather than queued.
	/// </summary>
	private bool tauntActive = false;
	//

	// Use this for initialization
	void Start () 
	{
        GameObject gameManagerObject = GameObject.Find("GameManager");
		gameManager = (GameManager)GameObject.Find ("GameManager").GetComponent (typeof (GameManager));

		//AUDIO:
		GameObject controller = GameObject.Find("MatchCanvas");
		audioSourceObj = controller.transform.Find("Audio Source").gameObject;
		audioSource = audioSourceObj.GetComponent<AudioSource>();
		// The stored Music setting is read as an integer and halved, so a stored 1 gives volume
		// 0.5 and 0 gives silence.
		audioSource.volume = (float)PlayerPrefs.GetInt("Music");
		audioSource.volume *= 0.5f;
		musicController = audioSource.GetComponent<MatchMusicLoopController>();
		//

		// for wildcard integration
		oppPanel = GameObject.Find ("OppPanel");
		playerPanel = GameObject.Find ("PlayerPanel");
		// Both club panels stay hidden until the second setup stage has filled them.
		oppPanel.SetActive (false);
		playerPanel.SetActive (false);

		// Get Intro arena/club UI objects
		popupArenaIntro = GameObject.Find("MatchArenaIntro");
		popupClubsIntro = GameObject.Find("MatchPlayers");
		// Hidden until their intro coroutines show them. GameObject.Find does not locate inactive
		// objects, which is why the references are taken before hiding.
		popupArenaIntro.SetActive (false);
		popupClubsIntro.SetActive (false);

		matchSpeedIncreased = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// First stage: waits for mpData to exist and report its initial data, since everything
		// below reads it.
		if(initStarted == false && gameManager.gameData.mpData != null && gameManager.gameData.mpData.initialDataReceived == true)
		{
			initStarted = true;

			SetArenaPitch();
			StartCoroutine(InitializeSounds());
	
			if(gameManager.gameData.mpData.isInteractiveTutorial)
			{
				// In the interactive tutorial, the control buttons and player card are hidden at
				// stage 0 or once the tutorial is complete.
				if(gameManager.gameData.clubData.tutorialStage == 0 || gameManager.gameData.clubData.tutorialComplete == 1)
				{
					TutorialUI tutorialUIController = GameObject.Find("MatchActions").GetComponent<TutorialUI>();
					tutorialUIController.HideMatchControlButtons();
					tutorialUIController.HideMatchPlayerCard();
				}
			}

			SetupTaunts();	

			if(gameManager.gameData.mpData.isInteractiveTutorial)
			{
				TutorialUI tutorialUIController = GameObject.Find("MatchActions").GetComponent<TutorialUI>();
				tutorialUIController.SetStage(gameManager.gameData.clubData.tutorialStage);
			}
		
			//Temporarily set showing the spectator 'leave' button if it's a spectate or training match
			GameObject spectatorLeaveObj = GameObject.Find("SpectatorLeaveButton");
			bool showLeaveButtonAtTopCorner = false;
			if(gameManager.gameData.mpData.isSpectating || gameManager.gameData.mpData.isTraining 
				|| (gameManager.gameData.mpData.isInteractiveTutorial && gameManager.gameData.clubData.tutorialComplete == 1))
			{
				showLeaveButtonAtTopCorner = true;
			}
			spectatorLeaveObj.SetActive(showLeaveButtonAtTopCorner);
			
			PitchLoaded = true;

			//Pass the user's team type to the pitch input
			if(gameManager.gameData.mpData.isBotMatch == false && gameManager.gameData.mpData.isSpectating == false)
			{
				// Spectators and bot matches skip this. An isHomeTeam value of 1 means the user
				// plays the home side.
				TeamType userTeamType = (gameManager.gameData.mpData.GetUserClubData().isHomeTeam == 1) ? TeamType.Home : TeamType.Away;
				GameObject.Find("PitchInput").GetComponent<PitchInputHandler>().SetUsersTeamType(userTeamType);
			}

			// A rejoining client skips the arena popup, so the second stage just below runs in
			// this same frame.
			if(gameManager.gameData.mpData != null && gameManager.gameData.mpData.isRejoining == true)
			{
				arenaPopupHasBeenDisplayed = true;
			}
			else
			{
				StartCoroutine(ArenaNameIntro());
			}

		}

		// Second stage: runs once, after the arena popup has closed.
		if(clubPopupDisplayed == false && arenaPopupHasBeenDisplayed == true && gameManager.gameData.mpData != null && gameManager.gameData.mpData.initialDataReceived == true) {

			clubPopupDisplayed = true;

			// The player panel always shows the home club and the opponent panel the away club,
			// whichever side this client plays.
			MPClubData homeClub = gameManager.gameData.mpData.GetHomeClubData();

			Text playerManagerName = playerPanel.transform.Find ("PlayerManagerName").GetComponent<Text>();
			playerManagerName.text = homeClub.clubName;

			Text managerLevel = playerPanel.transform.Find ("ManagerLevel").GetComponentInChildren<Text>();
			managerLevel.text = homeClub.managerLevel.ToString();

			Text playerTrophy = playerPanel.transform.Find ("TrophiesText").GetComponent<Text>();
			playerTrophy.text = homeClub.gamePoints.ToString();
			
			playerPanel.SetActive(true);

			MPClubData awayClub = gameManager.gameData.mpData.GetAwayClubData();

			Text oppManagerName = oppPanel.transform.Find ("OppManagerName").GetComponent<Text>();
			oppManagerName.text = awayClub.clubName;
			
			Text oppLevel = oppPanel.transform.Find ("ManagerLevel").GetComponentInChildren<Text>();
			oppLevel.text = awayClub.managerLevel.ToString();

			Text oppTrophy = oppPanel.transform.Find ("TrophiesText").GetComponent<Text>();
			oppTrophy.text = awayClub.gamePoints.ToString();

			oppPanel.SetActive(true);

			// The prefab field is overwritten with its clone. Only one clone is made because
			// clubPopupDisplayed stops this block from running again.
			matchControllerObj = Instantiate(matchControllerObj);
			matchControllerObj.name = "PitchHolder";
			matchController = matchControllerObj.GetComponent<SeController>();

			//Mark whether this client is home
			if(gameManager.gameData.mpData.isSpectating == false)
			{
				// Spectators leave IsHome at whatever value the controller holds by default.
				matchController.IsHome = (gameManager.gameData.mpData.GetUserClubData().isHomeTeam == 1) ? true : false;
			}

			MatchInstantiated = true;

			// The intro starts only after matchController is assigned, so the third stage can
			// safely call StartMatch on it.
			StartCoroutine(ClubNamesIntro());
		}

	    // Third stage: playerBarAvailable is set at the end of ClubNamesIntro, and matchStarted
	    // makes StartMatch run only once.
	    if(playerBarAvailable && !matchStarted) {
            matchController.StartMatch(gameManager.gameData.mpData.isBotMatch);
			matchStarted = true;
        }

		if(MatchInstantiated == true)
		{
			HandleIfMatchEnd();

			// speed up the music as the match clock runs down
			if(matchController.sm != null && matchController.sm.match != null)
			{
				// If the clock falls from above 60 to below 30 within one frame, both steps run in
				// that frame and the pitch ends at 1.2. The counter keeps each step from
				// repeating.
				if(matchSpeedIncreased == 0 && matchController.sm.match.clock < 60f)
				{
					matchSpeedIncreased = 1;
					audioSource.pitch = 1.1f;
				}

				if(matchSpeedIncreased == 1 && matchController.sm.match.clock < 30f)
				{
					matchSpeedIncreased = 2;
					audioSource.pitch = 1.2f;
				}
			}
			
		}

		if(resetCamera == true)
		{
			//Set the camera position back to 0 as it can remain offset even when the match finishes
			Vector3 lPos = Camera.main.transform.parent.localPosition;
			float yPos = Mathf.SmoothDamp( lPos.y , 0 ,ref dampedCameraPos, 1f);
			Camera.main.transform.parent.localPosition = new Vector3(lPos.x , yPos ,lPos.z);
			// The reset stops only once SmoothDamp returns exactly 0.
			if(yPos == 0)
			{
				resetCamera = false;
			};
		}
	}

	/// <summary>
	/// Soft resets to setup for a subsequent tutorial match
	/// </summary>
	public void ResetForTutorial()
	{
		// Clearing this lets HandleIfMatchEnd respond again when mpData next reports an end.
		MatchEnd = false;
	}

	#region TAUNTS
	/// <summary>
	/// Fills the six text-taunt buttons, Taunt5 to Taunt10, with Text1 to Text6. It then caches the
	/// bubble objects and hides them. The taunt button gets wired up, except in training and
	/// tutorial matches, where it is hidden instead.
	/// </summary>
	private void SetupTaunts() 
	{
		tauntPanel = GameObject.Find ("TauntBackground");
		tauntPanel.transform.Find ("Taunt5").GetComponentInChildren<Text> ().text = GetTauntText (TauntType.Text1);
		tauntPanel.transform.Find ("Taunt6").GetComponentInChildren<Text> ().text = GetTauntText (TauntType.Text2);
		tauntPanel.transform.Find ("Taunt7").GetComponentInChildren<Text> ().text = GetTauntText (TauntType.Text3);
		tauntPanel.transform.Find ("Taunt8").GetComponentInChildren<Text> ().text = GetTauntText (TauntType.Text4);
		tauntPanel.transform.Find ("Taunt9").GetComponentInChildren<Text> ().text = GetTauntText (TauntType.Text5);
		tauntPanel.transform.Find ("Taunt10").GetComponentInChildren<Text> ().text = GetTauntText (TauntType.Text6);
		tauntPanel.SetActive (false);

		homeTauntBubble = GameObject.Find("HomeTauntBubble");
		awayTauntBubble = GameObject.Find("AwayTauntBubble");
		homeTaunt = GameObject.Find("HomeTaunt");
		awayTaunt = GameObject.Find("AwayTaunt");
		homeTextTaunt = GameObject.Find("HomeTextTaunt");
		awayTextTaunt = GameObject.Find("AwayTextTaunt");
		
		homeTauntBubble.SetActive(false);
		awayTauntBubble.SetActive(false);
		homeTextTaunt.SetActive(false);
		awayTextTaunt.SetActive(false);

		//Enable or disable the taunt button
		GameObject tauntButtonObj = GameObject.Find("TauntButton");
		if(gameManager.gameData.mpData.isTraining || gameManager.gameData.mpData.isInteractiveTutorial)
		{
			//Disable the taunt button so that taunts are not enabled whilst training (it still works but they bleed through when you quit Training)
			tauntButtonObj.SetActive(false);
		}
		else
		{
			tauntButtonObj.GetComponent<Button>().onClick.AddListener(() => {ToggleTauntPanel();});
		}
	}

	private void ToggleTauntPanel()
	{
		tauntPanel.SetActive (!tauntPanel.activeInHierarchy);
	}

	/// <summary>
	/// Closes the panel, then routes by enum order: values before Text1 are image taunts and the
	/// rest are text taunts.
	/// </summary>
	public void ShowTaunt(TauntType taunt, bool isHome)
	{
		tauntPanel.SetActive (false);
		if (taunt < TauntType.Text1)
		{
			StartCoroutine(ShowTauntRoutine(taunt, isHome));
		}
		else
		{
			StartCoroutine(ShowTextTauntRoutine(taunt, isHome));
		}
	}
	
	/// <summary>
	/// Shows the image taunt in that side's bubble for two seconds. LoadTaunt receives the enum
	/// value minus one, so a value of 1 loads image 0.
	/// </summary>
	public IEnumerator ShowTauntRoutine(TauntType taunt, bool isHome)
	{
		if(!tauntActive)
		{
			tauntActive = true;

			GameObject tauntObj = isHome ? homeTaunt : awayTaunt;
			GameObject tauntBubble = isHome ? homeTauntBubble : awayTauntBubble;

			tauntObj.GetComponent<TauntImageController>().LoadTaunt((int)taunt - 1);
			tauntBubble.SetActive(true);
			tauntObj.GetComponent<Animator>().SetTrigger("startbounce");
			yield return new WaitForSeconds(2f);
			
			tauntBubble.SetActive(false);
			
			tauntActive = false;
		}
	}
    
	/// <summary>
	/// Same two-second flow for text taunts, with the line from GetTauntText placed in that side's
	/// text object.
	/// </summary>
	public IEnumerator ShowTextTauntRoutine(TauntType taunt, bool isHome)
	{
		if(!tauntActive)
		{
			tauntActive = true;
			GameObject tauntObj = isHome ? homeTextTaunt : awayTextTaunt;
			
			tauntObj.GetComponentInChildren<Text>().text = GetTauntText(taunt);
			
			tauntObj.SetActive(true);
			tauntObj.GetComponent<Animator>().SetTrigger("startbounce");
			yield return new WaitForSeconds(2f);
			tauntObj.SetActive(false);
			
			tauntActive = false;
		}
	}

	/// <summary>
	/// Maps Text1 to Text6 to translation keys; any other value gives an empty string.
	/// </summary>
	private string GetTauntText(TauntType taunt) {
		string text = string.Empty;
		
		switch (taunt) {
		case TauntType.Text1:
			text = Translation.GetText("taunt-good-luck");
			break;
		case TauntType.Text2:
			text = Translation.GetText("taunt-well-played");
			break;
		case TauntType.Text3:
			text = Translation.GetText("taunt-wow");
			break;
		case TauntType.Text4:
			text = Translation.GetText("taunt-thanks");		
			break;
		case TauntType.Text5:
			text = Translation.GetText("taunt-good-game");
			break;
		case TauntType.Text6:
			text = Translation.GetText("taunt-oops");
			break;
		}

		return text;
	}
	#endregion

	/// <summary>
	/// Runs every frame once the match exists. Setting MatchEnd first makes the body run only once
	/// per end.
	/// </summary>
	private void HandleIfMatchEnd()
	{
		//Handle end match
		if(MatchEnd == false && gameManager.gameData.mpData.matchEnd == true)
		{
			MatchEnd = true;

			//For tutorial
			if(gameManager.gameData.mpData.isInteractiveTutorial)
			{
				Util.DebugLog("***************************TUTORIAL STAGE HAS ENDED*************************");

				// Tutorial matches go to the stage end screen, passing the stage and completion
				// values from the match data.
				gameManager.drawTutorialStageEndScreen(gameManager.gameData.mpData.interactiveTutorialStage, 
					gameManager.gameData.mpData.interactiveTutorialComplete);
			}
			else //Normal match stuff
			{
				Util.DebugLog("***************************MATCH HAS ENDED*************************");								
				
				GameObject matchCanvasObj = GameObject.Find("MatchCanvas");
				GameObject matchActions = matchCanvasObj.transform.FindChild("HomeMatchSlots").gameObject;
				// Normal matches slide the side bar out, zoom the camera out, stop the music and
				// draw the end screen.
				matchActions.GetComponent<Animator>().SetTrigger("SlideOut");

				Camera mainCamera = Camera.main.transform.GetComponent<Camera>();
				mainCamera.GetComponent<Animator>().SetTrigger("ZoomOut");
				audioSource.Stop();

				gameManager.drawEndMatchScreen();
			}

			// Both paths start the camera reset that Update carries out.
			resetCamera = true;
		}
	}

	#region AUDIO

	/// <summary>
	/// Training and tutorial matches play no arena audio here. Otherwise the fanfare plays once and
	/// the loop starts after waiting the fanfare's length. If the fanfare array is too short for
	/// the level, the loop starts at once.
	/// </summary>
	private IEnumerator InitializeSounds()
	{
		if(gameManager.gameData.mpData.isTraining == false && gameManager.gameData.mpData.isInteractiveTutorial == false)
		{
			// Arena levels start at 1 here, so level 1 uses index 0; a level of 0 gives -1, which
			// plays no fanfare or music.
			int arenaLevelIndex = GetHomeClubArenaLevel() - 1;

			// first, play fanfare
			if(arenaLevelIndex >= 0 && musicController.ArenaFanfare.Length > arenaLevelIndex)
			{
				AudioClip fanfare = musicController.ArenaFanfare[arenaLevelIndex];
				print("Playing fanfare!");
				// PlayOneShot leaves audioSource.clip free for the loop that is set below.
				audioSource.PlayOneShot(fanfare);
				
				yield return new WaitForSeconds(fanfare.length);
			}


			// then, play musicloop
			if(arenaLevelIndex >= 0 && musicController.ArenaMusic.Length > arenaLevelIndex)
			{
				AudioClip musicLoop = musicController.ArenaMusic[arenaLevelIndex];
				audioSource.clip = musicLoop;
				print("Playing main loop tune!");
				audioSource.Play();
			}
		}
	}
	#endregion

	/// <summary>
	/// Shows the arena name and level for two seconds, then sets the flag that opens Update's
	/// second stage.
	/// </summary>
	private IEnumerator ArenaNameIntro()
	{
		Util.DebugLog("ArenaNameIntro");

		int arenaLevel = 0;

		if(gameManager.gameData.mpData.isTraining == false && gameManager.gameData.mpData.isInteractiveTutorial == false)
		{
			//Get Arena Level (level 0 for training otherwise [1-6])
			arenaLevel = GetHomeClubArenaLevel();
		}
        
        Text arenaName = popupArenaIntro.transform.Find ("ArenaName").transform.GetComponent<Text> ();
		arenaName.text = Util.GetArenaName (arenaLevel);
        
        Text arenaLevelName = popupArenaIntro.transform.Find ("ArenaLevel").transform.GetComponent<Text> ();
		arenaLevelName.text = Util.GetArenaLevelName(arenaLevel);

		popupArenaIntro.SetActive (true);
		// Moves the popup to the end of its parent's children so it draws over its siblings.
		popupArenaIntro.transform.SetAsLastSibling();
		
		yield return new WaitForSeconds (2f);
		popupArenaIntro.SetActive (false);

		arenaPopupHasBeenDisplayed = true;
	}

	/// <summary>
	/// On a fresh join it waits one second, fills and shows the club popup, zooms the camera in and
	/// slides in the side bar. It then waits 1.5 s, marks the match ready, waits 1.5 s more and
	/// hides the popup. A rejoin skips the popup and both waits but still zooms and slides in.
	/// Either way it ends by letting Update start the match.
	/// </summary>
	private IEnumerator ClubNamesIntro()
	{
		if(gameManager.gameData.mpData.isRejoining == false)
		{
		    yield return new WaitForSeconds (1.0f);
		
			Util.DebugLog("ClubNamesIntro");
	
			//Get the full names of the clubs
			MPClubData homeClub = gameManager.gameData.mpData.GetHomeClubData();
			MPClubData awayClub = gameManager.gameData.mpData.GetAwayClubData();
			
			popupClubsIntro.transform.Find ("HomeText").GetComponentInChildren<Text>().text = Translation.GetText ("match-home");
			popupClubsIntro.transform.Find ("AwayText").GetComponentInChildren<Text>().text = Translation.GetText ("match-away");
			
			popupClubsIntro.transform.Find ("HomePlayer").Find ("HomePlayerName").GetComponent<Text>().text = homeClub.clubName;
			popupClubsIntro.transform.Find ("AwayPlayer").Find ("AwayPlayerName").GetComponent<Text>().text = awayClub.clubName;
	
			string homeClanName = string.Empty;
			// An empty clan name shows the translated no-club text instead.
			if(homeClub.clanName == string.Empty)
			{
				homeClanName = Translation.GetText ("no-club");
			}
			else
			{
				homeClanName = homeClub.clanName;
			}
	
			string awayClanName = string.Empty;
			if(awayClub.clanName == string.Empty)
			{
				awayClanName = Translation.GetText ("no-club");
			}
			else
			{
				awayClanName = awayClub.clanName;
			}
	
			popupClubsIntro.transform.Find ("HomePlayer").Find ("HomeClanName").GetComponent<Text>().text = homeClanName;
			popupClubsIntro.transform.Find ("AwayPlayer").Find ("AwayClanName").GetComponent<Text>().text = awayClanName;
		   
		   GameObject homeBadge = popupClubsIntro.transform.Find ("HomePlayer").Find ("HomeClanBadge").gameObject;
		   GameObject awayBadge = popupClubsIntro.transform.Find ("AwayPlayer").Find ("AwayClanBadge").gameObject;
		   
		   SetClubBadge(homeBadge, homeClub.clanBadgeID);
		   SetClubBadge(awayBadge, awayClub.clanBadgeID);
		
		    popupClubsIntro.SetActive (true);
			popupClubsIntro.transform.SetAsLastSibling();
		}
		
		//Move camera
		Camera mainCamera = Camera.main.transform.GetComponent<Camera>();
		mainCamera.GetComponent<Animator>().SetTrigger("ZoomIn");
	
		//Slide in players on their side
		if(!gameManager.gameData.mpData.isSpectating)
		{
			//Show the side bar for the player playing on this client
            GameObject matchCanvasObj = GameObject.Find("MatchCanvas");
            GameObject matchActions = matchCanvasObj.transform.FindChild("HomeMatchSlots").gameObject;
            matchActions.GetComponent<Animator>().SetTrigger("SlideIn");
		}
	    
		if(!gameManager.gameData.mpData.isRejoining)
		{
		    yield return new WaitForSeconds (1.5f);
		
		    MatchReadyToStart = true;
		
		    yield return new WaitForSeconds (1.5f);
		
		    popupClubsIntro.SetActive (false);
		}
		else
		{
            MatchReadyToStart = true;
        }

		playerBarAvailable = true;
	}
	
	#region ARENAS/PITCHES/BACKGROUND
	/// <summary>
	/// Badge ids at or beyond the badge list length are skipped, leaving the badge object as it
	/// was.
	/// </summary>
	private void SetClubBadge(GameObject imageObjectToSet, int badgeId)
	{
		GameObject menuGlobals = GameObject.Find ("MenuGlobals");
		ClanImageController imageController = menuGlobals.GetComponent<ClanImageController>();

		if(badgeId < imageController.clanBadges.Length)
		{
			imageController.LoadClanBadge(badgeId, imageObjectToSet.transform);
		}
	}

	/// <summary>
	/// Hides the background plane and spawns one pitch. Training and tutorial matches always use
	/// the training pitch. Otherwise levels 0 to 8 each pick their own prefab, and any other level
	/// gets the Rome pitch.
	/// </summary>
	private void SetArenaPitch()
	{
		GameObject arenaBackground = GameObject.Find ("BackgroundPlane");
		arenaBackground.SetActive(false);

		//Get the training type from the passed user data
		GameObject pitchObj = null;
		if (gameManager.gameData.mpData.isTraining || gameManager.gameData.mpData.isInteractiveTutorial) 
		{
			pitchObj = Instantiate (trainingPitchPrefab);
		} else {

			int arenaLevel = GetHomeClubArenaLevel();

			switch (arenaLevel) {
			case 0:
				pitchObj = Instantiate (trainingPitchPrefab);
				break;
			case 1:
				pitchObj = Instantiate (parisPitchPrefab);
				break;
			case 2:
				pitchObj = Instantiate (cairoPitchPrefab);
				break;
			case 3:
				pitchObj = Instantiate (londonPitchPrefab);
				break;
			case 4:
				pitchObj = Instantiate (rioPitchPrefab);
				break;
			case 5:
				pitchObj = Instantiate (moscowPitchPrefab);
				break;
			case 6:
				pitchObj = Instantiate (shanghaiPitchPrefab);
				break;
			case 7:
				pitchObj = Instantiate (newYorkPitchPrefab);
				break;
			case 8:
				pitchObj = Instantiate (tokyoPitchPrefab);
				break;
			default:
				pitchObj = Instantiate (romePitchPrefab);
				break;
			}
		}
	}

	/// <summary>
	/// Bot matches take the level from the user's own club points in clubData; other matches take
	/// it from the home club's points in the match data.
	/// </summary>
	private int GetHomeClubArenaLevel() 
	{
		int arenaLevel = 0;
		
		if (gameManager.gameData.mpData.isBotMatch) 
		{
			arenaLevel = Util.GetArenaLevel(gameManager.gameData.clubData.gamePoints);
		} 
		else 
		{
			MPClubData homeClub = gameManager.gameData.mpData.GetHomeClubData();
			arenaLevel = Util.GetArenaLevel (homeClub.gamePoints);
		}

		return arenaLevel;
	}
	#endregion
}
