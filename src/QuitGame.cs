/*
 * Button that cancels matchmaking through PlayerIOMultiplayer when clicked.
 */
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;

public class QuitGame : MonoBehaviour {
	/// <summary>
	/// When false, no click listener is added, so this component does nothing.
	/// </summary>
	public bool attachedToButton = true;
	// Use this for initialization
	void Start () {
		if(attachedToButton)
		{
			GetComponent<Button>().onClick.AddListener(() => { 

				PlayerIOMultiplayer multiplayer = GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>();
				multiplayer.CancelFindingGame(); 
				
			});
		}
	}
}
