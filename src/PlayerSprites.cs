using UnityEngine;

/// <summary>
/// Fixed pool of 200 sprites; numSprites counts how many slots are filled.
/// </summary>
public class PlayerSprites : MonoBehaviour {

	public int numSprites = 0;
	public Sprite[] sprites = new Sprite[200];

	// Use this for initialization
	void Start () {
	
	}

	void Update () {
	
	}
}
