/*
 * Runs a five-star app rating dialog. Start finds the ten star buttons and the rate and don't-ask
 * buttons by name and sets translated labels. It then wires the white and gold star at position n
 * to ChangeRating(n). ChangeRating shows gold stars up to the rating and white ones above it, and
 * it stores the rating in a static field. RedirectUserToRate closes the modal and opens a store
 * page only for ratings of 4 or 5 on Android or iPhone. Both it and DontAskAgain set the flag that
 * stops the prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using BRITEVEX.Player.PlayerFunctions;

public class RateAppManager : MonoBehaviour {

	//list of stars
	static Button FirstStarWhite;
	static Button SecondStarWhite;
	static Button ThirdStarWhite;
	static Button FourthStarWhite;
	static Button FifthStarWhite;

	static Button FirstStarGold;
	static Button SecondStarGold;
	static Button ThirdStarGold;
	static Button FourthStarGold;
	static Button FifthStarGold;

	static Button RateButton;
	static Button DontAskButton;

	static Button[] GoldStars;
	static Button[] WhiteStars;



	/// <summary>
	/// Static, so the value is shared by all instances. It starts at 0, so RedirectUserToRate opens
	/// no store page until a star has been chosen.
	/// </summary>
	static int currentRating = 0;


	void Start()
	{
		FirstStarWhite = GameObject.Find("FirstStarWhite").GetComponent<Button> ();
		SecondStarWhite = GameObject.Find("SecondStarWhite").GetComponent<Button> ();
		ThirdStarWhite = GameObject.Find("ThirdStarWhite").GetComponent<Button> ();
		FourthStarWhite = GameObject.Find("FourthStarWhite").GetComponent<Button> ();
		FifthStarWhite = GameObject.Find("FifthStarWhite").GetComponent<Button> ();

		FirstStarGold = GameObject.Find("FirstStarGold").GetComponent<Button> ();
		SecondStarGold = GameObject.Find("SecondStarGold").GetComponent<Button> ();
		ThirdStarGold = GameObject.Find("ThirdStarGold").GetComponent<Button> ();
		FourthStarGold = GameObject.Find("FourthStarGold").GetComponent<Button> ();
		FifthStarGold = GameObject.Find("FifthStarGold").GetComponent<Button> ();

		RateButton = GameObject.Find ("RateButton").GetComponent<Button> ();
		DontAskButton = GameObject.Find ("DontAskButton").GetComponent<Button> ();

		//update words
		GameObject.Find("DPDesc").GetComponentInChildren<Text> ().text = Translation.GetText("rate-app-question");
		GameObject.Find("RateButton").GetComponentInChildren<Text> ().text = Translation.GetText("rate-app");
		GameObject.Find("NotNowRate").GetComponentInChildren<Text> ().text = Translation.GetText("rate-app-later");
		GameObject.Find("DontAskButton").GetComponentInChildren<Text> ().text = Translation.GetText("rate-app-no");

		//add onclicks
		FirstStarWhite.onClick.AddListener (
			() => {
				ChangeRating (1);
			}
		);

		SecondStarWhite.onClick.AddListener (
			() => {
				ChangeRating (2);
			}
		);

		ThirdStarWhite.onClick.AddListener (
			() => {
				ChangeRating (3);
			}
		);

		FourthStarWhite.onClick.AddListener (
			() => {
				ChangeRating (4);
			}
		);
		
		FifthStarWhite.onClick.AddListener (
			() => {
				ChangeRating (5);
			}
		);

		FirstStarGold.onClick.AddListener (
			() => {
				ChangeRating (1);
			}
		);
		
		SecondStarGold.onClick.AddListener (
			() => {
				ChangeRating (2);
			}
		);
		
		ThirdStarGold.onClick.AddListener (
			() => {
				ChangeRating (3);
			}
		);
		
		FourthStarGold.onClick.AddListener (
			() => {
				ChangeRating (4);
			}
		);
		
		FifthStarGold.onClick.AddListener (
			() => {
				ChangeRating (5);
			}
		);

		RateButton.onClick.AddListener (
			() => {
				RedirectUserToRate ();
			}
		);

		DontAskButton.onClick.AddListener (
			() => {
				DontAskAgain();
			}
		);


		GoldStars = new Button[]{ FirstStarGold, SecondStarGold, ThirdStarGold, FourthStarGold, FifthStarGold };

		WhiteStars = new Button[]{ FirstStarWhite, SecondStarWhite, ThirdStarWhite, FourthStarWhite, FifthStarWhite };

		foreach(Button btn in WhiteStars){
			// Moving each white star to the end of its parent's children makes it render after its
			// siblings there.
			btn.transform.SetAsLastSibling();
		}


	}

	void Update()
	{

	}

	public void ChangeRating(int rating) {
		currentRating = rating;

		// Example: rating 3 activates gold stars 0 to 2 and white stars 3 and 4. The 0-based index
		// is compared with the 1-based rating, so i < rating covers exactly the first rating
		// stars.
		for(int i = (GoldStars.Length - 1); i >= 0; i--)
		{
			if(i < rating)
			{
				GoldStars[i].gameObject.SetActive(true);
				WhiteStars[i].gameObject.SetActive(false);
			}
			else
			{
				GoldStars[i].gameObject.SetActive(false);
				WhiteStars[i].gameObject.SetActive(true);
			}
		}

	}

	public void RedirectUserToRate() {

		ModalController.Instance ().closeModal ();

		// Ratings below 4 close the modal without opening a store page, but they still set the
		// flag below.
		if (currentRating >= 4) {

			if (Application.platform == RuntimePlatform.Android) {
				Application.OpenURL("market://details?id=com.example.arena");
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				Application.OpenURL("https://itunes.apple.com/gb/app/example-app/id000000000");
			}
		}

		//no longer want rate notification
		PlayerPrefs.SetInt("RATE_DONT_SHOW_STATUS", 1);

	}

	public void DontAskAgain() {

		ModalController.Instance ().closeModal ();

		// This is the same flag RedirectUserToRate sets, so either choice stops the prompt.
		PlayerPrefs.SetInt("RATE_DONT_SHOW_STATUS", 1);

	}




}
