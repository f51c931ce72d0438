/******************************************
 * Handles Multiplayer coming into/out of Match
 * and processing Error conditions.
 ******************************************/

using UnityEngine;
using UnityEngine.Analytics;
using PlayerIOClient;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using System;
using System.Collections.Generic;


/// <summary>
/// Singleton MonoBehaviour that survives scene loads and drives online matches on Player.IO. It
/// authenticates a client, then finds, creates or joins an "ArenaMatch" room for the chosen game
/// type. It turns server messages into scene loads, splash screens and values in
/// gameManager.gameData.mpData, and it sends player input back over the room connection.
/// </summary>
public class PlayerIOMultiplayer : MonoBehaviour
{
    /// <summary>
    /// Prefab that ShowSplashScreen instantiates under PersistantCanvas; it shows the player's
    /// arena while waiting for a ladder opponent.
    /// </summary>
    public GameObject splashScreen;
    /// <summary>
    /// Prefab that ShowSplashScreenLite instantiates for training, tutorial, friendly and rejoin
    /// loading.
    /// </summary>
    public GameObject splashScreenLite;
    public GameObject initScreen;
    /// <summary>
    /// Live copy of initScreen made by ShowTempInitScreen and destroyed by HideTempInitScreen.
    /// </summary>
    GameObject initScreenInstance;

    private GameManager gameManager;
    private GameObject splashScreenInstance;
    private GameObject splashScreenLiteInstance;
    private MatchInitializer matchInitializer;
    /// <summary>
    /// Set only in the Authenticate success callback, so every room call that uses it must run from
    /// a callback passed to CallPlayerIOFunction.
    /// </summary>
    private Client client;
    /// <summary>
    /// Current room connection, replaced on each accepted join; ResetMPData and EndMatchAbrupt
    /// disconnect it.
    /// </summary>
    private Connection connection;
    /// <summary>
    /// Time of the last StateUpdate, setup send or reset; Update compares it against a 4000 ms
    /// window to detect a stalled match.
    /// </summary>
    DateTime lastStateUpdateReceived;
    /// <summary>
    /// Tracks whether bad-connection feedback is showing, so GameManager is toggled only when the
    /// state changes rather than every frame.
    /// </summary>
    bool badConnection = false;
    /// <summary>
    /// Limits the unexpected-disconnect popup in OnDisconnect to one showing per match.
    /// </summary>
    bool connectionPopupDisplayed = false;


    /// <summary>
    /// Set by each public entry point before connecting; the asynchronous callbacks read it later
    /// to decide room visibility, splash layout and error handling.
    /// </summary>
    private GameType currentGameType = GameType.Ladder;

    bool spectating = false;
    bool rejoining = false;
    bool joiningFriendly = false;
    /// <summary>
    /// Club id of a friendly being joined or spectated; JoinRoom cleans up stale friendly messages
    /// only when it is above zero.
    /// </summary>
    long friendlyJoinClubId = 0;
    string joinRoomId = "";
    int tutorialLevel = 0;
    int interactiveTutorialStage = 0;
    /// <summary>
    /// -1 means no challenge; GetFixtureData treats any value of 0 or more as a challenge match.
    /// </summary>
    int challengeId = -1;

    /// <summary>
    /// Consecutive ladder searches that found no rooms; GenerateLadderSearchValue uses it to shift
    /// the points band, and at 3 the client hosts instead.
    /// </summary>
    int emptyFindRoomAttempts = 0;
    /// <summary>
    /// Every ladder search attempt, including retries after failed joins; at 6 the client hosts
    /// instead.
    /// </summary>
    int findRoomAttemptsTotal = 0;
    /// <summary>
    /// Guards SetupComplete so it is sent once per match; ResetMPData clears it.
    /// </summary>
    bool setupCompleteSent = false;
    /// <summary>
    /// Keeps Update from adding button listeners more than once per match, because it is set in the
    /// same step that wires them.
    /// </summary>
    bool splashScreenHidden = false;

    /// <summary>
    /// True only while a ladder search is live; CancelFindingGame clears it, and pending list, join
    /// and create callbacks check it and abandon stale results.
    /// </summary>
    bool findingLadderGame = false;
    /// <summary>
    /// Set by EndMatchAbrupt just before it disconnects, so OnDisconnect does not report the
    /// deliberate drop as a connection error.
    /// </summary>
    bool forcingEndMatch = false;

    private static PlayerIOMultiplayer instanceRef;

    /// <summary>
    /// Scores from a ScoreSync message, held until the pitch exists and then added to the match
    /// stats once.
    /// </summary>
    int rejoinHomeScore = 0;
    int rejoinAwayScore = 0;
    TutorialUI tutorialUI = null;

    /// <summary>
    /// Type and age of the last sent action; ValidAction uses them to drop repeats arriving within
    /// duplicateActionTimeout seconds.
    /// </summary>
    int lastActionType = 0;
    float timeSinceLastAction = 0.0f;
    float duplicateActionTimeout = 0.2f;
    /// <summary>
    /// Taunts sent this match; SendTaunt refuses more than 15, and ResetMPData sets it back to
    /// zero.
    /// </summary>
    int tauntsSent = 0;

    /// <summary>
    /// The first instance becomes the shared one and is kept across scene loads. Any later copy,
    /// for example from reloading the scene that holds it, is destroyed at once, so only one
    /// connection handler exists.
    /// </summary>
    void Awake ()
    {
        if (instanceRef == null) {
			instanceRef = this;
            DontDestroyOnLoad(gameObject);
		} else {
			DestroyImmediate(gameObject);
		}
    }

    void Start()
    {
        // Caches the GameManager found by name; several methods look it up again before use.
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }


