using System.Collections.Generic;

/// <summary>
/// The fixed tables of the match engine: pitch markings (taken from SeMatchSetup.Dims), kick speed
/// ranges, dead-ball timings, and the shared movement and AI tables.
/// </summary>
public class cMatchSetup
{
	/// <summary>
	/// Player speeds in m/s. Filled at type load, because every cPlayer reads it in its
	/// constructor. Chosen values: walk matches cTeam.WALK_SPEED; sprint stays inside the 7.2-10.4
	/// range of cPlayer.maxSpeed.
	/// </summary>
	public static Dictionary<string, float> movements = new Dictionary<string, float>()
	{
		{"walk", 4f},
		{"jog", 6f},
		{"sprint", 8f}
	};

	/// <summary>
	/// AI thresholds; distances and heights in metres, shot errors in radians per 0.1 of start
	/// height. All chosen values:
	/// shots are considered up to 30 m (headers 12 m), kicked at or below 0.5 m ball height,
	/// volleyed to 1.2 m and headed up to 0.6 m above the header margin; a ball within 6 m of the
	/// goal line and no more than 1 m outside a post is a tap-in aimed 0.5 m inside the post;
	/// placed shots up to 16 m, drives beyond. Free kicks within 20 m of the centre line across
	/// the pitch may be direct when 20-30 m from goal; wider ones within 30 m of the goal line
	/// are crossed.
	/// </summary>
	public static Dictionary<string, float> aiDefines = new Dictionary<string, float>()
	{
		{"maxShotDist", 30f},
		{"maxShotWidth", 30f},
		{"maxHeaderDist", 12f},
		{"maxHeaderWidth", 12f},
		{"narrowShotAllowedWidth", 6f},
		{"maxHeightKick", 0.5f},
		{"maxHeightVolley", 1.2f},
		{"maxAboveHeadHeader", 0.6f},
		{"maxDistTapIn", 6f},
		{"outPostTapIn", 1f},
		{"inPostAimTapIn", 0.5f},
		{"maxDistPlaced", 16f},
		{"maxShotErrH", 0.6f},
		{"maxShotErrV", 0.3f},
		{"maxHeadedShotErrV", 0.5f},
		{"crossFKDistY", 20f},
		{"directFKDistMin", 20f},
		{"directFKDistMax", 30f},
		{"crossFKDistX", 30f}
	};

	public cDimensions dimensions;
	public cKick kick;
	public cTimings timings;

	public cMatchSetup()
	{
		dimensions = new cDimensions(new SeMatchSetup.Dims());
		kick = new cKick();
		timings = new cTimings();
	}

	/// <summary>
	/// Pitch markings in metres, x along the pitch and y across it.
	/// </summary>
	public class cDimensions
	{
		/// <summary>
		/// vx net depth, vy full width between the posts, vz crossbar height.
		/// </summary>
		public v3d goal;
		/// <summary>
		/// x depth from the goal line, y full width.
		/// </summary>
		public v2d penaltyarea;
		public v2d goalarea;
		/// <summary>
		/// Distance of the penalty spot from the goal line.
		/// </summary>
		public float penaltyspot;
		/// <summary>
		/// Distance a wall or any defender keeps from a dead ball.
		/// </summary>
		public float wall;
		public float centreCircle;

		public cDimensions(SeMatchSetup.Dims dims)
		{
			goal = new v3d(dims.goal.x, dims.goal.y, dims.goal.z);
			penaltyarea = new v2d(dims.penaltyarea.x, dims.penaltyarea.y);
			goalarea = new v2d(dims.goalarea.x, dims.goalarea.y);
			penaltyspot = dims.penaltyspot.x;
			wall = dims.wall.r;
			centreCircle = dims.centrecircle.r;
		}
	}

	/// <summary>
	/// Ball speed ranges in m/s; a kick's speed moves from min toward max over 0-60 m of
	/// distance (cPlayer.calcKick). Chosen values: place for passes, touch for kick-offs, strike for
	/// placed shots, drive for power shots, head for headers.
	/// </summary>
	public class cKick
	{
		public cRange place = new cRange(8f, 24f);
		public cRange touch = new cRange(4f, 10f);
		public cRange strike = new cRange(16f, 26f);
		public cRange drive = new cRange(22f, 32f);
		public cRange head = new cRange(8f, 16f);
	}

	/// <summary>
	/// Seconds before a restart: {fixed part, largest random extra}. Chosen values.
	/// </summary>
	public class cTimings
	{
		public float[] cornerReturn = new float[] {3f, 2f};
		public float[] goalKickReturn = new float[] {3f, 2f};
		public float[] throwInReturn = new float[] {2f, 1f};
	}
}
