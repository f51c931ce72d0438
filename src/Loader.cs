using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader : MonoBehaviour {

    public GameObject gameControl;
	// Use this for initialization
	void Start () {

		// Creates the controller only when no instance exists, so reloading this scene does not
		// duplicate it.
		if(GameManager.instance == null)
        {
            Instantiate (gameControl);
        }
	}
	
	// Update is called once per frame
	void Update () {

	}
}