    /// <summary>
    /// Per-frame match housekeeping that runs only in the Match scene: wiring UI, applying rejoin
    /// scores, sending SetupComplete and watching for stalled state updates.
    /// </summary>
    void Update()
    {
        
        if (SceneManager.GetActiveScene().name == "Match")
        {
            if (matchInitializer == null)
            {
                // MatchInitializer is found by the path MatchLoader/MatchInitializer each time a
                // fresh Match scene has replaced the cached reference.
                Transform loadedScriptHolder = GameObject.Find("MatchLoader").transform.Find("MatchInitializer");
                matchInitializer = loadedScriptHolder.gameObject.GetComponent<MatchInitializer>();
            }

            // Applies ScoreSync values once PitchHolder exists and then zeroes them, so they are
            // added only once. For example, a sync of 2 and 1 adds 2 to home and 1 to away on the
            // first frame the pitch is found.
            if (rejoinHomeScore > 0 || rejoinAwayScore > 0) {
                GameObject matchObject = GameObject.Find("PitchHolder");
                if (matchObject != null) {
                    SeController seController = matchObject.GetComponent<SeController>();
                    seController.sm.matchStats.teams["home"].score += rejoinHomeScore;
                    seController.sm.matchStats.teams["away"].score += rejoinAwayScore;
                    rejoinHomeScore = 0;
                    rejoinAwayScore = 0;
                }
            }

            //The match is ready to start, as we've received the match initialization data
            if (matchInitializer.PitchLoaded && !splashScreenHidden) {
                // Spectators, training and tutorial get a leave button that ends the match at once
                // rather than waiting for a result.
                if (spectating || currentGameType == GameType.Training || currentGameType == GameType.Tutorial)
                {
                    GameObject spectatorLeaveButton = GameObject.Find("SpectatorLeaveButton");
                    
                    if (spectatorLeaveButton != null) {
                        spectatorLeaveButton.GetComponent<Button>().onClick.AddListener(() => { EndMatchAbrupt(); });
                    }
                }

                GameObject tauntPanel = matchInitializer.tauntPanel;
                // Buttons Taunt1 to Taunt10 map in order to ThumbsUp, Angry, Cry, Laugh and Text1
                // to Text6.
                tauntPanel.transform.Find("Taunt1").GetComponent<Button>().onClick.AddListener(() => { SendTaunt(TauntType.ThumbsUp); });
                tauntPanel.transform.Find("Taunt2").GetComponent<Button>().onClick.AddListener(() => { SendTaunt(TauntType.Angry); });
                tauntPanel.transform.Find("Taunt3").GetComponent<Button>().onClick.AddListener(() => { SendTaunt(TauntType.Cry); });
                tauntPanel.transform.Find("Taunt4").GetComponent<Button>().onClick.AddListener(() => { SendTaunt(TauntType.Laugh); });
                tauntPanel.transform.Find("Taunt5").GetComponent<Button>().onClick.AddListener(() => { SendTaunt(TauntType.Text1); });
                tauntPanel.transform.Find("Taunt6").GetComponent<Button>().onClick.AddListener(() => { SendTaunt(TauntType.Text2); });
                tauntPanel.transform.Find("Taunt7").GetComponent<Button>().onClick.AddListener(() => { SendTaunt(TauntType.Text3); });
                tauntPanel.transform.Find("Taunt8").GetComponent<Button>().onClick.AddListener(() => { SendTaunt(TauntType.Text4); });
                tauntPanel.transform.Find("Taunt9").GetComponent<Button>().onClick.AddListener(() => { SendTaunt(TauntType.Text5); });
                tauntPanel.transform.Find("Taunt10").GetComponent<Button>().onClick.AddListener(() => { SendTaunt(TauntType.Text6); });

                HideSplashScreen();
                // Set right after the listeners are added, so a later frame cannot add the same
                // listeners again.
                splashScreenHidden = true;
            }

            //At the point the Pitch is Loaded and the HomeMatchData is received, we can inform the host that he can start The game.
            if (!setupCompleteSent && matchInitializer.MatchReadyToStart) {
                Debug.Log("Sending SetupComplete message");
                SendSetupCompleteMessage();
                setupCompleteSent = true;
                // Starting the timer here means the 4 second stall check counts from the setup
                // send and not from an older timestamp.
                lastStateUpdateReceived = DateTime.UtcNow;
            }

            //Handle the game no longer receiving updates
            if (setupCompleteSent) {
                // Shows feedback once the match has started, has not ended and 4 seconds pass
                // without a StateUpdate. With the last update at 10.0 s, feedback appears after
                // 14.0 s; the next message clears it here or in HandleMessage.
                if (!matchInitializer.MatchEnd && matchInitializer.MatchReadyToStart && (DateTime.UtcNow - lastStateUpdateReceived) > new TimeSpan(0, 0, 0, 0, 4000)) {
                    if (!badConnection) {
                        badConnection = true;
                        // This local lookup shadows the cached field for this branch.
                        GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
                        gameManager.ToggleBadConnectionFeedback(true);
                    }
                } else if (badConnection) {
                    badConnection = false;
                    gameManager.ToggleBadConnectionFeedback(false);
                }
            }
       
        }

        // The timer only grows until it reaches the timeout, so a long pause leaves it just past
        // 0.2 rather than counting without limit; it runs in every scene.
        if (timeSinceLastAction < duplicateActionTimeout) {
            timeSinceLastAction += Time.deltaTime;
        }
    }


    /// <summary>
    /// Checks two conditions. First if the current action matches the previous (same type).
    /// Next, if the previous action happend less than the duplicateActionTimeout. If these conditions are met it is assumed
    /// the action is a duplicate or has a race condition and can be disregarded.
    /// </summary>
    /// <param name="currentAction">Current action.</param>
    private bool ValidAction(int currentAction) {

        if (lastActionType == currentAction && timeSinceLastAction < duplicateActionTimeout) {
            return false;
        }
        return true;
    }

    // ********************************************************
    // ******** Connect to playerIO to obtain client **********
    // ********************************************************
    void CallPlayerIOFunction(System.Action callOnConnection, bool withLogging = true)
    {
        System.Random random = new System.Random();
        // A new guest id from 0 to 9999 is drawn on every connection. On an authentication failure
        // the error is logged, the splash is hidden and callOnConnection never runs.
        string username = "Guest" + random.Next(0, 10000);

        Dictionary<string, string> connectionData = new Dictionary<string, string>
        {
            { "userId", username }
        };

        PlayerIO.Authenticate (
            "YOUR_GAME_ID",            //Your game id 
            "public",                        //This is the default id 
            connectionData,            //Dictionary with additional information, set to null if not needed             
            null,                            //Simple login options, set to null if not needed 
            delegate (Client client) {
                // The client is stored before callOnConnection runs, because every callback passed
                // in uses this.client for room calls.
                this.client = client;
                if (withLogging) {
                    Debug.Log("Successfully connected to Player.IO");
                }
                callOnConnection();
            },
            delegate (PlayerIOError error) {
                if (withLogging) {
                    Debug.Log("Error connecting: " + error.ToString());
                }
                // A failed connect for the interactive tutorial (level 0) that is not a rejoin
                // sends GameManager back to its initial screens, since there is no menu to fall
                // back to.
                if (currentGameType == GameType.Tutorial && tutorialLevel == 0 && !rejoining) {
                    gameManager.drawInitialScreens();
                }
                HideSplashScreen();
            }
        );      
    }

    /// <summary>
    /// Training reuses the room flow with a private room; OpponentFound later loads the Match
    /// scene.
    /// </summary>
    public void StartTrainingGame()
    {
        ResetMPData();

        currentGameType = GameType.Training;

        ShowSplashScreenLite(Translation.GetText("match-training-loading") + "...");

        CallPlayerIOFunction(new System.Action(StartTrainingGameCallback));
    }

    private void StartTrainingGameCallback()
    {
        CreateRoom (GameType.Training);
    }


