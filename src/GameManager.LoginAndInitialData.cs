/*
 * Signs the player in to the platform's game service, registers the device with the backend and
 * downloads the starting game data, and also runs the per-frame upkeep for the shared GameManager.
 * AuthenticateUser picks a branch by platform, and every branch ends in StartBackendSync. That
 * call posts one of three actions, and its callback stores the returned customer fields in
 * PlayerPrefs before GetInitialDataNowAuthenticated requests club data. GetInitialDataCallback
 * fills configData and gameData and works out serverTimeDifference, which Update and runAllTimers
 * then read on every half-second tick. PlayerPrefs keys written during sign-in are read back later
 * to choose the backend action.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public partial class GameManager : MonoBehaviour {

	/// <summary>
	/// Skipped entirely while matchJustFinished is true, which GetInitialDataCallback clears. The
	/// attempt counter is never reset here, so the fourth call that gets past that check restarts
	/// the app instead of signing in.
	/// </summary>
	public void AuthenticateUser () {
		if (!(matchJustFinished)) {
			authenticationAttempts ++;
			if (authenticationAttempts > 3) {
				RestartApp();
			}
			else {
				Util.DebugLog("###AuthenticateUser(), authenticating...");
				if (Application.platform == RuntimePlatform.Android) {
					Util.DebugLog("###Startup.Start() platform is Android");
					platformType = Constants.PLATFORM_ANDROID;
					ActivatePlayGamesPlatformForAndroid();
				}
				else if (Application.platform == RuntimePlatform.IPhonePlayer) {
					Util.DebugLog("###Startup.Start() platform is iOS");
					platformType = Constants.PLATFORM_IOS;
					// If Game Center already reports the user as signed in, iosCode is not set on
					// this path, so StartBackendSync only sends a user request when an earlier
					// sign-in this session set it.
					if (!Social.localUser.authenticated) {

						Util.DebugLog("###iOS() authenticated = false");
						Social.localUser.Authenticate((bool success) => {
							if (success) {
								string id = Social.localUser.id;
								string userName = Social.localUser.userName;
								// Stores the platform id and user name under the -L03zk and -L04zk
								// keys, which StartBackendSync checks and sends as platformid and
								// platformuser.
								PlayerPrefs.SetString("ASDFLKJASFD2321-L03zk", id);
								PlayerPrefs.SetString("ASDFLKJASFD2321-L04zk", userName);
								Util.DebugLog("### Logged In, user's ID is " + id);
								Util.DebugLog("### Local user's username is " + userName);

								// A new random code is made on every successful sign-in;
								// StartBackendSync treats any non-null iosCode as proof that a
								// platform sign-in happened.
								iosCode = Guid.NewGuid().ToString();
								StartBackendSync();
							}
							else {
								// didn't login to Game Center, continue with client-side auth
								StartBackendSync();
							}
						});
					}
					else {
						Util.DebugLog("###iOS() authenticated = true");
						// on iOS the build will already be logged through Game Center, so here we just call StartBackEndSync()
						StartBackendSync();
					}
				}
				else {
					Util.DebugLog("###Startup.Start() platform is PC most likely");
					platformType = Constants.PLATFORM_OTHER;
					StartBackendSync();
				}
			}
		}
		else {
			Util.DebugLog("###AuthenticateUser(), not re-authenticating etc, as just finished match.");
		}
	}

	/// <summary>
	/// Configures Play Games with the "profile" OAuth scope before activating it, then either signs
	/// in or goes straight to the backend sync when the user is already authenticated.
	/// </summary>
	private void ActivatePlayGamesPlatformForAndroid() {
		 // Create client configuration
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().AddOauthScope("profile").Build();

		// Initialize and activate the platform
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();

		Util.DebugLog("****** ActivatePlayGamesPlatformForAndroid() - PlayerPrefs.HasKey(Constants.PREFS_SERVER_CID) : " + PlayerPrefs.HasKey("ASDFLKJASFD2321-S01zk"));

		Util.DebugLog("****** ActivatePlayGamesPlatformForAndroid() - PlayGamesPlatform.Instance.localUser.authenticated : " + PlayGamesPlatform.Instance.localUser.authenticated);

		if (!PlayGamesPlatform.Instance.localUser.authenticated) {

			Util.DebugLog("****** ActivatePlayGamesPlatformForAndroid() authenticated = false");

			PlayGamesPlatform.Instance.Authenticate((bool success) => {
				if (success) {
					string id = ((PlayGamesLocalUser)Social.localUser).id;
					string userName = ((PlayGamesLocalUser)Social.localUser).userName;
					PlayerPrefs.SetString("ASDFLKJASFD2321-L03zk", id);
					PlayerPrefs.SetString("ASDFLKJASFD2321-L04zk", userName);
					Util.DebugLog("### Logged In, user's ID is " + id);
					Util.DebugLog("### Local user's username is " + userName);
					// The server auth code is requested only after a successful sign-in. If
					// authCode comes back null, StartBackendSync finds no code and falls through
					// to the guest branch.
					PlayGamesPlatform.Instance.GetServerAuthCode((CommonStatusCodes statusCode, string authCode) => {
						googleServerAuthCode = authCode;
						Util.DebugLog("### ServerAuthCode " + statusCode + " android auth code received: " + (authCode != null));
						StartBackendSync();
					});
				}
				else {
					Util.DebugLog("### Failed to login");
					// didn't login to Play Games, continue with client-side auth
					StartBackendSync();
				}
			});
		}
		else {
			Util.DebugLog("###ActivatePlayGamesPlatformForAndroid() authenticated = true");
			StartBackendSync();
		}
	}

	/// <summary>
	/// Chooses the backend action. If the -O1000zk key exists, it sends only "authenticate". If the
	/// platform id and name are stored and a Google or iOS code is set, it sends "getuser",
	/// preferring the Google code when both exist. Otherwise it sends "getguest". Each call adds a
	/// new AjaxRequest component to this GameObject.
	/// </summary>
	public void StartBackendSync() {
		Util.DebugLog("###StartBackendSync() user OS language: " + Application.systemLanguage);
		AjaxRequest ajaxRequest = gameObject.AddComponent<AjaxRequest>();
		Dictionary<string, string> parameters = new Dictionary<string, string>();

		if (!PlayerPrefs.HasKey("ASDFLKJASFD2321-O1000zk")) {
			// The stored id and name may come from an earlier session, but the codes are in-memory
			// fields, so a user who is signed in but has no code this session is sent as a guest.
			if ((PlayerPrefs.HasKey("ASDFLKJASFD2321-L03zk") && PlayerPrefs.HasKey("ASDFLKJASFD2321-L04zk")) && (googleServerAuthCode != null || iosCode != null)) {

				Util.DebugLog("###setupBackendAccountForThisDevice() client-side authenticated user.");

				// Possible this is the first time this device is trying to link to a Google account - so send the authorisation code
				if (googleServerAuthCode != null) {
					Util.DebugLog("###setupBackendAccountForThisDevice() android-client-side authenticated user.");
					parameters.Add("gauthcode", googleServerAuthCode);
				}
				// iOS
				else if (iosCode != null) {
					Util.DebugLog("###setupBackendAccountForThisDevice() ios-client-side authenticated user.");
					parameters.Add("icode", iosCode);
				}
				parameters.Add("postaction", "getuser");
				parameters.Add("platformid", PlayerPrefs.GetString("ASDFLKJASFD2321-L03zk"));
				parameters.Add("platformuser", PlayerPrefs.GetString("ASDFLKJASFD2321-L04zk"));
				parameters.Add("lang", Application.systemLanguage.ToString());
			} else {
				Util.DebugLog("###setupBackendAccountForThisDevice() GUEST user.");

				// Reuse the stored guest code, or create a new one
				string guestCode = null;
				// The guest code persists across launches, so the same device keeps reusing one
				// guest identity until that key is removed.
				if (PlayerPrefs.HasKey("ASDFLKJASFD2321-O2000zk")) {
					guestCode = PlayerPrefs.GetString("ASDFLKJASFD2321-O2000zk");
				}
				else {
					// For example this gives "Guest 3F2A…" with the whole GUID upper-cased.
					guestCode = "Guest " + Guid.NewGuid().ToString().ToUpper();
					PlayerPrefs.SetString("ASDFLKJASFD2321-O2000zk", guestCode);
				}
				// Debug UUID
				Util.DebugLog("###setupBackendAccountForThisDevice() guestCode: " + guestCode);
					
				parameters.Add("postaction", "getguest");
				parameters.Add("platformid", guestCode);
				parameters.Add("lang", Application.systemLanguage.ToString());
			}
		} else {
				// In here, the user is authenticating with local client-side player token
			parameters.Add("postaction", "authenticate");
		}

		ajaxRequest.Post(parameters, new AjaxRequestWWWCallback(StartBackendSyncCallback));
	}

	/// <summary>
	/// Runs only the success path when the response has a CustomerData object; otherwise nothing is
	/// stored and the initial data request never starts. The response must be JSON, or the parse
	/// will not yield usable data.
	/// </summary>
	void StartBackendSyncCallback (WWW response) {
		Util.DebugLog("###StartBackendSyncCallback response.text: " + response.text);
		var jsonResponse = SimpleJSON.JSON.Parse(response.text);

		var customerData = jsonResponse["CustomerData"];
		if (customerData != null) {
			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData exists");
			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.CustomerID: " + (string)customerData["CustomerID"]);
			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.PlatformUserID: " + (string)customerData["PlatformUserID"]);
			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.PlatformUserName: " + (string)customerData["PlatformUserName"]);
			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.Language: " + (string)customerData["Language"]);
			Util.DebugLog("###setupBackendAccountForThisDeviceCallback customerData.Registered: " + (string)customerData["Registered"]);

			PlayerPrefs.SetString("ASDFLKJASFD2321-S01zk", customerData["CustomerID"]);
			PlayerPrefs.SetString("ASDFLKJASFD2321-S03zk", customerData["PlatformUserID"]);
			PlayerPrefs.SetString("ASDFLKJASFD2321-S04zk", customerData["PlatformUserName"]);
			PlayerPrefs.SetString("ASDFLKJASFD2321-S05zk", customerData["Language"]);
			PlayerPrefs.SetString("ASDFLKJASFD2321-S06zk", customerData["Registered"]);

			// Ties Unity Analytics events to the backend CustomerID.
			UnityEngine.Analytics.Analytics.SetUserId(customerData["CustomerID"]);

			GetInitialDataNowAuthenticated();
		}
	}

	public static GameManager Instance () {
		return instance;
	}

	public string getPlatformUserID () {
		return platformID;
	}

	private void OnApplicationPause (bool pauseStatus) {
		PauseStatusChanged(pauseStatus);
	}
	
	private void OnApplicationQuit() {
		PauseStatusChanged(true);
	}

	/// <summary>
	/// Reports pause and resume to the backend only for a device that has the -O1000zk key.
	/// Convert.ToInt32 turns true into "1" when paused or quitting and false into "0" when
	/// resuming.
	/// </summary>
	void PauseStatusChanged(bool status) {
		if (PlayerPrefs.HasKey("ASDFLKJASFD2321-O1000zk")) {
			AjaxRequest ajaxRequest = gameObject.AddComponent<AjaxRequest>();
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("postaction", "active");
			parameters.Add("pausestatus", System.Convert.ToInt32(status).ToString());
			ajaxRequest.Post(parameters, new AjaxRequestWWWCallback(ActiveUserCallback));

			// On resume it also refreshes clan data; this needs an active object named "Clan" that
			// has a Clan component.
			if (!status) {
				Util.DebugLog("###GameManager.PauseStatusChanged() status: " + status);
				GameObject.Find("Clan").GetComponent<Clan>().GetUsersClanData();
			}
		}
	}

	public void ActiveUserCallback (WWW response) {
		Util.DebugLog("###GameManager.ActiveUserCallback()");
	}

	/// <summary>
	/// Timer work and the tutorial-hand toggles run on a half-second tick. Back-button,
	/// counter-animation and loading-bar work runs every frame.
	/// </summary>
	void Update () {
		// Only update timers once every 0.5 seconds
		if (timeSinceLastTimerUpdate > 0.5f) {
			if (tutorialMode) { 
				if (tutorialHandPack) {
					GameObject.Find("MainScreen").transform.Find("TutorialHand-Pack").gameObject.SetActive(true);
				}
				else {
					GameObject.Find("MainScreen").transform.Find("TutorialHand-Pack").gameObject.SetActive(false);
				} 
				if (tutorialHandSquad) {
					GameObject.Find("MainScreen").transform.Find("TutorialHand-Squad").gameObject.SetActive(true);
				}
				else {
					GameObject.Find("MainScreen").transform.Find("TutorialHand-Squad").gameObject.SetActive(false);
				} 
				if (tutorialHandPlayer) {
					GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("Parent-TutorialHand-Player").Find("TutorialHand-Player").gameObject.SetActive(true);
				}
				else {
					GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("Parent-TutorialHand-Player").Find("TutorialHand-Player").gameObject.SetActive(false);
				} 
			}
			runAllTimers();
			timeSinceLastTimerUpdate = 0;
		}
		else {
			timeSinceLastTimerUpdate += Time.deltaTime;
		}

		// On Android the system back button arrives as KeyCode.Escape.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			HandleBackButton();
		}

		if (updateAmountAnimation) {
			updateIntTextField();
		}

		// The loading bar advances only while the InitScreen object is active and loading is
		// flagged.
		if (doLoadingScreen && GameObject.Find("InitScreen") && loadingInProgress) {
			// The chunk width is worked out once, for example fullWidth 600 and barTotal 100 give
			// 6 per step.
			if ( progressChunkWidth == 0) {
				progressChunkWidth = fullWidth / barTotal;	
			}
			moveProgressBar ();

			// Clearing both flags ensures hideSplashScreen is started only once.
			if (loadingBarFinished) {				
				loadingInProgress = false;
				StartCoroutine (hideSplashScreen ());
				doLoadingScreen = false;
			}
		}
	}

	/// <summary>
	/// Back closes one layer at a time: first an open info box, then any open modals, and only when
	/// neither was open does it ask whether to exit.
	/// </summary>
	void HandleBackButton() {
		// If any Infobox is open, close that first
		bool infoBoxClosed = InfoBox.CloseIfOpen();
		if (!infoBoxClosed) {
			// If any modals are open, close them first
			bool modalClosed = ModalController.Instance().closeAllModals();
			if (!modalClosed) {
				ShowExitPrompt();
			}
		}
	}

	void ShowExitPrompt() {
		Util.DebugLog("###GameManager.ShowExitPrompt()");
		InfoBoxButton[] buttons = {
			new InfoBoxButton(Translation.GetText("j-cancel"), InfoBoxButton.ACTION_CLOSE),
			new InfoBoxButton(Translation.GetText("exit-yes"), InfoBoxButton.ACTION_EXIT_GAME),
		};
		// Button texts and the question come from translation keys; the cancel button only closes
		// the box.
		InfoBox.Show(Translation.GetText("exit-question"), string.Empty, buttons, true);
	}

	public void stopAllTimers () {
		transferTimerStart = false;
		freePackStart = false;
		goalPackStart = false;
		slotPackStart = false;
		requestPlayerStart = false;
	}

	/// <summary>
	/// Each countdown keeps its own seconds counter and decreases it by the tick interval, so a
	/// countdown redraws about once a second, after two ticks of about 0.5 s each. All timers
	/// except the slot pack wait until the club has at least 2 tutorial wins.
	/// </summary>
	public void runAllTimers () {
		// Update time, as timers may have been paused for long periods
		currentDateTime = DateTime.UtcNow;
		// Moves local UTC onto the server clock. For example, with server time 1000 and local time
		// 990 at download, serverTimeDifference is 10, so a later local reading of 1500 gives
		// 1510.
		int currentServerTime = (int)(currentDateTime - epochStart).TotalSeconds + serverTimeDifference;

		if (transferTimerStart && gameData.clubData.tutorialWins >= 2) {
			// Uses the value of timeSinceLastTimerUpdate from before Update resets it, so calling
			// this from elsewhere subtracts whatever has built up so far.
			transferSecController -= timeSinceLastTimerUpdate;
			if (transferSecController <= 0) {
				updateTransferCountDown(currentServerTime);
				transferSecController = 1;
			}
		}
		if (requestPlayerStart && gameData.clubData.tutorialWins >= 2) {
			requestPlayerSecController -= timeSinceLastTimerUpdate;
			if (requestPlayerSecController <= 0) {
				updateRequestPlayerCountDown(currentServerTime);
				requestPlayerSecController = 1;
			}
		}
		if (freePackStart && gameData.clubData.tutorialWins >= 2) {
			freepackSecController -= timeSinceLastTimerUpdate;
			if (freepackSecController <= 0) {
				updateFreePackCountDown(currentServerTime);
				freepackSecController = 1;
			}
		}
		if (goalPackStart && gameData.clubData.tutorialWins >= 2) {
			goalpackSecController -= timeSinceLastTimerUpdate;
			if (goalpackSecController <= 0) {
				updateGoalPackCountDown(currentServerTime);
				goalpackSecController = 1;
			}
		}
		if (slotPackStart) {

			slotpackSecController -= timeSinceLastTimerUpdate;
			if (slotpackSecController <= 0) {
				updateslotPackCountDown(currentServerTime);
				slotpackSecController = 1;
			}
		}
	}

	/// <summary>
	/// Starts the club-data request and the loading-bar transition at the same time; the request's
	/// callback draws the screens later.
	/// </summary>
	public void GetInitialDataNowAuthenticated() {
		Util.DebugLog("###GameManager.GetInitialDataNowAuthenticated()");
		GetInitialData();
		startProgressBarTransition(10,50,100,1f);
	}

	private void GetInitialData() {
		// Don't start comms etc again, if return from match by quiting early
		if (!matchJustFinished) {
			GameObject.Find("NotificationManager").GetComponent<PushNotifications>().Startup();
		}

		Util.DebugLog("###GameManager.GetInitialData()");
		AjaxRequest ajaxRequest = this.gameObject.AddComponent<AjaxRequest>();
		Dictionary<string, string> parameters = new Dictionary<string, string>();	
		parameters.Add("postaction", "clubdataunity");		
		ajaxRequest.Post(parameters, new AjaxRequestWWWCallback(GetInitialDataCallback));
	}

	public void GetInitialDataCallback (WWW response) {
		Util.DebugLog("###GameManager.GetInitialDataCallback()");
		string jsonResponse = response.text;
		Util.DebugLog(jsonResponse);

		// JsonUtility maps only fields with matching names on serializable types, so a missing key
		// just leaves its field at its default value.
		InitialDataDownload initialDataDownload = JsonUtility.FromJson<InitialDataDownload>(jsonResponse);
		configData = initialDataDownload.configData;
		gameData = initialDataDownload.gameData;

		int currentServerTime = (int)(DateTime.UtcNow - epochStart).TotalSeconds;
		// Stored once per download and added by runAllTimers to each later reading of the local
		// clock.
		serverTimeDifference = gameData.serverTime - currentServerTime;

		// Saves the configuration token from the download under the -O4000zk key.
		PlayerPrefs.SetString("ASDFLKJASFD2321-O4000zk", configData.configTok);

		initScreen = GameObject.Find("InitScreen");
		// Draw initial screens
		drawInitialScreens();

		// Clearing the flag lets the next AuthenticateUser call sign in again.
		if (matchJustFinished) {
			matchJustFinished = false;
		}
	}

	System.Collections.IEnumerator HideAfterDelay(int messageID, float secondsDelay) {
		Util.DebugLog("------------HideAfterDelay");
		yield return new WaitForSeconds(secondsDelay);
		Util.DebugLog("------------HideAfterDelay");
	}

	/// <summary>
	/// Hides features that are locked during the tutorial and draws tutorial progress toward the 2
	/// wins that also unlock the timers. GameObject.Find returns only active objects, so these
	/// lookups need the objects to still be active when this runs.
	/// </summary>
	public void drawTutorialScreens() {
		GameObject mainPacksPanel = GameObject.Find("MainPacks");
		mainPacksPanel.transform.Find("FreePack").gameObject.SetActive(false);
		mainPacksPanel.transform.Find("GoalPack").gameObject.SetActive(false);

		GameObject.Find("AchievementsButton").SetActive(false);
		GameObject.Find("LeaderboardsButton").SetActive(false);
		GameObject.Find("UpdatesButton").SetActive(false);
		GameObject.Find("TVScreenButton").SetActive(false);
		GameObject.Find("TrophyPanel").SetActive(false);

		GameObject tutorialPanel = GameObject.Find("TutorialPanel");
		tutorialPanel.transform.Find("TutorialProgressText").GetComponent<Text>().text = Translation.GetText("tutorial-title");
		tutorialPanel.transform.Find("TutorialMultiplayerText").GetComponent<Text>().text = Translation.GetText("tutorial-info");
		RectTransform tutorialProgressBarRectTransform = tutorialPanel.transform.Find("TutorialProgressBar").GetComponent<RectTransform>();
		RectTransform tutorialProgressInnerRectTransform = tutorialPanel.transform.Find("TutorialProgressBar").Find("Tutorial-ProgressInner").GetComponent<RectTransform>();
		float maxWidth = tutorialProgressBarRectTransform.GetComponent<RectTransform>().rect.width;
		float progressScale = 1;
		// Progress is wins divided by 2, capped at 1. For example, 1 win fills half the bar and 3
		// wins give 1.5, which is capped to a full bar.
		progressScale =  gameData.clubData.tutorialWins / 2f;
		progressScale = progressScale > 1f ? 1 : progressScale;
		tutorialProgressInnerRectTransform.sizeDelta = new Vector2(maxWidth * progressScale, tutorialProgressInnerRectTransform.sizeDelta.y);
		tutorialPanel.transform.Find("TutorialProgressBar").Find("Tutorial-ProgressText").GetComponent<Text>().text = gameData.clubData.tutorialWins + " / " + 2;

		GameObject.Find("PlayerCardsSection").SetActive(false);
		GameObject.Find("CardPacksSection").SetActive(false);
		GameObject.Find("CoinsBuySection").SetActive(false);
		GameObject.Find("CashBuySection").SetActive(false);

		GameObject.Find("ShopUnlocksText").GetComponent<Text>().text = Translation.GetText("unlocks-shop");
		GameObject.Find("ShopUnlocksText1").GetComponent<Text>().text = Util.GetArenaLevelName(1);
		GameObject.Find("ChallengePanel").SetActive(false);
		GameObject.Find("ChallengeTopPanel(Clone)").SetActive(false);
		GameObject.Find("ChallengeUnlocksText").GetComponent<Text>().text = Translation.GetText("unlocks-challenges");
		GameObject.Find("ChallengeUnlocksText1").GetComponent<Text>().text = Util.GetArenaLevelName(1);
	}

	/// <summary>
	/// Counts achievements that are achieved but not yet claimed, and shows that number on the
	/// achievements button badge or hides the badge when the count is zero. gameData must already
	/// be loaded.
	/// </summary>
	public void checkUnClaimedAchievements (){
		ServerAchievement[] achievements = gameData.achievementsData;	
		Achievements achievementsController = new Achievements();
		int achievementCount = 0;
		for (int i = 0; i < achievements.Length; i++) {
			ServerAchievement achievementData = achievements[i];
			if (achievementData.achieved == 1 && achievementData.claimed == 0) {
				achievementCount ++;
			}
		}
		if (achievementCount > 0) {
			GameObject.Find("AchievementsButton").transform.Find("AchievementNotification").gameObject.SetActive(true);
			GameObject.Find("AchievementsButton").transform.Find("AchievementNotification").Find("Text").GetComponent<Text>().text = achievementCount.ToString();
		}
		else {
			GameObject.Find("AchievementsButton").transform.Find("AchievementNotification").gameObject.SetActive(false);
		}
	}
}
