/*
 * Drives one in-match power card through press, select and play, using pointer events and the
 * EventSystem's current selection. A pointer-down on an unselected card starts the press animation
 * and reveals the pitch drop zone; the pointer-up then marks the card selected, and a second
 * pointer-up cancels it. While the card is selected, Update watches the EventSystem's selection:
 * the drop zone triggers Use, and any other object cancels the card. Use charges team 0's energy
 * through SeController, spawns short-lived feedback on the match canvas and clears the selection.
 * SetupData must supply the slot, name and ID before the card is played.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardInputHandler : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

	/// <summary>
	/// Screen pixels per canvas unit, measured once in Update. Dividing a mouse position by these
	/// turns it into canvas anchored coordinates.
	/// </summary>
	float screenWidthScale;
	float screenHeightScale;
	GameObject pitchCollider;
	Animator localAnimator;
	GameObject selected;
	bool isSelected;
	bool zoneLock;
	int cardID;
	int slotNumber;
	string cardName;
	/// <summary>
	/// Stays true until the first Update has measured the canvas scale.
	/// </summary>
	bool runOnce = true;

	Vector2 SIZE_YOUR_HALF = new Vector2 (359f, 240f);
	Vector3 POS_YOUR_HALF = new Vector3 (3f, -88f, 0f);
	Vector2 SIZE_FULL_PITCH = new Vector2 (359f, 474f);
	Vector3 POS_FULL_PITCH = new Vector3 (3f, 29f, 0f);

	public void OnPointerUp(PointerEventData eventData)
	{
		// The first release after a press selects the card; a release on an already selected card
		// cancels it and hides the zone.
		if(!isSelected)
		{
			Select();
		}
		else
		{
			Deselect(true);
		}
	}

	void Start () 
	{
		localAnimator = GetComponent<Animator>();
		isSelected = false;
		pitchCollider = GameObject.Find("ValidPlayZone");
	}

	public void SetupData(int slot, string name, int id)
	{
		cardName = name;
		cardID = id;
		slotNumber = slot;
	}

	public void OnPointerDown(PointerEventData eventData) 
	{
		// Ignored while selected, so the tap that cancels the card does not show the drop zone
		// again.
		if(!isSelected) 
			Press ();
	}

	void Update()
	{
        if (runOnce)
        {
            RectTransform canvasRT = GameObject.Find("MatchCanvas").GetComponent<RectTransform>();
            Rect canvasRect = canvasRT.rect;
            // Example: a 1080-pixel-wide screen over a 360-unit canvas gives 3, so a tap at x 540
            // lands at anchored x 180.
            screenWidthScale = Screen.width / canvasRect.width;
            screenHeightScale = Screen.height / canvasRect.height;
            runOnce = false;
        }

		if (isSelected)
		{
			selected = EventSystem.current.currentSelectedGameObject;

			if (selected != null) {
				// Another power card keeps the drop zone visible, because that card's own press
				// has just shown it; any other target hides the zone.
				if (selected == pitchCollider)
				{
					Use();
					// Clearing the selection stops later frames from calling Use again for the
					// same tap. This matters most when energy was short and the card stays
					// selected.
					EventSystem.current.SetSelectedGameObject(null);
				}
				else if (selected != gameObject)
				{
					// If we deselect from another power card
					if(selected.GetComponent<CardInputHandler>() != null)
						Deselect(false);
					else // We deselect by someplace else
						Deselect(true);
				}				
			}
		}
	}

	void Press()
	{	
		localAnimator.SetBool("Selected", true);
		ShowPlayableZone();
	}

	void Select()
	{
		localAnimator.SetBool("Released", true);
		localAnimator.SetBool("Selected", false);
		localAnimator.SetBool("Confirmed", false);
		localAnimator.SetBool("Reset", false);

		isSelected = true;
	}

	void Use()
	{
		SeController seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
		
		//Check energy is available
		float energyBar = seController.getTeamsPower(0);
		int currentCardCost = seController.getPowerCost(cardID);
		// Energy must strictly exceed the cost; equal energy is refused, and the card stays
		// selected.
		if(energyBar > currentCardCost)
		{
			int nextCardId = seController.getNextCard(cardID, 0);
			string nextCardName = Util.getPowerCardName(nextCardId);
			
			localAnimator.SetBool("Confirmed", true);
			localAnimator.SetBool("Selected", false);
			localAnimator.SetBool("Released", false);
			HidePlayableZone();
			
			Vector3 position = Input.mousePosition;
			// A z of 10 is the distance in front of the camera that ScreenToWorldPoint uses.
			position.z = 10;
			
			Vector3 cornerPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10);
			
			print("Clicked at: " + position.x + " , " + position.y);
			
			// IDs below 1000 are team power-ups, shown with a tinted circle and the translated
			// card name; the other branch shows the targeted player's surname.
			if(cardID < 1000) // Team power up
			{
				// Instantiate prefab to show power up effect
				GameObject powerUpObject = Instantiate( seController.powerupCircle );
				powerUpObject.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);

				Vector3 mousePos = Camera.main.ScreenToWorldPoint (cornerPosition);
				powerUpObject.transform.position = mousePos;
				
				powerUpObject.GetComponent<UnityEngine.UI.Image>().color = new Color (1f, 0.2f, 0.2f, 0.4f);
				
				powerUpObject.GetComponent<ParticleSystem>().startColor = new Color (1f, 0.5f, 0.5f);
				
				string localPowerCardName = Translation.GetText("m-" + cardName);
				
				seController.playCard(slotNumber, nextCardName, nextCardId, cardID, cardName, mousePos, 0, currentCardCost);
				
				
				
				GameObject powerUpText = Instantiate( seController.powerUpTextPrefab );
				
				Text powerUpLabel = powerUpText.GetComponent<Text>();
				powerUpLabel.text = localPowerCardName;
				
				powerUpText.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
				powerUpText.GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x / screenWidthScale, position.y / screenHeightScale);
				powerUpText.GetComponent<UnityEngine.UI.Text>().color = new Color(1f, 0.2f, 0.2f, 0.8f);
				
				
				// Both feedback objects remove themselves after three seconds.
				Destroy(powerUpObject, 3);
				Destroy(powerUpText, 3);
			}else {
				
				Vector3 mousePos = Camera.main.ScreenToWorldPoint (position);
				seController.playCard(slotNumber, nextCardName, nextCardId, cardID, cardName, mousePos, 0, currentCardCost);
				
				GameObject powerUpText = Instantiate(seController.powerUpTextPrefab);
				
				Text powerUpLabel = powerUpText.GetComponent<Text>();
				powerUpLabel.text = seController.getPlayerSurname(0, cardID);
				
				powerUpText.transform.SetParent(GameObject.Find("MatchCanvas").transform, false);
				powerUpText.GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x / screenWidthScale, position.y / screenHeightScale);
				powerUpText.GetComponent<UnityEngine.UI.Text>().color = new Color(1f, 0.2f, 0.2f, 0.8f); 
				
				Destroy(powerUpText, 3);
			}
			isSelected = false;
			
		}
		else
		{
			// Display feedback to user (energy not available)
			print ("Not enough energy!");
		}
	}

	void Deselect (bool hidePlayable)
	{
		// Reset sends the card back. hidePlayable is false when another card's press now owns the
		// drop zone.
		localAnimator.SetBool("Reset", true);
		localAnimator.SetBool("Released", false);

		if (hidePlayable)
			HidePlayableZone();
		isSelected = false;
	}

	void ShowPlayableZone()
	{
		pitchCollider.GetComponent<Image>().enabled = true;
		pitchCollider.GetComponent<Selectable>().enabled = true;
		zoneLock = true;
		// Resize pitch valid zone
		Vector2 drawArea;
		Vector3 drawPos;
		// IDs above 1000 limit the zone to your half of the pitch; every other ID gets the full
		// pitch.
		if (cardID > 1000) {
			drawArea = SIZE_YOUR_HALF;
			drawPos = POS_YOUR_HALF;	
		} else {
			drawArea = SIZE_FULL_PITCH;
			drawPos = POS_FULL_PITCH;
		}
	
		
		pitchCollider.GetComponent<RectTransform>().sizeDelta = drawArea;
		pitchCollider.GetComponent<RectTransform>().localPosition = drawPos;
	}
	
	void HidePlayableZone()
	{
		// Disabling both the Image and the Selectable hides the zone and keeps it from being
		// selected, so Update cannot route to Use.
		pitchCollider.GetComponent<Image>().enabled = false;
		pitchCollider.GetComponent<Selectable>().enabled = false;
	}
}