    /// <summary>
    /// ResetMPData sets tutorialLevel to zero, so the level and stage must be assigned after it.
    /// Level 0 marks the interactive tutorial in GetFixtureData.
    /// </summary>
    public void StartTutorialGame(int tutorialLevel, int tutorialStage = 0)
    {
        ResetMPData();
        
        currentGameType = GameType.Tutorial;
        this.tutorialLevel = tutorialLevel;
        interactiveTutorialStage = tutorialStage;
        TutorialSplashScreen();

        // The tutorial room is created only after authentication succeeds, and it carries the
        // level and stage in its room data.
        CallPlayerIOFunction(new System.Action(FindTutorialGameCallback));
    }

    private void FindTutorialGameCallback()
    {
        CreateRoom(GameType.Tutorial);
    }


    


    /// <summary>
    /// ResetMPData sets challengeId back to -1, so the argument is stored after the reset. The
    /// ladder search stays live until it joins a room, hosts one, or CancelFindingGame clears
    /// findingLadderGame.
    /// </summary>
    public void FindLadderGame(int challengeId = -1)
    {
        ResetMPData();
        this.challengeId = challengeId;
       
        findingLadderGame = true;
        currentGameType = GameType.Ladder;
        ShowSplashScreen(Translation.GetText("match-finding-oppo") + "...");
      
        CallPlayerIOFunction(new System.Action(FindLadderGameCallBack));
    }
    

    /// <summary>
    /// Runs one ladder search attempt; it is called again after empty results, failed joins and
    /// MatchAlreadyStarted. With 500 points the band is 2, the first empty search tries 3, the
    /// second tries 1, and after the third empty search or the sixth attempt overall the client
    /// hosts a visible room.
    /// </summary>
    private void FindLadderGameCallBack () {

        GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        int currentClubPoints = gameManager.gameData.clubData.gamePoints;
        Dictionary<string, string> searchCriteria = new Dictionary<string, string>();
        findRoomAttemptsTotal++;
        // Pass the empty-search count, not the total, so only empty results move the band up or
        // down.
        int searchValue = GenerateLadderSearchValue(emptyFindRoomAttempts);

        searchCriteria.Add("searchValue", searchValue.ToString());
        searchCriteria.Add("gameType", ((int) GameType.Ladder).ToString());

        // Lists at most 5 ArenaMatch rooms whose searchValue and gameType match the criteria.
        client.Multiplayer.ListRooms("ArenaMatch", searchCriteria, 5, 0, delegate(RoomInfo[] rooms) {

            //Room found.  Attempt to join. If join fails, simply retry the find routine to find a different ladder game.

            Debug.Log("Found ladder games: " + rooms.Length + " for searchValue " + searchValue);


            // The search may have been cancelled while the list request was in flight; if so, the
            // result is ignored.
            if (findingLadderGame) {
                if (findRoomAttemptsTotal < 6 && emptyFindRoomAttempts < 3) {
                    if (rooms.Length == 0) {
                        emptyFindRoomAttempts++;
                        Debug.Log("No ladder games found, searching at different points level");
                        // Recursion here is bounded by emptyFindRoomAttempts reaching 3.
                        FindLadderGameCallBack();
                        return;
                    } else {
                        // A random room is picked so that searchers spread across rooms. If it
                        // belongs to the player's own club, one redraw follows, which can land on
                        // the same room again.
                        System.Random random = new System.Random();
                        int idx = random.Next(0, rooms.Length);
                        RoomInfo roomChosen = rooms[idx];
                        Dictionary<string, string> roomProperties = roomChosen.RoomData;
                        bool sameClubAsRoom = roomChosen.RoomData["clubId"] == gameManager.gameData.clubData.clubID.ToString();
                        if (sameClubAsRoom) {
                            idx = random.Next(0, rooms.Length);
                            roomChosen = rooms[idx];
                            roomProperties = roomChosen.RoomData;
                        }

                        MonoBehaviour.print("gameType = " + roomProperties["gameType"]);

                        try {
                            currentGameType = GameType.Ladder;
                            Dictionary<string, string> joinData = GenerateJoinData();
                            // Joins as a player, not a spectator.
                            joinData["IsSpectator"] = "0";

                            client.Multiplayer.JoinRoom(
                                roomChosen.Id,
                                joinData,
                                delegate(Connection connection) {
                                    // A join that completes after the search was cancelled is
                                    // dropped, so no match starts.
                                    if (!findingLadderGame) {
                                        connection.Disconnect();
                                        return;
                                    }
                                    this.connection = connection;
                                    this.connection.OnMessage += HandleMessage;
                                    this.connection.OnDisconnect += OnDisconnect;
                                },
                                delegate(PlayerIOError error) {
                                    Debug.Log(error.Message);
                                    // A failed join counts toward findRoomAttemptsTotal, so
                                    // repeated failures end in hosting after 6 attempts.
                                    FindLadderGameCallBack();
                                }
                            );
                        } catch (Exception e) {
                            // Catches exceptions thrown synchronously by the join call and retries
                            // the search in the same way as an asynchronous failure.
                            Debug.Log("Error joining match: " + e.Message);
                            FindLadderGameCallBack();
                        }
                    }
                } else {
                    //Hosting Game Now
                    CreateRoom(GameType.Ladder);
                }

            }

        }, delegate (PlayerIOError error) {
            // A failed list request is only printed; no retry or hosting follows from it.
            MonoBehaviour.print(error.Message);
        });

    }

    /// <summary>
    /// Only ladder rooms are visible in the lobby, so ListRooms can find them. Training, tutorial
    /// and friendly rooms are private and reached only by room id. On success the creator joins its
    /// own room as a player, and a friendly posts the room id through Clan so club mates can join
    /// or spectate.
    /// </summary>
    void CreateRoom (GameType gameType) {
        Dictionary<string, string> createRoomData = null;
        bool roomVisible = false;

        createRoomData = GenerateRoomData(gameType);
        if (gameType == GameType.Ladder) {
            roomVisible = true;
        }


        client.Multiplayer.CreateRoom (
            null,                                    //Let the server pick an id
            "ArenaMatch",                            //The room type started on the server
            roomVisible,                                    //Should the room be visible in the lobby?
            createRoomData,                            //Room data that will be sent to Player.IO and your servercode
            delegate (string roomID)
            {
                Debug.Log("Hosted " + gameType.ToString() + " game.");
                Dictionary<string, string> joinData = GenerateJoinData();

                // A ladder room created after the search was cancelled is left unjoined.
                if (gameType != GameType.Ladder || findingLadderGame) {
                    JoinRoom(roomID, false);

                    if (gameType == GameType.Friendly) {
                        Clan clanObject = GameObject.Find("Clan").GetComponent<Clan>();
                        clanObject.CreateFriendlyMessage(roomID);
                    }
                }

            },
            delegate(PlayerIOError error)
            {
                Debug.Log("Error Creating " + gameType.ToString() + " Room: " + error.ToString());
                // A failed interactive tutorial (level 0) returns to the initial screens, as on an
                // authentication failure.
                if (gameType == GameType.Tutorial && tutorialLevel == 0) {
                    gameManager.drawInitialScreens();
                }
                HideSplashScreen();
            }
        );
    }

