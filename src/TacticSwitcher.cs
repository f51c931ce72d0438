/*
 * Makes its button's click toggle the tactics view between squad and power cards.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TacticSwitcher : MonoBehaviour {

	// Use this for initialization
	void Start () {

		gameObject.GetComponent<Button> ().onClick.AddListener (delegate() {
			Tactics.switchTacticViewer();
		});	
	
	}
	
}
