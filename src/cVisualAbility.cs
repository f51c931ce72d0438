/*
 * Declares two plain data holders: one for a timed ability effect with its team, players and
 * origin, and one for a team's line-up, instructions and pending flag.
 */
using UnityEngine;

public class cVisualAbility
{
    public float time;
    public int abilityID;               
    public float duration;             
    public string homeAway;            // "home" or "away"
    public int playerIndex;
    public int[] players;
    public int[] otherPlayers;
    /// <summary>
    /// The origin is preallocated as three floats, so it is never null on a new instance.
    /// </summary>
    public float[] originCoords = new float[3];

    public cVisualAbility()
    {
    }
}

public class cTeamTactics
{
    public int[][] lineUp;
    public cSquad.cInstructions inst;
    public bool pending;

    public cTeamTactics()
    {
    }
}
