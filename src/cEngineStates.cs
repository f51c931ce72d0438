using System.Collections.Generic;

/// <summary>
/// Saved state of one side. players[p - 1] holds shirt p; shirts off the pitch stay null.
/// </summary>
public class cTeamState
{
	public cPlayerState[] players;
	public int goalDirection;
	public int charge;

	public cTeamState()
	{
	}
}

/// <summary>
/// Saved state of one player: his run, form counters, work done and live attributes.
/// </summary>
public class cPlayerState
{
	public int playerNum;
	public int teamPos;
	public cRun run;
	public float deadTime;
	public float startTime;
	public float formSuccess;
	public float formTries;
	public float formAddons;
	public float workDone;
	public float[] attributes;
	public cPlayerInput playerInput;

	public cPlayerState()
	{
		// The same 29 slots as cPlayer.currentAttributes.
		attributes = new float[29];
	}
}

/// <summary>
/// A control input given to a player. actionType: 1 pass, 2 run, 3 mark, 4 quick pass, 5 shoot,
/// 6 tackle, 7 special, 8 standing tackle.
/// </summary>
public class cPlayerInput
{
	public int actionType;
	public v3d targetLocation;
	public int targetPlayerID;

	public cPlayerInput()
	{
	}
}

/// <summary>
/// Outcome of an engine decision: the next engine state starts t seconds later with the given
/// info, side in play, action and player on the ball. States from 100 up stop the match clock.
/// </summary>
public class cPlayResult
{
	public float t;
	public int engineState;
	public Dictionary<string, object> engineStateInfo;
	public string teamInPlay;
	public int action;
	public int playerOnBall;
	public bool backpass;

	public cPlayResult()
	{
	}
}