    /// <summary>
    /// Shows no splash here; after authentication, CreateRoom posts the friendly room id through
    /// Clan.
    /// </summary>
    public void HostFriendlyGame()
    {
        ResetMPData();
        
        currentGameType = GameType.Friendly;
        CallPlayerIOFunction(new System.Action(HostFriendlyGameCallback));
    }

    private void HostFriendlyGameCallback () {
        CreateRoom(GameType.Friendly);
    }

    /// <summary>
    /// Only drops the connection; the posted friendly message is not removed here.
    /// </summary>
    public void CancelFriendlyGame() {
        if (connection != null) {
            connection.Disconnect();
        }
    }

    /// <summary>
    /// The club and room ids are stored because the callback runs after authentication and takes no
    /// arguments. joiningFriendly stops OpponentFound from showing the ladder opponent splash.
    /// </summary>
    public void JoinFriendlyGame(long clubId, string roomId)
    {
        ResetMPData();
        
        joiningFriendly = true;
        friendlyJoinClubId = clubId;
        joinRoomId = roomId;
        currentGameType = GameType.Friendly;
        ShowSplashScreenLite(Translation.GetText("match-joining-friendly-game") + "...");
        CallPlayerIOFunction(new System.Action(JoinFriendlyGameCallback));
    }

    public void JoinFriendlyGameCallback () {
        JoinRoom(joinRoomId, false);
    }


    /// <summary>
    /// Same flow as JoinFriendlyGame but joins with IsSpectator set; spectating later enables the
    /// leave button and filters which messages apply.
    /// </summary>
    public void SpectateFriendly(long clubId, string roomId)
    {
        ResetMPData();
        
        spectating = true;
        friendlyJoinClubId = clubId;
        joinRoomId = roomId;
        currentGameType = GameType.Friendly;
        ShowSplashScreenLite(Translation.GetText("match-joining-friendly-game") + "...");
        CallPlayerIOFunction(new System.Action(SpectateFriendlyCallback));
    }

    public void SpectateFriendlyCallback () {
        JoinRoom(joinRoomId, true);
    }

    /// <summary>
    /// Passes false so the existing mpData is kept for the rejoined match. rejoining is set after
    /// the reset because the reset clears it. Without a stored roomID nothing further happens and
    /// no splash is shown or hidden.
    /// </summary>
    public void AttemptReJoinGame()
    {
        ResetMPData(false);

        rejoining = true;
        if (connection != null) {
            connection.Disconnect();
        }

        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        if (!String.IsNullOrEmpty(gameManager.gameData.clubData.roomID))
        {
            CallPlayerIOFunction(new System.Action(AttemptReJoinGameCallback));
        }
    }

    public void AttemptReJoinGameCallback () { 
        // Rejoins the stored room as a player; the server answers with RejoinedMatch and
        // ScoreSync.
        JoinRoom(gameManager.gameData.clubData.roomID, false);
    }

    //Private rooms can ONLY be accessed by JoinRoom with the correct RoomID. The roomID comes from the clubs gameData. We have
    //to ensure the rooms are deleted from the queue on the client side once the game ends (this is safer than deleting them on the server side).
    void JoinRoom (string roomId, bool spectate) {

        Dictionary<string, string> joinData = GenerateJoinData();
        // The server reads IsSpectator as "1" or "0".
        joinData["IsSpectator"] = spectate ? "1" : "0";
        

        client.Multiplayer.JoinRoom(
            roomId,
            joinData,
            delegate(Connection connection)
            {
                // A ladder join that completes after the search was cancelled is dropped at once,
                // so no match starts. A rejoin is no search and is kept.
                if (currentGameType == GameType.Ladder && !findingLadderGame && !rejoining) {
                    connection.Disconnect();
                } else {
                    this.connection = connection;
                    this.connection.OnMessage += HandleMessage;
                    this.connection.OnDisconnect += OnDisconnect;
                }

            },
            delegate(PlayerIOError error)
            {
                Debug.Log(error.Message);
                if (currentGameType == GameType.Friendly) {
                    if (error.Message.Contains("UnknownRoom") || error.Message.Contains("MissingRoom")) {
                        // Only a joiner or spectator knows the friendly's club id; the host leaves
                        // it at 0 and skips this cleanup.
                        if (friendlyJoinClubId > 0) {
                            Clan clanObject = GameObject.Find("Clan").GetComponent<Clan>();

                            //Delete room message (old duplicate) from the server
                            clanObject.DeleteFriendlyMessage(friendlyJoinClubId);

                            //Delete the clan message for old duplicate
                            StartCoroutine(clanObject.DeleteClanMessage(
                                int.Parse(PlayerPrefs.GetString("ASDFLKJASFD2321-S01zk")),
                                true
                            ));
                        }
                    }
                } else if (rejoining) {
                    // A failed rejoin from inside the Match scene ends the match, so the player is
                    // not left on a dead pitch.
                    if (SceneManager.GetActiveScene().name == "Match")
                    {
                        EndMatchAbrupt();
                    }
                }
                // Every join failure removes any splash, whatever the game type.
                HideSplashScreen();

            }
        );
    }

    /// <summary>
    /// Full-screen cover placed at the centre of PersistantCanvas; EndMatchAbrupt shows it while
    /// leaving the Match scene, and HideTempInitScreen removes it.
    /// </summary>
    public void ShowTempInitScreen()
    {
        GameObject PersistantCanvas = GameObject.Find("PersistantCanvas");

        initScreenInstance = (GameObject)Instantiate(initScreen, PersistantCanvas.transform, false);
        initScreenInstance.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);


