using UnityEngine;

/// <summary>
/// Empty behaviour with no logic of its own here.
/// </summary>
public class Tactics1 : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
