/*
 * Toggles a selection highlight for a player marker on the pitch and stores that player's shirt ID
 * and keeper flag. The highlight sprite is found in Start on a sibling named SelectedAction, so
 * the selection methods need Start to have run.
 */
using UnityEngine;

public class PlayerPitchButton : MonoBehaviour, PlayerUIElement {

	public bool		selected;
	public int		playerShirtID;
	public bool		isKeeper;

	private SpriteRenderer selectedEffect;

	// Use this for initialization
	void Start () {
		selectedEffect = transform.parent.FindChild("SelectedAction").GetComponent<SpriteRenderer>();
	}

	public void Selected () {
		if(selected)
			Deselected();
		else {
			selectedEffect.enabled = true;
			selected = true;
		}

	}

	public void Deselected () {
		selectedEffect.enabled = false;
		selected = false;
	}

	public void DeselectPlayer () {
		Deselected();
	}

	public void SetPlayer (int playerID, bool keeper) {
		playerShirtID   = playerID;
		isKeeper        = keeper;
	}
}
