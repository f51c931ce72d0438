/*
 * Runs a soccer match as a timeline of discrete states, where each saved cState records the engine
 * state code, who has the ball and when the next state begins. update calls generateStatesToTime,
 * which decodes byte-packed states queued by updateSlave (or snapshots the live fields), keeps the
 * countdown clock in step, prunes old history and passes each state once to doLiveUpdates for
 * stats, events and pitch effects. runState picks a processor for the current engine state code
 * and writes its cPlayResult into the next* fields, which prepareNextState then promotes to the
 * current ones. History, the team and ball objects and the random seed are shared by all of these.
 * init must run first, since it builds the squads, teams, ball, period table and the first history
 * entry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using UnityEngine;

/// <summary>
/// Representation of a matchsituation. Dependent on the SeSoccerEngine derived
/// from the given SeMatchSetup.
/// </summary>
public class cMatch
{
    public string printString = string.Empty;

    /// <summary>
    /// Set from bit 0x10 of a decoded state's flag byte; when nonzero, generateState rewinds time
    /// and history, drops the queued packed states and clears it again.
    /// </summary>
    public int resetTimers;

    #region parsingVars
    /// <summary>
    /// Byte buffer and read cursor shared by the unsquish readers: each reader consumes bytes at
    /// squishIdx and advances it, so reads must follow the exact order in which the buffer was
    /// packed.
    /// </summary>
    public byte[] squishArray;
    public int squishIdx;
    #endregion

    public float slaveDt;
    public int stateCount;
    /// <summary>
    /// Used by processReceiveBall both as how far ahead the meeting point lies and as the duration
    /// of the state it returns.
    /// </summary>
    public float remainingTime;

    public PitchEffects pitchEffects;
    public PitchActionsHandler pitchActionsHandler;

    public int pauseCount;
    public cPlayer possessionPlayer;

    public List<cAbilityState> abilityStates = new List<cAbilityState>();
    public List<cSubState> subStates = new List<cSubState>();
    /// <summary>
    /// Queue filled by unsquishState and drained, oldest first, by doLiveUpdates when it handles a
    /// live state.
    /// </summary>
    public List<cVisualAbility> visualAbilities = new List<cVisualAbility>();
    public List<cForcefield> forcefields = new List<cForcefield>();

    /// <summary>
    /// -1 means no ball effect; unsquishState stores the packed byte minus one, and doLiveUpdates
    /// adds or removes the ball effect from this value.
    /// </summary>
    public int abilityEffect = -1;

    /// <summary>
    /// Turns false when generateState found no queued packed state; generateStatesToTime then stops
    /// generating and returns early.
    /// </summary>
    public bool slaveUpdated = true;
    public bool isMaster = true;
    /// <summary>
    /// Packed states waiting to be decoded, oldest first; updateSlave appends and generateState
    /// consumes one per call.
    /// </summary>
    public List<byte[]> slaveStates = new List<byte[]>();

    /// <summary>
    /// Extra seconds beyond the requested time that generateStatesToTime keeps states generated
    /// for.
    /// </summary>
    public float aheadTime=0f;

    cMatchSetup seSetup;
    SeFixtureInfo.SeFixtureInfoData fixtureInfo;

    public int highlightMode;

    public cMatchStats matchStats;

    public bool predOn = false;

    public bool isArena = false;

    public float speedUpFactor = 1f;

    public float getBallTime = 0f;
    public float ballTimeCount = 0f;
    public float[] ballTime;

    public string tacticsChangeSuggested = string.Empty;

    public bool halfTimeTactics = false;

    /// <summary>
    /// Countdown in seconds: updateClock lowers it in 1/30 s ticks and floors it at 0; in arena
    /// mode runState ends the period once it reaches 0, and a level first period adds 60.
    /// </summary>
    public float clock = 180f;

    /// <summary>
    /// Seconds that do not run the clock: starts at 2 and grows by the duration of each generated
    /// state whose next engine state is 100 or more; updateClock only ticks while frameClock is
    /// below time - downTime.
    /// </summary>
    public float downTime=2f;

    public float kickTime;

    public bool commentaryEnabled;


    public SeController seController;

    public Dictionary<string, cSquad> squads;
    public bool inputPause = false;
    public float pauseClock=0f;
    float clockTarget;
    public float time=0;
    /// <summary>
    /// Seconds already counted by updateClock; it chases the smaller of gameTime and time -
    /// downTime.
    /// </summary>
    public float frameClock=0f;
    /// <summary>
    /// Total duration of generated states whose next engine state is below 100.
    /// </summary>
    public float gameTime=0f;
    public int currentPeriod=0;

    public int playerOnBall;



    public Dictionary<string, cTeam> teams;
    public string managedTeam;
    public cBall ball;

    /// <summary>
    /// Numeric engine state code; the predicates and process methods below branch on specific
    /// values, and 101 is the value _initState starts from.
    /// </summary>
    public int engineState = 101;
    public Dictionary<string,object>engineStateInfo;
    public int action;
    /// <summary>
    /// Pending transition written by runState or a processor: code, start time, info, team and
    /// player of the next state; prepareNextState copies them into the current fields.
    /// </summary>
    public float nextStateTime = 0;
    public int nextEngineState = 122;
    public Dictionary<string, object> nextEngineStateInfo;
    public int nextPlayerOnBall;
    public string nextTeamInPlay = "home";
    public float nextSeed = 0f;
    /// <summary>
    /// Values of the previous state, restored from snapshots; doLiveUpdates uses them to credit
    /// passes and shots to the player who acted before.
    /// </summary>
    public int prevEngineState = 0;
    public Dictionary<string, object> prevEngineStateInfo;
    public int prevPlayerOnBall = 0;
    public string prevTeamInPlay = "home";
    public int prevAction;
    public float prevStateTime = 0;

    /// <summary>
    /// Row per period: [0] nominal start, [1] nominal end, [2] engine time the period began, [3]
    /// engine time it ended, [4] time it was marked ended (0 while running).
    /// </summary>
    public float[][] periods;

    public bool isLive = false;
    /// <summary>
    /// Set to 1 by doLiveUpdates when it handles a live state with engine state 210.
    /// </summary>
    public int finished = 0;

    public string teamInPlay = "home";
    public string kickoffTeam = "home";
    public int seed=2;

    public float liveMatchTime = 0;
    /// <summary>
    /// Start time of the last state handled by the live branch of doLiveUpdates; states not newer
    /// are skipped, so each is handled once, and -1 lets the first state at time 0 through.
    /// </summary>
    public float liveMatchStateTime = -1f;
    /// <summary>
    /// Latest state start time seen by doLiveUpdates while not live.
    /// </summary>
    public float lookAheadStateTime = -1f;


    public cState currentState=null;
    /// <summary>
    /// Saved states in time order; only the first historyLength entries are valid, and entries
    /// after them are spare objects that saveState overwrites before allocating new ones.
    /// </summary>
    public List<cState> stateHistory;
    /// <summary>
    /// Ring of preallocated states handed out by getDefaultState, wrapping after
    /// stateHistoryCacheLength entries.
    /// </summary>
    public cState[] stateHistoryCache;
    public int stateHistoryCacheIndex;
    public int historyLength=0;
    public int stateHistoryCacheLength=300;

    public int tutorialIdx;

    public bool firstStateReceived = false;
    public cSoccerEngine soccerEngine;

    public bool halfStart = true;

    /// <summary>
    /// Empty; init must be called before any other method.
    /// </summary>
    public cMatch()
    {
    }

    /// <summary>
    /// Init circular indexed array of states for history
    /// </summary>
    public void initStateHistoryCache()
    {
        // Allocates every slot up front so later getDefaultState calls never allocate.
        stateHistoryCache = new cState[stateHistoryCacheLength];
        for (int i = 0; i < stateHistoryCacheLength; i++)
        {
            cState state = new cState();
            stateHistoryCache[i] = state;
        }
        stateHistoryCacheIndex = 0;
    }

    /// <summary>
    /// Returns the slot at the current index and advances it, wrapping to 0 after the last slot:
    /// with length 300, the call returning slot 299 resets the index, so the 301st call returns
    /// slot 0 again. Returned objects are reused, not fresh.
    /// </summary>
    public cState getDefaultState()
    {
        int i = stateHistoryCacheIndex;
        cState state = stateHistoryCache[i];
        stateHistoryCacheIndex++;
        if (stateHistoryCacheIndex > (stateHistoryCacheLength - 1))
        {
            stateHistoryCacheIndex = 0;
        }
        return state;
    }

    /// <summary>
    /// Initializes a match according to the given SeMatchSetup.
    /// Prepares necessary data structures for simulation and possible visualization.
    /// </summary>
    public void init(cMatchSetup setup, int tutorialIdx, cSoccerEngine soccerEngine)
    {
        // The history ring is built first, then fixture data, random seed, squads, teams, ball,
        // physics settings and stats, and last the timing table and the first state, which need
        // teams and ball to exist.
        this.soccerEngine = soccerEngine;

        initStateHistoryCache();

        seSetup = setup;
        this.tutorialIdx = tutorialIdx;

        SeFixtureInfo fixInfo = soccerEngine.gameManager.g_fixInfo;

        // A GameManager found in the scene by name takes precedence for fixture data; the engine's
        // own g_fixInfo is used when that manager or its g_fixInfo is null.
        GameManager manager = GameObject.Find("GameManager").GetComponent<GameManager>() as GameManager;
        if (manager != null && manager.g_fixInfo != null)
        {
            this.fixtureInfo = manager.g_fixInfo.fixtureInfo;
        }
        else
        {
            fixtureInfo = fixInfo.fixtureInfo;
        }

		DateTime time = System.DateTime.Now;
        // The seed is the current tick count modulo 65536, so 0 to 65535 and different on each
        // run; loadState later reseeds from saved seeds so replays repeat the same choices.
        int seed = (int)(time.Ticks%65536);

        soccerEngine.rand.setSeed(seed);

        // Must be set before initTiming, which fills the period table only in arena mode.
        isArena = true;
        squads = new Dictionary<string, cSquad>();
        // Squads are created and initialised before the teams because each cTeam is built around
        // its squad.
        squads.Add("home", new cSquad("home", fixtureInfo.home, soccerEngine));
        squads["home"].init(setup);

        squads.Add("away", new cSquad("away", fixtureInfo.away, soccerEngine));
        squads["away"].init(setup);

        teams = new Dictionary<string, cTeam>();
        teams.Add("home", new cTeam("home", fixtureInfo.home, squads["home"], soccerEngine));
        teams.Add("away", new cTeam("away", fixtureInfo.away, squads["away"], soccerEngine));

        // The managed team is away when the home side is AI, otherwise home.
        if (fixtureInfo.home.isAI)
        {
            managedTeam = "away";
        }
        else
        {
            managedTeam = "home";
        }

        // The ball must exist before _initState, which calls ball.initState.
        ball = new cBall(soccerEngine);

        // Global settings for p3d trajectories: bouncing on, at most 5 bounces, friction 0.3 and
        // gravity -9.81 along z, so z is the vertical axis.
        p3d.configureGlobal("bounce", true);
        p3d.configureGlobal("maxBounces", 5);
        p3d.configureGlobal("friction", 0.3f);
        p3d.configureGlobal("vForce", new v3d(0f, 0f, -9.81f));

        finished = 0;
        liveMatchStateTime = -1f;
        lookAheadStateTime = -1f;
        liveMatchTime = 0f;
        stateHistory = new List<cState>();
        historyLength = 0;
        currentState = null;
        isLive = false;
        matchStats = soccerEngine.matchStats;
        matchStats.init(soccerEngine);

        // initTiming runs before the first state because runState reads periods; _initState then
        // saves history entry 0 and passes it to doLiveUpdates, which with isLive false only
        // records the look-ahead time.
        initEngineStats();
        initTiming();
        _initState();
        // The effect handlers are looked up last; doLiveUpdates uses pitchEffects only when live,
        // which the first state above never is.
        pitchActionsHandler = GameObject.Find("MatchActions").GetComponent<PitchActionsHandler>() as PitchActionsHandler;
        pitchEffects = GameObject.Find("EffectsController").GetComponent<PitchEffects>() as PitchEffects;
    }

    public void destroy()
    {
        isLive = false;

        // clearStateHistory rebuilds the first state, so the match is left reset to its start
        // rather than empty.
        clearStateHistory();
    }

    /// <summary>
    /// Reinits the state of the match (but not the actual cMatchSetup which has all the player
    /// data).
    /// </summary>
    public void _initState()
    {
        // Requires teams and ball to exist; resets to period 0 and state 101 with kickOffPrepare
        // info, home in play and kicking off.
        time = 0;
        currentPeriod = 0;
        engineState = 101;
        halfStart = true;

        prevEngineState = 0;
        engineStateInfo = new Dictionary<string, object>()
        {
            {"type","kickOffPrepare"},
            {"phase",0}
        };

        ball.initState();

        string team = "home";
        teamInPlay = team;
        nextTeamInPlay = team;
        prevTeamInPlay = team;
        kickoffTeam = team;
        int sign = 1;
        // The two teams get opposite signs.
        teams["home"].initState(sign);
        teams["away"].initState(-sign);
        nextSeed = 0f;
        // Schedules the first transition: state 122 beginning at time 2.
        nextEngineState = 122;
        nextStateTime = 2f;

        // Saving before doLiveUpdates makes this snapshot history entry 0, which freeOneState
        // never removes.
        saveState();
        doLiveUpdates(currentState);
    }




    /// <summary>
    /// Null gives null, info without a type key becomes a new empty dictionary, and otherwise the
    /// same dictionary object is returned, so a snapshot and the live fields share it and a later
    /// edit through one is seen through the other.
    /// </summary>
    public Dictionary<string,object> engineStateInfoSerialize(Dictionary<string,object> engineStateInfo=null)
    {
        if (engineStateInfo == null)
        {
            return null;
        }
        if (!engineStateInfo.ContainsKey("type"))
        {
            return new Dictionary<string,object>(); 
        }
        return engineStateInfo;
    }

    /// <summary>
    /// Identity: snapshots hold the info dictionaries directly.
    /// </summary>
    public Dictionary<string, object> engineStateInfoDeserialize(Dictionary<string, object> data)
    {
        return data;
    }

    /// <summary>
    /// Snapshots the live fields at index historyLength, reusing a spare entry left there by
    /// freeOneState before allocating a new one, then makes it currentState; team and ball
    /// snapshots are refilled in place through their own saveState.
    /// </summary>
    public cState saveState()
    {
        cState state;

        if (historyLength < stateHistory.Count)
        {
            state = stateHistory[historyLength];
        }
        else
        {
            state = new cState();
            stateHistory.Add(state);
        }

        state.time = time;
        state.currentPeriod = currentPeriod;
        state.engineState = engineState;
        state.nextStateTime = nextStateTime;
        state.nextEngineState = nextEngineState;
        state.teamInPlay = teamInPlay;
        state.nextTeamInPlay = nextTeamInPlay;
        state.seed = seed;
        state.playerOnBall = playerOnBall;
        state.nextPlayerOnBall = nextPlayerOnBall;
        state.engineStateInfo = engineStateInfoSerialize(this.engineStateInfo);
        state.nextEngineStateInfo = engineStateInfoSerialize(this.nextEngineStateInfo);
        // Stores whatever rand.getSeed returns at saving time; prepareNextState reseeds from it
        // when the match moves on to the next state.
        state.nextSeed = soccerEngine.rand.getSeed();
        state.action = action;
        state.prevPlayerOnBall = prevPlayerOnBall;
        state.prevTeamInPlay = prevTeamInPlay;
        state.prevAction = prevAction;
        state.prevStateTime = prevStateTime;
        state.prevEngineState = prevEngineState;
        state.prevEngineStateInfo = engineStateInfoSerialize(this.prevEngineStateInfo);
        state.teams["home"] = teams["home"].saveState(state.teams["home"]);
        state.teams["away"] = teams["away"].saveState(state.teams["away"]);
        state.ball = ball.saveState(state.ball);

        historyLength++;
        currentState = state;

        return state;
    }

    /// <summary>
    /// Removes the second entry and moves its object to the end as a spare, so the first state is
    /// kept. Example: [s0,s1,s2,s3] with length 4 becomes [s0,s2,s3,s1] with length 3, and the next
    /// saveState overwrites s1.
    /// </summary>
    public void freeOneState()
    {
        cState state = stateHistory[1];
        stateHistory.RemoveAt(1);
        stateHistory.Add(state);

        historyLength--;
    }

    /// <summary>
    /// Restores every live field from a snapshot; squads are updated to the snapshot time before
    /// the teams load, and setSeed reseeds the generator with state.seed so rerunning from here
    /// repeats its random choices.
    /// </summary>
    public void loadState(cState state)
    {
        currentState = state;

        time = state.time;

        currentPeriod = state.currentPeriod;

        squads["home"].update(time);
        squads["away"].update(time);
        engineState = state.engineState;
        nextStateTime = state.nextStateTime;
        nextEngineState = state.nextEngineState;
        teamInPlay = state.teamInPlay;
        nextTeamInPlay = state.nextTeamInPlay;
        teams["home"].loadState(state.teams["home"]);
        teams["away"].loadState(state.teams["away"]);
        ball.loadState(state.ball);
        setSeed(state.seed);
        nextSeed = state.nextSeed;
        playerOnBall = state.playerOnBall;
        nextPlayerOnBall = state.nextPlayerOnBall;
        engineStateInfo = engineStateInfoDeserialize(state.engineStateInfo);
        nextEngineStateInfo = engineStateInfoDeserialize(state.nextEngineStateInfo);
        action = state.action;
        prevPlayerOnBall = state.prevPlayerOnBall;
        prevTeamInPlay = state.prevTeamInPlay;
        prevAction = state.prevAction;
        prevStateTime = state.prevStateTime;

        prevEngineState = state.prevEngineState;
        prevEngineStateInfo = engineStateInfoDeserialize(state.prevEngineStateInfo);
    }

    /// <summary>
    /// Update relevant data for transition to next state.
    /// </summary>
    public void prepareNextState()
    {
        // Moves the match on from currentState: squads go to nextStateTime, teams and ball advance
        // by prepareTime, the snapshot's next* values become current, the next* fields are cleared
        // and the prev* fields take the snapshot's values. It reads the snapshot, not the live
        // next* fields, so the transition must already be saved. Example: time 10 and
        // nextStateTime 12.5 give 2.5 s.
        float prepareTime = nextStateTime - time;

        cState state = currentState;

        squads["home"].update(nextStateTime);
        teams["home"].prepareNextState(prepareTime);

        squads["away"].update(nextStateTime);
        teams["away"].prepareNextState(prepareTime);

        ball.prepareNextState(prepareTime);

        time = state.nextStateTime;
        currentPeriod = state.currentPeriod;
        engineState = state.nextEngineState;
        engineStateInfo = engineStateInfoDeserialize(state.nextEngineStateInfo);
        setSeed(state.nextSeed);
        teamInPlay = state.nextTeamInPlay;
        playerOnBall = state.nextPlayerOnBall;
        nextStateTime = 0;
        nextEngineState = 0;
        nextEngineStateInfo=null;
        nextSeed = 0f;
        nextTeamInPlay = null;
        nextPlayerOnBall = 0;

        action = 0;

        // The previous holder becomes the snapshot's holder, except when prevTeamInPlay already
        // equals the snapshot's team, the holder stays the same and the next state is 1; then the
        // older previous holder is kept.
        int tmp = prevPlayerOnBall;
        prevPlayerOnBall = state.playerOnBall;

        if (prevTeamInPlay == state.teamInPlay)
        {
            if (state.playerOnBall == state.nextPlayerOnBall)
            {
                if (state.nextEngineState == 1)
                {
                    prevPlayerOnBall = tmp;
                }
            }
        }

        prevTeamInPlay = state.teamInPlay;
        prevAction = state.action;
        prevStateTime = state.time;
        prevEngineState = state.engineState;
        prevEngineStateInfo = engineStateInfoDeserialize(state.engineStateInfo);
    }

    /// <summary>
    /// Decides what follows the current state and stores it in the next* fields; team.runState on
    /// both sides handles every state no processor claims.
    /// </summary>
    public void runState()
    {
        int pi = currentPeriod;
        float[] period = periods[pi];
        // Local time is time within the period: with row {180,240,180,240,0} begun at engine time
        // 200 and this.time 230, it is 180 + 30 = 210, checked against periodLength 240. The local
        // shadows the field, so this.time is used for engine time below.
        float time = period[0] + (this.time - period[2]);
        float periodLength = period[1];
        float teamCorrectionTime = period[4];

        cTeam team = teams["home"];
        cTeam opposition = teams["away"];

        //handle a formation change
        if (team.formationChanged)
        {
            // A pending formation change is applied from the squad's current instructions before
            // any movement is worked out.
            team.setFormation(team.squad.currentInst.formationid);
        }
        if (opposition.formationChanged)
        {
            opposition.setFormation(opposition.squad.currentInst.formationid);
        }

        team.checkCharge();
        opposition.checkCharge();

        team.applyInput();
        opposition.applyInput();

		// An independent player on the ball turns the state into 15, which the chain below sends
		// to processFreeBall, unless the state is already 16.
		if (teams [teamInPlay].players [playerOnBall].independent && engineState != 16) 
		{
			engineState = 15;
		}

        // Once the previous state was 210, state 210 repeats every 5 seconds with the same team,
        // player and info, and no processor runs.
        if (prevEngineState == 210)
        {
            nextEngineState = 210;
            nextEngineStateInfo = engineStateInfo;
            nextStateTime = this.time + 5.0f;
            nextTeamInPlay = teamInPlay;
            nextPlayerOnBall = playerOnBall;
        }
        else
        {
            // Arena periods end when the countdown clock reaches 0. Otherwise the whistle needs
            // period time past length plus stoppage (always 0 here), an unmarked period ([4] ==
            // 0), a state other than 210, and goodTimeToBlowWhistle, which wants state 1.
            if (isArena)
            {
                if (clock <= 0)
                {
                    triggerPeriodEndState();
                }
            }
            else
            {
                if (time >= periodLength)
                {
                    float stoppageSeconds = getStoppageMinutes(this.time, currentPeriod) * 60;

                    if (teamCorrectionTime == 0 && time >= (periodLength + stoppageSeconds))
                    {
                        if (engineState != 210 && goodTimeToBlowWhistle())
                        {
                            triggerPeriodEndState();
                        }
                    }
                }
            }

            // triggerPeriodEndState may already have changed engineState, so this chain sees the
            // change in the same call, and a processor's result then replaces the next* fields it
            // wrote. Checks run in priority order and at most one processor runs.
            cPlayResult result = null;

            if (endOfHalf())
            {
                result = processEndOfHalf();
            }
            else if (ballOutOfPlay())
            {
                result = processOutOfPlay();
            }
            else if (engineState == 14)
            {
                result = processArenaWall();
            }
            else if (engineState == 15)
            {
                result = processFreeBall();
            }
            else if (engineState == 16)
            {
                result = processSlidingTackle();
            }
            else if (ballHittingPost())
            {
                result = processHittingPost();
            }
            else
            {
                team.runState();
                opposition.runState();
            }

            // A result's t is a duration; adding engine time turns it into the next state's start.
            if (result != null)
            {
                nextEngineState = result.engineState;
                nextEngineStateInfo = result.engineStateInfo;
                nextStateTime = this.time + result.t;
                nextTeamInPlay = result.teamInPlay;
				nextPlayerOnBall = result.playerOnBall;
            }

            // Timing events are registered at the whole second of engine time: type 1 for state
            // 122, type 3 for states 52 and 210.
            switch (engineState)
            {
                case 122:
                    matchStats.registerTimingEvent(Mathf.Floor(this.time), 1);
                    break;

                case 52:
                case 210:
                    matchStats.registerTimingEvent(Mathf.Floor(this.time), 3);
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps the seed field and the engine's generator in step so saveState records the seed in
    /// use.
    /// </summary>
    public void setSeed(int seed)
    {
        this.seed = seed;
        soccerEngine.rand.setSeed(seed);
    }

    /// <summary>
    /// Returns 0 for every period, so non-arena periods end at their nominal length.
    /// </summary>
    public float getStoppageMinutes(float time, int currentPeriod)
    {
        return 0;
    }

    /// <summary>
    /// Determines whether the currently loaded state is the state at time
    /// </summary>
    public bool stateLoadedForTime(float time)
    {
        // Half-open interval [time, nextStateTime): at exactly nextStateTime this is false, so the
        // following state gets loaded.
        return (currentState != null && time >= currentState.time && time < currentState.nextStateTime);
    }

    /// <summary>
    /// Load a state relevant for time from the history
    /// </summary>
    public bool loadStateFromHistory(float time)
    {
        // Linear scan of the valid entries; the first whose interval contains time is loaded.
        // Returns false and leaves the match unchanged when no entry covers time, for example a
        // time past the last nextStateTime.
        cState state = null;
        for (int i = 0; i < historyLength; i++)
        {
            state = stateHistory[i];
            if (time >= state.time && time < state.nextStateTime)
            {
                loadState(state);
                return true;
            }
        }
        return false;
    }

    public void clearStateHistory()
    {
        // Entries are nulled before the list is replaced; _initState then rebuilds the first
        // state, leaving historyLength at 1.
        for (int i = 0; i < historyLength; i++)
        {
            stateHistory[i] = null;
        }

        this.stateHistory = new List<cState>();
        historyLength = 0;
        currentState = null;
        #region load first state
        this._initState();
        #endregion
    }

    /// <summary>
    /// One fixed 1/30 s tick: power and card timers of both teams, the countdown clock floored at 0
    /// and frameClock; callers loop it to catch up.
    /// </summary>
    public void updateClock()
    {
        teams["home"].updatePower(0.0333333f);
        teams["away"].updatePower(0.0333333f);

        teams["home"].updateCards(0.0333333f);
        teams["away"].updateCards(0.0333333f);

        clock -= 0.0333333f;
        if (clock < 0) clock = 0;

        frameClock += 0.0333333f;
    }

    /// <summary>
    /// Signal the engine to generate any new states up to the given time for the given timestep dt.
    /// </summary>
    public float generateStatesToTime(float time, float dt)
    {
        // With nothing queued and the last state already ending at or before time + aheadTime,
        // time comes back unchanged, so the match holds until a packed state arrives.
        cState lastState = stateHistory[historyLength - 1];

        if (lastState.nextStateTime <= time + aheadTime && slaveStates.Count == 0)
        {
            return time;
        }
		
        // A packed state's first two bytes are its time in hundredths. When the newest lies beyond
        // time + aheadTime, dt becomes the gap so time lands exactly on it: time 10, aheadTime 0
        // and newest at 10.5 give dt 0.5.
        if (slaveStates.Count > 0) 
        {
            byte[] lastSlaveState=slaveStates[slaveStates.Count-1];
            float lastSlaveTime=unsquishFloat(lastSlaveState,0);
            if (lastSlaveTime>time+aheadTime) 
            {
                dt=lastSlaveTime-(time + aheadTime);
            }
        }

        time += dt;

        // Catch-up loop: one tick per pass while frameClock is behind both gameTime and time -
        // downTime.
        while (frameClock < gameTime && frameClock < (time - downTime))
        {
            updateClock();
        }

        // Generates until the last state ends after time + aheadTime; each generateState call
        // consumes at most one queued packed state.
        while (lastState.nextStateTime <= time + aheadTime)
        {
            cState newState = generateState(lastState, time);
            lastState = newState;

            // No packed state was consumed, so generation stops and the end of history is reported
            // as the time.
            if (!slaveUpdated)
            {
                return stateHistory[historyLength - 1].nextStateTime;
            }

            // The new state's duration goes to gameTime when the next engine state is below 100
            // and to downTime otherwise, so the latter holds the clock: a state from 12.0 to 14.5
            // with next state 1 adds 2.5 to gameTime.
            if (nextEngineState < 100)
            {
                gameTime += (newState.nextStateTime - newState.time);
            }
            else
            {
                downTime += (newState.nextStateTime - newState.time);
            }

            while (frameClock < gameTime && frameClock < (time - downTime))
            {
                updateClock();
            }

            // Pruning limit is the smaller of time - 0.1 and the new state's end minus aheadTime
            // minus 5. Example: time 30, new state ends 31, aheadTime 0 gives min(29.9, 26) = 26,
            // and entries at index 1 ending before 26 are passed to doLiveUpdates with their
            // successor, then recycled by freeOneState.
            float bastTimeLimit = Mathf.Min(time - 0.1f, newState.nextStateTime - aheadTime - 5);

            while (stateHistory[1] != null && stateHistory[1].nextStateTime < bastTimeLimit)
            {
                doLiveUpdates(stateHistory[1], stateHistory[2]);
                freeOneState();
            }
        }

        // Every remaining state starting before time goes to doLiveUpdates; its liveMatchStateTime
        // check skips states already handled, so repeating them on each call has no effect.
        for (int i = 1; i < historyLength; i++)
        {
            if (stateHistory[i].time < time)
            {
                doLiveUpdates(stateHistory[i]);
            }
            else
            {
                break;
            }
        }

        return time;
    }

    public bool stateLoaded(cState state)
    {
        // Exact float equality on both bounds, unlike stateLoadedForTime's interval test.
        return currentState != null && currentState.time == state.time && currentState.nextStateTime == state.nextStateTime;
    }

	/// <summary>
    /// Signal the engine to generate the next state in the timeline.
	/// </summary>
    public cState generateState(cState prevState, float liveTime)
    {
        // Decodes the oldest queued packed state into the live fields, if there is one, then
        // snapshots the live fields with saveState; with an empty queue the snapshot repeats the
        // unchanged fields and slaveUpdated turns false.
        if (slaveStates.Count > 0)
        {
            unsquishState(this, slaveStates[0]);
            slaveStates.RemoveAt(0);
            slaveUpdated = true;

            // A reset flag restarts time at 0, cuts history to its first entry and discards the
            // rest of the queue, so the saveState below writes index 1.
            if (resetTimers != 0)
            {
                resetTimers = 0;
                liveMatchStateTime = 0.0f;
                this.time = 0.0f;
                historyLength = 1;
                nextStateTime = 0;
                slaveStates = new List<byte[]>();
            }
        }
        else
        {
            slaveUpdated = false;
        }

        cState nextState = saveState();

        return nextState;
    }



    /// <summary>
    /// Exact float match on start time; null when no valid entry matches.
    /// </summary>
    public cState findStateInHistory(float time)
    {
        cState state = null;

        for (int i = 0; i < historyLength; i++)
        {
            state = stateHistory[i];
            if (state.time == time)
            {
                return state;
            }
        }

        return null;
    }

    /// <summary>
    /// Same exact match, returning the index; 0 when nothing matches, which is also the first
    /// entry's index.
    /// </summary>
    public int findStateIndexInHistory(float time)
    {

        cState state = null;

        for (int i = 0; i < historyLength; i++)
        {
            state = stateHistory[i];
            if (state.time == time)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the time at which the next state will start.
    /// </summary>
    public float getNextStateTime()
    {
        return nextStateTime;
    }

    public void initEngineStats()
    {
    }

    /// <summary>
    /// Pending lineup and instructions replace the current ones only when ignorePending is false
    /// and pending changes exist, and pending reports exactly that. The lineup comes back as 12
    /// rows: row 0 stays null and rows 1 to 11 are [lineUp[i], 0], so lineUp needs at least 12
    /// entries.
    /// </summary>
    public cTeamTactics getTeamTactics(string homeAway, bool ignorePending = true)
    {
        cSquad sq = teams[homeAway].squad;
        int maxPlayers = 11;
        int[] lineUp = sq.currentLineUp;
        int[][] actions = new int[maxPlayers + 1][];
        cSquad.cInstructions inst = sq.getCurrentInstStringKeys();
        bool pending = false;
        cSquad.cTactics tactics = sq.getPendingChangesStringKeys();
        if (tactics != null && !ignorePending)
        {
            pending = true;
            if (tactics.lineUp != null)
            {
                lineUp = tactics.lineUp;
            }
            if (tactics.inst != null)
            {
                inst = tactics.inst;
            }
        }

        for (int i = 1; i <= maxPlayers; i++)
        {
            actions[i] = new int[2];
            actions[i][0] = lineUp[i];
        }

        cTeamTactics teamTactics = new cTeamTactics()
        {
            lineUp = actions,
            inst = inst,
            pending = pending
        };

        return teamTactics;
    }

    public void initTiming()
    {
        // Five rows; arena mode fills rows 0 to 2 as {nominal start, nominal end, start, end,
        // marked}: 0 to 180, 180 to 240 and 240 to 3840 seconds. Rows 3 and 4, and every row
        // outside arena mode, stay null.
        periods = new float[5][];
        if (isArena)
        {
            int threeMinutesInSeconds = 180;
			int fourMinutesInSeconds = 240;
			periods[0] = new float[] {0,threeMinutesInSeconds,0,threeMinutesInSeconds,0};
			periods[1] = new float[] {threeMinutesInSeconds, fourMinutesInSeconds, threeMinutesInSeconds, fourMinutesInSeconds,0};
			periods[2] = new float[] {fourMinutesInSeconds, fourMinutesInSeconds+3600, fourMinutesInSeconds, fourMinutesInSeconds+3600,0};
        }
        currentPeriod = 0;
        speedUpFactor = 1f;

    }

    /// <summary>
    /// A nonzero slot 4 makes runState's non-arena check on teamCorrectionTime fail, so the whistle
    /// is not triggered again in this period.
    /// </summary>
    public void markCurrentPeriodAsEnded(float t)
    {
        float[] period = periods[currentPeriod];
        period[4] = t;
    }

    /// <summary>
    /// Stores t as the old period's end, moves to the next period (straight to 4 for a shootout,
    /// without changing ends) and stores t as the new period's start if that row exists.
    /// </summary>
    public void endCurrentPeriod(float t, bool shootout = false)
    {
        float[] oldPeriod = periods[currentPeriod];
        oldPeriod[3] = t;

        if (shootout)
        {
            currentPeriod = 4;
        }
        else
        {
            currentPeriod += 1;

            teams["home"].changeEnds();
            teams["away"].changeEnds();
        }

        float[] period = periods[currentPeriod];
        if (period != null)
        {
            period[2] = t; //start time for next
        }

        // Timing events follow the new period: 1 gives type 2, 3 gives 4, 4 gives 5, 5 gives 6,
        // and entering period 2 registers none; they use engine time, not t.
        switch (currentPeriod)
        {
            case 1:
                matchStats.registerTimingEvent(Mathf.Floor(time), 2);
                break;
            case 3:
                matchStats.registerTimingEvent(Mathf.Floor(time), 4);
                break;
            case 4:
                matchStats.registerTimingEvent(Mathf.Floor(time), 5);
                break;
            case 5:
                matchStats.registerTimingEvent(Mathf.Floor(time), 6);
                break;
        }
    }

    /// <summary>
    /// Return a free kick type for a free kick at the given position with the given goal direction
    /// </summary>
    public string getFreeKickType(v3d pos, cPlayer iAttrSelector, int kickDirection)
    {
        // The position is converted into the kicking side's frame and vy folded to its absolute
        // value. Inside crossFKDistY a kick is direct when vx exceeds 52 minus the midpoint of
        // directFKDistMin and directFKDistMax (rand is fixed at 0.5): with 20 and 30 the midpoint
        // is 25, so vx above 27. Outside it, vx beyond 52 - crossFKDistX gives wide; everything
        // else is indirect.
        var aiDefines = cMatchSetup.aiDefines;
        float boundaryX = 52;
        v3d fkPitchPos = v3d.pitchPos(kickDirection, pos, true);
        if (fkPitchPos.vy < 0)
        {
            fkPitchPos.vy *= -1;
        }

        string fkType = "indirect";
        if (fkPitchPos.vy < aiDefines["crossFKDistY"])
        {
            float minDist = aiDefines["directFKDistMin"];
            float maxDist = aiDefines["directFKDistMax"];
            double rand = 0.5;
            double fkDeepestDirect = (double)minDist + ((double)maxDist - (double)minDist) * rand;

            if (fkPitchPos.vx > (boundaryX - fkDeepestDirect))
            {
                fkType = "direct";
            }
        }
        else if (fkPitchPos.vx > (boundaryX - aiDefines["crossFKDistX"]))
        {
            fkType = "wide";
        }

        return fkType;
    }

    public v3d getKickerPos(v3d vKickPos, int goalDirection, cPlayer iAttrSelector, float maxRunLength)
    {
        // Run length is random between half and all of maxRunLength, and the run angle random
        // within a small range in radians.
        float fkRunLength = soccerEngine.rand.minMax(0.5f * maxRunLength, maxRunLength);
        float fkRunAngle = soccerEngine.rand.minMax(0.08726647f, 0.17453294f);

        int convertedGoalDirection = cGameutil.convertGoalDir(goalDirection, 1, 0);
        v3d vGoal = soccerEngine.places.goal[convertedGoalDirection];
        // The unit direction from ball to goal, scaled to the run length and negated, places the
        // kicker behind the ball on the side away from the goal.
        v3d vKickDirHomeGoal = v3d.normalize(v3d.sub(vGoal, vKickPos, true), true);
        v3d.scale(vKickDirHomeGoal, fkRunLength, false);
        v3d vRunDir = v3d.negate(vKickDirHomeGoal, true);
        string foot = iAttrSelector.foot;

        // A player with foot "b" picks r or l at random; a left foot negates the angle so the
        // approach is mirrored.
        if (foot == "b")
        {
            foot = soccerEngine.rand.list(new List<string>() { "r", "l" });
        }

        if (foot == "l")
        {
            fkRunAngle = -fkRunAngle;
        }

        v3d.rotateXY(vRunDir, fkRunAngle, false);
        v3d vKickerPos = v3d.add(vKickPos, vRunDir, true);
        return vKickerPos;
    }


    /// <summary>
    /// In a second leg each aggregate adds this match's score to the other side's first-leg score,
    /// since the sides swapped venues. A level aggregate is settled by awayScore against
    /// leg1AwayScore. Example: leg 1 ends 2-1 and leg 2 ends 1-0, aggregate 2-2, away goals 0
    /// against 1, so home wins with extra awayGoals. Equal away goals, or any level single leg,
    /// give tied with an empty winner.
    /// </summary>
    public Dictionary<string, object> scoresTied(int homeScore, int awayScore, bool isLeg2, int leg1HomeScore, int leg1AwayScore)
    {
        string winner = string.Empty;
        bool tied = false;
        string extra = string.Empty;

        int tieHome = homeScore;
        int tieAway = awayScore;

        if (isLeg2)
        {
            tieHome = homeScore + leg1AwayScore;
            tieAway = awayScore + leg1HomeScore;
        }

        if (tieHome == tieAway)
        {
            if (isLeg2)
            {
                if (awayScore == leg1AwayScore)
                {
                    tied = true;
                }
                else if (awayScore > leg1AwayScore)
                {
                    winner = "away";
                    extra = "awayGoals";
                }
                else if (leg1AwayScore > awayScore)
                {
                    winner = "home";
                    extra = "awayGoals";
                }
            }
            else
            {
                tied = true;
            }
        }
        else
        {
            if (tieHome > tieAway)
            {
                winner = "home";
            }
            else
            {
                winner = "away";
            }
        }

        return new Dictionary<string, object>()
        {
            {"tied",tied},
            {"winner",winner},
            {"extra",extra}
        };
    }

    public bool goodTimeToBlowWhistle()
    {
		// Only state 1 allows the whistle in the non-arena period check of runState.
		return this.engineState == 1;
    }

    /// <summary>
    /// Applies a state's visible and statistical effects. When not live it only records the latest
    /// state start seen; when live only states newer than liveMatchStateTime are handled, and
    /// handling one advances that mark, so older or repeated states do nothing.
    /// </summary>
    public void doLiveUpdates(cState state, cState state2=null)
    {
        float stateTime = state.time;

        cMatchStats stats = this.matchStats;

        if (!isLive && state.time > lookAheadStateTime)
        {
            lookAheadStateTime = stateTime;
        }

        if (isLive && state.time > liveMatchStateTime)
        {
            // Action 5 starts the ball trail particles; processOutOfPlay stops them on a goal.
            if (state.action == 5)
            {
                seController.ball.transform.FindChild("ParticlesBallTrail").GetComponent<ParticleSystem>().Play();
            }

            // The ball effect follows abilityEffect from the latest decoded packed state, not from
            // this snapshot.
            if (abilityEffect > -1)
            {
                pitchEffects.AddBallEffect(abilityEffect);
            }
            else
            {
                pitchEffects.RemoveBallEffect();
            }

            // Drains the whole visual queue into the teams, oldest first.
            while (visualAbilities.Count > 0)
            {
                cVisualAbility visual = visualAbilities[0];
                teams[visual.homeAway].showAbilityVisuals(visual);
                visualAbilities.RemoveAt(0);
            }

            // ---------------- Visual Engine State ---------------
            engineState = state.engineState;
            // The live engineState has just been overwritten with this snapshot's code, and the
            // timing events below repeat the ones runState registers for the same codes.
            string team = state.teamInPlay;
            int playerNum = state.playerOnBall;
            int action = state.action;
            int goalDirection = state.teams["home"].goalDirection;

            switch (engineState)
            {
                case 122:
                    matchStats.registerTimingEvent(Mathf.Floor(time), 1);
                    break;
                case 52:
                case 210:
                    matchStats.registerTimingEvent(Mathf.Floor(time), 3);
                    break;
            }

            #region match logs
            string prevTeamInPlay = state.prevTeamInPlay;
            int prevPlayerNum = state.prevPlayerOnBall;
            int prevAction = state.prevAction;

            Dictionary<string, object> stateInfo = state.engineStateInfo;

            // 210 marks the match finished; 212 raises the halfTime suggestion read through
            // isTacticsChangeSuggested.
            if (engineState == 210)
            {
                finished = 1;
            }
            else if (engineState == 212)
            {
                tacticsChangeSuggested = "halfTime";
                halfTimeTactics = true;
            }
            else if (engineState == 2)
            {
                //goal
                cPlayerID[] scorers;
                // Without a players entry a fixed pair, home players 3 and 4, stands in as scorer
                // and assister.
                if (stateInfo.ContainsKey("players"))
                {
                    scorers = (cPlayerID[])stateInfo["players"];
                }
                else
                {
                    scorers = new cPlayerID[2]
                    {
                        new cPlayerID(3,"home"),
                        new cPlayerID(4,"home")
                    };
                }

                int scorer = scorers[0].playerNum;
                string scoringTeam = scorers[0].team;
                int assister = scorers[1].playerNum;
                string assistTeam = scorers[1].team;
                string directionOfKick = "home";

                // directionOfKick is home unless the ball's x and home goalDirection have opposite
                // signs.
                v3d ballPos = this.ball.posFromMatchState(state);

                if (ballPos.vx * goalDirection < 0)
                {
                    directionOfKick = "away";
                }

                int minTimeSince = 1;
                
                // When directionOfKick differs from the scorer's team: scorer number 1 hands the
                // credit to the assister, with minTimeSince 300 if that side also differs;
                // otherwise the scorer keeps it with minTimeSince 300 when the assister's side
                // also differs or predOn is set, and the assister takes it in the remaining case.
                if (directionOfKick != scoringTeam)
                {
                    if (scorer == 1)
                    {
                        scorer = assister;
                        scoringTeam = assistTeam;
                        assister = 0;
                        assistTeam = string.Empty;

                        if (scoringTeam != directionOfKick)
                        {
                            minTimeSince = 300;
                        }
                    }
                    else if (assistTeam != directionOfKick || predOn)
                    {
                        minTimeSince = 300;
                    }
                    else
                    {
                        scorer = assister;
                        scoringTeam = assistTeam;
                        assister = 0;
                        assistTeam = string.Empty;
                    }
                }

                matchStats.registerGoal(directionOfKick, scoringTeam, scorer, minTimeSince, Mathf.Floor(time), assistTeam, assister, prevAction);

                seController.doGoalActions();
            }
            else
            {
                string eventName = string.Empty;
                var eventPlayerId = prevPlayerNum;
                string eventTeam = prevTeamInPlay;

                // prevAction 1 credits the previous holder: cpass when the same team still has the
                // ball, pass when it changed, and in state 1 the new holder also gets inter.
                if (prevAction == 1)
                {
                    if (prevTeamInPlay == team)
                    {
                        //chip pass
                        eventName = "cpass";
                    }
                    else
                    {
                        //normal pass
                        eventName = "pass";
                        if (engineState == 1)
                        {
                            matchStats.registerEvent(team, playerNum, "inter");
                        }
                    }
                }
                else if (prevAction == 5)
                {
                    // prevAction 5 counts only when countAsShot is true in this state's info;
                    // shotOnTarget must then be present and picks shotot or shot.
                    Dictionary<string, object> state_engineStateInfo = state.engineStateInfo;
                    if (state_engineStateInfo != null && state_engineStateInfo.ContainsKey("countAsShot") && (bool)state_engineStateInfo["countAsShot"])
                    {
                        if ((bool)state_engineStateInfo["shotOnTarget"])
                        {
                            eventName = "shotot";
                        }
                        else
                        {
                            eventName = "shot";
                        }
                    }
                }

                if (eventName != string.Empty)
                {
                    matchStats.registerEvent(eventTeam, eventPlayerId, eventName);
                }

                string actionEvent = string.Empty;
                // Current actions 4, 3 and 9 credit the current holder with inter, wtackle and
                // tackle.
                switch (action)
                {
                    case 4:
                        actionEvent = "inter";
                        break;

                    case 3:
                        actionEvent = "wtackle";
                        break;

                    case 9:
                        actionEvent = "tackle";
                        break;
                }

                if (actionEvent != string.Empty)
                {
                    matchStats.registerEvent(team, playerNum, actionEvent);
                }
            }
            
			#endregion

			//----possession time----
			switch (engineState) 
			{
			    case 52:
			    case 210:
				    break;
			    default:
				    // Possession accrues for states below 101; the state's duration counts double
				    // when the ball's start x and the team's goalDirection share a sign, so 1.5 s
				    // becomes 3 s.
				    if (engineState < 101 && engineState != 160) 
				    {
					    float possessionTime = state.nextStateTime - state.time;
					    if (ball.startPosition.vx * teams[team].goalDirection > 0) 
					    {
						    possessionTime *= 2f;	
					    }
					    matchStats.updatePossession(team, possessionTime);
				    }
				    break;
			}

			//----updating stats----
			for (int j = 1; j < 18; j++) 
			{
				// Shirt numbers 1 to 17 of both teams report form at this state's time; numbers
				// absent from players are skipped.
				if (teams ["home"].players.ContainsKey (j)) 
				{
					cPlayer p = teams ["home"].players [j];
                    stats.updatePerf("home", j, p.getForm(stateTime));
				}
				if (teams ["away"].players.ContainsKey (j)) 
				{
					cPlayer p = teams ["away"].players [j];
                    stats.updatePerf("away", j, p.getForm(stateTime));
				}
			}

            // Advancing the mark last is what keeps each live state from being handled twice.
            liveMatchStateTime = stateTime;
        }
    }

    public void enableCommentary(bool trueFalse)
    {
        commentaryEnabled = trueFalse;
    }

    public void clearPendingTactics(string homeAway)
    {
        teams[homeAway].squad.clearPendingChanges();
    }

    public string isTacticsChangeSuggested()
    {
        return tacticsChangeSuggested;
    }

    public void clearSuggestedTacticsChange()
    {
        tacticsChangeSuggested = string.Empty;
    }

    /// <summary>
    /// Per-frame entry point: generates states up to the requested time, records it as
    /// liveMatchTime when live and loads the state covering it. The returned time can differ from
    /// the argument when queued states move it.
    /// </summary>
    public float update(float time, bool live, float dt)
    {
        isLive = live;
        time = this.generateStatesToTime(time, dt);

        if (isLive)
        {
            liveMatchTime = time;
        }

        if (!stateLoadedForTime(time))
        {
            this.loadStateFromHistory(time);
        }

        return time;
    }

    public void playCard(int team, int cardID, int cardCost, v3d pitchPos = null)
    {
    }

    public void playAbility(AbilityState ability, ConfigPowerCardData abilityData)
    {
        // teamIndex 0 selects home, 1 away.
        string[] teams = { "home", "away" };

        this.teams[teams[ability.teamIndex]].playAbility(ability, abilityData);
    }

    public void adjustRunSpeeds(float timeTaken)
    {
        teams["home"].adjustRunSpeeds(timeTaken);
        teams["away"].adjustRunSpeeds(timeTaken);
    }

    /// <summary>
    /// The slower of the two teams sets the standstill time.
    /// </summary>
    public float formationsToStandstill(List<int> playersToIgnore = null, float randDist = 0)
    {
        cTeam team = teams[teamInPlay];
        cTeam opposition = teams[soccerEngine.otherTeam(team.homeAway)];

        float standStillTime = team.standstill(playersToIgnore, randDist);
        standStillTime = Mathf.Max(opposition.standstill(playersToIgnore, randDist), standStillTime);

        return standStillTime;
    }

    /// <summary>
    /// The live info is carried into the next state and replaced by an empty dictionary; unless
    /// arena rules below change it, the next state is 211.
    /// </summary>
    public void triggerPeriodEndState()
    {
        int nextEngineState=211;
        Dictionary<string, object> enggineStateInfo = null;
        float minDuration=3.0f;

        var homeScore = this.matchStats.teams["home"].score;
        var awayScore = this.matchStats.teams["away"].score;
        enggineStateInfo = this.engineStateInfo;
        this.engineStateInfo = new Dictionary<string, object>();

        if (isArena)
        {
            // Arena first period: unequal scores end the match with 210 now and next, announced as
            // m-3gw when either side has 5 goals and m-ft otherwise; level scores announce m-et,
            // add 60 s to the clock and jump to period 1, leaving next state 211. In period 1 the
            // match ends with 210.
            if (currentPeriod == 0)
            {
                if (homeScore != awayScore)
                {
                    if (soccerEngine.matchStats.teams["home"].score == 5 || soccerEngine.matchStats.teams["away"].score == 5)
                    {
                        seController.doOtherActions("m-3gw", string.Empty);
                    }
                    else
                    {
                        seController.doOtherActions("m-ft", string.Empty);
                    }

                    engineState = 210;
                    nextEngineState = 210;
                }
                else
                {
                    seController.doOtherActions("m-et", string.Empty);

                    clock += 60;
                    currentPeriod = 1;
                }
            }
            else if (currentPeriod == 1)
            {
                engineState = 210;
                nextEngineState = 210;
            }
        }

        markCurrentPeriodAsEnded(time);
        // The 3 s default is replaced by the time both formations need to stand still, with
        // randDist 10.
        minDuration = formationsToStandstill(null, 10);

        this.nextEngineState = nextEngineState;
        this.nextEngineStateInfo = enggineStateInfo;
        this.nextStateTime = time + minDuration;
        this.nextTeamInPlay = teamInPlay;
        this.nextPlayerOnBall = playerOnBall;
    }

    public bool subAllowed(int engineState)
    {
		// Substitutions are allowed only in these listed states, which include the starting state
		// 101.
		return (engineState == 101 
				|| engineState == 102 
				|| engineState == 107
				|| engineState == 103
				|| engineState == 108
				|| engineState == 104
				|| engineState == 205
				|| engineState == 106);
    }

    public void setHighlightMode(int mode)
    {
        highlightMode = mode;
    }

    public void toWorld(float time)
    {
    }

    public bool endOfHalf()
    {
        // States runState sends to processEndOfHalf.
        return (engineState == 52 ||
            engineState == 210 ||
            engineState == 211 ||
            engineState == 212);
    }

    public bool ballOutOfPlay()
    {
        // States runState sends to processOutOfPlay: 100, the goal state 2 and its follow-up 224.
        return (engineState == 100 ||
            engineState == 2 ||
            engineState == 224);
    }

    public bool ballHittingPost()
    {
        // State 3 goes to processHittingPost.
        return (engineState == 3);
    }

    public string whoseGoal(int boundary)
    {
        // Boundary 1 belongs to the team with positive goalDirection, boundary 0 to the one with
        // negative; any other value gives null.
        if (boundary == 1)
        {
            if (teams["home"].goalDirection > 0)
            {
                return "home";
            }
            return "away";
        }

        if (boundary == 0)
        {
            if (teams["home"].goalDirection < 0)
            {
                return "home";
            }
            return "away";
        }

        return null;
    }

    public cPlayResult processEndOfHalf()
    {
        cPlayResult result = new cPlayResult();
        float t = 0, corr = 0;

        // 52 leads to 210 after 0.1 s.
        if (engineState == 52)
        {
            t = 0.1f;
            result.t = t;
            result.engineState = 210;
            result.engineStateInfo = new Dictionary<string, object>()
            {
                {"type",string.Empty}
            };
            result.teamInPlay = teamInPlay;
            result.action = 0;
            result.playerOnBall = playerOnBall;
        }
        else if (engineState == 211)
        {
            // 211 lasts at least 30 s, or longer if either team's return to the tunnel takes more;
            // the period ends when 212 begins, with the new period as phase. Returns of 12 and 35
            // s give t 35, so 212 starts 35.1 s later.
            t = 30;
            corr = teams[teamInPlay].returnPlayersToTunnel(1f);
            t = Mathf.Max(corr, t);
            corr = teams[soccerEngine.otherTeam(teamInPlay)].returnPlayersToTunnel(1f);
            t = Mathf.Max(corr, t);
            endCurrentPeriod(this.time + t + 0.1f);
            result.t = t + 0.1f;
            result.engineState = 212;
            result.engineStateInfo = new Dictionary<string, object>()
            {
                {"type","kickOffPrepare"},
                {"phase",this.currentPeriod}
            };
            result.teamInPlay = teamInPlay;
            result.action = 0;
            result.playerOnBall = playerOnBall;
        }
        else if (engineState == 212)
        {
            // 212 waits at least 3 s for the same return, then state 101 follows with the team
            // opposite kickoffTeam in play and halfStart raised again.
            corr = 3.0f;
            corr = Mathf.Max(teams[teamInPlay].returnPlayersToTunnel(1f), corr);
            corr = Mathf.Max(teams[soccerEngine.otherTeam(teamInPlay)].returnPlayersToTunnel(1f), corr);

            halfStart = true;

            result.t = corr + 0.1f;
            result.engineState = 101;
            result.engineStateInfo = new Dictionary<string, object>()
            {
                {"type","kickOffPrepare"},
                {"phase",this.currentPeriod},
                {"subFudge",true},
                {"subFudgeCount",0}
            };
            result.teamInPlay = soccerEngine.otherTeam(kickoffTeam);
            result.action = 0;
            result.playerOnBall = playerOnBall;
        }
        else if (engineState == 210)
        {
            // 210 repeats itself after at least 1 s.
            corr = 1;
            corr = Mathf.Max(teams[teamInPlay].returnPlayersToTunnel(1f), corr);
            corr = Mathf.Max(teams[soccerEngine.otherTeam(teamInPlay)].returnPlayersToTunnel(1f), corr);
            result.t = corr + 0.1f;
            result.engineState = 210;
            result.engineStateInfo = new Dictionary<string, object>()
            {
                {"type",string.Empty}
            };
            result.teamInPlay = teamInPlay;
            result.action = 0;
            result.playerOnBall = playerOnBall;
        }

        return result;
    }

    public bool checkMatchIsOver()
    {
        // Arena only: in period 1, or when the team in play has 5 goals, the period end is
        // triggered and true returned; processOutOfPlay then returns null, so the next* fields set
        // by triggerPeriodEndState stand.
        if (isArena)
        {
            if (currentPeriod == 1 || soccerEngine.matchStats.teams[teamInPlay].score == 5)
            {
                triggerPeriodEndState();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Handles goal state 2, its follow-up 224 and dead balls in state 100, reading the live
    /// engineStateInfo and returning the next state.
    /// </summary>
    public cPlayResult processOutOfPlay()
    {
        string newTeamInPlay = null;
        cPlayResult result = new cPlayResult();
        int resultState = 0;
        string unteam = soccerEngine.otherTeam(teamInPlay);
        cMatchSetup setup = soccerEngine.matchSetup;
        cMatchSetup.cTimings timings = setup.timings;
        Dictionary<string, object> resultInfo = new Dictionary<string, object>()
        {
            {"type", string.Empty}
        };
        int resultPlayer = 1;
        float t0 = 0.1f;
        var slower = new float[1];
        var dimensions = setup.dimensions;
        Dictionary<string, object> state = this.engineStateInfo;

        if (engineState == 2)
        {
            this.ball.player = null;

            v3d pPos = null;
            v3d pVel = null;
            p3d p = null;

            seController.ball.transform.FindChild("ParticlesBallTrail").GetComponent<ParticleSystem>().Stop();

            int iScorer = 1;
            cPlayerID[] scorers = null;
            if (state.ContainsKey("players"))
            {
                scorers = (cPlayerID[])state["players"];
                iScorer = scorers[0].playerNum;
            }
            string scoringTeam = string.Empty;
            // The scoring side comes from the sign of the ball's x against home goalDirection, not
            // from the players entry.
            if (ball.getPosition(0).vx * teams["home"].goalDirection > 0)
            {
                scoringTeam = "home";
            }
            else
            {
                scoringTeam = "away";
            }

            string otherTeam = soccerEngine.otherTeam(scoringTeam);

            //celebrations
            foreach (cPlayer j in teams[scoringTeam].players.Values)
            {
                if (j != null)
                    soccerEngine.match.seController.MakePlayerCelebrate(j);
            }

            // A dead-ball goal replays the recorded trajectory from pPos and pVel.
            if (state.ContainsKey("type") && (string)state["type"] == "deadBall")
            {
                pPos = v3d.clone((v3d)state["pPos"]);
                pVel = v3d.clone((v3d)state["pVel"]);
                p = new p3d(pPos, pVel);
                ball.kick(p, true, false);
            }

            if (state.ContainsKey("players"))
            {
                resultInfo["players"] = state["players"];
            }

            //return players to their kick off positions
            teams[scoringTeam].returnPlayersToKickOffPositions(1, otherTeam, null);
            teams[otherTeam].returnPlayersToKickOffPositions(1, otherTeam, null);

            // Next is 224 after 3.1 s, with the scoring side in play and the scorer's number on
            // the ball.
            resultState = 224;

            result.t = 3.1f;
            result.engineState = resultState;
            result.engineStateInfo = resultInfo;
            result.teamInPlay = scoringTeam;
            result.action = 0;
            result.playerOnBall = iScorer;

            if (scorers != null)
            {
                cTeam teamBookings = teams[scorers[0].team];
                if (teamBookings.players.ContainsKey(scorers[0].playerNum))
                {
                    cPlayer scorer = teams[scorers[0].team].players[scorers[0].playerNum];

                    // Form addons: a scorer on the scoring side gets 1 and the other side's
                    // teamPos 1 player 3; a scorer from the other side gets 3; an assister on the
                    // scoring side gets 1.
                    if (scoringTeam == scorers[0].team)
                    {
                        scorer.updateFormAddons(1);
                        cPlayer keeper = teams[otherTeam].teamPos[1];
                        keeper.updateFormAddons(3);
                    }
                    else
                    {
                        scorer.updateFormAddons(3);
                    }
                }

                if (scoringTeam == scorers[1].team && teams[scoringTeam].players.ContainsKey(scorers[1].playerNum))
                {
                    cPlayer assister = teams[scoringTeam].players[scorers[1].playerNum];
                    assister.updateFormAddons(1);
                }
            }
        }
        else if (engineState == 224)
        {
            // The match end is checked first; null keeps the next* fields written by
            // triggerPeriodEndState.
            if (checkMatchIsOver())
                return null;

            cTeam team = this.teams[soccerEngine.otherTeam(teamInPlay)];
            float standStillTime = 0f;

            //position ball at kick off spot
            v3d position = new v3d(0f, 0f, 0f);

            // The side not in play restarts: its outfielder whose own-half formation spot is
            // nearest the centre (0,0,0) gets the ball and jogs there.
            v2d[] ownHalf = team.formationToOwnHalf(team.formationMetres);
            float nearestDist = 1000f;
            cPlayer nearestOutfielder = null;
            List<int> outfielders = team.eachPlayer(null, false, 1, -1, false, 0);
            for (int i = 0; i < outfielders.Count; i++)
            {
                cPlayer player = team.players[outfielders[i]];
                int playerPos = player.teamPos;
                v3d formationPos = new v3d(ownHalf[playerPos].x, ownHalf[playerPos].y, 0f);
                float dist = v3d.dist(formationPos, position);
                if (dist < nearestDist)
                {
                    nearestDist = dist;
                    nearestOutfielder = player;
                }
            }

            //give him the ball
            ball.player = nearestOutfielder;
            ball.playerZPos0 = 0.0f;
            ball.playerZPos1 = 1.2f;
            nearestOutfielder.move(position, 1, soccerEngine.movement.jogSpeed, 0f, 0f, 1f);

            // The run is stopped and its stop time starts the standstill time, which both teams'
            // returns can only raise before it goes to adjustRunSpeeds.
            cRun.stopAtEnd(nearestOutfielder.run, 9f);
            standStillTime = nearestOutfielder.run.stop;

            //return other players
            teams[teamInPlay].returnPlayersToKickOffPositions(-3, unteam, slower);
            standStillTime = Mathf.Max(slower[0], standStillTime);

            teams[unteam].returnPlayersToKickOffPositions(-3, unteam, slower);
            standStillTime = Mathf.Max(slower[0], standStillTime);

            adjustRunSpeeds(standStillTime);

            // Next is state 101 after 0.1 s with phase r, the other side in play and player 1 on
            // the ball.
            result.t = 0.1f;
            result.engineState = 101;
            result.engineStateInfo = new Dictionary<string, object>()
            {
                {"type" , "kickOffPrepare"},
                {"phase" , "r"}
            };
            result.teamInPlay = unteam;
            result.action = 0;
            result.playerOnBall = 1;
        }
        else if (engineState == 100)
        {
            this.ball.player = null;
            // Defaults are state 1, no team, player 1 and 0.1 s; they stand when the info is not a
            // deadBall or the boundary kind is neither 0 nor 1.
            resultState = 1;

            if ((string)state["type"] == "deadBall")
            {
                int[] boundaryInfo = (int[])state["boundaryInfo"];
                // Boundary kind 0: if teamInPlay does not own that goal, state 104 for the other
                // side, otherwise 103. Each return time is a timing's base plus a random share of
                // its spread: base 2, spread 1 and Float() 0.5 give 2.5 s.
                if (boundaryInfo[0] == 0)
                {
                    string goalTeam = whoseGoal(boundaryInfo[1]);
                    if (teamInPlay != goalTeam)
                    { //corner kick
                        resultState = 104;
                        var rand = soccerEngine.rand.Float() * timings.cornerReturn[1];
                        t0 = timings.cornerReturn[0] + rand;
                        newTeamInPlay = unteam;
                        resultInfo = state;
                        cTeam oppositionTeam = teams[newTeamInPlay];
                        cTeam team = oppositionTeam.getOtherTeam();
                        unteam = team.homeAway;

                        // Both formations move toward the penalty spot indexed opposite the taking
                        // side's dirIndex, and the taker is chosen from pPos.
                        v3d pos = soccerEngine.places.penaltySpot[1 - oppositionTeam.dirIndex];

                        oppositionTeam.getCornerTaker((v3d)state["pPos"]);

                        cFormationOptions options = new cFormationOptions();

                        options.speed = 4f;
                        oppositionTeam.formationToBallPos(pos, newTeamInPlay, options);
                        team.formationToBallPos(pos, newTeamInPlay, options);
                    }
                    else
                    { //goal kick
                        resultState = 103;
						var rand = soccerEngine.rand.Float() * timings.goalKickReturn [1];
						t0 = timings.goalKickReturn [0] + rand;
						newTeamInPlay = unteam;
						resultPlayer = 1;
						v3d pos = new v3d(0f, 0f, 0f);

						cFormationOptions options = new cFormationOptions();
						options.speed = 4f;
						options.destOffside = true;

						// t0 grows to the longer of the two formation moves, with destOffside set.
						t0 = Mathf.Max(t0, teams [teamInPlay].formationToBallPos(pos, newTeamInPlay, options));
						t0 = Mathf.Max(t0, teams [unteam].formationToBallPos(pos, newTeamInPlay, options));
						adjustRunSpeeds(t0);
					}

                    //skip forward toward the full time state if the ball was too high
                    bool skipToFullTime = false;
                    if (Mathf.Abs(((v3d)state["pPos"]).vy) > dimensions.goal.vy / 2)
                    {
                        skipToFullTime = true;
                    }

                    ball.kick(new p3d((v3d)state["pPos"], (v3d)state["pVel"]), skipToFullTime, true);

                    resultInfo = state;
                    // resultInfo is the live info dictionary itself, so cornerIdx is added to that
                    // object.
                    resultInfo.Add("cornerIdx", soccerEngine.rand.Int(2));
                }
                else if (boundaryInfo[0] == 1)
                { //throw in
                    // Boundary kind 1 gives 107 for the other side, taken by the first player
                    // getClosestPlayers returns; formations pull fully to pPos and t0 becomes the
                    // longest move.
                    resultState = 107;
                    var rand = soccerEngine.rand.Float() * timings.throwInReturn[1];
					t0 = timings.throwInReturn [0] + rand;
					newTeamInPlay = unteam;
					var pos = (v3d)state["pPos"];
					var close = teams [newTeamInPlay].getClosestPlayers (pos, new List<int> () { 1 }, null, null);
					resultPlayer = close [0];

					cFormationOptions options = new cFormationOptions();

					options.speed = 4f;
					options.pullScale = 1f;

					t0 = Mathf.Max (t0, teams [teamInPlay].formationToBallPos (pos, newTeamInPlay, options));
					t0 = Mathf.Max (t0, teams [unteam].formationToBallPos (pos, newTeamInPlay, options));
					adjustRunSpeeds (t0);
					resultInfo = state;
					ball.kick (new p3d ((v3d)state ["pPos"], (v3d)state ["pVel"]), false, true);
                }
            }

            result.t = t0;
            result.engineState = resultState;
            result.engineStateInfo = resultInfo;
            result.teamInPlay = newTeamInPlay;
            result.action = 0;
            result.playerOnBall = resultPlayer;
        }

        return result;
    }

    /// <summary>
    /// Rebuilds the ball's trajectory from its current position and velocity, then the home teamPos
    /// 1 player's interceptFreeBallNew works out who reaches it, with a 2/30 s step; that result is
    /// the next state, and both formations head for the meeting point within result.t.
    /// </summary>
    public cPlayResult processFreeBall()
    {
        cPlayResult result = null;
        ball.player = null;

        v3d startPos = ball.getPosition(0);
        v3d startVel = ball.getVelocity(0f);
        ball.kick(new p3d(startPos, startVel), false, false);

        result = teams["home"].teamPos[1].interceptFreeBallNew(ball.movement, 0.0666666f, string.Empty, true, null, false);
        v3d playerMeetPos = ball.getPosition(result.t);

        cFormationOptions options = new cFormationOptions();
        options.maxTime = result.t;

        teams["home"].formationToBallPos(playerMeetPos, result.teamInPlay, options);
        teams["away"].formationToBallPos(playerMeetPos, result.teamInPlay, options);

        return result;
    }

	/// <summary>
	/// The holder runs to where the ball will be after remainingTime, and the next state is 1 with
	/// action 6 once that time has passed.
	/// </summary>
	public cPlayResult processReceiveBall()
	{
		ball.player = null;
		v3d startPos = ball.getPosition(0);
        v3d startVel = ball.getVelocity(0f);
		ball.kick(new p3d(startPos,startVel), false, false);
     
        v3d meetPos = ball.getPosition(remainingTime);
        cPlayer playerOnBallPlayer= teams[teamInPlay].players[playerOnBall];
		playerOnBallPlayer.move(meetPos, 2, 9f, remainingTime, 0f, 1f);

		cFormationOptions options = new cFormationOptions();
		options.maxTime = remainingTime;
		teams["home"].formationToBallPos(meetPos, teamInPlay, options);
		teams["away"].formationToBallPos(meetPos, teamInPlay, options);

		cPlayResult receiveball = new cPlayResult();
		receiveball.t=remainingTime;
		receiveball.engineState = 1;
        receiveball.engineStateInfo = null;
        receiveball.teamInPlay = teamInPlay;
		receiveball.action = 6;
		receiveball.playerOnBall=playerOnBall;
        return receiveball;
	}

    /// <summary>
    /// The tackler loses independence and 1.8 times its velocity is added to the ball's: ball (2,0)
    /// and tackler (5,0) give (11,0). Interception then works as in processFreeBall.
    /// </summary>
    public cPlayResult processSlidingTackle()
    {
        cPlayResult result = null;

        v3d startPos = ball.getPosition(0);
        v3d startVel = ball.getVelocity(0f);

        cPlayer playerOnBallPlayer = teams[teamInPlay].players[playerOnBall];
        playerOnBallPlayer.independent = false;

        v3d newVelocity = playerOnBallPlayer.getVelocity(0);
        newVelocity = v3d.scale(newVelocity, 1.8f, false);
        startVel = v3d.add(startVel, newVelocity, false);

        ball.kick(new p3d(startPos, startVel), false, false);

        result = teams["home"].teamPos[1].interceptFreeBallNew(ball.movement, 0.0666666f, string.Empty, true, null, false);

        v3d playerMeetPos = ball.getPosition(result.t);

        cFormationOptions options = new cFormationOptions();
        options.maxTime = result.t;

        teams["home"].formationToBallPos(playerMeetPos, result.teamInPlay, options);
        teams["away"].formationToBallPos(playerMeetPos, result.teamInPlay, options);

        return result;
    }

    /// <summary>
    /// Reflects the velocity component across the wall only when it points outward, the same sign
    /// as the position, so a ball already heading back is not flipped twice: position vy 20 with
    /// velocity vy 3 gives -3. The vector is changed in place, so the v3d in engineStateInfo
    /// changes too. In shootout mode no interception runs and null is returned.
    /// </summary>
    public cPlayResult processArenaWall(bool shootout = false)
    {
        cPlayResult result = null;
        var engineStateInfo = this.engineStateInfo;

        ball.player = null;

        int[] boundaryInfo = (int[])engineStateInfo["boundaryInfo"];

        v3d rebouncingVelocity = (v3d)engineStateInfo["pVel"];
        v3d ballBoundaryPos = (v3d)engineStateInfo["pPos"];

        if (boundaryInfo[0] == 1)
        {
            if (ballBoundaryPos.vy * rebouncingVelocity.vy > 0)
                rebouncingVelocity.vy *= -1;
        }
        else if (boundaryInfo[0] == 0)
        {
            if (ballBoundaryPos.vx * rebouncingVelocity.vx > 0)
                rebouncingVelocity.vx *= -1;
        }

        ball.kick(new p3d(ballBoundaryPos, rebouncingVelocity), false, false);

        if (!shootout)
        {
            result = teams["home"].teamPos[1].interceptFreeBallNew(ball.movement, 0.0666666f, string.Empty, true, null, false);
            v3d playerMeetPos = ball.getPosition(result.t);

            cFormationOptions options = new cFormationOptions();
            options.maxTime = result.t;

            teams["home"].formationToBallPos(playerMeetPos, result.teamInPlay, options);
            teams["away"].formationToBallPos(playerMeetPos, result.teamInPlay, options);
        }

        return result;
    }

    /// <summary>
    /// The previous team's teamPos 1 player builds the rebound from the stored velocity with
    /// calcFreeBall and intercepts it with a 1/30 s step; formations head for the ball's position
    /// before the rebound, with default options.
    /// </summary>
    public cPlayResult processHittingPost()
    {
        var engineStateInfo = this.engineStateInfo;
        v3d rebouncingVelocity = (v3d)engineStateInfo["pVel"];
        cTeam team = teams[prevTeamInPlay];
        cPlayer player = team.teamPos[1];
        v3d initPos = ball.getPosition(0f);

        p3d freeBallMovement = player.calcFreeBall(rebouncingVelocity);
        ball.kick(freeBallMovement, false, false);
        cPlayResult result = player.interceptFreeBallNew(freeBallMovement, 0.0333333f, string.Empty, true, null, false);

        teams["home"].formationToBallPos(initPos, teamInPlay, null);
        teams["away"].formationToBallPos(initPos, teamInPlay, null);

        return result;
    }

    public void setController(SeController c)
    {
        seController = c;
    }
    #region multiplayer



    /// <summary>
    /// Queues a packed state whose first four bytes are its start and end times as two-byte
    /// hundredths. If the previous queued state ends after the new one starts, its end bytes are
    /// rewritten: 12.34 becomes 1234, bytes 4 and 210. With nothing queued, the last history
    /// state's nextStateTime is cut instead.
    /// </summary>
    public void updateSlave(byte[] state)
    {
        if (!firstStateReceived)
        {
            firstStateReceived = true;
        }
		
        int sidx = this.slaveStates.Count - 1;
        float stateTime = this.unsquishFloat(state, 0);
        if (sidx >= 0)
        {
            float laststateStop = this.unsquishFloat(slaveStates[sidx], 2);
            if (laststateStop > stateTime)
            {
                int stateStop = (int)(stateTime * 100);
                slaveStates[sidx][2] = (byte)(stateStop / 256);
                slaveStates[sidx][3] = (byte)(stateStop & 0xff);
            }
        }
        else if (historyLength > 0)
        {
            if (stateHistory[historyLength - 1].nextStateTime > stateTime)
            {
                stateHistory[historyLength - 1].nextStateTime = stateTime;
                if (time > stateTime) print("time>stateTime");
            }

        }
        else
        {
            print("History Length=0: State interrupted");
        }

        slaveStates.Add(state);
    }

    /// <summary>
    /// No-op; diagnostic calls produce no output.
    /// </summary>
    public void print(object str)
    {

    }

    /// <summary>
    /// Big-endian unsigned 16 bits, 0 to 65535, advancing the cursor by 2.
    /// </summary>
    public int unsquish()
    {
        int a = (int)squishArray[squishIdx++] * 256;
        a += squishArray[squishIdx++];
        return a;
    }

    public int unsquishByte()
    {
        int a = (int)squishArray[squishIdx++];
        return a;
    }

    public string unsquishHomeAway()
    {
        // 0 means home, any other byte away.
        int s = (int)squishArray[squishIdx++];
        if (s == 0) return "home";
        return "away";
    }

    /// <summary>
    /// Hundredths, so 0 to 655.35.
    /// </summary>
    public float unsquishFloat()
    {
        int a = unsquish();
        return a * 0.01f;
    }

    /// <summary>
    /// Reads at a given offset without moving the cursor, so queued buffers can be inspected
    /// without decoding.
    /// </summary>
    public float unsquishFloat(byte[] arr, int idx)
    {
        int s = (int)arr[idx] * 256 + (int)arr[idx + 1];
        return s * 0.01f;
    }

    /// <summary>
    /// One byte in half units offset by 64: -64 to 63.5, and 130 gives 1.
    /// </summary>
    public float unsquishCoord()
    {
        int a = unsquishByte();
        return a * 0.5f - 64;
    }

    /// <summary>
    /// Two bytes in hundredths offset by 100: -100 to 555.35.
    /// </summary>
    public float oldUnsquishCoord()
    {
        int a = unsquish();
        return a * 0.01f - 100;
    }

    public void unsquishSection(cRunSection section)
    {
        // Same order as new sections in unsquishPlayer: time, then position, velocity and
        // acceleration.
        section.t = unsquishFloat();
        section.pos = unsquishV2d();
        section.vel = unsquishV2d();
        section.acc = unsquishV2d();
    }

    /// <summary>
    /// Three bytes: the first packs two 4-bit fractions in sixteenths (high nibble for x, low for
    /// y), the next two the whole parts, both offset by 128. Bytes 72, 130, 100 give (2.25, -27.5);
    /// z is 0.
    /// </summary>
    public v3d unsquishV2d()
    {
        int a = unsquishByte();
        float b = unsquishByte() + ((a / 16) / 16f);
        float c = unsquishByte() + (((a & 15)) / 16f);

        var v = new v3d(b - 128, c - 128, 0);
        return v;
    }

    public v3d unsquishV3d()
    {
        v3d a = unsquishV2d();
        // The 2D part keeps its fine resolution while z uses the coarser half-unit byte.
        a.vz = unsquishCoord();
        return a;
    }

    /// <summary>
    /// Puts the cached player for teamPos on the pitch under both its number and its position, then
    /// reads the ability count, a recharge float and percentage byte per ability, the run's section
    /// count, stop time and sections. Existing section objects are refilled and only missing ones
    /// appended, so run.sections can hold more than numSections.
    /// </summary>
    public void unsquishPlayer(cTeam team, int teamPos)
    {
        cPlayer player = team.playerCache[teamPos];
        player.onPitch = true;
        team.players[player.playerNum] = player;
        team.teamPos[teamPos] = player;
        player.teamPos = teamPos;
        player.playerMoved = false;

        int l = unsquishByte();
        player.abilitiesRecharge = new float[l];
        player.abilitiesPercentage = new int[l];

        for (int j = 0; j < l; j++)
        {
            player.abilitiesRecharge[j] = unsquishFloat();
            player.abilitiesPercentage[j] = unsquishByte();
        }

        cRun run = player.run;
        run.numSections = unsquishByte();
        run.stop = unsquishFloat();

        for (int s = 0; s < run.numSections; s++)
        {
            if (run.sections.Count <= s)
            {
                float t = unsquishFloat();
                v3d pos = unsquishV2d();
                v3d vel = unsquishV2d();
                v3d acc = unsquishV2d();
                run.sections.Add(new cRunSection(t, pos, vel, acc));
            }
            else
            {
                unsquishSection(run.sections[s]);
            }
        }

        player.startPosition = player.getPosition(0);
        player.startVelocity = player.getVelocity(0);
    }

    /// <summary>
    /// Decodes one packed state into match using this instance's cursor, in order: times, clock,
    /// flags, engine codes, player numbers, actions, five players per team, ball holder, ball
    /// trajectory, ability effect and visuals.
    /// </summary>
    public void unsquishState(cMatch match, byte[] arr)
    {
        squishArray = arr;
        squishIdx = 0;
        cTeam team1 = match.teams["home"];
        cTeam team2 = match.teams["away"];

        match.time = unsquishFloat();

        match.nextStateTime = unsquishFloat();
        match.prevStateTime = unsquishFloat();
        match.clock = unsquishFloat();

        // Flag bits: 0x01 period (so only 0 or 1), 0x02, 0x04 and 0x08 away for the current, next
        // and previous team in play, 0x10 resetTimers.
        int flags = unsquishByte();
        match.currentPeriod = ((flags & 0x01) == 0 ? 0 : 1);

        match.teamInPlay = ((flags & 0x02) == 0 ? "home" : "away");
        match.nextTeamInPlay = ((flags & 0x04) == 0 ? "home" : "away");
        match.prevTeamInPlay = ((flags & 0x08) == 0 ? "home" : "away");

        match.resetTimers = ((flags & 0x10) == 0 ? 0 : 1);

        match.engineState = unsquishByte();
        match.nextEngineState = unsquishByte();
        match.prevEngineState = unsquishByte();

        match.playerOnBall = unsquishByte();
        match.nextPlayerOnBall = unsquishByte();
        match.prevPlayerOnBall = unsquishByte();

        match.action = unsquishByte();
        match.prevAction = unsquishByte();

        // Maps are rebuilt and every cached player marked off the pitch first, so only the ten
        // decoded players count as on the pitch.
        team1.players = new Dictionary<int, cPlayer>();
        team1.teamPos = new Dictionary<int, cPlayer>();
        team2.players = new Dictionary<int, cPlayer>();
        team2.teamPos = new Dictionary<int, cPlayer>();

        foreach (var p in team1.playerCache)
        {
            p.Value.onPitch = false;
        }
        foreach (var p in team2.playerCache)
        {
            p.Value.onPitch = false;
        }

        // Positions 1 to 5 alternate home then away, which must match the packing order.
        for (int i = 0; i < 5; i++)
        {
            unsquishPlayer(team1, i + 1);
            unsquishPlayer(team2, i + 1);
        }

        // -------------- ball ---------------

        cBall ball = match.ball;

        // Holder 0 means a free ball; otherwise a side byte and two z coordinates follow, and a
        // number missing from the cache leaves the holder null.
        int playerNum = unsquishByte();
        if (playerNum != 0)
        {
            string team = unsquishHomeAway();
            cPlayer holder;
            match.teams[team].playerCache.TryGetValue(playerNum, out holder);
            ball.player = holder;
            ball.playerZPos0 = unsquishCoord();
            ball.playerZPos1 = unsquishCoord();
        }
        else
        {
            ball.player = null;
        }

        ball.startPosition = unsquishV3d();
        ball.startVelocity = unsquishV3d();

        ball.movement.numSections = unsquishByte();

        ball.movement.friction = unsquishFloat();
        ball.movement.airFriction = unsquishFloat();
        ball.movement.vInitPosition = ball.startPosition;
        ball.movement.vInitVelocity = ball.startVelocity;
        ball.movement.curveSections = new List<cCurveSection>();

        for (int j = 0; j < ball.movement.numSections; j++)
        {

            cCurveSection cCurveSection = new cCurveSection(unsquishFloat(), unsquishV3d(), unsquishV3d(), unsquishV3d());

            ball.movement.curveSections.Add(cCurveSection);
        }

        match.abilityEffect = unsquishByte() - 1;

        if (abilityEffect > -1)
        {
            print("abilityEffect " + abilityEffect);
        }

        // Visual count, then every remaining byte pair is copied into visByte before parsing, so
        // visuals must be the last section of the buffer.
        int l = unsquish();

        List<byte> visByte = new List<byte>();

        if (l > 0)
        {

            while (squishIdx < squishArray.Length)
            {
                int t = unsquish();
                visByte.Add((byte)(t / 256));
                visByte.Add((byte)(t & 255));
            }

            int idx = 0;

            // Parsing stops after l visuals or at the end of the copied bytes.
            for (int i = 0; i < l && idx < visByte.Count; i++)
            {
                var visual = new cVisualAbility();
                visualAbilities.Add(visual);

                idx = deserialiseVisual(visByte, visual, idx);
            }
        }
    }

    /// <summary>
    /// Record layout: time and duration as two-byte hundredths around an ability id byte, a side
    /// byte (0 home), the player index, then two counted lists of player numbers of which the first
    /// 5 are kept, and three origin bytes. Returns the index just past the record.
    /// </summary>
    public int deserialiseVisual(List<byte> visByte, cVisualAbility visual, int idx)
    {
        int int16 = visByte[idx++];
        int16 = int16 * 256 + visByte[idx++];
        visual.time = int16 / 100f;
        visual.abilityID = visByte[idx++];
        int16 = visByte[idx++];
        int16 = int16 * 256 + visByte[idx++];
        visual.duration = int16 / 100f;

        if (visByte[idx++] == 0)
        {
            visual.homeAway = "home";
        }
        else
        {
            visual.homeAway = "away";
        }

        visual.playerIndex = visByte[idx++];

        int l = visByte[idx++];
        visual.players = new int[5];
        for (int i = 0; i < l; i++)
        {
            int num = visByte[idx++];
            if (i < visual.players.Length)
                visual.players[i] = num;
        }

        l = visByte[idx++];
        visual.otherPlayers = new int[5];
        for (int i = 0; i < l; i++)
        {
            int num = visByte[idx++];
            if (i < visual.otherPlayers.Length)
                visual.otherPlayers[i] = num;
        }

        // Origin bytes map 0 to 255 linearly onto [-2.3, 2.3], [-2.5, 4.0] and [-2.6, 1.8]; 255
        // gives 2.3 for the first.
        visual.originCoords[0] = (visByte[idx++] / 255f) * 4.6f - 2.3f;
        visual.originCoords[1] = (visByte[idx++] / 255f) * 6.5f - 2.5f;
        visual.originCoords[2] = (visByte[idx++] / 255f) * 4.4f - 2.6f;

        return idx;
    }
    #endregion

}
