/*
 * SeMatchSetup is a MonoBehaviour with empty lifecycle methods. It carries Dims, the set of
 * standard pitch measurements that seGfx reads to draw markings.
 */
using UnityEngine;

public class SeMatchSetup : MonoBehaviour
{
	public SeMatchSetup ()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Pitch measurements in metres; seGfx multiplies them by a pixel scale. Rectangles use x along
	/// the pitch length and y across it. Circles and arcs use r.
	/// </summary>
	public class Dims
	{
		public DimInfo pitchmin = new DimInfo{ x = 90, y = 45 };
		public DimInfo pitchmax = new DimInfo{ x = 120, y = 90 };
		public DimInfo penaltyarea = new DimInfo{ x = 16.5f, y = 40.3f }; 
		public DimInfo goalarea = new DimInfo{ x = 5.5f, y = 18.3f };
		/// <summary>
		/// Only the distance from the goal line is given; y stays 0.
		/// </summary>
		public DimInfo penaltyspot = new DimInfo{ x = 11 };
		/// <summary>
		/// x is the goal depth drawn behind the line, y is the width between posts, and z is the
		/// height.
		/// </summary>
		public DimInfo goal = new DimInfo{ x = 2, y = 7.32f, z = 2.44f };
		public DimInfo post = new DimInfo{ r = 0.05f };
		public DimInfo centrecircle = new DimInfo{ r = 9.15f };
		public DimInfo wall = new DimInfo{ r = 9.15f };
		public DimInfo cornerwall = new DimInfo{ r = 9.15f };
		/// <summary>
		/// seGfx uses this radius, centred on the penalty spot, for the D arc outside the penalty
		/// area.
		/// </summary>
		public DimInfo penwall = new DimInfo{ r = 9.15f };
		public DimInfo cornerarc = new DimInfo{ r = 0.915f };
		
		public class DimInfo
		{
			public float x;	public float y;
			public float z;	public float r;
		};
	};
}
