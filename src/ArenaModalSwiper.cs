/*
 * Turns a horizontal mouse drag of more than 100 pixels into a redraw of the arena modal for the
 * next or previous level.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArenaModalSwiper : MonoBehaviour
{
    private float swipeDeadzone = 100f;
	private Vector2 startPos, endPos;
	public int ArenaLevel;

	void Start () {
		
	}
	
	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			startPos = Input.mousePosition;
		}

		if (Input.GetMouseButtonUp (0)) {
			endPos = Input.mousePosition;

			// Pressing at x 500 and releasing at 350 gives 150, so a leftward swipe shows
			// ArenaLevel+1.
			if(startPos.x - endPos.x > swipeDeadzone){
				ModalController.Instance().DrawArenaModalContent(this.gameObject, ArenaLevel+1);
			}

			if(startPos.x - endPos.x < -swipeDeadzone){
				ModalController.Instance().DrawArenaModalContent(this.gameObject, ArenaLevel-1);

			}
		}
	}
}
