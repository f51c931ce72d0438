using UnityEngine;

/// <summary>
/// A MonoBehaviour with no behaviour yet.
/// </summary>
public class SeMatchArena : MonoBehaviour {

	public SeMatchArena () { }

	// Use this for initialization
	void Start () {
	
	}
	
}
