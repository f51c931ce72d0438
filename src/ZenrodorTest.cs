using UnityEngine;

/// <summary>
/// Connects, logs the external IP the network layer reports, then disconnects.
/// </summary>
public class ZenrodorTest : MonoBehaviour {
    public ZenrodorTest() {}

	// Use this for initialization
	void Start () 
	{
		Network.Connect("http://www.google.com");
		// This instance is never used; the log reads Network.player.
		NetworkPlayer ip = new NetworkPlayer();
		Debug.Log("ip is: " + Network.player.externalIP);
		Network.Disconnect();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