        initScreenInstance.name = "TempInitScreen";

    }

    public void HideTempInitScreen () {
        Destroy(initScreenInstance);
    }

    /// <summary>
    /// forcingEndMatch must be set before Disconnect, so the resulting OnDisconnect does not raise
    /// the connection popup. It assumes a connection exists. The cover screen is skipped when
    /// already in GeneratedMenu, and GameManager then handles leaving the match.
    /// </summary>
    void EndMatchAbrupt () {
        forcingEndMatch = true;
        connection.Disconnect();
        HideSplashScreen();
        if (SceneManager.GetActiveScene().name != "GeneratedMenu") {
            ShowTempInitScreen();
        }
        gameManager.EndMatchAbrupt();
    }

    /// <summary>
    /// Shows the connection error only for an unexpected drop: not forced, match not ended, in the
    /// Match scene, and once per match.
    /// </summary>
    void OnDisconnect (object sender, string message) {
        Debug.Log("Disconnected, message = " + message);
        if (!forcingEndMatch && !gameManager.gameData.mpData.matchEnd) {
            if (SceneManager.GetActiveScene().name == "Match" && !connectionPopupDisplayed) {
                connectionPopupDisplayed = true;
                InfoBoxButton[] buttons = new InfoBoxButton[] {
                    new InfoBoxButton(Translation.GetText("error-tryagain"), 4)
                };
                InfoBox.Show(Translation.GetText("error-connection"), Translation.GetText("error-server"), buttons, false);
            }

        }
    }

    //Handle Incoming Messages
    void HandleMessage(object sender, Message m)
    {
        // seController stays null when no pitch is loaded; only cases that check PitchHolder or
        // run during a match use it.
        GameObject PitchHolder = GameObject.Find("PitchHolder");
        SeController seController = null;
        if (PitchHolder != null) {
            seController = PitchHolder.GetComponent<SeController> ();
        }
        // Any message from the server proves the link is alive, so bad-connection feedback is
        // cleared before dispatching.
        gameManager.ToggleBadConnectionFeedback(false);

        // ***************************************
        // * SERVER MESSAGE TYPES - "CASE" TO LOOK
        // * FOR
        // ***************************************
        switch (m.Type)
        {
            // This message is accepted and ignored.
            case ("groupdisallowedjoin"):
                break;

            case ("ServerError"):
                Debug.LogError("ServerError received");
                EndMatchAbrupt();
                break;
            // ***************************************
            // ***** Join Room Got 2 Players. ********
            // ***************************************
            case ("OpponentFound"):
                Debug.Log("OpponentFound received");
                // A tutorial replay after at least one tutorial win gets the tutorial splash;
                // ladder opponents get the opponent-found splash; friendly joiners and training
                // get no new splash.
                if (currentGameType == GameType.Tutorial && gameManager.gameData.clubData.tutorialWins > 0) {
                    TutorialSplashScreen();
                } else if (!joiningFriendly && currentGameType != GameType.Tutorial && currentGameType != GameType.Training) {
                    OpponentFoundSplashScreen();
                }
                // Loading Match lets Update find the new MatchInitializer and later send
                // SetupComplete.
                SceneManager.LoadScene ("Match");
                break;

            case ("RejoinedMatch"):
                Debug.Log("RejoinedMatch received");
                // For the rejoining client this loads the match, fetches fixture data and shows a
                // loading splash. The remaining player gets a toast, and spectators see nothing.
                if (rejoining) {
                    SceneManager.LoadScene("Match");
                    JoinedMatch(m);
                    ShowSplashScreenLite(Translation.GetText("fixture-rejoin") + "...");
   

                } else if (!spectating) {
                    ShowHeaderToastText(Translation.GetText("match-oppo-rejoin"));
                }
                break;

            case ("SpectatorReady"):
                Debug.Log("SpectatorReady received");
                // Spectators skip OpponentFound, so the match scene and fixture data start here.
                SceneManager.LoadScene("Match");
                JoinedMatch(m);
                break;

            case ("ScoreSync"):
                // Held in fields because the pitch may not exist yet; Update adds the scores once
                // it does.
                rejoinHomeScore = m.GetInt(0);
                rejoinAwayScore = m.GetInt(1);
                break;
            case ("MatchAlreadyStarted"):
                // A ladder room that has already started sends the client back into the search,
                // which counts as another attempt. Any other game type ends at once.
                if (currentGameType == GameType.Ladder) {
                    FindLadderGameCallBack();
                } else {
                    EndMatchAbrupt();
                }
                Debug.Log("MatchAlreadyStarted received");
                break;

            case ("SpectatorLimitReached"):
                Debug.Log("SpectatorLimitReached received");
                EndMatchAbrupt();
                break;

            // ***************************************
            // **** Match Data ready for the player **
            // ***************************************
            case ("MatchDataReady"):
                Debug.Log("MatchDataReady received");
                // The fixture id in the message starts the HTTP fetch that fills mpData.
                JoinedMatch(m);

                break;

            // ***************************************
            // Match is underway, update state 
            // received from server.
            // ***************************************
            case ("StateUpdate"):
                // The stall timer is refreshed even before the pitch exists, but the state bytes
                // are applied only when it does.
                lastStateUpdateReceived = DateTime.UtcNow;
                if (PitchHolder != null) {
                    byte[] state = m.GetByteArray(0);
                    seController.sm.match.updateSlave(state);
                }
                break;

            // ***************************************
            // Show a taunt
            // ***************************************
            case ("ShowTaunt"):
                // The server sends the taunt as its enum's integer value and a flag for the
                // sending side.
                TauntType tauntType = (TauntType) m.GetInt(0);
                bool isHome = m.GetBoolean(1);
                ShowTaunt(tauntType, isHome);
                break;

            // ***************************************
            // Opponent Left Match Message
            // ***************************************

            case ("OpponentLeft"):
                Debug.Log("Opponent left the match");
                ShowHeaderToastText(Translation.GetText("match-oppo-left"));
                break;


            // ***************************************
            // Match has ended. Receive rewards.
            // ***************************************
            case ("MatchEnd"):

                // The payload fields, in order, are: result, game points, pack level, pack slot,
                // cash, final home score, final away score and challenge result.
                MatchResult result = (MatchResult) m.GetInt(0);
                int gamePointsWon = m.GetInt(1);
                int packLevelWon = m.GetInt(2);
                int packSlot = m.GetInt(3);
                int cashWon = m.GetInt(4);
                int finalHomeScore = m.GetInt(5);
                int finalAwayScore = m.GetInt(6);
                int challengeResult = m.GetInt(7);

                // matchEnd also stops OnDisconnect and the stall check from treating the later
                // drop as an error.
                gameManager.gameData.mpData.matchEnd = true;
                gameManager.gameData.mpData.result = result;
                gameManager.gameData.mpData.gamePointsWon = gamePointsWon;
                gameManager.gameData.mpData.packLevelWon = packLevelWon;
                gameManager.gameData.mpData.packSlot = packSlot;
                gameManager.gameData.mpData.cashWon = cashWon;
                gameManager.gameData.mpData.finalHomeScore = finalHomeScore;
                gameManager.gameData.mpData.finalAwayScore = finalAwayScore;
                gameManager.gameData.mpData.challengeResult = challengeResult;

                // Tutorial levels above 0 log as level + 1; level 1 logs 2, since the interactive
                // tutorial logs level 1 on completion.
                if (currentGameType == GameType.Tutorial && tutorialLevel > 0) {
                    LogTutorialLevelComplete(tutorialLevel + 1);
                } else {
                    LogMatchComplete(currentGameType, gameManager.gameData.mpData.isBotMatch, finalHomeScore, finalAwayScore);
                }

                Debug.Log("MatchRewards received. Trophies = " + gamePointsWon + ", packAdded = " + packLevelWon + " cashBonus = " + cashWon + " homeScore " + finalHomeScore + " awayScore " + finalAwayScore);

                break;

            // ***************************************
            // Match End, Spectator Mode
            // ***************************************
            case ("MatchEndSpectator"):
                // Only spectators take this result; players get MatchEnd with rewards.
                if (spectating) {
                    HandleMatchEndSpectator(m);
                }

                break;

            // ***************************************
            // Tutorial Stage Complete
            // ***************************************
            case ("TutorialStageComplete"):

                // seController is used below, so this message requires the pitch to be loaded.
                gameManager.gameData.mpData.matchEnd = true;
                bool interactiveTutorialComplete = m.GetBoolean(0);

                gameManager.gameData.mpData.interactiveTutorialComplete = interactiveTutorialComplete;
                PitchHolder = GameObject.Find("PitchHolder");
                seController.time = 0.0f;
                if (interactiveTutorialComplete) {
                    // The starter pack and cash are granted only while the club's tutorialComplete
                    // flag is still 0.
                    if (gameManager.gameData.clubData.tutorialComplete == 0) {
                        LogTutorialStageComplete();
                        LogTutorialLevelComplete(1);

                        //Add the starter cash and pack
                        gameManager.gameData.mpData.packLevelWon = 1;
                        gameManager.gameData.mpData.packSlot = 1;
                        gameManager.gameData.mpData.cashWon = 3;
                    }
                } else {
                    LogTutorialStageComplete();
                }


                // The increment comes after logging, so LogTutorialStageComplete reports the stage
                // just finished. For example, stage 0 logs as 1 and then becomes 1.
                gameManager.gameData.mpData.interactiveTutorialStage++;
                break;

            case ("TutorialPerformUIAction"):
                if (tutorialUI == null) {
                    tutorialUI = GameObject.Find("MatchActions").GetComponent<TutorialUI>();
                }
                // The payload is a comma-separated list of action ids, for example "3,7", which
                // runs PerformUIAction(3) and then PerformUIAction(7); a non-numeric entry makes
                // int.Parse throw.
                string[] txtActionsList = m.GetString(0).Split(',');
                for (int i = 0; i < txtActionsList.Length; i++) {
                    tutorialUI.PerformUIAction(int.Parse(txtActionsList[i]));
                }
                break;

            case ("TutorialTextPrompt"):
                if (tutorialUI == null) {
                    tutorialUI = GameObject.Find("MatchActions").GetComponent<TutorialUI>();
                }
                tutorialUI.ShowNextTutorialText();
                break;
            case ("TutorialShowTargetCircle"):
                if (tutorialUI == null) {
                    tutorialUI = GameObject.Find("MatchActions").GetComponent<TutorialUI>();
                }
                // Two floats give the pitch position, and the target circle is drawn there with
                // radius 20.
                tutorialUI.ShowPitchTargetArea(new Vector2(m.GetFloat(0), m.GetFloat(1)), 20f);
                break;


            // ***************************************
            // Misc
            // ***************************************
            default:
                Debug.Log("Message type unknown: " + m.Type);
                break;
        }
    }

    /// <summary>
    /// Tells the server to continue, then clears matchEnd and resets the pitch and scores locally
    /// so the next tutorial stage starts from 0-0.
    /// </summary>
    public void TutorialContinue() {
        connection.Send("TutorialContinue");
        gameManager.gameData.mpData.matchEnd = false;
        matchInitializer.ResetForTutorial();

        GameObject PitchHolder = GameObject.Find("PitchHolder");
        SeController seController = PitchHolder.GetComponent<SeController> ();

        seController.sm.matchStats.teams["home"].score = 0;
        seController.sm.matchStats.teams["away"].score = 0;
    }

    private void JoinedMatch (Message m) {
        // The first field is read as an unsigned integer fixture id.
        long fixtureID = m.GetUnsignedInteger(0);

        GetFixtureData(fixtureID);
    }

    /// <summary>
    /// Records only the final scores for a spectator; no rewards are set.
    /// </summary>
    private void HandleMatchEndSpectator (Message m) {
        int finalHomeScore = m.GetInt(0);
        int finalAwayScore = m.GetInt(1);

        gameManager.gameData.mpData.matchEnd = true;
        gameManager.gameData.mpData.finalHomeScore = finalHomeScore;
        gameManager.gameData.mpData.finalAwayScore = finalAwayScore;
    }
    private void ShowTaunt(TauntType taunt, bool isHome) {
        matchInitializer.ShowTaunt(taunt, isHome);
    }

    /// <summary>
    /// Every entry point calls this first. It drops any old connection and clears per-match flags
    /// and counters. Only AttemptReJoinGame passes false, to keep the current mpData.
    /// currentGameType and interactiveTutorialStage are left for the caller to set.
    /// </summary>
    private void ResetMPData (bool clearMPData = true) {
        if (connection != null) {
            connection.Disconnect();
        }
        if (clearMPData) {
            gameManager.gameData.mpData = new MPData();
        }
        rejoining = false;
        findingLadderGame = false;
        joiningFriendly = false;
        spectating = false;
        setupCompleteSent = false;
        findRoomAttemptsTotal = 0;
        emptyFindRoomAttempts = 0;
        splashScreenHidden = false;
        friendlyJoinClubId = 0;
        challengeId = -1;
        joinRoomId = "";
        // Restarting the timestamp keeps the stall check from firing on a stale value in the next
        // match.
        lastStateUpdateReceived = DateTime.UtcNow;
        tutorialLevel = 0;
        connectionPopupDisplayed = false;
        forcingEndMatch = false;
        tauntsSent = 0;
    }

    /// <summary>
    /// Requires a HeaderToastText object with Text and Animator components in the scene; the
    /// animation plays at half speed.
    /// </summary>
    private void ShowHeaderToastText (string text) {
        GameObject headerToastText = GameObject.Find("HeaderToastText");
        headerToastText.GetComponent<Text>().text = text;
        headerToastText.GetComponent<Animator>().speed = 0.5f;
        headerToastText.GetComponent<Animator>().SetTrigger("Show");
    }

    private void GetFixtureData(long fixtureID)
    {
        // A new AjaxRequest component is added to this object for each request.
        AjaxRequest ajaxRequest = gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> getPost = new Dictionary<string, string>();
        getPost.Add("postaction", "getFixtureData");
        getPost.Add("fixtureID", fixtureID.ToString());
        getPost.Add("clubID", gameManager.gameData.clubData.clubID.ToString());
        ajaxRequest.Post(getPost, GetFixtureDataCallback);
    }

    /// <summary>
    /// Replaces mpData with the fixture's home and away club data plus flags taken from this
    /// handler's state. initialDataReceived is set last, after every other field is filled.
    /// </summary>
    private void GetFixtureDataCallback (WWW response) {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        Debug.Log("GetFixtureDataCallback");
        GameObject ajaxMessageObject = GameObject.Find("ServerGameHandler");
        string responseText = response.text;
        Debug.Log(responseText);
        var json = JSON.Parse(response.text);
        //A home and away data json structure is sent back, holding the club data of each side.
        HomeAwayMPData homeAwayMPData = JsonUtility.FromJson<HomeAwayMPData>(responseText);

        MPClubData homeClubData = homeAwayMPData.homeClub;
        MPClubData awayClubData = homeAwayMPData.awayClub;




        gameManager.gameData.mpData = new MPData();
        gameManager.gameData.mpData.userClubID = gameManager.gameData.clubData.clubID;
        gameManager.gameData.mpData.clubData = new List<MPClubData> () {homeClubData, awayClubData};
        gameManager.gameData.mpData.isSpectating = spectating;
        gameManager.gameData.mpData.isTraining = currentGameType == GameType.Training;
        gameManager.gameData.mpData.isFriendly = currentGameType == GameType.Friendly;
        // For example, the default challengeId of -1 gives false, and a challenge with id 0 gives
        // true.
        gameManager.gameData.mpData.isChallenge = challengeId >= 0;
        // Only tutorial level 0 is the interactive tutorial; higher levels play as ordinary
        // tutorial matches.
        gameManager.gameData.mpData.isInteractiveTutorial = currentGameType == GameType.Tutorial && tutorialLevel == 0;
        gameManager.gameData.mpData.tutorialLevel = tutorialLevel;
        gameManager.gameData.mpData.interactiveTutorialStage = interactiveTutorialStage;
        gameManager.gameData.mpData.isRejoining = rejoining;
        gameManager.gameData.mpData.initialDataReceived = true;
    }

    /// <summary>
    /// Every room carries the club id, name, points and game type. Ladder rooms also carry the
    /// points band that FindLadderGameCallBack searches on, friendlies carry the clan id, and
    /// tutorials carry the level and stage for the server.
    /// </summary>
    private Dictionary<string, string> GenerateRoomData(GameType gameType) {

        GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        int clubId = gameManager.gameData.clubData.clubID;
        int clanId = gameManager.gameData.clanData.clanID;
        string clubName = gameManager.gameData.clubData.clubName;
        int gamePoints = gameManager.gameData.clubData.gamePoints;


        Dictionary<string, string> roomData = new Dictionary<string, string>();

        roomData.Add("clubId", clubId.ToString());
        roomData.Add("clubName", clubName);
        roomData.Add("gamePoints", gamePoints.ToString());
        roomData.Add("gameType", ((int) gameType).ToString());
        roomData.Add("gameTypeDesc", gameType.ToString());

        switch (gameType) {
            case GameType.Friendly:
                roomData.Add("friendlyClanId", clanId.ToString());
                break;
            case GameType.Ladder:
                int searchValue = GetSearchValue();
                roomData.Add("searchValue", searchValue.ToString());
                break;
            case GameType.Tutorial:
                roomData.Add("tutorialLevel", tutorialLevel.ToString());
                roomData.Add("tutorialStage", interactiveTutorialStage.ToString());

                break;

        }

        return roomData;
    }

    /// <summary>
    /// Builds search criteria that match rooms by the friendlyClanId that GenerateRoomData adds to
    /// friendly rooms.
    /// </summary>
    private Dictionary<string, string> GenerateFriendlyRoomSearchCriteria () {
        GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        int clanId = gameManager.gameData.clanData.clanID;

        Dictionary<string, string> roomData = new Dictionary<string, string>();

        roomData.Add("friendlyClanId", clanId.ToString());

        return roomData;
    }

    /// <summary>
    /// Maps game points to a band: below 300 gives 1, 300 to 999 gives 2, and 1000 or more gives 3;
    /// for example 299 gives 1, 300 gives 2 and 1000 gives 3.
    /// </summary>
    private int GetSearchValue () {
        int searchValue = 0;
        int gamePoints = gameManager.gameData.clubData.gamePoints;

        if (gamePoints < 300) {
            searchValue = 1;
        } else if (gamePoints >= 300 && gamePoints < 1000) {
            searchValue = 2;
        } else {
            searchValue = 3;
        }
        return searchValue;
    }

    /// <summary>
    /// Attempt 1 moves one band up, capped at 3; attempt 2 moves one band down, floored at 1; every
    /// other attempt uses the player's own band. For example, band 3 on attempt 1 stays 3, and band
    /// 1 on attempt 2 stays 1.
    /// </summary>
    private int GenerateLadderSearchValue(int attemptCount) {

        int currentClubPoints = gameManager.gameData.clubData.gamePoints;
        int searchValue = GetSearchValue();

        if (attemptCount == 1) {
            if (searchValue < 3) {
                searchValue ++;
            }
        } else if (attemptCount == 2) {
            if (searchValue > 1) {
                searchValue--;

            }
        }

        return searchValue;
    }

    /// <summary>
    /// The instance is parented under PersistantCanvas so it survives the switch to the Match scene
    /// until HideSplashScreen destroys it. MPStatus is found by name in the whole scene after
    /// instantiation.
    /// </summary>
    public void ShowSplashScreenLite(string splashText)
    {
        GameObject PersistantCanvas = GameObject.Find("PersistantCanvas");

        splashScreenLiteInstance = (GameObject)Instantiate(splashScreenLite, PersistantCanvas.transform, false);
        splashScreenLiteInstance.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);


        GameObject.Find("MPStatus").GetComponent<Text>().text = splashText;

        // Tutorial and training hide the player panel and always show arena 0.
        if (currentGameType == GameType.Tutorial || currentGameType == GameType.Training) {
            splashScreenLiteInstance.transform.Find("Players").gameObject.SetActive(false);
            splashScreenLiteInstance.transform.Find("ArenaImageTemplate").GetComponent<ArenaImageController>().LoadArenaImage(0);
            splashScreenLiteInstance.transform.Find("ArenaImageTemplate").transform.Find("ArenaName").GetComponent<Text>().text = Util.GetArenaName(0);
            splashScreenLiteInstance.transform.Find("ArenaImageTemplate").transform.Find("ArenaLevel").GetComponent<Text>().text = Util.GetArenaLevelName(0);
        } else {
            splashScreenLiteInstance.transform.Find("ArenaImageTemplate").gameObject.SetActive(false);
        }

        // Friendly and training hide the Quit button; other types label it as cancel.
        if (currentGameType == GameType.Friendly || currentGameType == GameType.Training) {
            splashScreenLiteInstance.transform.Find("Quit").gameObject.SetActive(false);
        } else {
            splashScreenLiteInstance.transform.Find("Quit").Find("Text").GetComponent<Text>().text = Translation.GetText("j-cancel");
        }


    }

    /// <summary>
    /// Ladder splash showing the arena for the player's current game points, with a cancel button.
    /// </summary>
    public void ShowSplashScreen(string splashText)
    {
        GameObject PersistantCanvas = GameObject.Find("PersistantCanvas");

        splashScreenInstance = (GameObject)Instantiate(splashScreen, PersistantCanvas.transform, false);
        splashScreenInstance.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        splashScreenInstance.transform.Find("Quit").Find("Text").GetComponent<Text>().text = Translation.GetText("j-cancel");


        GameObject.Find("MPStatus").GetComponent<Text>().text = splashText;

        int arenaLevel = Util.GetArenaLevel(gameManager.gameData.clubData.gamePoints);
        splashScreenInstance.transform.Find("ArenaImageTemplate").GetComponent<ArenaImageController>().LoadArenaImage(arenaLevel);
        splashScreenInstance.transform.Find("ArenaImageTemplate").transform.Find("ArenaName").GetComponent<Text>().text = Util.GetArenaName(arenaLevel);
        splashScreenInstance.transform.Find("ArenaImageTemplate").transform.Find("ArenaLevel").GetComponent<Text>().text = Util.GetArenaLevelName(arenaLevel);
    }

    /// <summary>
    /// Destroys whichever splash instances exist, so it can be called when none is showing.
    /// </summary>
    public void HideSplashScreen()
    {
        if (splashScreenInstance != null)
        {
            Destroy(splashScreenInstance);
        }

        if (splashScreenLiteInstance != null)
        {
            Destroy(splashScreenLiteInstance);
        }
    }

    /// <summary>
    /// Reuses a lite splash that is already showing and only changes its text, otherwise creates
    /// one. It then hides any active Quit and globe objects found by name.
    /// </summary>
    public void TutorialSplashScreen () {

        string splashText = string.Empty;
        if (tutorialLevel == 0) {
            splashText += Translation.GetText("match-tutorial-loading");

        } else {
            splashText = splashText = Translation.GetText("match-training-loading");
        }

        splashText += "...";
        if (splashScreenLiteInstance == null) {
            ShowSplashScreenLite(splashText);
        } else {
            GameObject.Find("MPStatus").GetComponent<Text>().text = splashText;
        }

        if (GameObject.Find("Quit") != null) {
            GameObject.Find("Quit").SetActive(false );
        }

        if (GameObject.Find("globe") != null) {
            GameObject.Find("globe").SetActive(false);
        }
    }

    /// <summary>
    /// Reuses the ladder splash if it is still showing, otherwise creates one, then hides Quit
    /// because the match is about to load.
    /// </summary>
    public void OpponentFoundSplashScreen () {
        string splashText = string.Empty;
        if (currentGameType == GameType.Friendly) {
            splashText = Translation.GetText("match-friendly-oppo-found");
        } else {
            splashText = Translation.GetText("match-oppo-found");
        }

        if (splashScreenInstance == null)
        {
            ShowSplashScreen (splashText);
        } else {
            GameObject.Find("MPStatus").GetComponent<Text>().text = splashText;
        }

        if (GameObject.Find("Quit") != null) {
            GameObject.Find("Quit").SetActive(false );
        }
    }

    /// <summary>
    /// Clearing findingLadderGame makes any pending list, join or create callback abandon its
    /// result. CancelGame is sent before Disconnect so it goes out on the still-open connection.
    /// </summary>
    public void CancelFindingGame()
    {
        // only send back to server if still searching for game
        // if the server is already creating a game (loading) the client confused everything
        if (SceneManager.GetActiveScene().name == "GeneratedMenu") {
            findingLadderGame = false;
            if (connection != null) {
                connection.Send("CancelGame");
                connection.Disconnect();
            }

            HideSplashScreen();
        }
    }

    /// <summary>
    /// Requires a loaded PitchHolder. It sends the player's side with the taunt, allows 15 per
    /// match, and shows a toast for each press after that.
    /// </summary>
    public void SendTaunt(TauntType tauntType)
    {
        if (connection != null)
        {
            GameObject PitchHolder = GameObject.Find("PitchHolder");
            SeController seController = PitchHolder.GetComponent<SeController> ();
            if (tauntsSent < 15) {
                tauntsSent++;
                connection.Send("SendTaunt", (int) tauntType, seController.IsHome);

            } else {
                ShowHeaderToastText(Translation.GetText("taunt-limit-reached"));
            }
        }
    }

    // ***************************************
    // Send Action
    // For Arena Clash: this is either a tackle, foul, or a movement
    // Tackle/Foul => only x,z position used
    // Movement => x,z position and power used
    // ***************************************
    public void SendActionMessage(int action, int player, int power, float x, float y, int targetShirtID, int requestAbility)
    {
        //Prevent duplicate actions being sent from race conditions
        if (ValidAction(action)) {
            connection.Send("UseAction", action, player, power, x, y, targetShirtID, requestAbility);
            lastActionType = action;
            timeSinceLastAction = 0.0f;
        } else {
            MonoBehaviour.print("Duplicate action avoided.");
        }
        

    }

    public void SendTutorialContinueMessage()
    {
        // Sends the continue request to the server; TutorialContinue handles the local reset.
        connection.Send("TutorialRequestContinue");
    }

    public void SendPlayerSelectedMessage(int playerid)
    {
    }

    public void SendSetupCompleteMessage()
    {
        // Update calls this once per match, when MatchInitializer reports MatchReadyToStart.
        connection.Send("SetupComplete");
    }

    /// <summary>
    /// Club and clan ids go with every join. challengeId is added only for ladder joins and is -1
    /// when there is no challenge.
    /// </summary>
    private Dictionary<string, string> GenerateJoinData () {
        Dictionary<string, string> joinData = new Dictionary<string, string>();
        joinData.Add("clubId", gameManager.gameData.clubData.clubID.ToString());
        joinData.Add("clanId", gameManager.gameData.clanData.clanID.ToString());
        if (currentGameType == GameType.Ladder) {
            joinData.Add("challengeId", challengeId.ToString());
        }

        return joinData;
    }


    /// <summary>
    /// Sends an analytics custom event carrying the tutorial level number.
    /// </summary>
    void LogTutorialLevelComplete (int level) {
        string logString = "TutorialLevelComplete";
        
        Dictionary<string, object> data = new Dictionary<string, object>
        {
            { "Level", level }
        };
        
        Analytics.CustomEvent(logString, data);
    }


    void LogTutorialStageComplete () {
        string logString = "TutorialStageComplete";
        
        // Reports one more than the current stage value, which HandleMessage increments only after
        // this call.
        Dictionary<string, object> data = new Dictionary<string, object>
        {
            { "Stage", gameManager.gameData.mpData.interactiveTutorialStage + 1}
        };
        
        Analytics.CustomEvent(logString, data);
    }

    /// <summary>
    /// Sends an analytics event with the game type name, bot flag and final score.
    /// </summary>
    void LogMatchComplete (GameType gameType, bool isBotMatch, int homeScore, int awayScore) {
        string logString = "MatchComplete";
        
        Dictionary<string, object> data = new Dictionary<string, object>
        {
            { "GameType", gameType.ToString() },
            { "BotMatch", isBotMatch},
            {"HomeScore", homeScore},
            {"AwayScore", awayScore}
        };
        
        Analytics.CustomEvent(logString, data);
    }

}
