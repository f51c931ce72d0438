using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns one match and everything its code shares: the random generator, the setup tables, the
/// movement helper, the pitch places, the goal sizes and the stats. Building it builds and
/// initialises the match.
/// </summary>
public class cSoccerEngine
{
	/// <summary>
	/// Values for the "specialType" shot option. 2 (a direct free kick) is written as a plain
	/// number by its caller.
	/// </summary>
	public static class specialShotTypes
	{
		/// <summary>
		/// Chosen value: any type other than 2 and 3 is treated as open play by the shot code.
		/// </summary>
		public const int OPEN_PLAY = 1;
		public const int PEN = 3;
	}

	public cMatch match;
	public cRandom rand;
	public GameManager gameManager;
	public cMatchSetup matchSetup;
	public cMatchStats matchStats;
	public cMovement movement;
	public cPlaces places;
	/// <summary>
	/// Goal size for each end, keyed by its x sign (-1 or +1): vx net depth, vy half the width
	/// between the posts, vz crossbar height.
	/// </summary>
	public Dictionary<int, v3d> goalSize;

	/// <summary>
	/// The order matters: cMatch.init reads every other member, and the players it builds read
	/// the movement table of cMatchSetup.
	/// </summary>
	public cSoccerEngine(int seed, GameManager gm, int tutorialIdx)
	{
		gameManager = gm;
		rand = new cRandom(seed);
		matchSetup = new cMatchSetup();
		movement = new cMovement(this);
		places = new cPlaces(matchSetup);

		v3d goal = matchSetup.dimensions.goal;
		goalSize = new Dictionary<int, v3d>();
		goalSize.Add(-1, new v3d(goal.vx, goal.vy / 2f, goal.vz));
		goalSize.Add(1, new v3d(goal.vx, goal.vy / 2f, goal.vz));

		matchStats = new cMatchStats();

		match = new cMatch();
		match.init(matchSetup, tutorialIdx, this);
	}

	public string otherTeam(string homeAway)
	{
		if (homeAway == "home")
		{
			return "away";
		}
		return "home";
	}

	/// <summary>
	/// True inside (or on the line of) the penalty area at the end a team playing toward
	/// goalDirection attacks.
	/// </summary>
	public bool inPenaltyArea(v3d pos, int goalDirection)
	{
		cRect area = places.penaltyArea[1];
		return pos.vx * goalDirection >= area.topLeft.vx && Mathf.Abs(pos.vy) <= area.bottomRight.vy;
	}
}

/// <summary>
/// Fixed points of the pitch in absolute coordinates. Two-entry arrays hold [0] the x = -52 end
/// and [1] the x = +52 end.
/// </summary>
public class cPlaces
{
	public v3d[] goal;
	public v3d[] penaltySpot;
	public cRect[] penaltyArea;
	/// <summary>
	/// The post on the -y side of each goal; backPost is the +y one.
	/// </summary>
	public v3d[] frontPost;
	public v3d[] backPost;
	public v3d centreSpot;
	/// <summary>
	/// The corner flag on the +x, +y quarter; the others are its mirror images.
	/// </summary>
	public v3d corner;
	/// <summary>
	/// Chosen points: the tunnel behind the -y touchline at halfway; the benches, indexed by the
	/// team's dirIndex, on its own half out of view (SeController hides y <= -50); the sub
	/// entrances on the -y touchline either side of halfway.
	/// </summary>
	public v3d tunnel;
	public v3d[] bench;
	public v3d[] subEntrance;

	/// <summary>
	/// The pitch is 104 by 78, as everywhere in the engine; the markings come from the setup.
	/// </summary>
	public cPlaces(cMatchSetup setup)
	{
		cMatchSetup.cDimensions dim = setup.dimensions;
		float halfLength = 52f;
		float halfWidth = 39f;
		float areaX = halfLength - dim.penaltyarea.x;
		float areaY = dim.penaltyarea.y / 2f;
		float spotX = halfLength - dim.penaltyspot;
		float postY = dim.goal.vy / 2f;

		goal = new v3d[] { new v3d(-halfLength, 0f, 0f), new v3d(halfLength, 0f, 0f) };
		penaltySpot = new v3d[] { new v3d(-spotX, 0f, 0f), new v3d(spotX, 0f, 0f) };
		penaltyArea = new cRect[] {
			new cRect(new v3d(-halfLength, -areaY, 0f), new v3d(-areaX, areaY, 0f)),
			new cRect(new v3d(areaX, -areaY, 0f), new v3d(halfLength, areaY, 0f))
		};
		frontPost = new v3d[] { new v3d(-halfLength, -postY, 0f), new v3d(halfLength, -postY, 0f) };
		backPost = new v3d[] { new v3d(-halfLength, postY, 0f), new v3d(halfLength, postY, 0f) };
		centreSpot = new v3d(0f, 0f, 0f);
		corner = new v3d(halfLength, halfWidth, 0f);
		tunnel = new v3d(0f, -45f, 0f);
		bench = new v3d[] { new v3d(-10f, -50f, 0f), new v3d(10f, -50f, 0f) };
		subEntrance = new v3d[] { new v3d(-1f, -halfWidth, 0f), new v3d(1f, -halfWidth, 0f) };
	}
}
