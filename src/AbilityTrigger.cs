/*
 * Looks up the MatchCardCycler on the AbilitySlot object at start, and prints a message when a
 * pointer press on this object is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AbilityTrigger : MonoBehaviour, IPointerUpHandler {

    MatchCardCycler cardController;

	// Use this for initialization
	void Start ()
    {
        cardController = GameObject.Find("AbilitySlot").GetComponent<MatchCardCycler>();
	}
	
    public void OnPointerUp(PointerEventData eventData)
    {
        print("Clicked ability");
    }
}
