/*
 * Renders a player's card in the layout chosen by PlayerCardType and wires the click behaviour
 * that layout needs. Donation and small templates get their background, name and image set
 * directly. Other types go through SetCardColour and FillCardData. The rating drives both the
 * background image type and the tint through PlayerFunctions. Start adds the card's object to the
 * GameManager's playerCards list. The squad click handler scrolls the screen to bring the card
 * into view, opens its drop-down and clears its new-card flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BRITEVEX.Player.PlayerFunctions;

public class PlayerCard: Player
{
	public PlayerCardType cardType;
	GameManager gm;
	static Dictionary<string, int> va;
    System.Random playerRand = new System.Random();

    public void Start()
    {
        // get gamemanager reference
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();

        gm.playerCards.Add(this.gameObject);
    }

	public void FillPlayerCard(){
		FillPlayerCard (PlayerCardType.Normal);
	}

	/// <summary>
	/// PlayerData must be set before this call, since every branch reads its rating or ID.
	/// </summary>
	public void FillPlayerCard(PlayerCardType type)
	{
		cardType = type;
		//Card Template
		if (cardType == PlayerCardType.DonationCard || cardType == PlayerCardType.SmallCardTemplate) {
			int CardType = PlayerFunctions.GetPlayerCardType (this.PlayerData.rating);
			transform.Find ("CardTemplate-Background").GetComponent<CardImageController> ().LoadCardTypeImage (CardType);

			Color ColourCard = GetCardColour ();
			if (cardType == PlayerCardType.SmallCardTemplate) {
				transform.Find ("SmallTopPanel").GetComponent<Image> ().color = ColourCard;
			}

			transform.Find ("CardTemplate-Name").GetComponent<Text> ().text = GameObject.Find ("GameManager").GetComponent <GameManager> ().getPlayerName (this.PlayerData.playerDataID, string.Empty);
			GameManager gm = GameObject.Find ("GameManager").GetComponent <GameManager> ();
			gm.getPlayerImage (this.PlayerData.playerDataID, this.gameObject.transform.Find ("CardTemplate-Image").gameObject, true);

			SetCardColour ();
		} else {
			// Pack cards skip the progress bar. Every other type in this branch adds one, and
			// upgrade cards then hide it along with the footer and level.
			if (cardType == PlayerCardType.PackPlayer) {
				SetCardColour ();
				FillCardData ();
			} else {
				SetCardColour ();
				FillCardData ();
				AddPlayerProgressBar ();
			}
	
			if(cardType == PlayerCardType.UpgradePlayer)
			{
				//Disable Parts
				transform.Find("PanelFooter").gameObject.SetActive(false);
				transform.Find("CardTemplate-Level").gameObject.SetActive(false);
				transform.Find("CardTemplate-ProgressBar").gameObject.SetActive(false);
			}
		}
        GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        gameManager.getPlayerImage(this.PlayerData.playerDataID, null, true);

		// Squad and tactics cards open the options drop-down, shop cards get a shop action and
		// donation requests get a message. Pack, upgrade, donation and small cards get no click
		// action, and any other type opens the player modal.
		if (type == PlayerCardType.SquadPlayer)
			AddSquadPlayerOptsOnClick ();
		else if (type == PlayerCardType.TacticsPlayer)
			AddSquadPlayerOptsOnClick ();
		else if (type == PlayerCardType.ShopPlayer)
			AddShopPlayerOnClick ();
		else if (type == PlayerCardType.PackPlayer || type == PlayerCardType.UpgradePlayer)
		{}
		else if (type == PlayerCardType.DonationRequest)
			AddRequestPlayerMessage ();
		else if (type == PlayerCardType.DonationCard || cardType == PlayerCardType.SmallCardTemplate)
		{}
		else
			AddPlayerModalOnClick();
	}

    public void AddSquadPlayerOptsOnClick()
    {

        // Clearing old listeners keeps a refilled card from stacking handlers.
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(() =>
        {
            // The card should sit between 23% and 85% of the viewport height. A card outside that
            // band gets a scroll velocity proportional to how far out it is.
            float bottomCutOffWorld = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.23f, Camera.main.nearClipPlane)).y;
            float topCutOffWorld = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.85f, Camera.main.nearClipPlane)).y;

            float distFromBottom = transform.position.y - bottomCutOffWorld;
            float distFromTop = topCutOffWorld - transform.position.y;
            Util.DebugLog(distFromTop.ToString());

            ScreenController screenScript = GameObject.Find("ScreenScroller").GetComponent<ScreenController>();
            if(distFromBottom < 0)
            {
                // Example: a card 0.5 units below the band gives 0.5 * -8 - 4 = -8, and one 0.5
                // units above the top gives 0.5 * 6 + 5 = 8.
                screenScript.screenVerticalVelocity = distFromBottom*8f -4;
            }
            if (distFromTop < 0)
            {
                screenScript.screenVerticalVelocity = -(distFromTop * 6f) + 5;
            }
            GameObject.Find("MenuGlobals").GetComponent<PlayerDropDownController>().ShowHideDropDown(gameObject);

            if (transform.Find("NewCard").gameObject.activeSelf == true)
            {
                transform.Find("NewCard").gameObject.SetActive(false);
                GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
                // The player's index in playerDataIDs locates its entry in playerData, so the two
                // arrays must stay aligned. The flag is cleared locally and then reported through
                // SetNewPlayer.
                int playerDataIndex = System.Array.IndexOf<int>(gm.gameData.playerDataIDs, PlayerData.playerDataID);
                gm.gameData.playerData[playerDataIndex].newPlayer = 0;
                gm.SetNewPlayer(PlayerData.playerDataID);
            }

            
        });
    }

	public void SetCardColour ()
	{
		int CardType = PlayerFunctions.GetPlayerCardType (this.PlayerData.rating);
		transform.Find ("CardTemplate-Background").GetComponent<CardImageController> ().LoadCardTypeImage (CardType);
		// Front and Panel are optional parts of the template and are skipped when absent.
		if (transform.Find ("CardTemplate-Front") != null)
			transform.Find ("CardTemplate-Front").GetComponent<CardImageController> ().LoadCardTypeImageFront (CardType);
		Color ColourCard = GetCardColour ();
		if (transform.Find ("Panel") != null)
			transform.Find ("Panel").GetComponent<Image> ().color = ColourCard;
	}

	public void FillCardData ()
	{
		Color ColourCard = GetCardColour ();

		transform.Find ("CardTemplate-Name").GetComponent<Text> ().text = GameObject.Find ("GameManager").GetComponent <GameManager> ().getPlayerName (this.PlayerData.playerDataID, string.Empty);
		transform.Find ("CardTemplate-Position").GetComponent<Text> ().text = this.PlayerData.positionString;
		string cardLevel = Translation.GetText("card-level-num");
        // The translated template holds {1} where the level number goes.
        cardLevel = cardLevel.Replace("{1}", this.PlayerData.level.ToString());
		transform.Find ("CardTemplate-Level").GetComponent<Text> ().text = cardLevel;

        int cardType = PlayerFunctions.GetPlayerCardType(PlayerData.rating);
        int numAbilities = PlayerFunctions.GetNumberOfPlayerAbilities(cardType);

        int maxAbilities = 2;
        // At most two ability slots are filled; slots beyond what the card type allows are hidden,
        // and a missing slot object is skipped.
        for (int i = 0; i < maxAbilities; i++)
        {
            Transform ability = transform.Find("Ability" + (i + 1));
            if(ability != null)
            {
                if (i < numAbilities)
                {
                    GameObject.Find("MenuGlobals").GetComponent<PlayerAbilityImageController>().LoadAbilityImage(PlayerData.abilities[i], ability);
                }
                else
                    ability.gameObject.SetActive(false);
            }
        }

		GameManager gm = GameObject.Find("GameManager").GetComponent <GameManager> ();
		gm.getPlayerImage (this.PlayerData.playerDataID, this.gameObject.transform.Find ("CardTemplate-Image").gameObject, true);
	}

	/// <summary>
	/// Returns the colour PlayerFunctions gives for the rating, parsed from its hex string.
	/// </summary>
	public Color GetCardColour ()
	{
		string colorString = PlayerFunctions.GetPlayerCardColour (this.PlayerData.rating);
		string HexColorSM = "";
		switch (colorString) {
		case "43830F":
			HexColorSM = "9d7701";
			break;
		case "0683dd":
			HexColorSM = "02547D";
			break;
		case "740092":
			HexColorSM = "860EA5";
			break;
		default:
			HexColorSM = "9d7701";
			break;
		}
		return Util.HexToColour (colorString);
	}
}
