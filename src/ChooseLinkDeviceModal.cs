using UnityEngine;
using UnityEngine.UI;

public class ChooseLinkDeviceModal : MonoBehaviour {

	Button LinkAndroid;
    Button LinkOther;
	// Use this for initialization
	void Start () {
        // GameObject.Find only finds active objects; if either is inactive at Start, GetComponent
        // is called on null and throws.
        LinkAndroid = GameObject.Find("LinkAndroid").GetComponent<Button>();
        LinkOther = GameObject.Find("LinkOther").GetComponent<Button>();
	}

	// Update is called once per frame
	void Update () {
		
	}
}
