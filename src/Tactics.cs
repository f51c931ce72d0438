/*
 * Drives the squad screen's tactics pitch, where each formation has five boxes under
 * TacticsPitchTemplate and each box holds one player card. A swap takes two steps.
 * tacticsSwapPlayer parks the chosen squad card in SwapBox and arms click handlers and wobble on
 * the pitch cards it may replace. A click then runs tacticsDoSwapPlayer, which rewrites the
 * lineup, moves cards and ends with cancelPlayerSwap, which disarms everything and restores the
 * squad list. changeFormation moves the five cards between formation containers, and
 * switchTacticViewer flips to and from the power card view; all of them find GameManager by name
 * and work on its tacticsData.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Tactics : MonoBehaviour {
	
	/// <summary>
	/// Which view is on screen; switchTacticViewer reads and flips it, with false meaning the squad
	/// and tactics panels are showing.
	/// </summary>
	public static bool showPowerCards = false;
	/// <summary>
	/// True from tacticsSwapPlayer until cancelPlayerSwap, while a squad card waits in SwapBox.
	/// </summary>
	public static bool swappingPlayerCard;
	public static bool swappingPowerCard;
	
	// Use this for initialization
	void Start () {
	
		

	}
	
	// Update is called once per frame
	void Update () {
	
	}

    

    /// <summary>
    /// Number of boxes per formation, box0 to box4; every loop over pitch cards uses it, and box0
    /// is the only slot a keeper may fill.
    /// </summary>
    public static int GetNumTacticsPlayers()
    {
        return 5;
    }


	public static void switchTacticViewer()
	{
		Util.DebugLog ("switchTacticViewer");
	
		GameManager gm = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		
		// Going to power cards: the player dropdown and every squad panel are hidden before the
		// flag is set.
		if (showPowerCards == false) {
			GameObject.Find ("MenuGlobals").GetComponent<PlayerDropDownController> ().HideDropDown ();
			gm.tacticsImage.gameObject.SetActive (false);
            
			gm.subsBench.gameObject.SetActive (false);
			gm.formationWrapper.gameObject.SetActive (false);
			gm.squadList.gameObject.SetActive (false);
			gm.squadHeading.gameObject.SetActive (false);
			gm.squadCollectionHeading.gameObject.SetActive (false);
			showPowerCards = true;
		} else {
			// Coming back: the power card dropdown is hidden and the panels reshown, then
			// redrawSquadScreen rebuilds the squad view.
			GameObject.Find ("MenuGlobals").GetComponent<PowerCardDropDownController> ().HideDropDown ();
			gm.tacticsImage.gameObject.SetActive (true);
			
			gm.subsBench.gameObject.SetActive (true);
			gm.formationWrapper.gameObject.SetActive (true);
			gm.squadList.gameObject.SetActive (true);
			gm.squadHeading.gameObject.SetActive (true);
			gm.squadCollectionHeading.gameObject.SetActive (true);
			gm.redrawSquadScreen();
			showPowerCards = false;
		}
        // The click sound plays in both directions.
        gm.PlayClip(gm.mac.Button1,false); 
    }

    public static void changeFormation(int formationID)
    {
        // Wraps the ID into 1 to 4 so stepping past either end cycles: 5 becomes 1 and 0 becomes
        // 4.
        if (formationID>4)
        {
			formationID=1;
        }
        else if (formationID<1)
        {
			formationID=4;
        }
        GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        // The old ID is read before it is overwritten because it names the container the cards are
        // taken from.
        int curformationID = gm.gameData.tacticsData.formationID;
        gm.gameData.tacticsData.formationID = formationID;
        Transform squadScreen = gm.gameCanvas.transform.FindChild("ScreenScroller").FindChild("SquadScreen");
        Transform tacticsTemplate = squadScreen.FindChild("ScrollView").FindChild("Viewport").FindChild("Content").FindChild("TacticsPitchTemplate");
        int playersLength = Tactics.GetNumTacticsPlayers();
        for (int i = 0; i < playersLength; i++)
        {          
            // Each card keeps its box index, moving from boxN of the old formation to boxN of the
            // new; when the formation is unchanged each card is reparented into its own box.
            tacticsTemplate.FindChild("Formation" + curformationID).FindChild("box" + i).GetChild(0).transform.SetParent(tacticsTemplate.FindChild("Formation" + gm.gameData.tacticsData.formationID).FindChild("box" + i), false);
        }
        GameObject.Find("FormationText").GetComponent<Text>().text = Util.getFormationName(formationID);
		// Saving and the click sound happen only on a real change, e.g. 2 to 3, not when 3 is
		// passed while 3 is already current.
		if (curformationID != formationID) {
			gm.SaveTactics ();
			gm.PlayClip (gm.mac.Button1, false); 
		}
    }


    /// <summary>
    /// Runs from a pitch card click armed by tacticsSwapPlayer: playerIDNew is the card waiting in
    /// SwapBox, tacticPlayerID the card that was clicked.
    /// </summary>
    public void tacticsDoSwapPlayer(int playerIDNew, int tacticPlayerID)
    {
        int boxID = -1;
        int boxNewID = -1;
       
        GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        
        int formationID = gm.gameData.tacticsData.formationID;
        Transform squadScreen = gm.gameCanvas.transform.FindChild("ScreenScroller").FindChild("SquadScreen");
        Transform tacticsTemplate = squadScreen.FindChild("ScrollView").FindChild("Viewport").FindChild("Content").FindChild("TacticsPitchTemplate");
        Util.DebugLog("new Id: " + playerIDNew + " player being removed: " + tacticPlayerID);
        // Cards are named tactics plus their player ID; a box holding either player gets the
        // other's ID in lineup, so both entries swap in one pass.
        for (int i = 0; i < Tactics.GetNumTacticsPlayers(); i++) {
            
            GameObject currentPlayer = tacticsTemplate.FindChild("Formation" + formationID).FindChild("box" + i).GetChild(0).gameObject;
            
            if (currentPlayer.name == "tactics" + tacticPlayerID)
            {
                boxID = i;
                Util.DebugLog("Found Box: " + boxID);
                gm.gameData.tacticsData.lineup[i] = playerIDNew;
            }
            
            if (currentPlayer.name == "tactics" + playerIDNew)
            {
                boxNewID = i;
                Util.DebugLog("Found New Box: " + boxNewID);
                gm.gameData.tacticsData.lineup[i] = tacticPlayerID;
            }
        }

        // boxNewID stays -1 when the incoming player is in no box; above zero it means both
        // players are on the pitch and their cards trade boxes.
        if (boxNewID > 0)
        {
            // SetParent appends the moved card as the last child, so in the next line GetChild(0)
            // of boxNewID is still that box's original card.
            tacticsTemplate.FindChild("Formation" + formationID).FindChild("box" + boxID).GetChild(0).transform.SetParent(tacticsTemplate.FindChild("Formation" + gm.gameData.tacticsData.formationID).FindChild("box" + boxNewID), false);
            tacticsTemplate.FindChild("Formation" + formationID).FindChild("box" + boxNewID).GetChild(0).transform.SetParent(tacticsTemplate.FindChild("Formation" + gm.gameData.tacticsData.formationID).FindChild("box" + boxID), false);
        }
        else {
          
            // Walks playerData, spawnedPlayerCards and spawnedTacticsCards by one shared index, so
            // the three lists must line up by player.
            for (int i = 0; i < gm.spawnedPlayerCards.Count; i++) {

                if (gm.gameData.playerData[i].playerDataID == tacticPlayerID)
                {
                    // The outgoing tactics card goes back under the template and is hidden, and
                    // its squad card image is redrawn.
                    gm.spawnedTacticsCards[i].transform.SetParent(tacticsTemplate, false);
                    gm.spawnedTacticsCards[i].SetActive(false);
                    gm.getPlayerImage(gm.spawnedPlayerCards[i].transform.GetComponent<PlayerCard>().PlayerData.playerDataID, gm.spawnedPlayerCards[i].transform.Find("CardTemplate-Image").gameObject, true,false); 
                }

                if (gm.gameData.playerData[i].playerDataID == playerIDNew)
                {
                    
                    gm.getPlayerImage(gm.spawnedTacticsCards[i].transform.GetComponent<PlayerCard>().PlayerData.playerDataID, gm.spawnedPlayerCards[i].transform.Find("CardTemplate-Image").gameObject, true,false);
                    gm.spawnedTacticsCards[i].SetActive(true);
                    // The incoming tactics card is shown and placed in the box the outgoing player
                    // left.
                    gm.spawnedTacticsCards[i].transform.SetParent(tacticsTemplate.FindChild("Formation" + gm.gameData.tacticsData.formationID).FindChild("box" + boxID), false);
                }
            }
            

        }

        // The lineup is saved before cancelPlayerSwap disarms the pitch cards and returns the
        // SwapBox card to the squad list.
        gm.SaveTactics();
        cancelPlayerSwap();
    }


    public void tacticsSwapPlayer(PlayerData playerData, int lastPlayerID)
    {
        GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        int formationID = gm.gameData.tacticsData.formationID;

        Transform squadScreen = gm.gameCanvas.transform.FindChild("ScreenScroller").FindChild("SquadScreen");
        Transform tacticsTemplate = squadScreen.FindChild("ScrollView").FindChild("Viewport").FindChild("Content").FindChild("TacticsPitchTemplate");

        // Enable the swap box so we can move square into position

        gm.swapList.gameObject.SetActive(true);
        gm.swapList.GetComponent<GraphicRaycaster>().enabled = true;

        // Nasty fix for stopping player swapping out 

        GameObject.Find("SwapList").GetComponent<Button>().onClick.RemoveAllListeners();

        // The swap list becomes a cancel target; listeners are cleared first so repeated swaps do
        // not stack several cancel calls.
        GameObject.Find("SwapList").GetComponent<Button>().onClick.AddListener(delegate () {
            cancelPlayerSwap();
        });

        // End of nasty fix

        // Enable all resting players cards
        for (int i = 0; i < gm.spawnedPlayerCards.Count; i++)
        {
            gm.spawnedPlayerCards[i].SetActive(true);
        }

        // Activate click for tactis cards that are GK(ID 1) or not GK, bad bug fix ! 
        for (int i = 0; i < Tactics.GetNumTacticsPlayers(); i++)
        {            
            GameObject tacticsCard = tacticsTemplate.FindChild("Formation" + formationID).FindChild("box" + i).GetChild(0).gameObject;
       
            // Every box loses its old listener, so boxes that fail the position test below stay
            // unclickable during the swap.
            tacticsCard.GetComponent<Button>().onClick.RemoveAllListeners();
            // Read into a fresh local each iteration so each listener captures its own box's
            // player ID rather than the last one.
            int tacticsPlayerDataID = tacticsCard.GetComponent<PlayerCard>().PlayerData.playerDataID;
            // This stops players swapping in the wrong position
            // if i is 0 and the player selected is positionID 1, then this is a GK and can only be swapped into the GK positon in the tactics (i==0)
            // if else if the test is true then the player being swapped in is not a GK and therefore cannot swap intot the GK position (i>0)
            if ((playerData.positionID == 1 && i == 0)  || (!(playerData.positionID == 1) && i>0)) {                
                // Example: a player with positionID 3 arms boxes 1 to 4 only; one with positionID
                // 1 arms box 0 only.
                tacticsCard.GetComponent<Button>().onClick.AddListener(delegate () {
                    tacticsDoSwapPlayer(playerData.playerDataID, tacticsPlayerDataID);
                });
                // Wobble marks the cards that can be clicked to complete the swap.
                TogglePlayerCardWobble(tacticsCard, true);

            }

        }

        // The squad card is found by the name squad plus its player ID.
        GameObject squadCard = GameObject.Find("squad" + playerData.playerDataID);

        gm.getPlayerImage(squadCard.transform.GetComponent<PlayerCard>().PlayerData.playerDataID, squadCard.transform.Find("CardTemplate-Image").gameObject, true, false);

        // Move that card into the Stack
        squadCard.transform.SetParent(GameObject.Find("SwapBox").transform, false);

        // Position card in he top lrft of the movable box
        RectTransform squadCardRect = squadCard.transform.GetComponent<RectTransform>();
        // Offsets the card by half its own width and height, e.g. a 200 by 300 card gets
        // anchoredPosition (100, -150).
        squadCardRect.anchoredPosition = new Vector2(squadCardRect.rect.width / 2, -squadCardRect.rect.height / 2);

        // Resize screen to take into account this new card stuck out the bottom
        Vector2 swapV = GameObject.Find("SwapBox").GetComponent<RectTransform>().position;

        // squadMaxY becomes the absolute world y of SwapBox plus 100 so scrolling can reach the
        // parked card.
        GameObject.Find("ScreenScroller").transform.GetComponent<ScreenController>().squadMaxY = Math.Abs(swapV.y) + 100;

        // Disable the template list, we now have a copy swapped in the SwapBox
        gm.squadList.gameObject.SetActive(false);
        gm.squadHeading.gameObject.SetActive(false);
        gm.squadCollectionHeading.gameObject.SetActive(false);

        swappingPlayerCard = true;     
    }

    /// <summary>
    /// Fires the matching Animator trigger and sets layer 1's weight to 1 or 0, so the wobble layer
    /// either fully shows or is fully muted.
    /// </summary>
    private static void TogglePlayerCardWobble(GameObject cardObject, bool wobbleOn)
    {
        Animator anim = cardObject.GetComponent<Animator>();
        if (wobbleOn)
        {
            anim.SetTrigger("Wobble");
            anim.SetLayerWeight(1, 1);
        }
        else
        {
            anim.SetTrigger("Normal");
            anim.SetLayerWeight(1, 0);
        }
    }

    /// <summary>
    /// Undoes tacticsSwapPlayer; it runs from the swap list click and at the end of every
    /// tacticsDoSwapPlayer.
    /// </summary>
    public static void cancelPlayerSwap()
    {
        GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        gm.squadList.gameObject.SetActive(true);
        gm.squadHeading.gameObject.SetActive(true);
        gm.squadCollectionHeading.gameObject.SetActive(true);

        for (int i = 0; i < gm.spawnedPlayerCards.Count; i++)
        {
            gm.spawnedPlayerCards[i].SetActive(true);
            // Tactics cards get their normal squad-options click back in place of swap listeners;
            // spawnedTacticsCards must be at least as long as spawnedPlayerCards.
            gm.spawnedTacticsCards[i].GetComponent<Button>().onClick.RemoveAllListeners();
            gm.spawnedTacticsCards[i].GetComponent<PlayerCard>().AddSquadPlayerOptsOnClick();
        }
        Transform squadScreen = gm.gameCanvas.transform.FindChild("ScreenScroller").FindChild("SquadScreen");
        Transform tacticsTemplate = squadScreen.FindChild("ScrollView").FindChild("Viewport").FindChild("Content").FindChild("TacticsPitchTemplate");
        int formationID = gm.gameData.tacticsData.formationID;

        for (int i = 0; i < Tactics.GetNumTacticsPlayers(); i++)
        {
            GameObject tacticsCard = tacticsTemplate.FindChild("Formation" + formationID).FindChild("box" + i).GetChild(0).gameObject;
            // Stops the wobble on all five boxes, whether they were armed or not.
            TogglePlayerCardWobble(tacticsCard, false);
        }

        GameObject swapBox = GameObject.Find("SwapBox");
        // Expects SwapBox to hold the parked card as its first child, which goes back under
        // squadList.
        GameObject swapCard = swapBox.transform.GetChild(0).gameObject;
        swapCard.transform.SetParent(gm.squadList, false);

        // Re-enable all player-spawned guis
        gm.toggleAllPlayerObjects(true);
        gm.redrawSquadScreen();

        // Hide the swap list
        gm.swapList.gameObject.SetActive(false);
        // The flag is cleared last, once every panel is restored.
        swappingPlayerCard = false;

    }
    
}
