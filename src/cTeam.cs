/*
 * Runs one side of a simulated football match. It holds the team's player objects keyed by player
 * number (playerCache for everyone, players for those on the pitch) and by team position
 * (teamPos). runState reads the match's engine state and hands control to a handler for open play,
 * kickoffs, keeper restarts, free kicks or penalties. Each handler chooses players, gives them
 * timed runs through their move calls, and writes the next engine state, time, team and ball
 * holder back onto the shared match object. Formation slots are converted from percentages to
 * metres and then compressed or pulled toward the ball to give every off-ball player a target.
 * Power, card and ability methods adjust player attributes and queue visuals on the match.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

///-------------------------------------------------------
/// cTeam
///-------------------------------------------------------
public class cTeam
{
    public const float WALK_SPEED = 4f;
    public bool isBot;
    /// <summary>
    /// Set from the ball holder's pending input in applyInput, which clears it to 0 at the start of
    /// every call. forceActionPlayer, forceActionTargetPlayer and forceActionPos are written at the
    /// same moment, so the four fields always describe one input.
    /// </summary>
    public int forceAction;
    public int forceActionPlayer;
    public int forceActionTargetPlayer;
    public v3d forceActionPos;
    /// <summary>
    /// Raised by removePlayer, and by stateSubOn when a player actually comes on. setFormation
    /// lowers it again after rebuilding the formation arrays.
    /// </summary>
    public bool formationChanged;
    private cSoccerEngine soccerEngine;
    /// <summary>
    /// Side key, compared with the match's teamInPlay to decide whether this team has possession
    /// and used to index the match's team, tactics and statistics dictionaries.
    /// </summary>
    public string homeAway;
    /// <summary>
    /// Sign of the x direction this side plays toward. It is +1 or -1 as used here: it is
    /// multiplied into x coordinates and passed to v3d.pitchPos. changeEnds negates it, and
    /// setGoalDirection keeps dirIndex in step with it.
    /// </summary>
    public int goalDirection;
    /// <summary>
    /// Formation in pitch metres, indexed by team position 1 to 11 with slot 0 unused, as
    /// formationToMetres builds it. formationToPos, formationToOwnHalf and the kickoff code read
    /// it, so setFormation must have run first.
    /// </summary>
    public v2d[] formationMetres;
    /// <summary>
    /// Own-half compressed copy of formationMetres, rebuilt by formationToDefault.
    /// </summary>
    public v2d[] kickOffFormation;
    public cSquad.cInstructions inst;
    private cMovement mov;
    public SeFixtureInfo.SeFixtureInfoTeamData teamInfo;
    public int formationID;
    /// <summary>
    /// Formation in percentages indexed from 0. Team position tp is therefore found at formation[tp
    /// - 1], and formationToMetres shifts the entries up by one slot.
    /// </summary>
    public v2d[] formation;
    /// <summary>
    /// The constructor fixes starters at 5 and substitutes at 6. totalPlayers, their sum of 11, is
    /// the default upper key for eachPlayer and the length of arenaFormation's result.
    /// </summary>
    public int numStarting;
    public int numSubs;
    public int totalPlayers;
    /// <summary>
    /// Lowest x in this team's frame that formationToBallPos allows for an outfield target. That
    /// method resets it to -52 after every pass, so a raised line only holds for one positioning
    /// pass.
    /// </summary>
    public float offsideTrapLine;
    /// <summary>
    /// Ability budget. statePlayAbility subtracts the card cost and floors it at 0, and updatePower
    /// refills it and caps it at 10.
    /// </summary>
    public float power = 7f;
    public float powerScale = 2f / 3f;
    /// <summary>
    /// Match time of the last freshness recalculation. prepareNextState compares it with the clock
    /// so the recalculation runs at most once per second of match time.
    /// </summary>
    public float lastFreshnessUpdate;
    /// <summary>
    /// Every player built from the team info, starters and bench alike, keyed by player number.
    /// players and teamPos are rebuilt from this cache.
    /// </summary>
    public Dictionary<int, cPlayer> playerCache;
    public Dictionary<int, cPlayer> players;
    /// <summary>
    /// The on-pitch players keyed by team position. initState fills it with player numbers as keys;
    /// loadState and prepareNextState rebuild it keyed by each player's team position.
    /// </summary>
    public Dictionary<int, cPlayer> teamPos;
    /// <summary>
    /// -1 means no charge. clearCharge restores this value every time setFormation runs.
    /// </summary>
    public int charge;
    public int dirIndex;
    public cSquad squad;
    /// <summary>
    /// When true, longBallScore reads the ghostBall tables instead of the longBall tables,
    /// multiplies the winning score by 10 and uses the second pair of error-radius constants.
    /// </summary>
    public bool ghostPass;
    /// <summary>
    /// Team-wide ability cards. Each card's data[2] holds its remaining time; updateCards counts it
    /// down and removes the card once it reaches zero or below.
    /// </summary>
    public List<cTeamCard> cardList = new List<cTeamCard>();
    /// <summary>
    /// Attribute scales passed to each player's updateCardAttributes: the first for team position
    /// 1, the second for everyone else. updateCards replaces both with empty dictionaries whenever
    /// a team card expires.
    /// </summary>
    public Dictionary<int, float> gkCardScales;
    public Dictionary<int, float> ofCardScales;

    public int managerLevel = 1;

    /// <summary>
    /// Scoring tables for cGameutil.scoreFromArray are flat lists of key and score pairs with
    /// ascending keys. These two score a ghost pass by distance to the receiver and by the
    /// receiver's forward x offset from the kicker.
    /// </summary>
    public float[] ghostBallDist = new float[] {0, -1, 15, -1, 20, 0, 25, 1, 30, 1, 40, 2, 45, 3};
    public float[] ghostBallForward = new float[] {-50, -1, 10, 0, 30, 1, 50, 2, 55, 3};

    /// <summary>
    /// Long-ball tables, keyed in turn by distance to the receiver, forward x offset, the kicker's
    /// absolute x, and the receiver's y. The attacking style instruction picks one of the four
    /// sideways tables.
    /// </summary>
    public float[] longBallDist = new float[] {0, -1, 15, -1, 20, 0, 25, 1, 30, 1.5f, 40, 1.0f, 45, -1};
    public float[] longBallForward = new float[] {-50, -1, 10, 0, 30, 1, 50, 1, 55, -1};
    public float[] longBallAbsPos = new float[] {-53, 1, -25, 1, -20, 0, 53, 0};
    public float[] longBallSideBothFlanks = new float[] {0, 1, 15, 1, 20, 0, 35, 0, 40, 1, 100, 1};
    public float[] longBallSideMiddle = new float[] {0, 0, 15, 0, 20, 1, 35, 1, 40, 0, 100, 0};
    public float[] longBallSideRightFlank = new float[] {0, 0, 60, 1, 80, 1, 100, 1};
    public float[] longBallSideLeftFlank = new float[] {0, 1, 20, 1, 80, 0, 100, 0};

    /// <summary>
    /// Space-ball tables, keyed by forward x offset to the projected run, the run's length and the
    /// receiver's forward speed, plus the same four sideways tables the long ball uses.
    /// </summary>
    public float[] spaceBallDiff = new float[] {-60, -10, 60, 10};
    public float[] spaceBallDist = new float[] {0, -1, 10, -1, 11, 1, 30, 1, 31, -1, 45, -1};
    public float[] spaceBallVel = new float[] {-20, -10, 0, -1, 10, 1, 20, 1};
    public float[] spaceBallSideBothFlanks = new float[] {0, 1, 15, 1, 20, 0, 35, 0, 40, 1, 100, 1};
    public float[] spaceBallSideMiddle = new float[] {0, 0, 15, 0, 20, 1, 35, 1, 40, 0, 100, 0};
    public float[] spaceBallSideRightFlank = new float[] {0, 0, 60, 1, 80, 1, 100, 1};
    public float[] spaceBallSideLeftFlank = new float[] {0, 1, 20, 1, 80, 0, 100, 0};

    /// <summary>
    /// Pull table for formationToBallPos, keyed by an outfield target's distance from the ball. The
    /// score minus 1, times options.pullScale, plus 1 becomes a length multiplier. A table value of
    /// 0.5 with pullScale 1 halves the gap to the ball; pullScale 0 always leaves the gap
    /// unchanged.
    /// </summary>
    float [] pullDist = new float [] {0,1,10,0.75f,18,0.50f,35,0.70f,40,1,100,1};

    private int debugAction = 2;

    ///-------------------------------------------------------
    /// constructor
    ///-------------------------------------------------------
    public cTeam(string homeAway, SeFixtureInfo.SeFixtureInfoTeamData teamInfo, cSquad squad, cSoccerEngine soccerEngine)
    {
        // The engine must be non-null because its movement component is cached straight away. Most
        // other assignments are defaults that initState or loadState replace with the real
        // direction, players and formation.
        this.soccerEngine = soccerEngine;
        mov = soccerEngine.movement;
        formationMetres = new v2d[11];
        this.teamInfo = teamInfo;
        this.homeAway = homeAway;
        formationID = 0;
        formation = null;
        formationMetres = null;
        // Five starters plus six substitutes; every loop bounded by totalPlayers uses their sum.
        numStarting = 5;
        numSubs = 6;
        totalPlayers = numStarting + numSubs;
        // The starting trap line is the x = -52 end line, the same value formationToBallPos writes
        // back after each pass.
        offsideTrapLine = -52.0f;
        lastFreshnessUpdate = 0.0f;
        charge = -1;
        playerCache = new Dictionary<int, cPlayer>();
        players = new Dictionary<int, cPlayer>();
        // Default direction until initState or loadState calls setGoalDirection. dirIndex is
        // derived from it here so the pair starts out consistent.
        goalDirection = 1;
        teamPos = new Dictionary<int, cPlayer>();
        dirIndex = cGameutil.convertGoalDir(goalDirection, 0, 1);
        this.squad = squad;
    }

    /// <summary>
    /// Asks the engine for the other side key and uses it to index the match's team dictionary.
    /// </summary>
    public cTeam getOtherTeam()
    {
        string otherTeamString = soccerEngine.otherTeam(homeAway);
        return soccerEngine.match.teams[otherTeamString];
    }

    ///-------------------------------------------------------
    /// init the match with an initial state
    ///-------------------------------------------------------
    public void initState(int goalDirection)
    {
        // Direction is set first. The later order matters: players must exist before
        // initArenaFormation flags them on the pitch, setFormation builds formationMetres from
        // those flags, and formationToDefault and processKickOff both read formationMetres.
        setGoalDirection(goalDirection);
        int numPlayers = teamInfo.players.Length;
        // Index 0 of the team-info player array is never read: numbering starts at 1 and null
        // entries are skipped.
        for (int pn = 1; pn < numPlayers; pn++)
        {
            if (teamInfo.players[pn] != null)
            {
                playerCache.Add(pn, new cPlayer(this, teamInfo, pn, soccerEngine));
                playerCache[pn].initState();
                // Only numbers up to numStarting that the squad reports as available start on the
                // pitch. Both dictionaries use the player number as key here.
                if ((pn <= numStarting) && (squad.isAvailable(pn)))
                {
                    players.Add(pn, playerCache[pn]);
                    teamPos.Add(pn, playerCache[pn]);
                }
            }
        }
        // inst is refreshed from the squad, but the formation id for the next two calls is read
        // from squad.currentInst.
        inst = squad.getCurrentInst();
        initArenaFormation(squad.currentInst.formationid);
        setFormation(squad.currentInst.formationid);
        formationToDefault();
        processKickOff();
    }

    ///-------------------------------------------------------
    /// saves the match state
    ///-------------------------------------------------------
    public cTeamState saveState(cTeamState oldState = null)
    {
        // The array is sized from the squad total and indexed by player number minus one. Players
        // who are not on the pitch leave null gaps, which loadState skips. A passed old state
        // object is reused, but its player array is replaced.
        int numPlayers = squad.totalPlayers;
        cPlayer player = null;
        cTeamState state = oldState ?? new cTeamState();
        cPlayerState[] playerStates = new cPlayerState[numPlayers];
        cPlayerState[] oldPlayerStates = state.players;
        for (int p = 1; p <= numPlayers; p++)
        {
            if (this.players.ContainsKey(p))
            {
                player = this.players[p];
                playerStates[p - 1] = player.saveState(null);
            }
        }
        state.players = playerStates;
        state.goalDirection = goalDirection;
        state.charge = charge;
        return state;
    }

    ///-------------------------------------------------------
    /// loads a match state, recovering the positions
    ///-------------------------------------------------------
    public void loadState(cTeamState state)
    {
        cPlayerState[] playerStates = state.players;
        int teamPos;
        // Both dictionaries are rebuilt from the saved states. Every saved number must already be
        // in playerCache, otherwise the dictionary lookup throws.
        this.players = new Dictionary<int, cPlayer>();
        this.teamPos = new Dictionary<int, cPlayer>();
        foreach (cPlayerState playerState in playerStates)
        {
            if (playerState != null)
            {
                int playerNum = playerState.playerNum;
                this.players.Add(playerNum, playerCache[playerNum]);
                this.players[playerNum].loadState(playerState);
                // The team-position key is read after the player's own loadState, so it reflects
                // the restored position.
                teamPos = this.players[playerNum].teamPos;
                this.teamPos.Add(teamPos, playerCache[playerNum]);

            }
        }
        // setGoalDirection is called with the restored value so dirIndex matches it.
        goalDirection = state.goalDirection;
        charge = state.charge;
        setGoalDirection(goalDirection);
    }

    ///-------------------------------------------------------
    /// prepares the state for jumping to the next state
    ///-------------------------------------------------------
    public void prepareNextState(float nextStateInterval)
    {
        cMatch M = soccerEngine.match;
        // Freshness runs at most once per second of match time. With the last update at 10.0, a
        // time of 10.8 skips it, and 11.2 runs it and records 11.2. Only players in the current
        // dictionary are updated, before it is rebuilt below.
        if (lastFreshnessUpdate < M.time - 1.0f)
        {
            lastFreshnessUpdate = M.time;
            foreach (KeyValuePair<int, cPlayer> kvp in this.players)
            {
                cPlayer player = kvp.Value;
                player.calcFreshness();
            }
        }
        // Both dictionaries are rebuilt from playerCache in its enumeration order, taking every
        // player flagged on the pitch. Team positions are handed out as 1, 2, 3 and so on in that
        // order and passed to each player's prepareNextState.
        players = new Dictionary<int, cPlayer>();
        teamPos = new Dictionary<int, cPlayer>();
        int playerNum = 0;
        Dictionary<string, object> data = M.nextEngineStateInfo;
        int tp = 1;
        foreach (KeyValuePair<int, cPlayer> kvp in playerCache)
        {
            cPlayer p = kvp.Value;
            if (p.onPitch)
            {
                playerNum = p.playerNum;
                players[playerNum] = p;
                p.prepareNextState(nextStateInterval, tp);
                teamPos[tp++] = p;
            }
        }
        // For next states 231, 232 and 241 that name this side, the player given in the state info
        // is put at the slot from the squad line-up, replacing whoever the loop placed there. The
        // info must carry "team" and "playerNum".
        switch (M.nextEngineState)
        {
            case 231:
            case 232:
            case 241:
                if ((string)data["team"] == homeAway)
                {
                    tp = squad.currentLineUp[(int)data["playerNum"]];
                    players[(int)data["playerNum"]] = playerCache[(int)data["playerNum"]];
                    players[(int)data["playerNum"]].prepareNextState(nextStateInterval, tp);
                    teamPos[tp] = playerCache[(int)data["playerNum"]];
                }
                break;
        }
    }

    ///-------------------------------------------------------
    /// returns the difference in goals
    ///-------------------------------------------------------
    public int getGoalDifference()
    {
        cMatch M = soccerEngine.match;
        // Positive when this side leads: 2 goals scored against 1 conceded gives 1.
        return M.matchStats.teams[homeAway].score - M.matchStats.teams[soccerEngine.otherTeam(homeAway)].score;
    }

    ///-------------------------------------------------------
    /// set the global X direction of play
    ///-------------------------------------------------------
    public void setGoalDirection(int goalDirection)
    {
        this.goalDirection = goalDirection;
        // dirIndex is recomputed on every change so the two fields cannot drift apart; initState,
        // loadState and changeEnds all go through here.
        dirIndex = cGameutil.convertGoalDir(this.goalDirection, 0, 1);
    }

    ///-------------------------------------------------------
    /// does the player movement for the match
    ///-------------------------------------------------------
    public void runState()
    {
        // Instructions are re-read from the squad on every call. Engine states not listed below
        // leave this team untouched.
        inst = squad.getCurrentInst();
        switch (soccerEngine.match.engineState)
        {
            case 160:
            case 161:
            case 12:
                processKeeperKick();
                break;
            case 101:
            case 122:
                processKickOff();
                break;
            case 13:
            case 1:
            case 62:
                processPlayerInControl();
                break;
            case 105:
            case 165:
            case 120:
            case 205:
            case 206:
                processFreeKick();
                break;
            case 106:
            case 163:
            case 164:
            case 121:
            case 112:
                processPenalty();
                break;
        }
    }

    ///-------------------------------------------------------
    /// gets all the players in a circle
    ///-------------------------------------------------------
    public List<int> getPlayersInCircle(v3d vPos, float radius, List<int> ignore = null)
    {
        // Returns team positions rather than player numbers, and the ignore list is matched
        // against team positions as well. Distance is measured in the x-y plane only and must be
        // strictly below the radius.
        List<int> inner = new List<int>();
        v3d p;
        cPlayer player;
        foreach (KeyValuePair<int, cPlayer> kvp in teamPos)
        {
            player = kvp.Value;
            if ((ignore != null) && (ignore.IndexOf(player.teamPos) != -1))
            {
                continue;
            }
            p = player.getPosition(0.0f);
            float dist = v3d.xyDistanceTo(p, vPos);
            if (dist < radius)
            {
                inner.Add(player.teamPos);
            }
        }
        return inner;
    }

    ///-------------------------------------------------------
    /// gets all the players in a circle
    ///-------------------------------------------------------
    public List<cPlayer> GetPlayersInCircle(v3d vPos, float radius, List<int> ignore = null)
    {
        // Same test as getPlayersInCircle but returns the player objects; the ignore list still
        // holds team positions.
        List<cPlayer> inner = new List<cPlayer>();
        v3d p;
        cPlayer player;
        foreach (KeyValuePair<int, cPlayer> kvp in teamPos)
        {
            player = kvp.Value;
            if ((ignore != null) && (ignore.IndexOf(player.teamPos) != -1))
            {
                continue;
            }
            else
            {
                p = player.getPosition(0.0f);
                float dist = v3d.xyDistanceTo(p, vPos);
                if (dist < radius)
                {
                    inner.Add(player);
                }

            }
        }
        return inner;
    }

    ///-------------------------------------------------------
    /// changes ends at halftime
    ///-------------------------------------------------------
    public void changeEnds()
    {
        // Goes through setGoalDirection so dirIndex flips along with the sign.
        setGoalDirection(-goalDirection);
    }

    ///-------------------------------------------------------
    /// converts the formation to default team area.
    /// does this so we can make better visual use
    /// of the arena space
    ///-------------------------------------------------------
    public void formationToDefault()
    {
        // Reads formationMetres, so it must follow setFormation.
        kickOffFormation = formationToOwnHalf(formationMetres);
    }

    ///-------------------------------------------------------
    /// converts the stored formation data from grid
    /// to percentage
    ///-------------------------------------------------------
    public void formationGridToPercentage(cFormationData formationData)
    {
        // Each grid cell's centre becomes a percentage. x is flipped as 100 minus the column
        // centre, and y is lowered by 28 and floored at 0. With 5 columns (20 each), column 1
        // gives 100 - round(1.5 × 20) = 70. With 5 rows, row 2 gives round(2.5 × 20) - 28 = 22.
        float gridWidthPercent = 100 / formationData.numcols;
        float gridHeightPercent = 100 / formationData.numrows;
        v2d[] formationPositions = formationData.positions;
        float x = 0.0f;
        float y = 0.0f;
        formation = new v2d[formationData.positions.Length];
        List<v2d> percPoints = new List<v2d>();
        float minY = -1.0f;
        float maxY = -1.0f;
        float minX = -1.0f;
        float maxX = -1.0f;
        float largeY = 0.0f;
        for (int i = 0; i < formationPositions.Length; i++)
        {
            x = (100 - Mathf.Round((formationPositions[i].x + 0.5f) * gridWidthPercent));
            y = Mathf.Round((formationPositions[i].y + 0.5f) * gridHeightPercent);
            y -= 28;
            if (y < 0.0f) y = 0.0f;
            if ((y < minY) || (minY == -1)) minY = y;
            if ((y > maxY) || (maxY == -1)) maxY = y;
            if ((x < minX) || (minX == -1)) minX = x;
            if ((x > maxX) || (maxX == -1)) maxX = x;
            // The coordinates are swapped here: the stored point's x holds the row value and its y
            // holds the column value.
            v2d tempPerc = new v2d(y, x);
            percPoints.Add(tempPerc);
        }
        // Row values are multiplied so their spread maps to 100. With rows from 0 to 50 the factor
        // is 2, and a row value of 22 becomes 44. The spread must be non-zero for the factor to be
        // finite.
        largeY = (100.0f / (maxY - minY));
        for (var i = 0; i < percPoints.Count; i++)
        {
            formation[i] = new v2d(Mathf.Round(percPoints[i].x * largeY), percPoints[i].y);
        }
    }

    ///-------------------------------------------------------
    /// checks for an interception time in the ball's path
    ///-------------------------------------------------------
    public cInterception checkInterception(v3d[] ballPoints, List<int> idxList, float timeStep, int first, float tolerance = 0, List<int> ignorePlayers = null, float speed = 0)
    {
        // A negative search limit means there is no path to test, so the result is no player and
        // index -1.
        if (first < 0)
        {
            return new cInterception(null, -1, 0.0f);
        }
        List<int> ignore = ignorePlayers;
        cPlayer player = null;
        // Holds the highest failure value among players who cannot intercept. It is returned only
        // when nobody succeeds.
        float earliestFail = -100000.0f;
        // Players are split by their distance from the midpoint between the first pruned point and
        // the point at index first.
        v3d center = v3d.add(ballPoints[idxList[0]], ballPoints[idxList[first]], true);
        center = v3d.scale(center, 0.5f, false);
        List<cPlayer> closePlayers = new List<cPlayer>();
        List<cPlayer> farPlayers = new List<cPlayer>();
        // Scans team positions 1 to 11, goalkeeper included. The ignore list is matched against
        // player numbers.
        for (int p = 1; p < 12; p++)
        {
            if (!teamPos.ContainsKey(p))
            {
                continue;
            }
            cPlayer pl = teamPos[p];
            if ((ignore != null) && (ignore.IndexOf(pl.playerNum) != -1))
            {
                continue;
            }
            float distSqd = v3d.lengthSquared(v3d.sub(pl.getPosition(0.0f), center, true));
            // The squared distance is compared with 225, so players within 15 m of the midpoint
            // are tested first. Each success stores its index in first, and that index becomes the
            // limit passed to every later player's search. The last player to succeed is the one
            // returned.
            if (distSqd < 225.0f)
            {
                closePlayers.Add(pl);
            }
            else
            {
                farPlayers.Add(pl);
            }
        }
        int closeSarrayLen = closePlayers.Count;
        float speedUsed = speed;
        for (int p = closeSarrayLen - 1; p >= 0; p--)
        {
            cPlayer pl = closePlayers[p];
            // A zero speed lets each player search at his own maximum speed; a non-zero speed is
            // used for everyone.
            if (speed == 0)
            {
                speedUsed = pl.maxSpeed();
            }
            float interceptionPoint = pl.interceptPointList(idxList, ballPoints, first, timeStep, tolerance, speedUsed);
            if (interceptionPoint < 0)
            {
                if (interceptionPoint > earliestFail)
                {
                    earliestFail = interceptionPoint;
                }
            }
            else
            {
                first = (int)interceptionPoint;
                player = pl;
            }
        }
        closeSarrayLen = farPlayers.Count;
        for (int p = closeSarrayLen - 1; p >= 0; p--)
        {
            cPlayer pl = farPlayers[p];
            if (speed == 0)
            {
                speedUsed = pl.maxSpeed();
            }
            float interceptionPoint = pl.interceptPointList(idxList, ballPoints, first, timeStep, tolerance, speedUsed);
            if (interceptionPoint < 0)
            {
                if (interceptionPoint > earliestFail)
                {
                    earliestFail = interceptionPoint;
                }
            }
            else
            {
                first = (int)interceptionPoint;
                player = pl;
            }
        }
        if (player != null)
        {
            return new cInterception(player, first, 0.0f);
        }
        return new cInterception(null, -1, earliestFail);
    }

    /// <summary>
    /// Tests only independent players of the sliding type and keeps the smallest interception time
    /// below 100. Each time a faster slider is found, the opposing player nearest that slider
    /// (ignoring player number 1) plays a roll animation. Returns null when first is negative or no
    /// slider reaches the path.
    /// </summary>
    public cPlayResult sliderCheckInterception(v3d[] ballPoints, List<int> idxList, float timeStep, int first, float tolerance = 0)
    {
        if (first < 0)
        {
            return null;
        }
        cPlayResult result = null;
        float fastestSlider = 100f;
        foreach (KeyValuePair<int, cPlayer> kvp in players)
        {
            cPlayer player = kvp.Value;
            if (player.independent && player.indyType == indyTypes.SLIDING)
            {
                cPlayResult tempResult = player.sliderInterceptPointList(idxList, ballPoints, first, timeStep, tolerance, 0.0f);
                if (tempResult != null && tempResult.t < fastestSlider)
                {
                    result = tempResult;
                    fastestSlider = tempResult.t;
                    //for AI players to know they're rolling.
                    cTeam otherTeam = getOtherTeam();
                    int[] closeToSlider = otherTeam.getClosestPlayers(player.getPosition(soccerEngine.match.seController.GetLiveTime()), new List<int>{1});
                    cPlayer animationPlayer = otherTeam.players[closeToSlider[0]];
                    soccerEngine.match.seController.MakePlayerRoll(animationPlayer);
                }
            }
        }
        return result;
    }

    ///-------------------------------------------------------
    /// finds the closest player to a 3d point
    ///-------------------------------------------------------
    public cClosestPlayer firstToPoint(v3d vPoint, List<int> ignore = null)
    {
        // 10000 works as a sentinel: if nobody reports an earlier time, the result holds a null
        // player with that time.
        cPlayer first = null;
        float earliestTime = 10000.0f;

        // Starts at team position 2, so the goalkeeper is never chosen. ignore holds player
        // numbers.
        for (int p = 2; p < 12; p++)
        {
            if (!teamPos.ContainsKey(p))
            {
                continue;
            }
            cPlayer pl = teamPos[p];
            if ((ignore != null) && (ignore.IndexOf(pl.playerNum) != -1))
            {
                continue;
            }
            float playerTime = pl.getInterceptPointTime(vPoint);
            if (playerTime < earliestTime)
            {
                earliestTime = playerTime;
                first = pl;
            }
        }
        return new cClosestPlayer(first, earliestTime);
    }

    ///-------------------------------------------------------
    /// finds the closest player to a 3d point
    ///-------------------------------------------------------
    public cClosestPlayer firstToPointList(v3d vPoint, List<cPlayer> include)
    {
        // Same earliest-arrival search over an explicit list, so a goalkeeper is included whenever
        // the caller passes one.
        cPlayer first = null;
        float earliestTime = 10000.0f;
        cPlayer pl;
        float playerTime;
        int numPlayers = include.Count;
        for (int p = 0; p < numPlayers; p++)
        {
            pl = include[p];
            playerTime = pl.getInterceptPointTime(vPoint);
            if (playerTime < earliestTime)
            {
                earliestTime = playerTime;
                first = pl;
            }
        }
        return new cClosestPlayer(first, earliestTime);
    }

    ///-------------------------------------------------------
    /// handles blocking calls to the team
    ///-------------------------------------------------------
    public cPlayer block(cPlayer attacker, bool allOver = false)
    {
        // Pressing limits come from the match's tactics for this side, not from the cached inst
        // field.
        cTeamTactics packInf = soccerEngine.match.getTeamTactics(this.homeAway);
        cSquad.cInstructions inst = packInf.inst;
        int pressingid = inst.pressingid;
        // The attacker's position is expressed with the attacker's own team direction through
        // v3d.pitchPos.
        v3d p = v3d.pitchPos(attacker.team.goalDirection, attacker.getPosition(0.0f), false);

        if (!allOver)
        {
            // Pressing id 1 blocks only within 25 m of goal post 0 converted for this side, and id
            // 2 refuses once the attacker's x is below -10. Any other id, or allOver, allows a
            // block anywhere.
            if (pressingid == 1)
            {
                v3d goalPost = v3d.pitchPos(goalDirection, soccerEngine.places.goal[0], true);
                float dist = v3d.dist(goalPost, p);
                if (dist > 25.0f)
                {
                    return null;
                }
            }
            else if (pressingid == 2)
            {
                if (p.vx < -10.0f)
                {
                    return null;
                }
            }
        }
        // Aims at where the attacker will be 1.7 s ahead. Independent players are left out, and
        // the earliest remaining outfield player (firstToPoint skips the keeper) runs there at
        // full speed and is returned.
        v3d p2 = attacker.getPosition(1.7f);
        List<int> ignore = getIndependent();
        cClosestPlayer cp = firstToPoint(p2, ignore);
        cPlayer first = cp.player;
        if (first == null)
        {
            return null;
        }
        first.move(p2, 1, first.maxSpeed(), 0.0f, 0.0f, 1.0f);
        return first;
    }

    ///-------------------------------------------------------
    /// checks if any players will be blocking immediately
    ///-------------------------------------------------------
    public cClosestPlayer checkBlock(v3d vPoint)
    {
        // Uses the same pressing gates as block, but measured with this side's direction and the
        // mirrored goal post, and no run is issued. A null return means pressing forbids a block;
        // a result with a null player means nobody qualified.
        cTeamTactics packInf = soccerEngine.match.getTeamTactics(this.homeAway);
        cSquad.cInstructions inst = packInf.inst;

        int pressingid = inst.pressingid;
        v3d p = v3d.pitchPos(this.goalDirection, vPoint, true);
        if (pressingid == 1)
        {
            v3d goalPost = v3d.pitchPos(-this.goalDirection, soccerEngine.places.goal[0], true);
            float dist = v3d.dist(goalPost, p);
            if (dist > 25.0f)
            {
                return null;
            }
        }
        else if (pressingid == 2)
        {
            if (p.vx > 10.0f)
            {
                return null;
            }
        }
        List<int> ignore = getIndependent();
        return firstToPoint(vPoint, ignore);
    }

    ///-------------------------------------------------------
    /// select the nearest of the defenders to the free kick position and tell them to come closer
    ///-------------------------------------------------------
    public cPlayer standoffDefend(v3d vPoint, List<cPlayer> defenders)
    {
        // The target is the ball position moved 2.5 m along the line toward x = 52 ×
        // -goalDirection. With goalDirection 1 and the ball at (30, 0) it is (27.5, 0). The listed
        // defender who arrives first walks there at half his maximum speed.
        v3d vGoal = new v3d(52 * -goalDirection, 0.0f, 0.0f);
        v3d vToGoal = v3d.sub(vGoal, vPoint, true);
        v3d.setLengthXY(vToGoal, 2.5f, false);
        v3d.add(vToGoal, vPoint, false);

        cClosestPlayer cp = firstToPointList(vToGoal, defenders);
        cPlayer closePlayer = cp.player;

        if (closePlayer != null)
        {
            closePlayer.move(vToGoal, 1, closePlayer.maxSpeed() * 0.5f, 0.0f, closePlayer.maxAccel(), 1.0f);
        }
        return closePlayer;
    }

    ///-------------------------------------------------------
    /// helper function to get the urgency of the team,
    /// urgency indirectly influences the defensive pressure
    /// force
    ///-------------------------------------------------------
    public float getUrgency()
    {
        // Starts at 0.5 and the tempo instruction shifts it: tempo 1 gives 0.25, tempo 3 gives
        // 0.75, and other ids keep 0.5. processPenalty multiplies its random pre-kick wait by this
        // value.
        cMatch M = soccerEngine.match;
        float urgency = 0.5f;
        cTeamTactics packInf = soccerEngine.match.getTeamTactics(this.homeAway);
        cSquad.cInstructions inst = packInf.inst;

        int tempoid = inst.tempoid;
        if (tempoid == 1)
        {
            urgency -= 0.25f;
        }
        else if (tempoid == 3)
        {
            urgency += 0.25f;
        }
        float clock = Mathf.Max(1.0f, M.time / 80.0f * 60.0f);
        int clockFlip = 0;
        if (this.homeAway == "away")
        {
            clockFlip = clockFlip * -1;
        }
        if (clockFlip < 0)
        {
            urgency += clock * 0.25f;
        }
        else if (clockFlip > 0)
        {
            urgency -= clock * 0.15f;
        }
        return urgency;
    }

    ///-------------------------------------------------------
    /// helper function to get all plyaers behind a certain x line
    ///-------------------------------------------------------
    public List<cPlayer> GetPlayersBehindLine(float xpos, int goalDirection)
    {
        // Uses the direction passed in rather than this team's, so callers can test in either
        // side's frame. x times direction must be strictly below xpos.
        v3d p;
        List<cPlayer> inner = new List<cPlayer>();
        foreach (KeyValuePair<int, cPlayer> kvp in teamPos)
        {
            cPlayer player = kvp.Value;
            p = player.getPosition(0.0f);
            if (p.vx * goalDirection < xpos)
            {
                inner.Add(player);
            }
        }
        return inner;
    }

    ///-------------------------------------------------------
    /// the long ball scoring mechanism.
    ///-------------------------------------------------------
    public Dictionary<string, object> longBallScore(cPlayer kicker, int kickType)
    {
        // These local weights share names with the scoring-table fields, which is why the tables
        // are read through this further down.
        float longBallDist = 10.0f;
        float longBallFwd = 30.0f;
        float longBallAbs = 30.0f;
        float longBallOn = 5.0f;
        float longBallOff = 10.0f;
        float longBallThrougBall = 100.0f;
        float longBallThreshold = 385.0f;
        float longBallSideReward = 100.0f;
        float errorRadiusClose = 5.9f;
        float errorRadiusFar = 6.9f;
        float errorRadiusCloseBoth = 2.9f;
        float errorRadiusFarBoth = 4.9f;
        int numPlayers = this.totalPlayers;
        float best = -100000.0f;
        cPlayer bestPlayer = null;
        float bestDist = 0f;
        float maxX = 52.0f; //players can't kick ball further than this
        int goalDir = this.goalDirection;

        // Kicker position converted with this side's direction. Receivers are converted the same
        // way below so that offsets are compared in one frame.
        v3d kpos = v3d.pitchPos(goalDir, kicker.getPosition(0), false);

        cTeamTactics packInf = soccerEngine.match.getTeamTactics(this.homeAway);
        cSquad.cInstructions inst = packInf.inst;

        int tempoid = inst.tempoid;
        int mentality = inst.mentality;
        int passingstyleid = inst.passingstyleid;
        int attackingstyle = inst.attackingstyle;
        int playermaker = inst.playmaker;
        int targetman = inst.targetman;

        // Distance from the kicker to the x = 52 line, with y weighted by 0.66; below 17 the
        // method returns null. A kicker at (40, 10) gives (12, 6.6), about 13.7 long, so no long
        // ball is scored.
        v3d nkpos = new v3d(maxX - kpos.vx, kpos.vy * 0.66f, 0);

        if (v3d.length(nkpos) < 17)
        {
            return null;
        }
        // This term depends only on the kicker, so it is computed once and added to every
        // receiver's score.
        float tbScore = cGameutil.scoreFromArray(kpos.vx, longBallAbsPos) * longBallAbs;
        // Candidates are team positions 1 to 11 except the kicker, each projected 0.7 s ahead.
        for (int p = 1; p < 12; p++)
        {
            if (!this.teamPos.ContainsKey(p))
            {
                continue;
            }
            cPlayer tpPlayer = this.teamPos[p];
            if (tpPlayer == kicker)
            {
                continue;
            }
            v3d tpPos = v3d.pitchPos(goalDir, tpPlayer.getPosition(0.7f), false);
            // Receivers with |y| under 17 and x below -38 in this frame are skipped.
            if ((Mathf.Abs(tpPos.vy) < 17) && (maxX + tpPos.vx < 14))
            {
                continue;
            }
            v3d w = v3d.sub(tpPos, kpos, true);
            float length = v3d.length(w);
            float p1 = 0.0f;
            float p2 = 0.0f;
            if (ghostPass)
            {
                p1 = cGameutil.scoreFromArray(length, ghostBallDist);
                p2 = cGameutil.scoreFromArray(w.vx, ghostBallForward);
            }
            else
            {
                p1 = cGameutil.scoreFromArray(length, this.longBallDist);
                p2 = cGameutil.scoreFromArray(w.vx, longBallForward);
            }
            // Base score: distance score × 10, plus forward score × 30, plus the kicker-position
            // term.
            float score = p1 * longBallDist + p2 * longBallFwd + tbScore;
            float leftRightScore = 0f;
            // The sideways reward applies only when the kicker's x lies between -37 and 32.
            // Attacking styles 2 to 5 pick the table; any other style adds nothing.
            if ((kpos.vx > -maxX + 15) && (kpos.vx < maxX - 20))
            {
                float forward = tpPos.vy;

                switch (attackingstyle)
                {
                    case 2:
                        leftRightScore = cGameutil.scoreFromArray(forward, longBallSideBothFlanks);
                        break;
                    case 3:
                        leftRightScore = cGameutil.scoreFromArray(forward, longBallSideLeftFlank);
                        break;
                    case 4:
                        leftRightScore = cGameutil.scoreFromArray(forward, longBallSideRightFlank);
                        break;
                    case 5:
                        leftRightScore = cGameutil.scoreFromArray(forward, longBallSideMiddle);
                        break;
                }
                score += leftRightScore * longBallSideReward;
            }
            // The whole score, sideways reward included, is multiplied by the passing-style
            // factor; style 4 and unknown ids use 385.
            switch (passingstyleid)
            {
                case 1:
                    score *= longBallOn;
                    break;
                case 2:
                    score *= longBallOff;
                    break;
                case 3:
                    score *= longBallThrougBall;
                    break;
                case 4:
                default:
                    score *= longBallThreshold;
                    break;
            }
            if (score > best)
            {
                best = score;
                bestPlayer = tpPlayer;
                bestDist = length;
            }
        }
        if (bestPlayer != null)
        {
            if (ghostPass)
            {
                best *= 10;
            }
            float errorRadius = 0;
            if ((kickType != 2) && (!ghostPass))
            {
                // The error radius moves from the far constant toward the close one as attribute
                // 20 rises, then scales with distance over 10. With the attribute at 0.5 and a
                // receiver 30 m away: (6.9 - 1.0 × 0.5) × 30 × 0.1 = 19.2. Kick type 2 and ghost
                // passes use attribute 23 and the tighter pair instead.
                errorRadius = (errorRadiusFar - (errorRadiusFar - errorRadiusClose) * bestPlayer.currentAttributes[20]) * bestDist * 0.1f;
            }
            else
            {
                errorRadius = (errorRadiusFarBoth - (errorRadiusFarBoth - errorRadiusCloseBoth) * bestPlayer.currentAttributes[23]) * bestDist * 0.1f;
            }
            // The result carries "player", "score" and "errorRadius". Null is returned when no
            // receiver was scored.
            Dictionary<string, object> result = new Dictionary<string, object>();
            result.Add("player", bestPlayer);
            result.Add("score", best * 1);
            result.Add("errorRadius", errorRadius);
            return result;
        }
        return null;
    }

    ///-------------------------------------------------------
    /// a special ball gets in behind the defenders for a player
    ///-------------------------------------------------------
    public List<Dictionary<string, object>> spaceBallScore(cPlayer kicker, float threshold)
    {
        // These local weights shadow the same-named fields; the tables are read through this.
        float spaceBallDiff = 8;
        float spaceBallDist = 1;
        float spaceBallVel = 2;
        float spaceBallSortie = 10;
        float errorRadiusClose = 0.2f;
        float errorRadiusFar = 0.5f;
        List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
        float maxX = 52.0f; //players can't kick ball further than this
        int goalDir = this.goalDirection;
        v3d kpos = v3d.pitchPos(goalDir, kicker.getPosition(0), false);

        cTeamTactics packInf = soccerEngine.match.getTeamTactics(this.homeAway);
        cSquad.cInstructions inst = packInf.inst;
        int attackingstyle = inst.attackingstyle;

        // The error per metre depends only on the kicker's attribute 20. Each stored entry
        // multiplies it by distance × 0.1.
        float errorRadiusPerMetre = errorRadiusFar - (errorRadiusFar - errorRadiusClose) * kicker.currentAttributes[20];
        // Candidates are team positions 2 to 11, so the goalkeeper is never a space-ball target.
        for (int p = 2; p < 12; p++)
        {
            if (!this.teamPos.ContainsKey(p))
            {
                continue;
            }
            cPlayer tpPlayer = this.teamPos[p];
            if (tpPlayer == kicker)
            {
                continue;
            }
            //calcs the player's position 0.7 seconds in front
            v3d tpPos = v3d.pitchPos(goalDir, tpPlayer.getPosition(0.7f), false);
            // Projects the run 12 m further forward, shrinking the boost linearly once x + 30
            // passes 52. At x = 30 the boost is 12 × 22 / 30 = 8.8, which puts the target at 38.8.
            float potentialPosBoost = 12.0f;
            if (tpPos.vx + 30.0f > maxX)
            {
                potentialPosBoost *= (maxX - tpPos.vx) / 30.0f;
            }
            tpPos.vx += potentialPosBoost;
            //get the vector from start pos to tpos.
            v3d w = v3d.sub(tpPos, kpos, true);
            //get score for this player at this vector
            float p0 = cGameutil.scoreFromArray(w.vx, this.spaceBallDiff);
            //now use it's length to get this players score
            float length = v3d.length(w);
            float p1 = cGameutil.scoreFromArray(length, this.spaceBallDist);
            // Forward speed is the receiver's velocity converted into this side's frame.
            v3d tpMove = v3d.pitchPos(goalDir, tpPlayer.getVelocity(0), true);
            float p2 = cGameutil.scoreFromArray(tpMove.vx, this.spaceBallVel);
            // Weighted sum: forward offset × 8, distance × 1, forward speed × 2.
            float score = p0 * spaceBallDiff + p1 * spaceBallDist + p2 * spaceBallVel;
            if ((kpos.vx > -maxX + 15) && (kpos.vx < maxX - 20))
            {
                float forward = tpPos.vy;
                float sideBoost = 0f;
                switch (attackingstyle)
                {
                    case 2:
                        sideBoost = cGameutil.scoreFromArray(forward, spaceBallSideBothFlanks);
                        break;
                    case 3:
                        sideBoost = cGameutil.scoreFromArray(forward, spaceBallSideLeftFlank);
                        break;
                    case 4:
                        sideBoost = cGameutil.scoreFromArray(forward, spaceBallSideRightFlank);
                        break;
                    case 5:
                        sideBoost = cGameutil.scoreFromArray(forward, spaceBallSideMiddle);
                        break;
                }
                score += sideBoost * spaceBallSortie;
            }
            // Every score is scaled by 100.5 before the threshold test. Every receiver above the
            // threshold is returned, not just the best one.
            score *= 100.5f;
            if (score > threshold)
            {
                Dictionary<string, object> stored = new Dictionary<string, object>();
                stored.Add("score", score);
                stored.Add("player", tpPlayer);
                // The target is converted back to pitch coordinates before it is stored.
                stored.Add("target", v3d.pitchPos(goalDir, tpPos, true));
                stored.Add("error", errorRadiusPerMetre * length * 0.1f);
                result.Add(stored);
            }
        }
        return result;
    }

    ///-------------------------------------------------------
    /// handles the situation when this team has the ball
    ///-------------------------------------------------------
    public void processPlayerInControl()
    {
        cMatch M = soccerEngine.match;
        cPlayResult result = null;
        cPlayer player = null;
        // Only the side in possession acts here; the other side is positioned by the formation
        // calls made from this side.
        if (M.teamInPlay == homeAway)
        {
            // When the recorded ball holder is not in this team's players, the ball is treated as
            // free. The keeper slot computes a free-ball path, the ball is kicked along it, and
            // the resulting interception, which may belong to either team, drives the next state
            // with action 7.
            if (players.ContainsKey(M.playerOnBall) == false)
            {
                p3d newP = teamPos[1].calcFreeBall(M.ball.getVelocity(0.0f));
                soccerEngine.match.ball.kick(newP, false, false);
                result = teamPos[1].interceptFreeBallNew(newP, 1.0f / 15.0f);
                result.action = 7;
                player = M.teams[result.teamInPlay].players[result.playerOnBall];
            }
            else
            {
                player = players[M.playerOnBall];
                // Engine state 62 routes to the keeper-save logic; every other state lets the ball
                // holder choose his action.
                if (M.engineState == 62)
                    result = player.processKeeperMakingSave();
                else
                    result = player.orchestrate();
            }
            // The result is written onto the match before positioning, so formationsToBallPos
            // reads the new team in play from nextTeamInPlay.
            setMatchState(result);
            float backPassBias = 0.0f;
            v3d ppos = v3d.pitchPos(player.team.goalDirection, player.getPosition(0.0f), true);
            // A player wider than |y| = 20 in the forward half sets a bias of 0.3, passed to
            // formationsToBallPos as the attacking bias modifier.
            if (Mathf.Abs(ppos.vy) > 20.0f && ppos.vx > 0.0f)
            {
                backPassBias = 0.3f;
            }
            // Formations follow the ball's position at the result's time only in states 1 and 13.
            if (M.engineState == 1 || M.engineState == 13)
            {
                float t = result.t;
                formationsToBallPos(t, M.ball.getPosition(t), result.backpass, backPassBias);
            }
        }
    }

    ///-------------------------------------------------------
    /// selects a range of players based on any boolean condition
    ///-------------------------------------------------------
    public List<int> eachPlayer(List<int> ignore = null, bool useTeamPos = false, int start = 1, int end = -1, bool reverse = false, int num = 0)
    {
        // A negative end means up to totalPlayers. Keys are visited from start to end, and reverse
        // maps each step d to start + end - d, so with 1 and 11 the order is 11, 10, … 1. Missing
        // keys and ignored keys are skipped.
        if(end< 0 )
        {
            end = totalPlayers;
        }
        int step = 1;
        int numPlayers = 0;
        int p = 0;
        int newP = 1;
        int d = 1;
        cPlayer player = null;
        bool getBreak = false;
        Dictionary<int, cPlayer> source = players;
        List<int> selected = new List<int>();
        // useTeamPos switches the keys, and so the ignore list's meaning, from player numbers to
        // team positions.
        if (useTeamPos)
        {
            source = teamPos;
        }
        d = start;
        for (; d <= end; d += step)
        {
            if (reverse)
            {
                newP = start + (end - d);
            }
            else
            {
                newP = d;
            }
            if (!source.ContainsKey(newP))
            {
                continue;
            }
            player = source[newP];
            if ((ignore != null) && (ignore.IndexOf(newP) != -1))
            {
                continue;
            }
            // A non-zero num stops the scan once the running count reaches it.
            if (num != 0)
            {
                if ((++numPlayers) >= num)
                {
                    break;
                }
            }
            selected.Add(newP);
            if (getBreak)
            {
                break;
            }

        }
        return selected;
    }

    ///-------------------------------------------------------
    /// applies the result parameters of a player
    /// orchestration to the global match state
    ///-------------------------------------------------------
    public void setMatchState(cPlayResult result)
    {
        // Copies the result into the match's next-state fields. nextStateTime is relative to the
        // current time, so a result t of 1.5 at time 30 schedules 31.5.
        cMatch M = soccerEngine.match;
        M.nextEngineState = result.engineState;
        M.nextEngineStateInfo = result.engineStateInfo;
        M.nextStateTime = M.time + result.t;
        M.nextTeamInPlay = result.teamInPlay;
        M.action = result.action;
        M.nextPlayerOnBall = result.playerOnBall;
    }

    ///-------------------------------------------------------
    /// move all of the players back to their kickoff
    /// positions
    /// speed : 0 = default; 1 = walk, 2 = jog, 3 = sprint
    ///-------------------------------------------------------
    public int[] returnPlayersToKickOffPositions(int speed, string teamInPlay, float[] retTime = null)
    {
        // formationToDefault refreshes kickOffFormation, and fClone is a separate own-half copy
        // indexed by team position.
        formationToDefault();
        v2d[] fClone = formationToOwnHalf(formationMetres);
        int pn = 0;
        float x = 0.0f;
        float y = 0.0f;
        int tp = 0;
        float travelTime = 0.0f;
        float maxTime = 0.0f;
        float closePlayerDist = 0.0f;
        float centreCircleRadius = soccerEngine.matchSetup.dimensions.centreCircle;
        int p1Idx = 0;
        int p2Idx = 0;
        v3d centre = new v3d(0.0f, 0.0f, 0.0f);
        v3d newVel = null;
        float dist = 0.0f;
        v3d newPos = null;
        v2d[] correctPositions = new v2d[12];
        // Facing angle written to each player's lastRot: PI for a side playing toward -x, 0
        // otherwise.
        float rot = goalDirection == -1 ? Mathf.PI : 0f;
        int p;
        cPlayer player;
        List<int> selected = eachPlayer();
        int numPlayers = selected.Count;
        for (p = 0; p < numPlayers; p++)
        {
            player = players[selected[p]];
            tp = player.teamPos;
            player.lastRot = rot;
            x = fClone[tp].x;
            y = fClone[tp].y;
            // Own-half slots are built for the +x direction. A side playing toward -x mirrors them
            // through the centre spot.
            if (goalDirection < 0)
            {
                v3d flipped = flipCoords(new v3d(x, y, 0.0f), true);
                x = flipped.vx;
                y = flipped.vy;
            }
            //keep them off the centre circle if the opposition have the ball
            if (teamInPlay != this.homeAway)
            {
                // The side without the kickoff is pushed out of the centre circle along the line
                // from the centre. With a radius of 9.15, a slot at (3, 4) moves to (5.49, 7.32).
                newVel = v3d.sub(new v3d(x, y, 0), centre, true);
                dist = v3d.length(newVel);
                // A slot exactly on the centre has no direction, so it is nudged 1 m toward its
                // own end before being pushed out.
                if (dist == 0.0f)
                {
                    newVel.vx = newVel.vx - goalDirection;

                }
                if (dist < centreCircleRadius)
                {
                    v3d.normalize(newVel, false);
                    v3d.scale(newVel, centreCircleRadius, false);
                    newPos = v3d.add(centre, newVel, true);
                    x = newPos.vx;
                    y = newPos.vy;
                }
            }
            correctPositions[tp] = new v2d(x, y);
        }
        //we need to select the player who will take the kick off
        //first let's select the closest two players to the centre spot
        int[] playersTaking = getClosestPlayers(soccerEngine.places.centreSpot, null, null, fClone);

        int kickOffPlayer = 0;
        // The two players nearest the centre spot are found from the unmirrored own-half slots,
        // not from live positions, and the pair is also the return value. Only the kicking side
        // records them as p1Idx and p2Idx for placement below.
        if (teamInPlay == homeAway)
        {
            p1Idx = playersTaking[0];
            p2Idx = playersTaking[1];
            int tp1 = players[p1Idx].teamPos;
            int tp2 = players[p2Idx].teamPos;
            kickOffPlayer = p1Idx;
            if (correctPositions[tp1].y > correctPositions[tp2].y)
            {
                kickOffPlayer = p2Idx;
            }
        }
        //now each player, give them their kickoff positions
        selected = eachPlayer();
        numPlayers = selected.Count;
        for (p = 0; p < numPlayers; p++)
        {
            player = players[selected[p]];
            pn = player.playerNum;
            tp = player.teamPos;
            if (teamInPlay == homeAway)
            {
                // The nearer player stands on the centre spot. The second goes 4 m behind it, out
                // at the circle radius on whichever side his slot lay. Everyone else on the
                // kicking side is kept outside the circle.
                if (pn == p1Idx)
                {
                    correctPositions[tp].x = centre.vx;
                    correctPositions[tp].y = centre.vy;
                }
                else if (pn == p2Idx)
                {
                    //position him a little behind the centre spot.
                    //closePlayerDist is the bigger radius.
                    closePlayerDist = centreCircleRadius;
                    if (correctPositions[tp].y < 0.0f) closePlayerDist *= -1.0f;
                    correctPositions[tp].x = centre.vx - (4 * goalDirection);
                    correctPositions[tp].y = centre.vy + closePlayerDist;
                }
                else
                {
                    //here we keep them all outside the centre spot.
                    newVel = v3d.sub(new v3d(correctPositions[tp].x, correctPositions[tp].y, 0), centre, true);
                    if (v3d.length(newVel) < centreCircleRadius)
                    {
                        v3d.normalize(newVel, false);
                        v3d.scale(newVel, centreCircleRadius, false);
                        newPos = v3d.add(centre, newVel, true);
                        correctPositions[tp].x = newPos.vx;
                        correctPositions[tp].y = newPos.vy;
                    }
                }
            }

            x = correctPositions[tp].x;
            y = correctPositions[tp].y;
            // Player numbers 1 to 3 have their y halved, drawing them toward the middle line.
            if (player.playerNum < 4)
            {
                y *= 0.5f;
            }
            // Players already running are left alone. Speed 0, or a target within 3 m, snaps the
            // player there with move mode 0 and a spawn visual. Speeds 1 to 3 pick a walk, jog or
            // sprint speed. A negative speed, as processKickOff uses outside half starts, moves
            // with mode 3 at 50.
            if (!player.hasRun())
            {
                v3d xy = new v3d(x, y, 0.0f);
                float xyDist = v3d.dist(player.getPosition(0.0f), xy);
                if ((speed == 0) || (xyDist < 3))
                {
                    travelTime = player.move(xy, 0, 9.0f, 0.0f, 0.0f, 1.0f);
                    if (soccerEngine.match.seController != null)
                    {
                        soccerEngine.match.seController.MakePlayerSpawn(player);
                    }
                }
                else if (speed > 0)
                {
                    Dictionary<int, string> speedTest = new Dictionary<int, string>{
                        {1,"walk"},
                        {2,"jog"},
                        {3,"sprint"}};
                    travelTime = player.move(xy, 1, mov.randSpeed(speedTest[speed]), 0.0f, 0.0f, 1.0f);
                }
                else
                {
                    travelTime = player.move(xy, 3, 50.0f, 0.0f, 100.0f, 1.0f);
                }
                player.runFromFormation = true;
                if (travelTime > maxTime)
                {
                    maxTime = travelTime;
                }
            }

        }
        // The longest travel time is reported through retTime[0] when the caller supplies the
        // array.
        if (retTime != null)
        {
            retTime[0] = maxTime;
        }
        return playersTaking;
    }

    ///-------------------------------------------------------
    /// returns the two closest players to the supplied position
    ///-------------------------------------------------------
    public int[] getClosestPlayers(v3d vPos, List<int> playersToIgnore = null, Dictionary<int, v2d> posOverrides = null, v2d[] teamPosOverrides = null)
    {
        // Returns the two nearest player numbers, falling back to 1 and 2 when there are fewer
        // than two candidates. A new nearest pushes the previous nearest into second place.
        int[] closePlayers = new int[] { 1, 2 };
        float[] closeDist = new float[] { float.PositiveInfinity, float.PositiveInfinity };
        v3d pPos = null;
        v2d pPos2D = null;
        cPlayer player;
        int playerNum;
        //iterate all potential active players,
        List<int> selected = eachPlayer(playersToIgnore);
        int numSelected = selected.Count;
        for (int s = 0; s < numSelected; s++)
        {
            player = players[selected[s]];
            playerNum = selected[s];
            // Position source for each player: posOverrides by player number first, then
            // teamPosOverrides indexed by team position, else the live position now.
            if ((posOverrides != null) && (posOverrides.ContainsKey(playerNum)))
            {
                pPos2D = posOverrides[playerNum];
                pPos = new v3d(pPos2D.x, pPos2D.y, 0.0f);
            }
            else if (teamPosOverrides != null)
            {
                pPos2D = teamPosOverrides[player.teamPos];
                pPos = new v3d(pPos2D.x, pPos2D.y, 0.0f);
            }
            else
            {
                pPos = player.getPosition(0.0f);
            }
            v3d dif = v3d.sub(vPos, pPos, true);
            float len = v3d.length(dif);
            if (len < closeDist[0])
            {
                closeDist[1] = closeDist[0];
                closePlayers[1] = closePlayers[0];
                closeDist[0] = len;
                closePlayers[0] = playerNum;
            }
            else if (len < closeDist[1])
            {
                closeDist[1] = len;
                closePlayers[1] = playerNum;
            }
        }
        return closePlayers;
    }

    ///-------------------------------------------------------
    /// explicitly gets the clossest player to the centre spot
    /// use for kickoff. this function does not take into account
    /// momentum and so assumes stationary positions
    ///-------------------------------------------------------
    public cPlayer getKickoffTaker()
    {
        // Compares own-half slots with the centre spot instead of live positions. Mirroring
        // through the centre does not change that distance, so the unmirrored slots are enough.
        v2d[] ownHalf = this.formationToOwnHalf(formationMetres);
        v3d centre = new v3d(0.0f, 0.0f, 0.0f);
        float dist = 1000.0f;
        cPlayer closest = null;
        int p;
        cPlayer player;
        List<int> selected = eachPlayer();
        int numSelected = selected.Count;
        for (p = 0; p < numSelected; p++)
        {
            player = players[selected[p]];
            int tp = player.teamPos;
            v3d point = new v3d(ownHalf[tp].x, ownHalf[tp].y, 0.0f);
            float mdist = v3d.dist(point, centre);
            if (mdist < dist)
            {
                dist = mdist;
                closest = player;
            }
        }
        return closest;
    }

    ///-------------------------------------------------------
    /// helper function to get all players who can intercept a kick
    ///-------------------------------------------------------
    public cInterceptors getInterceptors(v3d vStart, v3d vEnd, List<cPlayer> posArray, float minRatio)
    {
        // Each candidate is converted with the opposite direction, flattened, and projected onto
        // the kick line. The ratio compares the ball's time to that point at maximum strike speed
        // with the candidate's sprint time. For example, 20 m at 25 m/s is 0.8 s and a 4 m sprint
        // at 8 m/s is 0.5 s, a ratio of 1.6. A candidate already on the line gives an infinite
        // ratio.
        cMatchSetup M = soccerEngine.matchSetup;
        float attSpeed = M.kick.strike.max;
        float defSpeed = soccerEngine.movement.sprintSpeed;
        float len = 0f;
        float defDist = 0f;
        v3d vPlayer = null;
        float attTime = 0f;
        float defTime = 0f;
        float ratio = 0f;
        v3d min = null;
        List<int> result = new List<int>();
        float bestRatio = 0;
        int bestPlayer = 0;
        int totalPos = posArray.Count;
        for (int p = 0; p < totalPos; p++)
        {
            cPlayer pos = posArray[p];
            v3d posPos = v3d.flattenZ(v3d.pitchPos(-goalDirection, pos.getPosition(0), true), false);
            min = v3d.minPathToLine(posPos, vStart, vEnd);
            vPlayer = v3d.sub(min, vStart, true);
            defDist = v3d.dist(min, posPos);
            len = v3d.length(vPlayer);
            attTime = len / attSpeed;
            defTime = defDist / defSpeed;
            ratio = attTime / defTime;
            if (ratio > minRatio)
            {
                // Qualifying candidates are listed by team position, while bestPlayer is an index
                // into posArray.
                result.Add(pos.teamPos);
                if (ratio > bestRatio)
                {
                    bestRatio = ratio;
                    bestPlayer = p;
                }
            }
        }
        return new cInterceptors(bestRatio, bestPlayer, result);
    }

    ///-------------------------------------------------------
    /// after goal, get them back on track
    ///-------------------------------------------------------
    public float returnPlayersToTunnel(float speed)
    {
        // Every on-pitch player jogs to the tunnel point at a random jog speed. The longest
        // arrival time is returned.
        float x = 0;
        float y = 0;
        float maxTime = 0;
        float or = 0;
        v3d dest = v3d.clone(soccerEngine.places.tunnel);
        int p;
        cPlayer player;
        List<int> selected = eachPlayer();
        int numSelected = selected.Count;
        for (p = 0; p < numSelected; p++)
        {
            player = players[selected[p]];
            x = dest.vx;
            y = dest.vy;
            or = player.move(new v3d(x, y, 0), 1, mov.randSpeed("jog"), 0.0f, 0.0f, 1.0f);
            if (or > maxTime)
            {
                maxTime = or;
            }
        }
        return maxTime;
    }

    ///-------------------------------------------------------
    /// generates the penalty kick position and the position
    /// the keeper needs to be in to save the kick
    /// for the catapult shooting mechanism
    ///-------------------------------------------------------
    public v3d[] getPenaltyBallAndKickerPos(cPlayer kickTaker, int direction = 0)
    {
        // Returns the kicker's standing point first and the ball spot second. A non-zero direction
        // overrides this side's.
        int goalDir = this.goalDirection;
        if (direction != 0)
        {
            goalDir = direction;
        }
        cPlaces places = soccerEngine.places;
        v3d pos = v3d.clone(places.penaltySpot[1]);
        pos.vx *= goalDir;
        v3d kickWith = null;
        float penPlateX = places.penaltyArea[0].bottomRight.vx;
        float penSpotX = places.penaltySpot[0].vx;
        // The kicker's offset is random, between half and all of the gap from penalty spot 0 to
        // the area's edge, and turned by 5 to 10 degrees (PI/36 to PI/18).
        float maxPenDist = penPlateX - penSpotX;
        float radDist = soccerEngine.rand.minMax(maxPenDist / 2.0f, maxPenDist);
        float ang = soccerEngine.rand.minMax(Mathf.PI / 36f, Mathf.PI / 18f);
        v3d radOffset = new v3d(radDist, 0f, 0f);
        v3d.rotateXY(radOffset, ang, false);
        // For +x the offset's x is subtracted from the spot; for -x it is added. The offset's y is
        // added in both cases.
        if (goalDir > 0)
        {
            kickWith = new v3d(pos.vx - radOffset.vx, pos.vy + radOffset.vy, 0);
        }
        else
        {
            kickWith = v3d.add(pos, radOffset, true);
        }
        v3d[] data = new v3d[] { kickWith, pos };
        return data;
    }

    ///-------------------------------------------------------
    /// selects the end location of a goal kick
    ///-------------------------------------------------------
    public Dictionary<string, object> getGoalKickBallAndKickerPos()
    {
        // ballSize is 104, so ballSize / 2 is 52. The kicker's x is 3 - 52 = -49 and the ball's x
        // is the goal area depth minus 52. Both y values are half the goal area width minus 1.
        // Signs flip with the direction of play and with the sign of the "pPos" y, which the state
        // info must hold.
        float ballSize = 104;
        cMatchSetup.cDimensions cDim = soccerEngine.matchSetup.dimensions;
        float goalY = ((v3d)soccerEngine.match.engineStateInfo["pPos"]).vy;
        // Values are boxed floats, so the flips below cast them back to float before negating.
        Dictionary<string, object> result = new Dictionary<string, object>{
            {"xPos",(3-ballSize/2)},
            {"yPos",((cDim.goalarea.y/2)-1)},
            {"xBallPos",(cDim.goalarea.x-(ballSize/2))},
            {"yBallPos",((cDim.goalarea.y/2) -1)}
        };

        if (goalDirection < 0)
        {
            result["xBallPos"] = -(float)result["xBallPos"];
            result["xPos"] = -(float)result["xPos"];
        }

        if (goalY < 0)
        {
            result["yBallPos"] = -(float)result["yBallPos"];
            result["yPos"] = -(float)result["yPos"];
        }
        return result;
    }

    ///-------------------------------------------------------
    /// deterimes how long
    /// before the kicker can reach the kickBall
    ///-------------------------------------------------------
    public float kickerIntercept(cPlayer kickTaker, v3d kickPos, float time)
    {
        // Kicks the ball toward kickPos with a speed range of 5 to 25 and angle PI/6. It then
        // samples 2 s of the path at 30 per second and asks the taker to catch it at jog pace.
        cMatch M = soccerEngine.match;
        //determine ball path
        p3d p = kickTaker.calcKick(kickPos, new cRange(5, 25), Mathf.PI/6);
        soccerEngine.match.ball.kick(p, false, false);

        //determine ball end
        v3d endPos;
        v3d[] ballPoints = p.genPoints(M.ball, 2.0f, 1.0f / 30.0f, true);
        List<int> idxList = p3d.prunePoints(ballPoints, M.ball.posListLength, true);

        //run catch up calc.
        float InterceptTime = kickTaker.interceptPointList(idxList, ballPoints, idxList.Count - 1, 1.0f / 30.0f, 0.0f, cMatchSetup.movements["jog"]);
        // On success the pruned index maps back to a sample number, so sample 45 gives 1.5 s.
        // Otherwise the ball's position at 6 s is the target and the time is at least 6. The
        // result never drops below the time passed in or the taker's travel time.
        if (InterceptTime >= 0)
        {
            int last = idxList[(int)InterceptTime];
            time = Mathf.Max(time, last * 1.0f / 30.0f);
            endPos = M.ball.getPosition(time);
        }
        else
        {
            endPos = M.ball.getPosition(6);
            time = Mathf.Max(time, 6);
        }
        time = Mathf.Max(time, kickTaker.move(endPos, 1, cMatchSetup.movements["jog"], 0.0f, 0.0f, 1.0f));
        return time;
    }

    ///-------------------------------------------------------
    /// selects the player taking the dead ball.
    /// all of the other players form a wall based
    /// on rule restrictions
    ///-------------------------------------------------------
    public cDeadballPlayerNum deadballPlayerSelect(cPlayer kickTaker, v3d kickPos, v3d formationPos, string type = "")
    {
        // The ball is relaunched from its current position and velocity so its next 4 s can be
        // sampled.
        cMatch M = soccerEngine.match;
        cBall ball = M.ball;
        float speed = cMatchSetup.movements["jog"];
        v3d bPos = ball.getPosition(0);
        v3d bVel = ball.getVelocity(0);
        p3d p = new p3d(bPos, bVel);
        M.ball.kick(p, true, true);

        //determine ball path
        int plNum = 0;
        float time = 8;
        v3d endPos = null;
        v3d[] ballPoints = p.genPoints(ball, 4.0f, 1.0f / 30.0f, true);
        List<int> idxList = p3d.prunePoints(ballPoints, ball.posListLength, true);
        //find any potential interception
        cInterception i = checkInterception(ballPoints, idxList, 1.0f / 30.0f, idxList.Count - 1, 0.0f, new List<int>(), speed);
        if (i.player != null)
        {
            plNum = i.player.playerNum;
            int idx = idxList[i.index];
            time = idx * 1.0f / 30.0f;
            endPos = M.ball.getPosition(time);
            cPlayer p2 = players[plNum];
            p2.move(endPos, 2, speed, time, 0.0f, 1.0f);
        }
        else
        {
            // Without an interceptor the ball's position after 8 s is the target, and the nearest
            // player by x plus y distance walks there.
            endPos = M.ball.getPosition(time);
            plNum = getClosePlayer(endPos, 0);
            cPlayer p3 = players[plNum];
            p3.move(endPos, 1, speed, 0.0f, 9.0f, 1.0f);
        }

        // The taker walks to kickPos unless he is the player collecting the ball.
        if (kickTaker.playerNum != plNum)
        {
            kickTaker.move(kickPos, 1, speed, 0.0f, 9.0f, 1.0f);
        }
        // Kickoff and shootout types skip formation scaling; "direct" and "wide" types get
        // pullScale 1.
        if ((type != "kickoff") && (type != "shootout") && (type != "throwin"))
        {
            cFormationOptions options1 = new cFormationOptions();
            options1.speed = 4.0f;
            options1.destOffside = true;
            if (type == "throwin" || type == "direct" || type == "wide")
            {
                options1.pullScale = 1.0f;
            }
            scaleFormations(formationPos, homeAway, options1, options1, time);
        }
        // State 0 tells processFreeKick and processPenalty that the taker does not have the ball
        // yet.
        return new cDeadballPlayerNum(plNum, time, 0);
    }

    ///-------------------------------------------------------
    /// deterimnes how long before the receiver
    /// of the deadball pass can kick
    ///-------------------------------------------------------
    public cDeadballPlayerNum deadballReturn(v3d kickPos, v3d formationPos, string type = "")
    {
        cMatch M = soccerEngine.match;
        // The state info must hold "takerNum". The receiver is the current ball holder.
        Dictionary<string, object> inf = M.engineStateInfo as Dictionary<string, object>;
        int takerNum = (int)inf["takerNum"];
        cPlayer takerPlayer = players[takerNum];
        float time = 0.01f;

        //determine receiver
        cPlayer receiver = players[M.playerOnBall];

        if (takerPlayer == null || receiver == null)
        {
            return null;
        }
        // When the taker holds the ball, he walks to kickPos with it attached at heights 0 and
        // 1.2, and state 1 lets the caller move on. Otherwise the ball is sent to kickPos, the
        // timing comes from kickerIntercept, and state stays 0.
        int state = 0;
        //if we need to go anywhere, it's because of return kicks
        if (takerNum == M.playerOnBall)
        {
            receiver.move(kickPos, 1, cMatchSetup.movements["jog"], 0.0f, 9.0f, 1.0f);
            time = Mathf.Max(time, receiver.run.stop);
            M.ball.player = receiver;
            M.ball.playerZPos0 = 0.0f;
            M.ball.playerZPos1 = 1.2f;
            state = 1;

        }

        else
        {
            time = kickerIntercept(takerPlayer, kickPos, time);
        }

        //then let's adjust all the player timelines
        if ((type != "kickoff") && (type != "shootout") && (type != "direct") && (type != "wide") && (type != "throwin"))
        {
            // Reached only for types other than kickoff, shootout, direct, wide and throw-in.
            cFormationOptions options1 = new cFormationOptions();
            options1.speed = 4.0f;
            options1.destOffside = true;
            if (type == "throwin")
            {
                options1.pullScale = 1f;
            }
            scaleFormations(formationPos, homeAway, options1, options1, time);

        }
        return new cDeadballPlayerNum((int)inf["takerNum"], time, state);
    }

    ///-------------------------------------------------------
    /// checks and uses any tactic formation changes to set
    /// formation locations for free kick/throw ins
    ///-------------------------------------------------------
    public float freekickFormations(string fkType, v3d kickPos, v3d formationPos, float t)
    {
        // Positions this side, then the opposition, then pushes opponents out to the wall
        // distance, and finally stretches every run on the match to end at the largest time. The
        // result is never below t.
        cMatch M = soccerEngine.match;
        cMatchSetup.cDimensions cDim = soccerEngine.matchSetup.dimensions;
        cTeam other = getOtherTeam();
        cFormationOptions options1 = new cFormationOptions();
        options1.speed = 4.0f;
        options1.destOffside = true;
        // Direct and wide kicks anchor the shape at x = 45 × goalDirection with pullScale 1,
        // instead of at the caller's point.
        if ((fkType == "direct") || (fkType == "wide"))
        {
            options1.pullScale = 1.0f;
            formationPos = new v3d(45 * goalDirection, 0.0f, 0.0f);
        }

        t = Mathf.Max(formationToBallPos(formationPos, homeAway, options1), t);

        options1 = new cFormationOptions();
        options1.speed = 4.0f;
        // The opposition is shaped with this side's key as the team in play, and without
        // destOffside.
        t = Mathf.Max(other.formationToBallPos(formationPos, homeAway, options1), t);
        t = Mathf.Max(other.fixEncroachment(kickPos, cDim.wall, t), t);
        M.adjustRunSpeeds(t);
        return t;
    }

    ///-------------------------------------------------------
    /// processes the two stages of a free kick
    ///-------------------------------------------------------
    public void processFreeKick()
    {
        // State machine run only by the side awarded the kick. 205 picks a taker and sends the
        // ball to him (206). 206 repeats until he has it, then moves to 105, or back to 205 if the
        // return fails. 105 places the ball and builds any wall (165). 165 walks the taker up and
        // holds everyone still (120). 120 lets the taker choose the kick.
        cMatch M = soccerEngine.match;
        cPlaces cPlaces = soccerEngine.places;
        cPlayResult result = null;
        cTeam other = getOtherTeam();
        float time = 0.1f;
        int state = 0;
        int takerNum = 0;
        int playerOnBall = M.playerOnBall;
        Dictionary<string, object> info = M.engineStateInfo;
        v3d vFoul = null;
        // The foul position comes from the state info when present, otherwise from the ball holder
        // below.
        if (info.ContainsKey("foulPos"))
        {
            vFoul = (v3d)info["foulPos"];
        }
        float freeKickTime;
        string fkType;
        cPlayer taker;

        float endX = 52.0f;
        int doWall = 0;

        if (M.teamInPlay == homeAway)
        {
            if (vFoul == null)
            {
                vFoul = players[playerOnBall].getPosition(0.0f);
            }
            info = new Dictionary<string, object>{
                {"type","freeKick"},
                 {"foulPos",vFoul}
            };
            v3d kickWith = v3d.clone(vFoul);
            // Anchor halfway between the foul and the x = 52 × goalDirection end. With
            // goalDirection 1 and a foul at x = 10 it is (10 + 52) / 2 = 31; with -1 and x = -10
            // it is -31.
            kickWith.vx = (vFoul.vx * goalDirection + endX) * 0.5f * goalDirection;
            if (M.engineState == 120)
            {
                takerNum = M.playerOnBall;
                taker = players[takerNum];
                fkType = M.getFreeKickType(vFoul, taker, goalDirection);
                string playState = "freeKickIndirect";
                if (fkType == "direct")
                {
                    playState = "freeKickDirect";
                }
                else if (fkType == "wide")
                {
                    playState = "freeKickWide";
                }
                Dictionary<string, object> limits = null;
                // Wall players recorded in state 105 are passed to the taker as players to ignore.
                if (M.engineStateInfo.ContainsKey("wallPlayers"))
                {
                    limits = new Dictionary<string, object> { { "ignorePlayers", M.engineStateInfo["wallPlayers"] } };
                }
                result = taker.freeKick(playState, limits);

                // The kick result is written after positioning, so its next state is the one that
                // stands.
                freekickFormations(fkType, vFoul, kickWith, time);
                setMatchState(result);
                playerOnBall = takerNum;
            }
            else
            {
                if (M.engineState == 205)
                {
                    //forces a specific teamPos for set pieces
                    int teamPosOverride = 4;
                    int attMove = 0;
                    // Team position 4 is the preferred candidate when filled; otherwise the
                    // nearest player other than number 1.
                    if (teamPosOverride == 0 || !teamPos.ContainsKey(teamPosOverride))
                    {
                        int[] closest = getClosestPlayers(vFoul, new List<int>() { 1 }); //this makes sure the taker is the closest to the foul. (not the GK)
                        attMove = closest[0];
                    }
                    else
                    {
                        attMove = teamPos[teamPosOverride].playerNum;
                    }
                    fkType = M.getFreeKickType(vFoul, players[attMove], goalDirection);
                    if (fkType == "direct")
                    {
                        takerNum = attMove;
                        kickWith = new v3d(45 * goalDirection, 0, 0);
                    }

                    else if (fkType == "wide")
                    {
                        takerNum = getCornerTaker(vFoul);
                    }
                    else
                    {
                        // For any other type, a foul within 30 m of the x = 52 × -goalDirection
                        // end goes to the keeper slot. With goalDirection 1, a foul at (-40, 0) is
                        // 12 m away.
                        float distance = v3d.dist(vFoul, new v3d(endX * -goalDirection, 0f, 0f));
                        if (distance < 30f)
                        {
                            takerNum = teamPos[1].playerNum;
                        }
                    }

                    // takerNum is still 0 when no rule above chose a player, for instance when
                    // getCornerTaker returns 0.
                    if (takerNum == 0)
                    {
                        int[] closest = getClosestPlayers(vFoul, new List<int>() { 1 });
                        takerNum = closest[0];
                    }

                    taker = players[takerNum];
                    // Taker and type are stored in the info dictionary, so later states read them
                    // back instead of recomputing them.
                    info.Add("takerNum", takerNum);
                    info.Add("fkType", fkType);
                    cDeadballPlayerNum takerData = deadballPlayerSelect(taker, vFoul, kickWith, fkType);
                    state = 206;
                    time = takerData.time;
                    playerOnBall = takerData.playerNum;
                }
                else if (M.engineState == 206)
                {
                    fkType = (string)M.engineStateInfo["fkType"];
                    cDeadballPlayerNum receiverData = deadballReturn(vFoul, kickWith, fkType);
                    if (receiverData != null)
                    {
                        if (receiverData.state == 0)
                        {
                            state = 206;
                        }
                        else
                        {
                            state = 105;
                        }
                        time = receiverData.time;
                        playerOnBall = receiverData.playerNum;
                    }
                    else
                    {
                        state = 205;
                        time = 0.1f;
                        playerOnBall = 1;
                    }
                    info = M.engineStateInfo as Dictionary<string, object>;
                    freekickFormations(fkType, vFoul, kickWith, time);
                }
                else
                {
                    fkType = (string)M.engineStateInfo["fkType"];
                    takerNum = (int)M.engineStateInfo["takerNum"];
                    taker = players[takerNum];
                    info = M.engineStateInfo;
                    if (M.engineState == 105)
                    {
                        M.ball.player = null;
                        // The ball is detached and set stationary on the foul spot, and the taker
                        // sprints to a point 2 m from it.
                        M.ball.kick(new p3d(new v3d(vFoul.vx, vFoul.vy, 0.0f), new v3d(0.0f, 0.0f, 0.0f)), false, false);
                        v3d kickerPos = M.getKickerPos(vFoul, goalDirection, taker, 2.0f);
                        float time1 = taker.move(kickerPos, 1, mov.sprintRange[0], 0.0f, 0.0f, 1.0f);

                        time = Mathf.Max(time, time1);
                        if (fkType == "direct")
                        {
                            // Direct kicks get a wall of 2, raised to 5 when the foul's x lies
                            // from 10 m below to 20 m above border, the negated right-edge x of
                            // penalty area 0.
                            doWall = 2;
                            v3d position = v3d.pitchPos(goalDirection, vFoul, true);
                            float border = cPlaces.penaltyArea[0].bottomRight.vx * -1;
                            if (position.vx > (border - 10) && position.vx < (border + 20))
                            {
                                doWall = 5;
                            }
                            List<int> wallPlayers = new List<int>();
                            float wallTime = other.buildWall(vFoul, doWall, wallPlayers);
                            time = Mathf.Max(wallTime, time);
                            // With 80% probability the wall members are recorded so the taker
                            // ignores them at state 120.
                            if (soccerEngine.rand.Float() > 0.2f)
                            {
                                info["wallPlayers"] = wallPlayers;
                            }
                        }

                        time = freekickFormations(fkType, vFoul, kickWith, time);
                        state = 165;
                    }

                    else if (M.engineState == 165)
                    {
                        // The taker jogs onto the ball while everyone else stands still; then both
                        // shapes are set again and scaled to the taker's time.
                        time = taker.move(vFoul, 1, mov.randSpeed("jog"), 0.0f, 0.0f, 1.0f);
                        List<int> selected = eachPlayer();
                        int numSelected = selected.Count;
                        for (int p = 0; p < numSelected; p++)
                        {
                            cPlayer player = players[selected[p]];
                            player.standStill();
                        }
                        freekickFormations(fkType, vFoul, kickWith, time);
                        state = 120;
                        cFormationOptions options1 = new cFormationOptions();
                        options1.speed = 4.0f;
                        options1.destOffside = true;
                        freeKickTime = scaleFormations(kickWith, homeAway, options1, options1, time);
                    }
                    playerOnBall = takerNum;
                }
                // Every branch except 120 writes the next state here, keeping the same team in
                // play and action 0.
                M.nextEngineState = state;
                M.nextStateTime = M.time + time;
                M.nextTeamInPlay = M.teamInPlay;
                M.action = 0;
                M.nextPlayerOnBall = playerOnBall;
                M.nextEngineStateInfo = info;
            }
        }
    }

    ///-------------------------------------------------------
    /// moves the player and adjusts player timetimelines
    ///-------------------------------------------------------
    public float formationToPenalty(cPlayer kickTaker, int playerOnBall)
    {
        // The opposing keeper jogs to goal post 1 - dirIndex. Both teams are then shaped around
        // the spot and pushed out of the area and beyond the wall radius, with the taker and ball
        // holder exempt on this side. Returns the latest finishing time, at least 0.01.
        cMatchSetup.cDimensions cDim = soccerEngine.matchSetup.dimensions;
        int index = 1 - this.dirIndex;
        v3d goalPost = soccerEngine.places.goal[index];
        cTeam other = this.getOtherTeam();
        cPlayer otherKeeper = other.teamPos[1];
        float time = 0.01f;
        List<int> ignorePlayers = new List<int> { kickTaker.playerNum, playerOnBall };
        v3d[] bPos = getPenaltyBallAndKickerPos(kickTaker);
        v3d kickPos = bPos[1];
        time = Mathf.Max(otherKeeper.move(goalPost, 1, cMatchSetup.movements["jog"], 0.0f, 0.0f, 1.0f), time);
        time = Mathf.Max(formationToBallPos(kickPos, homeAway), time);
        time = Mathf.Max(fixEncroachment(kickPos, cDim.wall, time, "pen", ignorePlayers), time);
        time = Mathf.Max(other.formationToBallPos(kickPos, homeAway), time);
        time = Mathf.Max(other.fixEncroachment(kickPos, cDim.wall, time, "pen"), time);
        return time;
    }

    ///-------------------------------------------------------
    /// selects the player in the pitch closest to
    /// any pitch coordinate
    ///-------------------------------------------------------
    public int getClosePlayer(v3d vPos, float t, List<int> ignore = null)
    {
        // Nearest by x plus y distance at time t, not straight-line distance. Returns 0 when every
        // player is ignored.
        int minNum = 0;
        float minDist = float.PositiveInfinity;
        v3d vPlayer = null;
        float dist = 0.0f;
        List<int> selected = eachPlayer(ignore);
        int numSelected = selected.Count;
        for (int s = 0; s < numSelected; s++)
        {
            cPlayer player = players[selected[s]];
            vPlayer = player.getPosition(t);
            dist = Mathf.Abs(vPos.vx - vPlayer.vx) + Mathf.Abs(vPos.vy - vPlayer.vy);
            if (dist < minDist)
            {
                minDist = dist;
                minNum = player.playerNum;
            }
        }
        return minNum;
    }

    /// <summary>
    /// Same search as getClosePlayer but returns the player with his distance, or a null player
    /// with infinite distance when nobody qualifies.
    /// </summary>
    public cNearest getClosePlayer2(v3d vPos, float t, List<int> ignore = null)
    {
        cPlayer closest = null;
        float minDist = float.PositiveInfinity;
        v3d vPlayer = null;
        float dist = 0.0f;
        List<int> selected = eachPlayer(ignore);
        int numSelected = selected.Count;
        for (int s = 0; s < numSelected; s++)
        {
            cPlayer player = players[selected[s]];
            vPlayer = player.getPosition(t);
            dist = Mathf.Abs(vPos.vx - vPlayer.vx) + Mathf.Abs(vPos.vy - vPlayer.vy);
            if (dist < minDist)
            {
                minDist = dist;
                closest = player;
            }
        }
        return new cNearest(closest, minDist) ;
    }

    // processes the two stages of a penalty kick
    ///-------------------------------------------------------
    /// move the two respective players into position and
    /// orchestrate the penalty shot
    ///-------------------------------------------------------
    public void processPenalty()
    {
        // Penalty state machine for the side taking it. 106 sends the ball to the taker (112). 112
        // repeats until he has it (then 163). 163 places the ball and walks him back (164). 164
        // starts the run-up and the keeper's move (121). 121 takes the shot.
        cMatch M = soccerEngine.match;
        float time = 0.0f;
        Dictionary<string, object> inf = M.engineStateInfo;
        Dictionary<string, object> data = inf;
        int takerNum = 0;
        v3d kickPos = null;
        cPlayer taker = null;
        cPlayResult result = null;
        v3d vKickerPos = null;
        int state = 0;
        if (data.ContainsKey("takerNum"))
        {
            takerNum = (int)data["takerNum"];
        }

        if (M.teamInPlay == homeAway)
        {
            int playerOnBall = takerNum;
            // A taker stored in the state info is kept; otherwise the best penalty taker is
            // chosen.
            if (takerNum > 0)
            {
                taker = players[takerNum];
            }
            else
            {
                takerNum = getAvailablePenaltyTaker();
                taker = players[takerNum];
            }
            v3d[] bPos = getPenaltyBallAndKickerPos(taker);
            kickPos = bPos[1];
            if (M.engineState == 121)
            {
                Dictionary<string, object> limits = new Dictionary<string, object>
                {
                    {"specialType", cSoccerEngine.specialShotTypes.PEN}
                };
                result = taker.shoot(limits);
                setMatchState(result);
                cFormationOptions options1 = new cFormationOptions();
                options1.playersToIgnore = new List<int> { M.nextPlayerOnBall };
                M.teams[M.nextTeamInPlay].formationToBallPos(M.ball.getPosition(result.t), homeAway, options1);
                cTeam other = M.teams[soccerEngine.otherTeam(M.nextTeamInPlay)];
                other.formationToBallPos(M.ball.getPosition(result.t), homeAway);
            }
            else
            {
                if (M.engineState == 106)
                {
                    cDeadballPlayerNum result2 = deadballPlayerSelect(taker, kickPos, kickPos);
                    time = result2.time;
                    playerOnBall = result2.playerNum;
                    data = new Dictionary<string, object>
                    {
                        {"type", "pen" },
                        {"kickPos", kickPos},
                        {"takerNum", takerNum}
                    };
                    state = 112;
                }
                else if (M.engineState == 112)
                {
                    cDeadballPlayerNum result3 = deadballReturn(kickPos, kickPos);
                    if (result3.state == 0)
                    {
                        state = 112;
                    }
                    else
                    {
                        state = 163;
                    }
                    time = result3.time;
                    playerOnBall = result3.playerNum;
                    data = inf;
                }
                else if (M.engineState == 163)
                {
                    // move players into position
                    M.ball.player = null;
                    M.ball.move(kickPos);
                    vKickerPos = M.getKickerPos(kickPos, goalDirection, taker, 5.0f);
                    taker.move(vKickerPos, 1, mov.walkSpeed, 0.0f, 0.0f, 1.0f);
                    // Wait before the run-up: 2 s plus up to 3 s scaled by urgency. With urgency
                    // 0.5 and a random value of 0.4 it is 2.6 s.
                    time = 2.0f + 3f * soccerEngine.rand.Float() * getUrgency();
                    state = 164;
                }
                else if (M.engineState == 164)
                {
                    // run players forward
                    kickPos = (v3d)data["kickPos"];
                    //modified because taker would sometimes wait until keeper was in place before he would move forward to kick penalty.
                    taker.startVelocity = new v3d(0,0,0);
                    time = taker.move(kickPos, 1, mov.randSpeed("sprint"), 0.0f, 0.0f, 1.0f);

                    state = 121;

                    cPlayer other = getOtherTeam().teamPos[1];
                    //modified because keeuper would sometimes wait until taker was in kick place before he would move to pen position.
                    other.startVelocity = new v3d(0, 0, 0);
                    other.move(other.startPosition, 1, mov.randSpeed("sprint"), 0.0f, 0.0f, 1.0f);
                    formationToBallPos(kickPos, homeAway);
                    getOtherTeam().formationToBallPos(kickPos, homeAway);
                }
                // Penalty positions are reapplied in every pre-shot state. If they finish sooner
                // than the state's time, every run on the match is stretched to it.
                float penTime = formationToPenalty(taker, playerOnBall);
                if (penTime < time)
                {
                    soccerEngine.match.adjustRunSpeeds(time);
                }
                M.nextEngineState = state;
                M.nextStateTime = M.time + time;
                M.nextTeamInPlay = M.teamInPlay;
                M.action = 0;
                M.nextPlayerOnBall = playerOnBall;
                M.nextEngineStateInfo = data;
            }

        }
    }

    ///-------------------------------------------------------
    /// closely looks at encroachment disturbance
    ///-------------------------------------------------------
    public float fixEncroachment(v3d vBallPos, float minDist, float testTime, string type = "", List<int> ignore = null)
    {
        cPlaces cPlaces = soccerEngine.places;
        v3d vPPos = null;

        v3d toCS = null;
        v3d normToCS = null;
        v3d newPos = null;
        float maxTime = 0;
        float time = 0;
        bool boost = false;
        bool encroach = false;
        // When the caller passes a list, this team's keeper number is appended to it, so the
        // caller's list changes.
        if (ignore == null)
        {
            ignore = new List<int>();
        }
        ignore.Add(teamPos[1].playerNum);
        if (type == "pen") boost = true;
        List<int> selected = eachPlayer(ignore);
        int numSelected = selected.Count;
        for (int s = 0; s < numSelected; s++)
        {
            cPlayer player = players[selected[s]];
            encroach = false;
            vPPos = player.getPosition(testTime);
            // Penalty mode first moves anyone inside either area's width, on the far side of its
            // front edge, to 0.5 m outside that edge.
            if (boost) //force players out of penalty area close to keeper. (they should be on goal line)
            {
                cRect pArea = cPlaces.penaltyArea[0];
                float across = pArea.bottomRight.vx;
                if (vPPos.vx < across)
                {
                    if (Mathf.Abs(vPPos.vy) < pArea.bottomRight.vy)
                    {
                        vPPos.vx = across + 0.5f;
                        encroach = true;
                    }
                }
                else if (vPPos.vx > -across)
                {
                    if (Mathf.Abs(vPPos.vy) < pArea.bottomRight.vy)
                    {
                        vPPos.vx = -across - 0.5f;
                        encroach = true;
                    }
                }
            }
            // A player inside the radius is moved onto it along his line from the ball: with 9.15,
            // a player 5 m straight ahead ends 9.15 m ahead. Components that land beyond the
            // corner's coordinates are mirrored back.
            if (player.team.tooCloseToDeadBall(minDist, vBallPos, vPPos))
            {
                toCS = v3d.sub(vPPos, vBallPos, true);
                normToCS = v3d.clone(toCS);
                v3d.normalize(normToCS, false);
                v3d.scale(normToCS, minDist, false);
                vPPos = v3d.add(vBallPos, normToCS, true);
                if (Mathf.Abs(vPPos.vx) > cPlaces.corner.vx)
                {
                    normToCS.vx *= -1;
                }
                if (Mathf.Abs(vPPos.vy) > cPlaces.corner.vy)
                {
                    normToCS.vy *= -1;
                }
                vPPos = v3d.add(vBallPos, normToCS, true);
                encroach = true;
            }
            // Moved players lose their current run and jog to the new point. The longest jog time
            // is returned, or 0 if nobody moved.
            if (encroach)
            {
                player.removeRun();
                time = player.move(vPPos, 1, mov.randSpeed("jog"), 0.0f, 0.0f, 1.0f);
                if (time > maxTime)
                {
                    maxTime = time;
                }
            }
        }
        return maxTime;
    }

    ///-------------------------------------------------------
    /// forms a wall and positions its players in a logical function
    ///-------------------------------------------------------
    public float buildWall(v3d vKickPos, int numPlayersInWall, List<int> wallPlayers)
    {
        // halfBallSize comes to 52.5 and is the |x| limit for wall positions.
        float ballSize = 104;
        float halfBallSize = ballSize / 2 + 0.5f;
        cMatchSetup.cDimensions cDim = soccerEngine.matchSetup.dimensions;
        cPlaces cPlaces = soccerEngine.places;
        cTeam other = getOtherTeam();
        int goalDir = other.goalDirection;
        // The wall starts at the wall distance from the ball, along the line to the post that
        // getFreeKickNearPost picks for the other team's direction, offset by 1.
        v3d vNear = getFreeKickNearPost(vKickPos, 1.0f, goalDir);
        v3d vToNear = v3d.sub(vNear, vKickPos, true);
        float mult = cDim.wall; //basically the same as wall now. 9.15m wall distance.
        v3d wallStartOffset = v3d.clone(vToNear);
        v3d.normalize(wallStartOffset, false);
        v3d.scale(wallStartOffset, mult, false);
        float angle = Mathf.PI / 2; //this means I know which way the wall is facing.
        // The wall extends at 90 degrees to that line. The sign depends on the attacking direction
        // and on which side of half the centre spot's y the ball lies.
        if ((goalDir < 0 && vKickPos.vy > cPlaces.centreSpot.vy / 2) || (goalDir > 0 && vKickPos.vy <= cPlaces.centreSpot.vy / 2))
        {
            angle = -angle;
        }
        v3d dirV = v3d.rotateXY(wallStartOffset, angle, true);
        v3d.normalize(dirV, false);
        v3d startPoint = v3d.add(vKickPos, wallStartOffset, true);
        float off = 0.75f; //half of wall player size. used as a gap between each player
        int p;
        int xO = 0;
        v3d toV = null;
        v3d pos = null;
        float time = 0;
        float maxTime = 0;
        cPlayer cp = null;
        float cBestX = -10000;
        // The player with the greatest x along this team's direction is held still before the wall
        // is selected.
        foreach (KeyValuePair<int, cPlayer> kvp in players)
        {
            cPlayer player = kvp.Value;
            float chx = player.getPosition(0).vx * goalDirection;
            if (chx > cBestX)
            {
                cp = player;//cp here is the player furthest forward.
                cBestX = chx;
            }
        }
        cp.standStill();
        List<int> selected = eachPlayer(new List<int>() { 1, cp.teamPos }, false, 1, -1, true, numPlayersInWall);//select the wall players, excluding the GK and the player furthest forward.
        int numSelected = selected.Count;
        // Wall members are spaced 0.75 m apart along the wall from the start point. A slot whose
        // |x| reaches 52.5 is skipped but still uses its index, which leaves a gap.
        for (p = 0; p < numSelected; p++)
        {
            cPlayer player = players[selected[p]];

            toV = v3d.scale(dirV, xO * off, true); //move the wall player away a bit.
            pos = v3d.add(startPoint, toV, true); //takes the start point and add the wall player offset.
            if (Mathf.Abs(pos.vx) < halfBallSize)
            {
                time = player.move(pos, 1, mov.randSpeed("jog"), 0.0f, 0.0f, 1.0f);
                wallPlayers.Add(player.playerNum);
                if (time > maxTime)
                {
                    maxTime = time;
                }
            }
            xO++;

        }
        return maxTime;
    }

    ///-------------------------------------------------------
    /// the method for select a player for penalty kicks
    ///-------------------------------------------------------
    public int getBestPenaltyTaker(int idx)
    {
        // The highest attribute 24 wins, and >= lets a later player with an equal value take over.
        // idx is not read.
        cPlayer best = null;
        float bestAbility = 0;
        foreach (KeyValuePair<int, cPlayer> kvp in players)
        {
            cPlayer player = kvp.Value;
            if (player.currentAttributes[24] >= bestAbility)
            {
                best = player;
                bestAbility = player.currentAttributes[24];
            }
        }
        return best.playerNum;
    }

    ///-------------------------------------------------------
    /// similar to free kick taker accounts for current status
    ///-------------------------------------------------------
    public int getAvailablePenaltyTaker()
    {
        int requestPlayer = 0;
        requestPlayer = getBestPenaltyTaker(0);
        return requestPlayer;
    }

    ///-------------------------------------------------------
    /// calcs the near post
    ///-------------------------------------------------------
    public v3d getFreeKickNearPost(v3d vBallPos, float offset, int shotDirection)
    {
        cPlaces cPlaces = soccerEngine.places;
        v3d vNearPost = null;
        // Negative shot directions become index 0; other values are used directly as the post
        // index.
        int goalDir = shotDirection;
        if (goalDir < 0)
        {
            goalDir = 0;
        }
        // A ball above the centre spot's y uses the back post with the offset added. Otherwise the
        // front post is used and the offset is subtracted.
        vNearPost = v3d.clone(cPlaces.frontPost[goalDir]);
        //if position > half way down field. use back post.
        if (vBallPos.vy > cPlaces.centreSpot.vy)
        {
            // chanege the target to the back post
            vNearPost = v3d.clone(cPlaces.backPost[goalDir]);
        }
        else
        {
            offset = -offset;
        }

        //the offset is for a wall of (1) players. the closest to the ball. this is how far inside the post the wall will start.
        vNearPost.vy += offset;
        return vNearPost;
    }

    ///-------------------------------------------------------
    /// selects the available deadball taker
    ///-------------------------------------------------------
    public int getAvailableDeadBallTaker(int requestedPlayerNum, v3d kickPos, int ignoreNum)
    {
        // A requested player on the pitch is used as given. Otherwise the formation slot nearest
        // the kick wins, from player number 2 upward and excluding ignoreNum, with 0 when none
        // qualifies.
        float fieldWidth = 104;
        float fieldHeight = 78;
        float minDistance = float.PositiveInfinity;
        int playerNum = 0;
        int tp = 0;
        if ((requestedPlayerNum > 0) && (players.ContainsKey(requestedPlayerNum)))
        {
            playerNum = requestedPlayerNum;
        }
        else
        {
            if (goalDirection < 0)
            {
                // The kick position is mirrored for a -x side so it matches the unmirrored
                // formation.
                kickPos = flipCoords(kickPos, true);
            }
            int p;
            cPlayer player;
            v2d pos;
            v3d pos3D;
            v3d diff;
            float dist;
            List<int> selected = eachPlayer(null, false, 2);
            int numPlayers = selected.Count;
            for (p = 0; p < numPlayers; p++)
            {
                player = players[selected[p]];
                tp = player.teamPos;
                pos = formation[tp - 1];
                // Percentages become centred metres, the first coordinate over 78 and the second
                // over 104: a slot at (75, 50) becomes (19.5, 0).
                pos3D = new v3d((pos.x - 50) / 100 * fieldHeight, (pos.y - 50) / 100 * fieldWidth, 0.0f);
                diff = v3d.sub(pos3D, kickPos, true);
                dist = v3d.length(diff);
                if (dist < minDistance)
                {
                    if (player.playerNum != ignoreNum)
                    {
                        playerNum = player.playerNum;
                        minDistance = dist;
                    }

                }
            }

        }
        return playerNum;
    }

    ///-------------------------------------------------------
    /// choose the corner kick taker
    /// calls the available deadball taker function
    ///-------------------------------------------------------
    public int getCornerTaker(v3d cornerPos)
    {
        int num = 0;
        int teamPosOverride = 4;
        int ignoreNum = 0;
        // Team position 4 is requested when filled. Otherwise the request is 0 and the choice
        // falls back to distance.
        if (teamPos.ContainsKey(teamPosOverride))
        {
            num = teamPos[teamPosOverride].playerNum;
        }
        int taker = getAvailableDeadBallTaker(num, cornerPos, ignoreNum);
        return taker;
    }

    ///-------------------------------------------------------
    /// selects which of the two high low boundaries the
    /// corner kick will be on
    ///-------------------------------------------------------
    public string getCornerYHighLow(v3d crossPos, float farCornerY)
    {
        string cornerYHighLow = "low";
        // Strictly above half of farCornerY counts as "high". With farCornerY 39, y = 20 is high
        // and y = 19.5 is low.
        if (crossPos.vy > farCornerY / 2f)
        {
            cornerYHighLow = "high";
        }
        return cornerYHighLow;
    }

    ///-------------------------------------------------------
    /// checks if a player is within the minimum distance
    /// of the dead ball
    ///-------------------------------------------------------
    public bool tooCloseToDeadBall(float minDist, v3d ballPos, v3d playerPos)
    {
        // A 0.1 m tolerance, compared squared. With minDist 9.15 the limit is 9.05, so a player
        // 9.1 m away is not too close.
        minDist -= 0.1f;
        if (v3d.distSquared(playerPos, ballPos) < minDist * minDist)
        {
            return true;
        }
        return false;
    }

    ///-------------------------------------------------------
    /// handles the stages of a keeper's kick
    ///-------------------------------------------------------
    public void processKeeperKick()
    {
        // Three-step keeper restart for the side in possession. 160 chooses a target and walks the
        // keeper forward for 2 s, 161 sprints another step, and 12 kicks. Tactics are read for the
        // team in play.
        float sideKickOffset = 39;
        float time = 0.01f;
        cPlayer keeper = teamPos[1];
        int goalDir = keeper.team.goalDirection;
        cMatch M = soccerEngine.match;
        string tID = M.teamInPlay;
        cTeamTactics packInf = soccerEngine.match.getTeamTactics(tID);
        cSquad.cInstructions inst = packInf.inst;
        int attackingstyle = inst.attackingstyle;
        v3d vTarget = null;
        Dictionary<string, object> data = M.engineStateInfo;

        if (M.teamInPlay == homeAway)
        {
            if (M.engineState == 160) //160 - keeper with the ball, move to kick position, and search for a receiver
            {
                List<cDecisionScore> scoring = new List<cDecisionScore>();
                float[] minBKPassEq = new float[] { 0 };
                // Pass scoring and long-ball scoring fill the list. If it holds exactly two
                // entries and the second scores higher, the second is used; otherwise the first.
                keeper.getBestPassScore(scoring, minBKPassEq, 0.0f, 2500.0f);

                keeper.getLongBallScore(scoring, 1, minBKPassEq);
                M.ball.player = keeper;
                M.ball.playerZPos0 = M.ball.playerZPos1;
                cPlayer kickReceiver = null;
                vTarget = new v3d(0.0f, 0.0f, 0.0f);
                if (scoring.Count > 0)
                {
                    int kc = 0;
                    if ((scoring.Count == 2) && (scoring[1].score > scoring[0].score))
                    {
                        kc = 1;
                    }
                    vTarget = (v3d)scoring[kc].options["passPos"];
                    kickReceiver = (cPlayer)scoring[kc].options["kickReceiver"];
                }
                else
                {
                    // With no option, the target is x = 0 and a random y within ±31.2 (0.5 × 39 ×
                    // 1.6).
                    vTarget.vy = (soccerEngine.rand.Float() - 0.5f) * sideKickOffset * 1.6f;
                }
                data = new Dictionary<string, object> {
                    {"type","keeperKick"},
			        {"targetPos",vTarget},
			        {"receiver",kickReceiver}
                };
                // The keeper steps 5 m toward the target, kept inside the penalty area with a
                // margin of 9, and the move is timed to take exactly 2 s.
                v3d keeperPos = v3d.pitchPos(goalDir, keeper.getPosition(0.0f), false);
                v3d adjust = v3d.sub(vTarget, keeperPos, true);
                adjust = v3d.scale(v3d.normalize(adjust, false), 5.0f, false);
                v3d.add(keeperPos, adjust, false);
                keeper.clampToPenaltyArea(keeperPos, 9);
                keeper.removeRun();
                time = 2.0f;
                keeper.move(v3d.pitchPos(goalDir, keeperPos, false), 2, soccerEngine.movement.walkSpeed, time, 0.0f, 1.0f);
                M.nextEngineState = 161;
                M.nextStateTime = M.time + time;
                M.nextTeamInPlay = M.teamInPlay;
                M.action = 0;
                M.nextPlayerOnBall = keeper.playerNum;
                M.nextEngineStateInfo = data;
            }
            else if (M.engineState == 161)
            {
                // Second step: ball height 0.5, and another 5 m toward the target with margin 0.5
                // at sprint speed. The sprint's own time sets the delay.
                M.ball.playerZPos1 = 0.5f;
                vTarget = (v3d)data["targetPos"];
                v3d keeperPos = v3d.pitchPos(goalDir, keeper.getPosition(0.0f), false);
                v3d adjust = v3d.sub(vTarget, keeperPos, true);
                adjust = v3d.scale(v3d.normalize(adjust, false), 5.0f, false);
                v3d.add(keeperPos, adjust, false);
                keeper.clampToPenaltyArea(keeperPos, 0.5f);
                keeper.removeRun();
                time = keeper.move(v3d.pitchPos(goalDir, keeperPos, false), 1, soccerEngine.movement.sprintSpeed, 0.0f, 0.0f, 1.0f);
                M.nextEngineState = 12;
                M.nextStateTime = M.time + time;
                M.nextTeamInPlay = M.teamInPlay;
                M.action = 0;
                M.nextPlayerOnBall = keeper.playerNum;
                M.nextEngineStateInfo = data;
            }
            else if (M.engineState == 12)
            {
                cPlayer kickReceiver = (cPlayer)data["receiver"];
                // With no stored receiver, the player nearest the target, excluding number 1,
                // receives.
                if (kickReceiver == null)
                {
                    vTarget = (v3d)data["targetPos"];
                    int passTo = getClosePlayer(vTarget, 0.0f, new List<int> { 1 });
                    kickReceiver = players[passTo];
                }
                vTarget = kickReceiver.getPosition(0.0f);
                // Kicks to the receiver's current position with the keeper excluded from
                // interception, and copies the result straight onto the match.
                cPlayResult result = keeper.longKick(vTarget, Mathf.PI * 0.05f, 0.0f, "both", new List<cPlayer> { keeper }, false, 1000.0f);

                time = result.t;
                M.nextEngineState = result.engineState;
                M.nextEngineStateInfo = result.engineStateInfo;
                M.nextStateTime = M.time + result.t;
                M.nextTeamInPlay = result.teamInPlay;
                M.action = result.action;
                M.nextPlayerOnBall = result.playerOnBall;
            }

            // After every step both shapes are reset around the centre spot, using this step's
            // time.
            formationsToBallPos(time, new v3d(0f, 0f, 0f));
        }

    }

    ///-------------------------------------------------------
    /// runs both kickoff player selection and the state set
    ///-------------------------------------------------------
    public void processKickOff()
    {
        cMatch M = soccerEngine.match;
        cBall ball = M.ball;
        v3d newVel = new v3d(0.0f, 0.0f, 0.0f);
        int plNum = 0;
        int city = 0;
        float time = 3;
        cPlayer p;
        if (M.engineState == 101)
        {
            // Half starts snap players into place (speed 0); other kickoffs use the fast negative
            // mode.
            int speed = -1;
            if (M.halfStart)
            {
                speed = 0;
            }
            int[] positionKickOff = returnPlayersToKickOffPositions(speed, M.teamInPlay);
            plNum = positionKickOff[0];
            city = positionKickOff[1];
            // Kicking side: the nearer of the two chosen players sprints to the centre spot, where
            // the ball is placed, with the state lasting at least 3 s.
            if (M.teamInPlay == homeAway)
            {
                time = Mathf.Max(players[plNum].move(newVel, 1, mov.randSpeed("sprint")), 3);
                ball.player = null;
                ball.move(newVel);
                Dictionary<string, object> data = new Dictionary<string, object>{
                        {"type","kickOff"}
                    };
                // While the substitution flag is present, the state stays at 101 for 1 s with
                // "phase" carried over. The counter rises unless half-time tactics were set. The
                // info must hold "subFudgeCount" and "phase".
                if (M.engineStateInfo.ContainsKey("subFudge"))
                {
                    int count = (int)M.engineStateInfo["subFudgeCount"];
                    data["type"] = "kickOffPrepare";
                    if (!M.halfTimeTactics)
                    {
                        data["subFudge"] = true;
                        data["subFudgeCount"] = count + 1;
                    }
                    M.nextEngineState = 101;
                    data["phase"] = M.engineStateInfo["phase"];
                    time = 1;
                    M.halfTimeTactics = false;
                }
                else
                {
                    // Otherwise state 122 follows, storing the taker and the second player as
                    // receiver.
                    M.nextEngineState = 122;
                    data["taker"] = plNum;
                    data["receiver"] = city;
                }
                M.nextStateTime = M.time + time;
                M.nextTeamInPlay = M.teamInPlay;
                M.action = 0;
                M.nextPlayerOnBall = plNum;
                M.nextEngineStateInfo = data;
            }
        }
        else if (M.engineState == 122)
        {
            if (M.teamInPlay == homeAway)
            {
                // Both teams' players are frozen at their start positions with zero velocity and a
                // fresh run. Play state 1 then begins 0.1 s later.
                cTeam other = this.getOtherTeam();
                foreach (KeyValuePair<int, cPlayer> kvp in players)
                {
                    p = kvp.Value;
                    p.startVelocity = new v3d(0.0f, 0.0f, 0.0f);
                    p.run = new cRun(p.startPosition, new v3d(0.0f, 0.0f, 0.0f), 0.0f);
                }
                foreach (KeyValuePair<int, cPlayer> kvp in other.players)
                {
                    p = kvp.Value;
                    p.startVelocity = new v3d(0.0f, 0.0f, 0.0f);
                    p.run = new cRun(p.startPosition, new v3d(0.0f, 0.0f, 0.0f), 0.0f);
                }
                M.nextEngineState = 1;
                M.nextStateTime = M.time + 0.1f;
                M.nextTeamInPlay = homeAway;
                M.nextPlayerOnBall = M.playerOnBall;

            }
        }

    }

    ///-------------------------------------------------------
    /// moves all v3ds and v2ds flipping the pitch direction
    ///-------------------------------------------------------
    public v3d flipCoords(v3d coord, bool returnVector)
    {
        // Mirrors a point through the centre spot by negating x and y, keeping z, and returns a
        // new vector.
        if (returnVector)
        {
            return new v3d(-coord.vx, -coord.vy, coord.vz);
        }
        return new v3d(-coord.vx, -coord.vy, coord.vz);
    }

    ///-------------------------------------------------------
    /// converts an arena formation on an arena team sheet
    /// to an equivalent 2d coords set of positions
    ///-------------------------------------------------------
    public v2d[] arenaFormation(int formationID)
    {
        // Each on-pitch player's team position (1 to 5) chooses a column through teamPos2match.
        // Columns hold at most 1, 2, 2 and 2 players.
        int[] maxPlayers = new int[] { 1, 2, 2, 2 };
        float[] cols = new float[] { 0, 0, 50, 100 };
        float[] rowSize = new float[] { 0, 60, 33, 33, 33, 33 };
        int[] teamPos2match = new int[] { 0, 1, 1, 3, 3 };
        int[] colCount = new int[5];
        foreach (KeyValuePair<int, cPlayer> kvp in this.playerCache)
        {
            cPlayer player = kvp.Value;
            if (player.onPitch)
            {
                int matchPos = teamPos2match[player.teamPos - 1];
                // Overflow rules: a full column 3 spills to 2 if it has room, else to 1. A full 2
                // spills to 1 when 1 holds fewer than 3, else to 3. A full 1 spills to 2 if it has
                // room, else to 3.
                if (colCount[matchPos] >= maxPlayers[matchPos])
                {
                    switch (matchPos)
                    {
                        case 3:
                            if (colCount[2] < maxPlayers[2])
                            {
                                matchPos = 2;
                            }
                            else
                            {
                                matchPos = 1;
                            }
                            break;
                        case 2:
                            if (colCount[1] < colCount[3])
                            {
                                matchPos = 1;
                            }
                            else
                            {
                                matchPos = 3;
                            }
                            break;
                        case 1:
                            if (colCount[2] < maxPlayers[2])
                            {
                                matchPos = 2;
                            }
                            else
                            {
                                matchPos = 3;
                            }
                            break;
                    }
                }
                colCount[matchPos]++;
            }
        }
        v2d[] data = new v2d[totalPlayers];
        int static1 = 0;
        // Columns sit at x = 0, 0, 50 and 100, with rows centred on 50 and spaced by rowSize[count
        // - 1]. One player sits at 50, two at 20 and 80, three at 17, 50 and 83. Slots fill in
        // column order, and unused entries stay null.
        for (int col = 0; col < 4; col++)
        {
            if (colCount[col] > 0)
            {
                float rowFraction = rowSize[colCount[col] - 1];
                float colX = cols[col];
                float iniRow = rowFraction * (colCount[col] - 1);
                for (int row = 0; row < colCount[col]; row++)
                {
                    data[static1++] = new v2d(colX, row * rowFraction - iniRow / 2 + 50.0f);
                }
            }
        }
        return data;
    }

    ///-------------------------------------------------------
    /// just tells each player what position they need to be.
    /// arena games and the squared state are different
    ///-------------------------------------------------------
    public void initArenaFormation(int formationID){
        formationdata fdata = new formationdata();
        int[][] data = fdata.arenaFormations[formationID];
        // Team positions up to the squad's starting count are flagged on the pitch; the rest get
        // posType 1.
        foreach (KeyValuePair<int, cPlayer> kvp in this.playerCache)
        {
            cPlayer player = kvp.Value;
            if (player.teamPos <= squad.numStart)
            {
                player.onPitch = true;
            }
            else
            {
                player.posType = 1;
            }
        }
    }

    ///-------------------------------------------------------
    /// update one formation for ids
    ///-------------------------------------------------------
    public void setFormation(int formationID)
    {
        // Rebuilds the percentage formation and its metre version, then clears the charge and
        // formationChanged. Code reading formationMetres depends on this having run.
        this.formationID = formationID;
        cFormationData fData = null;
        if (soccerEngine.match.isArena)
        {
            formation = arenaFormation(this.formationID);
        }
        else
        {
            formationdata fdata = new formationdata();
            formationGridToPercentage(fData);
        }
        formationMetres = formationToMetres(formation);
        clearCharge();
        formationChanged = false;
    }

    ///-------------------------------------------------------
    /// adjust the formation, given some context circumstances
    ///-------------------------------------------------------
    public v2d[] formationToPos(v3d vPos, string teamInPlay = "", float biasMod = 0)
    {
        cMatch M = soccerEngine.match;
        float fieldWidth = 104;
        float fieldHeight = 78;
        float halfFieldWidth = fieldWidth / 2;
        float halfFieldHeight = fieldHeight / 2;
        cMatchSetup.cDimensions cDim = soccerEngine.matchSetup.dimensions;
        float penWidth = cDim.penaltyarea.x;
        float penLineX = penWidth + 4;
        float maxX = 0;

        // Tactics are read for the team in possession, so that team's mentality sets the bias for
        // both sides: 0.6 plus 0.2 per step above 3 (mentality 5 gives 1.0), before biasMod is
        // added.
        cTeamTactics packInf = soccerEngine.match.getTeamTactics(M.teamInPlay);
        cSquad.cInstructions inst = packInf.inst;
        int mentality = inst.mentality;

        float bias = 0.6f;
        float maxAttackDist = 25;
        float maxDefenceDist = 5;

        bias += (mentality - 3) * 0.2f;
        bias += biasMod;
        if (teamInPlay == string.Empty)
        {
            teamInPlay = M.teamInPlay;
        }
        bool thisTeamAttacking = teamInPlay == homeAway;
        // Moves the ball to a corner origin, so x runs from 0 to 104 and y from 0 to 78.
        v3d vP = v3d.flattenZ(vPos, true);
        //move from centre field to +x+y as origin
        vP.vx += halfFieldWidth;
        vP.vy += halfFieldHeight;

        // In possession, the shape may reach 25 m past the ball (capped at 104), and its rear
        // starts at half the ball's x, capped at 53.
        if (thisTeamAttacking)
        {
            maxX = vP.vx + maxAttackDist;
            if (maxX > fieldWidth)
            {
                maxX = fieldWidth;
            }
            penLineX = vP.vx * 0.5f;
            if (penLineX > 53)
            {
                penLineX = 53;
            }
        }
        else
        {
            // Out of possession, the shape reaches 5 m past the ball; if that is below 39 it is
            // lifted to 39 with bias 0.1. The rear starts at 0.4 × x + 2.
            maxX = vP.vx + maxDefenceDist;
            if (maxX < halfFieldHeight)
            {
                bias = 0.1f;
                maxX = halfFieldHeight;
            }
            penLineX = vP.vx * 0.4f + 2;
        }
        // The far edge is never below 52. Defending with the ball at x = 20 gives 25, then 39 with
        // bias 0.1, then 52.
        if (maxX < halfFieldWidth)
        {
            maxX = halfFieldWidth;
        }
        // The ball's y offset from centre, capped at ±2, slides the whole shape. A ball at y +10
        // gives a y range of 4 to 78.
        float deepLine = 2;
        //player height allowed to shift
        float deepHeight = vP.vy - halfFieldHeight;
        if (deepHeight < -deepLine)
        {
            deepHeight = -deepLine;
        }
        else if (deepHeight > deepLine)
        {
            deepHeight = deepLine;
        }
        float compPow = deepHeight + deepLine;
        float endDeepLimit = deepHeight + fieldHeight - deepLine;
        v2d[] result = formationCompress(formationMetres, penLineX, maxX, compPow, endDeepLimit, thisTeamAttacking, teamInPlay, bias);
        return result;
    }

    ///-------------------------------------------------------
    /// helper function to selects closets player to mark
    ///-------------------------------------------------------
    public cNearest firstToMark(v3d vPoint)
    {
        cPlayer first = null;
        float earliestTime = 10000.0f;
        // Skips the keeper slot, frozen players, and players on runs not set by formation
        // positioning. Team positions above 3 carry a 2 s penalty, so slot 5 at 1.0 s (3.0 with
        // the penalty) loses to slot 2 at 2.5 s.
        foreach (KeyValuePair<int, cPlayer> kvp in teamPos)
        {
            cPlayer player = kvp.Value;
            if ((player.teamPos == 1) || (player.frozen == true))
            {
                continue;
            }
            if (player.hasRun() && !player.runFromFormation)
            {
                continue;
            }
            float playerTime = player.getInterceptPointTime(vPoint);
            if (player.teamPos > 3)
            {
                playerTime += 2.0f;
            }
            if (playerTime < earliestTime)
            {
                earliestTime = playerTime;
                first = player;
            }
        }
        return new cNearest(first, earliestTime);
    }

    ///-------------------------------------------------------
    /// tells defenders to apply marking pressure
    ///-------------------------------------------------------
    public void markPlayers(float time)
    {
        float threatReduction = 0.8f; //this is the floor of how much of an opposition player's skill will be used against him. (speed vs attributes)
        // Reference point at x = 52 × -goalDirection, used for sorting and for the mark offset.
        v3d vGoal = new v3d(52 * -goalDirection, 0.0f, 0.0f);
        cPlayer player;
        float passDist = 0;
        float stoppingDist = 0.5f;
        cMatch M = soccerEngine.match;
        cTeam other = M.teams[soccerEngine.otherTeam(homeAway)];

        // Opponents other than the keeper slot and the current ball holder are sorted by their
        // distance to that point 0.5 s ahead. The nearest get first pick of markers.
        List<cNearest> distSort = new List<cNearest>();
        foreach (KeyValuePair<int, cPlayer> kvp in other.players)
        {
            player = kvp.Value;
            //exclude team keeper
            if (player.teamPos <= 1)
                continue;
            //exclude team ball possession player
            if ((player.playerNum == M.playerOnBall) && (other.homeAway == M.teamInPlay))
                continue;
            float dist = v3d.dist(vGoal, player.getPosition(stoppingDist));
            distSort.Add(new cNearest(player, dist));
        }
        distSort.Sort((x, y) => x.dist.CompareTo(y.dist));
        for (int i = 0; i < distSort.Count; i++)
        {
            player = distSort[i].player;
            if (player != null)
            {
                //we check if the player should mark, they should be before the halfway line
                v3d vPlayer = player.getPosition(stoppingDist);
                // Only opponents with x × goalDirection below 0 are marked.
                if (vPlayer.vx * goalDirection < passDist)
                {
                    cNearest cn = firstToMark(vPlayer);
                    cPlayer defender = cn.player;
                    if (defender != null)
                    {
                        // The mark point is the opponent's position at the marker's arrival time,
                        // moved 5 m toward the reference point.
                        vPlayer = player.getPosition(cn.dist);
                        v3d attackerPos = v3d.sub(vGoal, vPlayer, true);
                        attackerPos = v3d.normalize(attackerPos, false);
                        v3d.scale(attackerPos, 5.0f, false);
                        vPlayer = v3d.add(vPlayer, attackerPos, false);
                        float speed = defender.maxSpeed();
                        // Speed ranges from 80% to 100% of maximum by attribute 10: at 0.5 it is
                        // 0.8 + 0.5 × 0.2 = 0.9 of maximum.
                        speed *= threatReduction + (defender.currentAttributes[10] * (1.0f - threatReduction));
                        defender.removeRun();
                        float markTime = defender.move(vPlayer, 1, speed);
                        // Marking runs shorter than 0.5 s are stretched to 0.5 s; a 0.25 s run is
                        // scaled by 2.
                        if (markTime < stoppingDist)
                        {
                            cRun.scale(defender.run, stoppingDist / markTime);
                        }
                    }
                }
            }
        }
    }

    ///-------------------------------------------------------
    /// used for throw ins when an attcking player tries to stop
    /// cpu players from marking players.
    ///-------------------------------------------------------
    public float standstill(List<int> playersToIgnore = null, float randDist = 0)
    {
        float fTime = 0.1f;
        float maxTime = 0.1f;
        int numPlayers = totalPlayers;
        cPlayer player = null;
        // Each player without a run glides along his current velocity for speed² / 6 plus randDist
        // and stops there, kept 2 m inside the pitch. At 6 m/s that is 6 m. Returns the longest
        // time, at least 0.1.
        foreach (KeyValuePair<int, cPlayer> kvp in teamPos)
        {
            player = kvp.Value;
            if (playersToIgnore != null && playersToIgnore.IndexOf(player.playerNum) != -1)
            {
                continue;
            }
            if (player.hasRun())
            {
                continue;
            }
            v3d vel = player.getVelocity(0.0f);
            float speed = v3d.length(vel);
            float dist = ((speed * speed) / 6.0f) + randDist;
            v3d target = v3d.add(player.getPosition(0.0f), v3d.scale(vel, dist / speed, false), false);
            player.clampToPitch(target, -2);
            fTime = player.move(target, 1, 0.0f, 0.0f, 0.0f, 1.0f);
            player.runFromFormation = true;
            if (fTime > maxTime)
            {
                maxTime = fTime;
            }
        }

        return maxTime;
    }

    ///-------------------------------------------------------
    /// moves both formations to a selected keypoint
    /// helps defenders to cover
    ///-------------------------------------------------------
    public void formationsToBallPos(float time, v3d ballPos, bool backpass = false, float attackBiasMod = 0, float defenceBiasMod = 0)
    {
        // Team roles come from nextTeamInPlay, so setMatchState must run first. The order is
        // in-play shape, out-of-play marking, out-of-play shape, in-play marking, then workload
        // updates. formationToBallPos skips players for whom hasRun() is true, so this order
        // decides which call sets each run. Both shape calls pass the calling side's key.
        cMatch M = soccerEngine.match;
        cTeam inPlay = M.teams[M.nextTeamInPlay];
        cTeam outOfPlay = M.teams[soccerEngine.otherTeam(inPlay.homeAway)];
        cFormationOptions options = new cFormationOptions();
        options.maxTime = time;
        options.biasMod = attackBiasMod;
        options.destOffside = true;
        inPlay.formationToBallPos(ballPos, homeAway, options);
        outOfPlay.markPlayers(time);
        options.biasMod = defenceBiasMod;
        outOfPlay.formationToBallPos(ballPos, homeAway, options);
        inPlay.markPlayers(time);
        inPlay.updateWorkdone(time);
        outOfPlay.updateWorkdone(time);
    }

    ///-------------------------------------------------------
    /// randomises when the workeddone of players will and runfromformation
    /// can be updated from callign the function
    ///-------------------------------------------------------
    public void updateWorkdone(float time)
    {
        cMatch M = soccerEngine.match;
        int p;
        int numPlayers = 12;
        cPlayer player = null;
        // Passes the time to every filled team position from 1 to 11.
        for (p = 1; p < numPlayers; p++)
        {
            if (teamPos.ContainsKey(p))
            {
                player = teamPos[p];
                player.updateWorkdone(time);
            }
        }
    }

    ///-------------------------------------------------------
    /// players swarm to the ball
    ///-------------------------------------------------------
    public float formationToBallPos(v3d vBallLocation, string teamInPlay, cFormationOptions options = null)
    {
        // Shapes each free player around the ball. The target comes from formationToPos, then
        // keeper logic or the pull toward the ball, then clamps and a speed choice. Returns the
        // longest travel time, at least 0.1.
        if (options == null)
        {
            options = new cFormationOptions();
        }
        cMatch M = soccerEngine.match;
        int goalDir = this.goalDirection;
        float fieldWidth = 104;
        float fieldHeight = 78;
        float halfFieldWidth = fieldWidth / 2.0f;
        float halfFieldHeight = fieldHeight / 2.0f;
        cMatchSetup.cDimensions cDim = soccerEngine.matchSetup.dimensions;
        float penWidth = cDim.penaltyarea.x;

        float fTime = 0.1f;
        float maxTime = 0.1f;

        int pn = 0;
        bool mod = false;
        v3d newPos = new v3d(0, 0, 0);
        float maxX = halfFieldWidth;

        v3d vP = v3d.flattenZ(vBallLocation, true);

        // The ball is converted to this side's frame. xp is the fraction along the pitch (0 at x =
        // -52, 1 at x = 52) and yp the fraction of the width.
        v3d ppos = v3d.pitchPos(goalDir, vP, true);
        float maxTime2 = options.maxTime;
        float xp = (ppos.vx + halfFieldWidth) / fieldWidth;
        float yp = ppos.vy / fieldHeight;
        v2d[] newFormation = this.formationToPos(ppos, teamInPlay, options.biasMod);

        int numPlayers = this.totalPlayers;
        cPlayer player = null;

        // Independent players, ignored team positions and players already running are skipped.
        foreach (KeyValuePair<int, cPlayer> kvp in this.teamPos)
        {
            player = kvp.Value;
            int tp = player.teamPos;
            float speed = options.speed;
            //we want the independent player to stop still, when made independent
            if (player.independent)
            {
                continue;
            }
            if ((options.playersToIgnore != null) && (options.playersToIgnore.IndexOf(tp) != -1))
            {
                continue;
            }
            if (player.hasRun())
            {
                continue;
            }
            pn = player.teamPos;
            if (pn == 1)
            {
                bool oneOnOne = false;
                float ballDistX = ppos.vx + halfFieldWidth;
                float absBallDev = Mathf.Abs(ppos.vy);
                float maxDev = soccerEngine.goalSize[goalDir].vy + 0.5f;
                // Within 25 m of the end line: a ball wide of the post (plus 0.5) at a steep angle
                // (0.85 × atan2 above 0.96 rad) puts the keeper on the post line. Otherwise he
                // stands 6 m from a point 2 m behind the line, toward the ball.
                if (ballDistX < 25)
                {
                    float relAngle = Mathf.Atan2(absBallDev, ballDistX) * 0.85f;
                    if ((absBallDev > maxDev) && (relAngle > 0.9599311f))
                    {
                        newPos.vy = maxDev;
                        if (ppos.vy < 0)
                        {
                            newPos.vy *= -1;
                        }
                        // Similar triangles: with the ball 2 m out and 8 m wide and a 4 m post
                        // line, the keeper's depth is 2 × 4 / 8 = 1 m.
                        newPos.vx = ballDistX * maxDev / absBallDev - halfFieldWidth;
                    }
                    else
                    {
                        newPos = new v3d(ballDistX + 4, ppos.vy, 0.0f);
                        v3d.normalize(newPos, false);
                        v3d.scale(newPos, 6.0f, false);
                        newPos.vx -= halfFieldWidth + 2;
                    }
                    oneOnOne = true;
                    // A keeper within 7 m of the goal point moves at speed 8.
                    v3d keeperPos = player.getPosition(0);
                    keeperPos.vx += goalDir * halfFieldWidth; //flip it.
                    //check if he's at goal line then set speed to 8
                    if (v3d.lengthSquared(keeperPos) < 7 * 7)
                    {
                        speed = 8;
                    }
                }
                if (!oneOnOne)
                {
                    // Normal keeper position: depth is the length fraction times the penalty area
                    // depth, capped at the penalty spot distance. y is the width fraction times
                    // goalSize's y.
                    newPos.vx = xp * penWidth;
                    if (newPos.vx > cDim.penaltyspot)
                    {
                        newPos.vx = cDim.penaltyspot;
                    }
                    newPos.vx -= halfFieldWidth;
                    //GK is the only one on y
                    newPos.vy = yp * soccerEngine.goalSize[goalDir].vy;
                }
            }
            else if (pn > 1)
            {
                // Outfield slot target. With jiggleDist 0, or the ball within it, random jitter of
                // ±3 m in x and ±2 m in y is added.
                newPos.vx = newFormation[pn].x;
                newPos.vy = newFormation[pn].y;
                if ((options.jiggleDist == 0) || (v3d.dist(ppos, newPos) < options.jiggleDist))
                {
                    newPos.vx += soccerEngine.rand.minMax(-3, 3);
                    newPos.vy += soccerEngine.rand.minMax(-2, 2);
                }
                mod = getChargePos(player, newPos);
                if (!mod)
                {
                    // In this side's half, y is squeezed by (x + 57) / 52; at x = -30 that is 27 /
                    // 52, about 0.52.
                    if (ppos.vx < 0)
                    {
                        //when the ball (which we know has just come from Keeper), we want to bunch the players towards the keeper
                        //this will allow them close enough to pick up short passes. The effect diminishes over distance from the goal.
                        newPos.vy *= (newPos.vx + halfFieldWidth + 5) / halfFieldWidth;
                    }

                    //now add ball position effect
                    //pull around point
                    v3d toPos = v3d.sub(newPos, ppos, false);
                    // The offset from the ball is scaled through the pullDist table (see that
                    // field), then the trap line floors x.
                    float distFromBall = v3d.length(toPos);

                    float scaleMod = (cGameutil.scoreFromArray(distFromBall, this.pullDist) - 1) * options.pullScale + 1;
                    v3d.setLengthXY(toPos, distFromBall * scaleMod, false);
                    newPos = v3d.add(toPos, ppos, false);
                    if (newPos.vx < offsideTrapLine)
                    {
                        newPos.vx = offsideTrapLine;
                    }
                }
            }
            // Clamps to the pitch: x from -52 to maxX (52), and y 2 m inside each touchline.
            if (newPos.vx > maxX)
            {
                newPos.vx = maxX;
            }
            if (newPos.vx < -halfFieldWidth)
            {
                newPos.vx = -halfFieldWidth;
            }
            if (newPos.vy < 2 - halfFieldHeight)
            {
                newPos.vy = 2 - halfFieldHeight;
            }
            else if (newPos.vy > halfFieldHeight - 2)
            {
                newPos.vy = halfFieldHeight - 2;
            }
            newPos = v3d.pitchPos(goalDir, newPos, false);
            float speedUsed = 0.0f;
            // Speed 0 means full speed, reduced once the target is over 25 m from the ball with x
            // counted at half. At 32.5 m and maxSpeed 8 that gives 8 - 0.5 × 6 = 5, never below 2.
            // Otherwise speed grows from 4 with distance, clamped to 4–8; 40 m gives 6.
            if (speed == 0)
            {
                float minSpeed = 2;
                speedUsed = player.maxSpeed();
                v3d targetDiff = v3d.sub(vP, newPos, true);
                targetDiff.vx *= 0.5f;
                float targetLen = v3d.length(targetDiff);
                if (targetLen > 25)
                {
                    speedUsed = Mathf.Max(minSpeed, speedUsed - ((targetLen - 25) / 15.0f) * (speedUsed - minSpeed));
                }

            }
            else
            {
                float defDist = v3d.dist(player.getPosition(0), newPos);
                speedUsed = 4 + ((defDist - 15) / 50f) * 4;
                speedUsed = Mathf.Max(4, Mathf.Min(8, speedUsed));
            }
            fTime = player.move(newPos, 1, speedUsed, 0.0f, 0.0f, 1.0f);
            // Runs that finish before options.maxTime are stretched to end exactly then.
            if ((maxTime2 > 0) && (fTime > 0) && (fTime < maxTime2) && (player.run.stop > 0.0001f))
            {
                cRun.scale(player.run, maxTime2 / player.run.stop);
            }
            player.runFromFormation = true;
            if (fTime > maxTime)
                maxTime = fTime;
        }
        // The trap line returns to the end line after every pass.
        this.offsideTrapLine = -halfFieldWidth;
        return maxTime;
    }

    public bool getChargePos(cPlayer player, v3d newPos)
    {
        return false;
    }

    public void checkCharge()
    {

    }

    public void clearCharge()
    {
        charge = -1;
    }

    ///-------------------------------------------------------
    /// any defensive free kick movements get through here
    ///-------------------------------------------------------
    public float scaleFormations(v3d pos, string teamInPlay, cFormationOptions options1, cFormationOptions options2, float maxTime)
    {
        cMatch M = soccerEngine.match;
        // Shapes this side with options1 and the other side with options2, both with the given
        // team in play. It then stretches every run on the match to the latest time, never below
        // maxTime.
        float fTime = formationToBallPos(pos, teamInPlay, options1);
        maxTime = Mathf.Max(maxTime, fTime);
        cTeam satisfied = getOtherTeam();
        fTime = satisfied.formationToBallPos(pos, teamInPlay, options2);
        maxTime = Mathf.Max(maxTime, fTime);
        M.adjustRunSpeeds(maxTime);
        return maxTime;
    }

    ///-------------------------------------------------------
    /// adapts player movement to force positional timelines
    ///-------------------------------------------------------
    public void adjustRunSpeeds(float timeTaken)
    {
        int numPlayers = totalPlayers;
        cPlayer player = null;
        // Only formation-set runs that end early are stretched: stop 2 with timeTaken 3 is scaled
        // by 1.5. A zero stop counts as 0.1, which avoids dividing by zero.
        foreach (KeyValuePair<int, cPlayer> kvp in teamPos)
        {
            player = kvp.Value;
            if (player.runFromFormation && (player.run.stop < timeTaken))
            {
                float tToStop = player.run.stop;
                if (tToStop == 0)
                {
                    tToStop = 0.1f;
                }
                cRun.scale(player.run, timeTaken / tToStop);
            }
        }
    }

    ///-------------------------------------------------------
    /// converts the formation to positions in the team's
    /// own half
    ///-------------------------------------------------------
    public v2d[] formationToOwnHalf(v2d[] formation)
    {
        cMatch M = soccerEngine.match;
        // Compresses between the penalty area depth plus 4 (8 less in arena matches) and 52 in x,
        // and from 2 to 76 in y, with the default bias of 0.5.
        float fieldWidth = 104;
        float fieldHeight = 78;
        cMatchSetup.cDimensions cDim = soccerEngine.matchSetup.dimensions;
        float penWidth = cDim.penaltyarea.x + 4;
        float halfFieldWidth = fieldWidth / 2;
        float deepLine = 2;
        float deepHeight = fieldHeight - 2;

        if (M.isArena)
        {
            penWidth -= 8;
        }
        return this.formationCompress(formation, penWidth, halfFieldWidth, deepLine, deepHeight);
    }

    //convert a 2d measured in one format to another
    public v2d convertCoord(v2d coord, string from, string to)
    {
        // Percent to metres only: (50, 50) becomes (52, 39). Any other pair returns null.
        if ((from == "percent") && (to == "metres"))
        {
            return new v2d((coord.x / 100.0f) * 104, (coord.y / 100.0f) * 78);
        }
        return null;
    }

    ///-------------------------------------------------------
    /// converts a percentage to an metres grid
    ///-------------------------------------------------------
    public v2d[] formationToMetres(v2d[] formation)
    {
        //convert the percentage formation data into half-pitch metres
        v2d[] newForm = new v2d[12];
        int p;
        // Shifts indices up by one so team position tp takes formation[tp - 1]. Slot 0 and null
        // entries stay null; formations longer than 11 do not fit.
        int len = formation.Length;
        for (p = 0; p < len; p++)
        {
            if (formation[p] != null)
            {
                newForm[p + 1] = convertCoord(formation[p], "percent", "metres");
            }
        }
        return newForm;
    }

    ///-------------------------------------------------------
    /// moves all the players together as they approach goal
    ///-------------------------------------------------------
    public v2d[] formationCompress(v2d[] formation, float fromX, float toX, float fromY, float toY, bool thisTeamAttacking = false, string teamInPlay = "", float bias = 0.5f)
    {
        cTeamTactics packInf = soccerEngine.match.getTeamTactics(this.homeAway);
        cSquad.cInstructions inst = packInf.inst;
        int mentality = inst.mentality;

        float fieldWidth = 104;
        float fieldHeight = 78;
        float halfFieldWidth = fieldWidth / 2;
        float halfFieldHeight = fieldHeight / 2;
        // Each filled team position's x follows a quadratic curve from fromX through midX (fromX +
        // bias × span) to toX, with t = x / 104. y is scaled by the target span over 78 and
        // shifted by fromY, then both are recentred. With fromX 20.5, toX 52 and bias 0.5, midX is
        // 36.25 and x = 52 maps to -15.75.
        float deltaX = toX - fromX;
        float deltaY = toY - fromY;
        float lengthStretch = deltaY / fieldHeight;
        float midX = bias;
        midX = fromX + midX * deltaX;
        v2d[] newForm = new v2d[formation.Length];

        // Only team positions present in teamPos are filled; the rest of the result stays null.
        foreach (KeyValuePair<int, cPlayer> kvp in this.teamPos)
        {
            cPlayer player = kvp.Value;
            int tp = player.teamPos;
            if (formation[tp] != null)
            {
                if (tp == 1)
                {
                    //goalkeeper should dictate the high point of our pitch, not the semi circle.
                    newForm[tp] = new v2d(formation[tp].x - halfFieldWidth, formation[tp].y - halfFieldHeight);
                }
                else
                {
                    float aggressionMod = 1;
                    float attackMod = 0;
                    //bias depth based on mentality
                    switch (mentality)
                    {
                        case 1:
                            attackMod = -0.075f;
                            break;
                        case 2:
                            attackMod = -0.050f;
                            break;
                        case 3:
                        default:
                            attackMod = 0;
                            break;
                        case 4:
                            attackMod = 0.025f;
                            break;
                        case 5:
                            attackMod = 0.050f;
                            break;
                    }

                    if (thisTeamAttacking)
                    {
                        //let's apply some attack logic here.
                        //depth vs ability and depth based on position in pitch.
                        if (formation[tp].x < 20)
                        {
                            aggressionMod += 0.025f;
                        }
                        else if (formation[tp].x < 40)
                        {
                            aggressionMod += 0.1f;
                        }
                        else if (formation[tp].x < 80)
                        {
                            aggressionMod += 0.15f;
                        }
                        if (((formation[tp].y > 50) || (formation[tp].y < 28)) && (formation[tp].x < 40))
                        {
                            //wider midfielders
                            aggressionMod += 0.05f;
                        }
                        else if (((formation[tp].y > 50) || (formation[tp].y < 28)) && (formation[tp].x < 80))
                        {
                            //wider defenders
                            aggressionMod += 0.15f;
                        }
                    }

                    aggressionMod += attackMod; //apply attack mod.

                    float t = formation[tp].x / fieldWidth;
                    float oneMinusT = 1 - t;
                    //weighted average of start pos to end pos, using midpoint as a bias.
                    newForm[tp] = new v2d(oneMinusT * oneMinusT * fromX + 2 * oneMinusT * t * midX + t * t * toX - halfFieldWidth, formation[tp].y * lengthStretch + fromY - halfFieldHeight);
                }
            }
        }
        return newForm;
    }

    ///-------------------------------------------------------
    /// removes a player from the pitch
    ///-------------------------------------------------------
    public bool removePlayer(int playerIdx)
    {
        bool removed = false;
        int numOnPitch = 0;
        foreach (KeyValuePair<int, cPlayer> kvp in playerCache)
        {
            cPlayer player = kvp.Value;
            if (player.onPitch)
            {
                numOnPitch++;
            }
        }
        // Refuses when three or fewer players are on the pitch. The player must be in players.
        if (numOnPitch > 3)
        {
            players[playerIdx].onPitch = false;
            formationChanged = true;
            removed = true;

        }
        return removed;
    }

    ///-------------------------------------------------------
    /// subs a player onto the pitch and moves another off
    ///-------------------------------------------------------
    public void subOn(int playerOn, int playerOff)
    {
        // Only queues a substitution record on the match; the team itself is not changed here.
        cMatch M = soccerEngine.match;
        M.subStates.Add(new cSubState(homeAway, playerOn, playerOff));
    }

    ///-------------------------------------------------------
    /// replaces a player
    ///-------------------------------------------------------
    public void stateSubOn(int playerOn, int playerOff)
    {
        cPlayer on = null;
        v3d vPos = new v3d(0, 0, 0);//set them to the centre spot, then move them to location after the sub.
        // The incoming player takes the outgoing player's position, or the centre spot when
        // playerOff is 0 or less. Nothing happens if he is already on the pitch. players and
        // teamPos are not touched here; prepareNextState rebuilds them from the onPitch flags.
        if (playerOff > 0)
        {
            vPos = playerCache[playerOff].getPosition(0.0f);
            playerCache[playerOff].onPitch = false;
        }
        if (playerCache.ContainsKey(playerOn))
        {
            on = playerCache[playerOn];
            if (!on.onPitch)
            {
                // Freshness restarts from what remains after work done. Cards 0 to 10 reset,
                // attributes 0 to 28 are copied from the base values, and then the outfield team
                // scales are applied.
                on.freshness = 1.0f - on.workDone;
                on.onPitch = true;
                on.startPosition = vPos;
                on.run = new cRun(on.startPosition, new v3d(0.0f, 0.0f, 0.0f), 0.0f);
                on.justSubbed = true;
                on.startVelocity = new v3d(0.0f, 0.0f, 0.0f);
                on.playerInput = null;
                on.cardList = new List<cTeamCard>();
                for (int c = 0; c < 11; c++)
                {
                    on.cards[c].reset();
                }
                for (int a = 0; a < 29; a++)
                {
                    on.currentAttributes[a] = on.fAttributes[a];
                }
                formationChanged = true;
                on.updateCardAttributes(ofCardScales);
            }
        }
    }

    ///-------------------------------------------------------
    /// deducts the money, set the states into motion.
    ///-------------------------------------------------------
    public void playAbility(AbilityState ability, ConfigPowerCardData abilityData)
    {
        // Flags the latest history state as interrupted and queues the ability state on the match.
        cMatch M = soccerEngine.match;
        M.stateHistory[M.historyLength - 1].interruptState = true;
        M.abilityStates.Add(new cAbilityState(homeAway, ability, abilityData));
    }

    ///-------------------------------------------------------
    /// shows the visuals of a played ability
    ///-------------------------------------------------------
    public void showAbilityVisuals(cVisualAbility serial)
    {
        cMatch M = soccerEngine.match;
        float duration = serial.duration;

        // Ids below 100 show a toast naming the card, indexed by id in the config list; ids of 100
        // and above only animate. The side index is 1 for away and 0 otherwise.
        if (serial.abilityID < 100)
        {
            int side = homeAway == "away" ? 1 : 0;
            GameManager GM = GameObject.Find("GameManager").GetComponent<GameManager>();
            ConfigPowerCardData[] PCD = GM.configData.configPowerCards;
            M.seController.GetDetailsController(serial.playerIndex, side).showAbilityToast(PCD[serial.abilityID].abilityName);
        }
        cPlayer pl1 = this.teamPos[serial.playerIndex];
        cPlayer pl2;
        if (serial.otherPlayers.Length == 0)
        {
            // If there are no targets, the other team's position 2 is used.
            serial.otherPlayers = new int[1];
            serial.otherPlayers[0] = 2;
        }
        // Both lookups index teamPos directly, so those positions must be filled.
        pl2 = getOtherTeam().teamPos[serial.otherPlayers[0]];
        cTeam other = M.teams[soccerEngine.otherTeam(homeAway)];
        // Each case either adds a pitch effect to the acting player or plays an animation. Cases
        // 15, 8, 12, 3, 9 and 11 also make the other side's ball holder roll, which requires that
        // side to hold the ball.
        switch (serial.abilityID)
        {
            case 18: // HEAVYWEIGHT DOUBLER
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_PACE, duration);
                break;
            case 26: // RED BADGE
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_PACE, duration);
                break;
            case 29: // BIG HAT-TRICK
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_PACE, duration);
                break;
            case 24: // TINY GIANT
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_DRIBBLE, duration);
                break;
            case 6: //EARLY WORMER
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_DRIBBLE, duration);
                break;
            case 5: //RESISTER
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_DRIBBLE, duration);
                break;
            case 15: // CATCH A TIGER BY THE TAIL
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_STRONG_TACKLE, duration);
                pl2 = other.players[M.playerOnBall];
                M.seController.MakePlayerRoll(pl2);
                break;
            case 8: // GRIT AND DETERMINATION
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_STRONG_TACKLE, duration);
                pl2 = other.players[M.playerOnBall];
                M.seController.MakePlayerRoll(pl2);
                break;
            case 12: // LITTLE SLICKER
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_STRONG_TACKLE, duration);
                pl2 = other.players[M.playerOnBall];
                M.seController.MakePlayerRoll(pl2);
                break;
            case 3: // SUPERSAVER
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_TACKLE, duration);
                pl2 = other.players[M.playerOnBall];
                M.seController.MakePlayerRoll(pl2);
                break;
            case 9: // HOT PROSPECT
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_TACKLE, duration);
                pl2 = other.players[M.playerOnBall];
                M.seController.MakePlayerRoll(pl2);
                break;
            case 11: // ANGLE KNIGHT
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_TACKLE, duration);
                pl2 = other.players[M.playerOnBall];
                M.seController.MakePlayerRoll(pl2);
                break;
            case 13: // MAN OF IRON I
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_RAGE, duration);
                break;
            case 7: // MAN OF IRON II
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_RAGE, duration);
                break;
            case 0: // MAN OF IRON III
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_RAGE, duration);
                break;
            case 16:
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_KEEPER, duration);
                break;
            case 2:
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_KEEPER, duration);
                break;
            case 21:
             M.pitchEffects.AddPlayerEffect(pl1, PitchEffects.EFFECT_SUPER_KEEPER, duration);
                break;

            // SLIDE ANIMATION
            case 101:
                M.seController.MakePlayerSlideTackle(pl1);
                break;
            // DIVE ANIMATION
            case 103:
                M.seController.MakePlayerDive(pl1, true);
                break;
            // DIVE ANIMATION (RIGHT)
            case 104:
                M.seController.MakePlayerDive(pl1, false);
                break;
            // KICK ANIMATION
            case 106:
                M.seController.MakePlayerShoot(pl1);
                break;
            // PASS ANIMATION
            case 107:
                M.seController.MakePlayerPass(pl1);
                break;
            // LOB ANIMATION
            case 108:
                M.seController.MakePlayerLob(pl1);
                break;

            case 105: //Man of Steel
                M.seController.MakePlayerCelebrate(pl1);
                break;
            case 109: //TIKI TAKA
                M.seController.MakePlayerDribble(pl1);
                break;
        }
    }

    ///-------------------------------------------------------
    /// AN ABILITY DID THIS LOGIC. we need to pass the abilityData to access the limits
    ///-------------------------------------------------------
    public void statePlayAbility(AbilityState ability, ConfigPowerCardData abilityData)
    {
        cMatch M = soccerEngine.match;
        cTeam other = M.teams[soccerEngine.otherTeam(homeAway)];
        float radius = abilityData.powerCardRadius[0];
        v3d bPos = new v3d(0f, 0f, 0f);
        // Collects the affected players, charges the cost, records a visual, then applies
        // attribute scales through cards on the acting slot or the opposing ball holder.
        PlayersAffected playerstatus = GetPlayersAffectedByAbility(ability, abilityData, radius, M, other);
        List<cPlayer> players = playerstatus.players;
        List<cPlayer> otherPlayers = playerstatus.otherPlayers;
        List<cPlayer> originPlayer = playerstatus.originPlayer;
        cPlayer closest = null;
        if (originPlayer != null)
        {
            // The last origin entry is used; team position 5 is the fallback when there is none.
            foreach (cPlayer c in originPlayer)
            {
                closest = c;
            }
        }
        if (closest == null)
        {
            closest = this.teamPos[5];
        }
        bPos = closest.getPosition(M.seController.time - M.time);

        // Cost and duration arrays are indexed by level minus one, so the level must be at least
        // 1.
        power -= abilityData.powerCardCost[ability.level - 1];
        if (this.power < 0)
        {
            this.power = 0;
        }
        PitchEffects PSM = GameObject.Find("EffectsController").GetComponent<PitchEffects>();
        float duration = abilityData.powerCardDuration[ability.level - 1];
        // Card data {0, 1, duration}: the third value is the remaining time that updateCards
        // counts down.
        cTeamCard card = new cTeamCard(ability.abilityID, new float[] { 0, 1, duration }, new Dictionary<string, object>());
        int c2 = 0;
        // Player indexes above 5 map to team position 3, which then receives the card effects.
        if (ability.playerIndex > 5)
        {
            c2 = 3; //substitutes use position 3
        }
        else
        {
            c2 = ability.playerIndex;
        }
        cVisualAbility vis = new cVisualAbility();
        vis.time = M.stateHistory[M.historyLength - 1].time;
        vis.homeAway = homeAway;
        vis.duration = duration;
        vis.abilityID = ability.abilityID;
        vis.playerIndex = c2;
        vis.originCoords[0] = ability.playedAtX;
        vis.originCoords[1] = ability.playedAtY;
        vis.originCoords[2] = ability.playedAtZ;
        if (players.Count > 0)
        {
            vis.players = new int[players.Count];
            for (int c6 = 0; c6 < players.Count; c6++)
            {
                vis.players[c6] = players[c6].teamPos;
            }
        }
        if (otherPlayers.Count > 0)
        {
            vis.otherPlayers = new int[otherPlayers.Count];
            for (int c5 = 0; c5 < otherPlayers.Count; c5++)
            {
                vis.otherPlayers[c5] = otherPlayers[c5].teamPos;
            }
        }
        M.visualAbilities.Add(vis);
        float costPowerCard = abilityData.powerCardCost[ability.level - 1] / 100f;
        closest.workDone = 1;

        // Effect amounts become factors for the chosen level: 20 becomes 1.2 and -15 becomes 0.85.
        float[] convertedPercent = new float[abilityData.effects.Length];
        for (int i = 0; i < abilityData.effects.Length; i++)
        {
            convertedPercent[i] = convertPercentToFactor(abilityData.effects[i].amount[ability.level - 1]);
        }

        // Most cases add the card to the acting slot and set scales on one or two attribute cards,
        // some also with an add value. Cases 15, 8 and 12 act on the opposing ball holder instead.
        switch (ability.abilityID)
        {
            case 1: //$OUT OF THE CLOUDS
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[4].setScale(convertedPercent[1]); //awareness
                teamPos[c2].cards[4].setAdd(1);
                break;
            case 14://LITTLE CATNAP
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[4].setScale(convertedPercent[1]); //awareness
                teamPos[c2].cards[4].setAdd(2);
                break;
            case 19:// BIG CATNAP
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[4].setScale(convertedPercent[1]); //awareness
                teamPos[c2].cards[4].setAdd(6);
                break;
            case 4:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[6].setScale(convertedPercent[1]); //concentration
                teamPos[c2].cards[4].setAdd(5);
                break;
            case 25:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[6].setScale(convertedPercent[1]); //concentration
                teamPos[c2].cards[4].setAdd(3);
                break;
            case 30:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[6].setScale(convertedPercent[1]); //concentration
                teamPos[c2].cards[4].setAdd(3);
                break;
            case 20:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[4].setScale(convertedPercent[1]); //awareness
                teamPos[c2].cards[6].setScale(convertedPercent[2]); //concentration
                teamPos[c2].cards[4].setAdd(4);
                break;
            case 31:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[4].setScale(convertedPercent[1]); //awareness
                teamPos[c2].cards[6].setScale(convertedPercent[2]); //concentration
                teamPos[c2].cards[4].setAdd(4);
                break;
            case 32:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[4].setScale(convertedPercent[1]); //awareness
                teamPos[c2].cards[6].setScale(convertedPercent[2]); //concentration
                teamPos[c2].cards[4].setAdd(4);
                break;
            case 22:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[5].setScale(convertedPercent[1]); //working
                teamPos[c2].cards[5].setAdd(9);
                break;
            case 10:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[5].setScale(convertedPercent[1]); //working
                teamPos[c2].cards[5].setAdd(10);
                break;
            case 23:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[5].setScale(convertedPercent[1]); //working
                teamPos[c2].cards[5].setAdd(7);
                break;
            case 17:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[5].setScale(convertedPercent[1]); //working
                teamPos[c2].cards[5].setAdd(8);
                break;
            case 27:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[5].setScale(convertedPercent[1]); //working
                teamPos[c2].cards[5].setAdd(8);
                break;
            case 28:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[5].setScale(convertedPercent[1]); //working
                teamPos[c2].cards[5].setAdd(8);
                break;
            case 24:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                teamPos[c2].cards[8].setScale(convertedPercent[1]); //workrate
                break;
            case 6:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                teamPos[c2].cards[8].setScale(convertedPercent[1]); //workrate
                break;
            case 5:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                teamPos[c2].cards[8].setScale(convertedPercent[1]); //workrate
                break;
            case 26:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                break;
            case 18:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                break;
            case 29:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                break;
            case 13:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                teamPos[c2].cards[10].setScale(convertedPercent[1]);//stamina
                break;
            case 7:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                teamPos[c2].cards[10].setScale(convertedPercent[1]);//stamina
                break;
            case 0:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                teamPos[c2].cards[10].setScale(convertedPercent[1]);//stamina
                break;
            case 15:
                // Only while defending: the ball holder's card 9 scale becomes 1 minus the first
                // factor, and his work done rises by 1 minus the second factor, capped at 1.
                // Factors 0.7 and 0.8 give a scale of 0.3 and +0.2.
                if (homeAway != M.teamInPlay)
                {
                    cPlayer pl = other.players[M.playerOnBall];
                    pl.cards[9].setScale(1 - convertedPercent[0]); //technique
                    pl.cardList.Add(card.clone());
                    pl.workDone += (1 - convertedPercent[1]);
                    if (pl.workDone > 1)
                    {
                        pl.workDone = 1;
                    }
                }

                break;
            case 8:
                if (homeAway != M.teamInPlay)
                {
                    cPlayer pl = other.players[M.playerOnBall];
                    pl.cards[9].setScale(1 - convertedPercent[0]); //technique
                    pl.cardList.Add(card.clone());
                    pl.workDone += (1 - convertedPercent[1]);
                    if (pl.workDone > 1)
                    {
                        pl.workDone = 1;
                    }
                }
                break;
            case 12:
                if (homeAway != M.teamInPlay)
                {
                    cPlayer pl = other.players[M.playerOnBall];
                    pl.cards[9].setScale(1 - convertedPercent[0]); //technique
                    pl.cardList.Add(card.clone());
                    pl.workDone += (1 - convertedPercent[1]);
                    if (pl.workDone > 1)
                    {
                        pl.workDone = 1;
                    }
                }
                break;
            case 3:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                teamPos[c2].cards[10].setScale(convertedPercent[1]);//stamina
                break;
            case 9:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                teamPos[c2].cards[10].setScale(convertedPercent[1]);//stamina
                break;
            case 11:
                teamPos[c2].cardList.Add(card);
                teamPos[c2].cards[0].setScale(convertedPercent[0]); //finishing
                teamPos[c2].cards[10].setScale(convertedPercent[1]);//stamina
                break;
        }
    }
    /// <summary>
    /// 25 gives 1.25 and -40 gives 0.6.
    /// </summary>
    private float convertPercentToFactor(float percentage)
    {
        //this offers a way to have an easy negative percentage effect.
        return 1f + (percentage / 100f);
    }

    ///-------------------------------------------------------
    /// Updates the ability cards when each state is processed.
    ///-------------------------------------------------------
    public void updateCards(float dt)
    {
        cMatch M = soccerEngine.match;
        int c = 0;
        List<cTeamCard> removed = new List<cTeamCard>();
        // Team cards count down by dt and are removed at zero or below; a 5 s card with dt 0.5
        // lasts 10 calls. Player cards are updated after.
        while (c < cardList.Count)
        {
            cTeamCard card = cardList[c];
            card.data[2] -= dt;
            if (card.data[2] <= 0)
            {
                removed.Add(cardList[c]);
                cardList.RemoveAt(c);
            }
            else
            {
                c++;
            }
        }

        foreach (KeyValuePair<int, cPlayer> kvp in this.players)
        {
            cPlayer player = kvp.Value;
            player.updateCards(dt);
        }

        // When any team card expired, both scale dictionaries are replaced with empty ones before
        // being reapplied.
        if (removed.Count != 0)
        {
            gkCardScales = new Dictionary<int, float>();
            ofCardScales = new Dictionary<int, float>();
            updateCardAttributes(removed);
        }
    }

    ///-------------------------------------------------------
    /// Updates the ability card attributes.
    ///-------------------------------------------------------
    public void updateCardAttributes(List<cTeamCard> removed = null)
    {
        foreach (KeyValuePair<int, cPlayer> kvp in this.players)
        {
            cPlayer player = kvp.Value;
            // Team position 1 gets the keeper scales, and everyone else gets the outfield scales.
            if (player.teamPos == 1)
            {
                player.updateCardAttributes(gkCardScales);
            }
            else
            {
                player.updateCardAttributes(ofCardScales);
            }
        }
    }

    public void updatePower(float dt)
    {
        cMatch M = soccerEngine.match;
        // Every cached player, bench included, recovers work done at dt / rechargeSpeed, floored
        // at 0.
        foreach (KeyValuePair<int, cPlayer> kvp in playerCache)
        {
            cPlayer p = kvp.Value;
            p.workDone -= dt / p.rechargeSpeed;
            if (p.workDone < 0)
            {
                p.workDone = 0;
            }
        }

        // accelerated recharge early in the match clock
        float extra = 2f / 3f;
        // Team power gains dt × 2/3, or dt while the clock is under 60, capped at 10. With dt 3 at
        // clock 30 it gains 3.
        if (M.clock < 60f)
        {
            extra = 1;
        }
        this.power += dt * extra;
        if (this.power > 10)
        {
            this.power = 10;
        }
    }

    ///-------------------------------------------------------
    /// returns all independent players
    ///-------------------------------------------------------
    public List<int> getIndependent(bool useTeamPos = false)
    {
        // Returns player numbers by default, or team positions when useTeamPos is true.
        List<int> ind = new List<int>();
        foreach (KeyValuePair<int, cPlayer> kvp in this.teamPos)
        {
            cPlayer player = kvp.Value;
            if (player.independent)
            {
                if (useTeamPos)
                {
                    ind.Add(player.teamPos);
                }
                else
                {
                    ind.Add(player.playerNum);
                }
            }
        }
        return ind;
    }

    ///-------------------------------------------------------
    /// determines through the state and states
    /// myriad of factors how a forced action will be perform, based on
    /// the real time state of the pitch, the team etc
    ///-------------------------------------------------------
    public void applyInput()
    {
        // Turns each on-pitch player's pending input into movement, or into a forced action for
        // the ball holder. Inputs and independence are cleared in engine states 100 and up and in
        // state 2.
        cMatch M = soccerEngine.match;
        v3d bPos = M.ball.getPosition(0.0f);
        this.forceAction = 0;
        debugAction--;
        cPlayer closest = this.players[this.getClosePlayer(bPos, 0)];
        foreach (KeyValuePair<int, cPlayer> kvp in players)
        {
            cPlayer player = kvp.Value;
            if ((M.engineState >= 100) || (M.engineState == 2))
            {
                player.playerInput = null;
                player.clearIndependent();
                continue;
            }
            if (player.playerInput == null)
            {
                continue;
            }

            M.print("BUTTON: " + this.homeAway + " " + player.playerNum + " " + player.playerInput.actionType);
            cPlayerInput inp = player.playerInput;
            v3d vT = inp.targetLocation;

            float distFromStart = v3d.dist(bPos, player.startPosition);
            float distFromTapp = v3d.dist(vT, player.startPosition);
            // A run (type 2) is dropped when its target is within 8 m of the player's start, or,
            // when defending, when the ball is within 12 m of his start.
            if (inp.actionType == 2)
            {
                if ((distFromTapp < 8.0f) || ((distFromStart < 12.0f) && (M.teamInPlay != homeAway)))
                {
                    player.playerInput = null;
                    continue;
                }
            }
            // Keeper runs are clamped to penalty area 1: x is capped at -goalDirection × its
            // top-left x minus 6, and y is held between its top and bottom edges.
            if ((inp.actionType == 2) && (player.teamPos == 1))
            {
                cRect pa = soccerEngine.places.penaltyArea[1];
                if (inp.targetLocation.vx > -this.goalDirection * pa.topLeft.vx - 6)
                {
                    inp.targetLocation.vx = -this.goalDirection * pa.topLeft.vx - 6;
                }
                if (inp.targetLocation.vy < pa.topLeft.vy)
                {
                    inp.targetLocation.vy = pa.topLeft.vy;
                }
                else if (inp.targetLocation.vy > pa.bottomRight.vy)
                {
                    inp.targetLocation.vy = pa.bottomRight.vy;
                }
            }

            // The ball holder's input becomes the team's forced action. A run input stays pending
            // until it is within 5 m of its target.
            if ((player.playerNum == M.playerOnBall) && (M.teamInPlay == this.homeAway))
            {
                this.forceAction = inp.actionType;
                this.forceActionPlayer = player.playerNum;
                this.forceActionPos = v3d.clone(inp.targetLocation);
                this.forceActionTargetPlayer = inp.targetPlayerID;
                if ((this.forceAction != 2) || (distFromTapp < 5))
                {
                    player.playerInput = null;
                }
                continue;
            }

            //a tackle input makes the player slide towards the ball carrier
            if(inp.actionType == 6)
            {
                // A tackle needs this side to be defending, a ball holder numbered above 1, and a
                // non-independent outfield player. He slides toward the carrier's position 0.2 s
                // ahead, capped at 9 m (a carrier 15 m away gives a 9 m slide). He then stops,
                // gets 0.5 s added, and becomes an independent slider.
                if (M.teamInPlay != homeAway && M.playerOnBall > 1 && !player.independent && player.teamPos > 1)
                {
                    v3d ballPos = M.teams[M.teamInPlay].players[M.playerOnBall].getPosition(0.2f);
                    M.print("TACKLE: "+M.teamInPlay+" "+M.playerOnBall+" "+ballPos.vx+", "+ ballPos.vy);
                    v3d pPos = player.getPosition(0.0f);
                    ballPos = v3d.sub(ballPos, pPos, false);
                    float ballMove2 = v3d.length(ballPos);

                    if (ballMove2 > 9.0f)
                    {
                        ballMove2 = 9.0f;
                    }

                    ballPos = v3d.scale(v3d.normalize(ballPos, false), ballMove2, false);
                    ballPos = v3d.add(ballPos, pPos, false);

                    player.move(ballPos, 1, 20, 0, 0, 10f);

                    //check for the run.stop time.
                    float rStop = player.run.sections[player.run.numSections-1].t;
                    if(rStop > player.run.stop)
                    {
                        ballMove2 *= 1f;
                    }

                    cRun.AddStop(player.run, 30);
                    v3d endPos = player.getPosition(player.run.stop);
                    cRun.addSection(player.run, player.run.stop, endPos, new v3d(0f, 0f, 0f));

                    //slows the player down after
                    player.run.stop += 0.5f;
                    player.setIndependent(indyTypes.SLIDING);
                    player.currentAction = 3.0f;
                }

                player.playerInput = null;
            }
            else if (inp.actionType == 2)
            {
                // Off-ball run inputs move at 1.25 times maximum speed and stay pending; other
                // input types are dropped.
                float playerSpeed = player.maxSpeed();
                playerSpeed *= 1.25f;
                player.move(inp.targetLocation, 1, playerSpeed,0,0, 2.0f);
            }
            else
            {
                player.playerInput = null;
            }
        }
    }

    private cTeam.PlayersAffected GetPlayersAffectedByAbility(AbilityState ability, ConfigPowerCardData abilityData, float radius, cMatch match, cTeam otherTeam)
    {
        cTeam.PlayersAffected playerstatus = new cTeam.PlayersAffected();
        List<cPlayer> players = null;
        List<cPlayer> otherPlayers = null;
        List<cPlayer> originPlayer = null;
        // Deployment 1 uses the acting player, matched by number, who must be on the pitch. If any
        // opponent is inside the radius, the one nearest him is added. Deployment 2 takes everyone
        // on both sides within the radius of the played world point converted to the pitch, with
        // no origin. Deployment 3 adds the acting player and the whole opposing team. Any other
        // value leaves all three lists null.
        switch (abilityData.abilityDeployment)
        {
            case 1: //player affects others in a radius around them
                players = new List<cPlayer>();
                otherPlayers = new List<cPlayer>();
                originPlayer = new List<cPlayer>();
                foreach (KeyValuePair<int, cPlayer> kvp in this.teamPos) //this works for teambuffs that use the radius expressed in the config table
                {
                    if (kvp.Value.playerNum == ability.playerID)
                    {
                        players.Add(kvp.Value);
                        originPlayer.Add(kvp.Value);
                    }
                }
                List<int> closeToAbility = otherTeam.getPlayersInCircle(originPlayer[0].getPosition(match.seController.GetLiveTime()), abilityData.powerCardRadius[0]);
                if (closeToAbility.Count > 0)
                {
                    //this doesn't require an id because it's setting up the visual, not the logic
                    int[] closeToGK = otherTeam.getClosestPlayers(originPlayer[0].getPosition(match.seController.GetLiveTime()));
                    otherPlayers.Add(otherTeam.players[closeToGK[0]]);
                }
                break;
            case 2: //player affects others in a radius around the target
                players = new List<cPlayer>();
                otherPlayers = new List<cPlayer>();
                v3d targetPos = new v3d(0f, 0f, 0f);
                v3d pos = match.seController.worldToPitch(new Vector3(ability.playedAtX, ability.playedAtY, ability.playedAtZ));
                originPlayer = null;
                players = GetPlayersInCircle(pos, radius);
                otherPlayers = otherTeam.GetPlayersInCircle(pos, radius);
                break;
            case 3: //player affets others globally (with no radiuses).
                players = new List<cPlayer>();
                otherPlayers = new List<cPlayer>();
                originPlayer = new List<cPlayer>();
                foreach (KeyValuePair<int, cPlayer> kvp in this.teamPos) //this works for teambuffs that use the radius expressed in the config table
                {
                    if (kvp.Value.playerNum == ability.playerID)
                    {
                        players.Add(kvp.Value);
                        originPlayer.Add(kvp.Value);
                    }
                }
                foreach (KeyValuePair<int, cPlayer> kvp in otherTeam.teamPos)
                {
                    otherPlayers.Add(kvp.Value);
                }
                break;
        }

        playerstatus.players = players;
        playerstatus.otherPlayers = otherPlayers;
        playerstatus.originPlayer = originPlayer;
        return playerstatus;
    }

    /// <summary>
    /// Holder for the three lists GetPlayersAffectedByAbility returns.
    /// </summary>
    private class PlayersAffected
    {
        public List<cPlayer> players;
        public List<cPlayer> otherPlayers;
        public List<cPlayer> originPlayer;

        public PlayersAffected()
        {

        }
    }
}
