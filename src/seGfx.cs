/*
 * Computes 2D pitch-marking geometry in pixels for a pitch given in metres, using
 * SeMatchSetup.Dims and a pixels-per-metre scale. The shapes go into a local dictionary keyed by
 * marking name. Straight markings are lists of corner points. Circles and arcs are single
 * PointData entries with a centre, radius and, for arcs, start and end angles in radians. Origin
 * (0, 0) is one corner; x runs along the length and y across the width.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class seGfx
{
	public seGfx ()
	{
	}

	public void getPitchMarkings (float xMetres, float yMetres, float scale)
	{
		SeMatchSetup.Dims dims = new SeMatchSetup.Dims ();

		float xPixels = xMetres * scale;
		float yPixels = yMetres * scale;

		// Half-angle of the D arc, measured from the penalty spot. Example: 16.5 - 11 = 5.5, and
		// acos(5.5 / 9.15) is about 0.926 rad. This is where the 9.15 m circle crosses the
		// penalty-area line.
		float deltax = dims.penaltyarea.x - dims.penaltyspot.x;
		double penwallAngleToTouchline = Math.Acos ((double)(deltax / dims.penwall.r));

		Dictionary<string, PointData[]> markings = new Dictionary<string, PointData[]> ();
	
		// Outer boundary as four corners, clockwise from the origin.
		markings.Add ("touchline", new PointData[] {
			new PointData{ x = 0, y = 0 },
			new PointData{ x = xPixels, y = 0 },
			new PointData{ x = xPixels, y = yPixels },
			new PointData{ x = 0, y = yPixels }
		});

		markings.Add ("hwline", new PointData[] { 
			new PointData{ x = xPixels / 2, y = 0 },
			new PointData{ x = xPixels / 2, y = yPixels }
		});

		markings.Add ("centrecircle", new PointData[] {
			new PointData{ x = xPixels / 2, y = yPixels / 2, radius = dims.centrecircle.r * scale }
		});

		// Spots use a fixed radius of 2 pixels, which does not change with scale.
		markings.Add ("centrespot", new PointData[] {
			new PointData{ x = xPixels / 2, y = yPixels / 2, radius = 2 }
		});

		// Penalty areas are centred on the width. Example at 104 by 78 and scale 1: y runs from 39
		// - 20.15 = 18.85 to 59.15, and x from 0 to 16.5.
		markings.Add ("penaltyarea1", new PointData[] {
			new PointData{ x = 0, y = yPixels / 2 - dims.penaltyarea.y * scale / 2 },
			new PointData{ x = dims.penaltyarea.x * scale, y = yPixels / 2 - dims.penaltyarea.y * scale / 2 },
			new PointData{ x = dims.penaltyarea.x * scale, y = yPixels / 2 + dims.penaltyarea.y * scale / 2 },
			new PointData{ x = 0, y = yPixels / 2 + dims.penaltyarea.y * scale / 2 }
		});

		// Mirror of penaltyarea1, measured inward from x = xPixels.
		markings.Add ("penaltyarea2", new PointData[] {
			new PointData{ x = xPixels, y = yPixels / 2 - dims.penaltyarea.y * scale / 2 },
			new PointData{ x = xPixels - dims.penaltyarea.x * scale, y = yPixels / 2 - dims.penaltyarea.y * scale / 2 },
			new PointData{ x = xPixels - dims.penaltyarea.x * scale, y = yPixels / 2 + dims.penaltyarea.y * scale / 2 },
			new PointData{ x = xPixels, y = yPixels / 2 + dims.penaltyarea.y * scale / 2 }
		});
	
		markings.Add ("penaltyspot1", new PointData[] {
			new PointData{ x = dims.penaltyspot.x * scale, y = yPixels / 2, radius = 2 }
		});

		markings.Add ("penaltyspot2", new PointData[] {
			new PointData{ x = xPixels - dims.penaltyspot.x * scale, y = yPixels / 2, radius = 2 }
		});

		markings.Add ("goalarea1", new PointData[] {
			new PointData{ x = 0, y = yPixels / 2 - dims.goalarea.y * scale / 2 },
			new PointData{ x = dims.goalarea.x * scale, y = yPixels / 2 - dims.goalarea.y * scale / 2 },
			new PointData{ x = dims.goalarea.x * scale, y = yPixels / 2 + dims.goalarea.y * scale / 2 },
			new PointData{ x = 0, y = yPixels / 2 + dims.goalarea.y * scale / 2 }
		});
	
		markings.Add ("goalarea2", new PointData[] {
			new PointData{ x = xPixels, y = yPixels / 2 - dims.goalarea.y * scale / 2 },
			new PointData{ x = xPixels - dims.goalarea.x * scale, y = yPixels / 2 - dims.goalarea.y * scale / 2 },
			new PointData{ x = xPixels - dims.goalarea.x * scale, y = yPixels / 2 + dims.goalarea.y * scale / 2 },
			new PointData{ x = xPixels, y = yPixels / 2 + dims.goalarea.y * scale / 2 }
		});

		// Goals lie outside the pitch. goal1 extends to negative x and goal2 beyond xPixels, each
		// 2 m deep by 7.32 m wide.
		markings.Add ("goal1", new PointData[] {
			new PointData{ x = 0, y = yPixels / 2 - dims.goal.y * scale / 2 },
			new PointData{ x = -dims.goal.x * scale, y = yPixels / 2 - dims.goal.y * scale / 2 },
			new PointData{ x = -dims.goal.x * scale, y = yPixels / 2 + dims.goal.y * scale / 2 },
			new PointData{ x = 0, y = yPixels / 2 + dims.goal.y * scale / 2 }
		});
	
		markings.Add ("goal2", new PointData[] {
			new PointData{ x = xPixels, y = yPixels / 2 - dims.goal.y * scale / 2 },
			new PointData{ x = xPixels + dims.goal.x * scale, y = yPixels / 2 - dims.goal.y * scale / 2 },
			new PointData{ x = xPixels + dims.goal.x * scale, y = yPixels / 2 + dims.goal.y * scale / 2 },
			new PointData{ x = xPixels, y = yPixels / 2 + dims.goal.y * scale / 2 }
		});
	
		// The arc runs from 2π - a to a, wrapping through angle 0, so it covers only the part of
		// the circle past the penalty-area edge, facing +x.
		markings.Add ("D1", new PointData[] {
			new PointData{ x = dims.penaltyspot.x * scale, y = yPixels / 2, radius = dims.penwall.r * scale, 
				startAngle = (float)(2 * Math.PI - penwallAngleToTouchline), endAngle = (float)(penwallAngleToTouchline) }
		});

		// Same arc, shifted by π to face -x from the far penalty spot.
		markings.Add ("D2", new PointData[] {
			new PointData{ x = xPixels - dims.penaltyspot.x * scale, y = yPixels / 2, radius = dims.penwall.r * scale, 
				startAngle = (float)(3 * Math.PI - penwallAngleToTouchline), endAngle = (float)(Math.PI + penwallAngleToTouchline) }
		});
	
		// Each corner gets a quarter circle of 0.915 m. Angles step by π/2 from corner to corner,
		// so each quarter points into the pitch.
		markings.Add ("cornerarc1", new PointData[] {
			new PointData{ x = 0, y = 0, radius = dims.cornerarc.r * scale,
				startAngle = 0, endAngle = Convert.ToSingle(Math.PI/2) }
		});
	
		markings.Add ("cornerarc2", new PointData[] {
			new PointData{ x = xPixels, y = 0, radius = dims.cornerarc.r * scale,
				startAngle = Convert.ToSingle(Math.PI/2), endAngle = Convert.ToSingle(Math.PI) }
		});

		markings.Add ("cornerarc3", new PointData[] {
			new PointData{ x = xPixels, y = yPixels, radius = dims.cornerarc.r * scale,
				startAngle = Convert.ToSingle(Math.PI), endAngle = Convert.ToSingle(Math.PI * 3 / 2) }
		});

		// This arc ends at 0, which is the same direction as 2π, completing the last quarter.
		markings.Add ("cornerarc4", new PointData[] {
			new PointData{ x = 0, y = yPixels, radius = dims.cornerarc.r * scale,
				startAngle = Convert.ToSingle(Math.PI * 3 / 2), endAngle = 0 }
		});
	}

	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}


	/// <summary>
	/// One drawing point. Line vertices leave radius and angles at 0. Circles set radius, and arcs
	/// also set start and end angles in radians.
	/// </summary>
	public class PointData
	{
		public float x;
		public float y;
		public float radius;
		public float startAngle;
		public float endAngle;
	}
}
