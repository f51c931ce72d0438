using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match engine's random generator (soccerEngine.rand). Its whole state is one int, so a state
/// saved with getSeed() and given back to setSeed() repeats the same sequence; saved match states
/// rely on this to replay. A linear congruential step; draws use the top 24 bits of the state.
/// </summary>
public class cRandom
{
	int state;

	public cRandom(int seed)
	{
		state = seed;
	}

	public void setSeed(int seed)
	{
		state = seed;
	}

	public int getSeed()
	{
		return state;
	}

	/// <summary>
	/// Advances the state and returns its top 24 bits, 0 to 16777215.
	/// </summary>
	int next24()
	{
		state = unchecked(state * 1103515245 + 12345);
		return (int)((uint)state >> 8);
	}

	/// <summary>
	/// Uniform in [0, 1).
	/// </summary>
	public float Float()
	{
		return next24() / 16777216f;
	}

	/// <summary>
	/// Uniform in [min, max).
	/// </summary>
	public float minMax(float min, float max)
	{
		return min + Float() * (max - min);
	}

	/// <summary>
	/// Whole number from 0 to n - 1.
	/// </summary>
	public int Int(int n)
	{
		return (int)(((long)next24() * n) >> 24);
	}

	/// <summary>
	/// One entry of the list, each equally likely.
	/// </summary>
	public T list<T>(List<T> items)
	{
		return items[Int(items.Count)];
	}

	/// <summary>
	/// Horizontal vector of length r in a random direction.
	/// </summary>
	public v3d randXY(float r)
	{
		float angle = Float() * 2f * Mathf.PI;
		return new v3d(r * Mathf.Cos(angle), r * Mathf.Sin(angle), 0f);
	}

	/// <summary>
	/// Mean of n uniform draws, centred on 0, so it lies in [-0.5, 0.5) and bunches toward 0 as n
	/// grows. Centred because the shot code adds 0.5 to get a 0..1 factor between a kick range's
	/// min and max (cPlayer.selectShotAim).
	/// </summary>
	public float bellCurve(int n)
	{
		float sum = 0f;
		for (int i = 0; i < n; i++)
		{
			sum += Float();
		}
		return sum / n - 0.5f;
	}
}
