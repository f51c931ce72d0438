using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;

/// <summary>
/// Its methods have empty bodies.
/// </summary>
public class DataPackModalController : MonoBehaviour {

	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
    }


    public void showDPSelPanel() {

    }
}
