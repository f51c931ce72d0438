/*
 * Holds one snapshot of the match simulation. It covers the clock and period, and the current
 * engine state with its next and previous values. It also holds the seeds, the player and team on
 * the ball, the current action, one cTeamState per side, and the ball state.
 */
using System.Collections.Generic;
using UnityEngine;

public class cState
{
    public float time;
    public float clock;
    public bool interruptState;
    public int currentPeriod;
    public int engineState;
    public float nextStateTime;
    public int nextEngineState;
    public string teamInPlay; // "home" or "away"
    public string nextTeamInPlay; // "home" or "away"
    public int seed;
    public int playerOnBall;
    public int nextPlayerOnBall;
    public int nextSeed;
    public int action;
    public int prevPlayerOnBall;
    public string prevTeamInPlay;
    public int prevAction;
    public float prevStateTime;
    public int prevEngineState;
    /// <summary>
    /// The constructor never creates the three engine-state info dictionaries, so they stay null
    /// until assigned.
    /// </summary>
    public Dictionary<string, object> engineStateInfo;
    public Dictionary<string, object> nextEngineStateInfo;
    public Dictionary<string, object> prevEngineStateInfo;
    public Dictionary<string, cTeamState> teams; // e.g. teams["home"], teams["away"]
    public cBallState ball;

    /// <summary>
    /// Pre-creates the "home" and "away" entries so callers can index teams by those keys directly;
    /// any other key throws KeyNotFoundException.
    /// </summary>
    public cState()
    {
        Dictionary<string, cTeamState> localTeams = new Dictionary<string, cTeamState>();
        localTeams.Add("home", new cTeamState());
        localTeams.Add("away", new cTeamState());
        teams = localTeams;
        ball = new cBallState();
    }
}
