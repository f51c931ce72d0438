using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds button fields that nothing here assigns.
/// </summary>
public class LinkDeviceModal : MonoBehaviour {
	private Button OldDevice;
	private Button NewDevice;
	private Button LinkAndroid;
	private Button LinkOther;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}
}
