/*
 * Wraps a single SeMatchArena, created in the constructor and held privately.
 */
using UnityEngine;

public class SeMatchRunnerArena : MonoBehaviour
{
	SeMatchArena match;

	public SeMatchRunnerArena ()
	{
		match = new SeMatchArena ();
	}

	public void update (float time)
	{

	}
}
