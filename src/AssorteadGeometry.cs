/*
 * Two small mutable value holders: a 2D float point with zero defaults and a min/max float range.
 */
using UnityEngine;

public class v2d
{
	public float x;
	public float y;

	public v2d(float x=0, float y=0) {
		this.x = x; this.y = y;
	}
}

public class cRange
{
	public float min;
	public float max;

	public cRange(float min, float max) {
		this.min = min; this.max = max;
	}
}
