/*
 * Keeps a private list of card objects added through AddCardToList. The list exists only after
 * Start has run.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class CardStateController : MonoBehaviour {

	const int IDLE_STATE = 0;
	const int HELD_STATE = 1;
	const int WAITING_STATE = 2;

	List<GameObject> cardsReady;
	GameObject cardBeingPlaced;

	// Use this for initialization
	void Start () {
	
		cardsReady = new List<GameObject>();
	}
	
	public void AddCardToList(GameObject newCard)
	{
		cardsReady.Add(newCard);
	}
}
