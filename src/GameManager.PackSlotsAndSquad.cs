/*
 * Draws the main screen's four pack slots and the squad screen, and sends the requests that start
 * a slot unlock or buy a pack. Slot state lives in gameData.clubData as a level, arena and start
 * time for each slot, with times in seconds. drawPackSlots adds a slot's open duration to its
 * start time and compares the result with a server-adjusted clock to choose a ready, countdown,
 * unlock or locked prefab. startPackSlot writes the start time locally, redraws with the countdown
 * display paused, and posts to the server; its callback copies the server's slot data back through
 * updatePackSlotData and redraws. drawSquadScreen creates one squad card and one tactics card per
 * player in two index-aligned lists, and redrawSquadScreen then shows one card of each pair:
 * lineup players go on formation boxes and the rest go in a three-column grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayerIOClient;
using UnityEngine.Events;
using UnityEngine.Analytics; 
using UnityEngine.SocialPlatforms.GameCenter;
using System.IO.Compression;
using BRITEVEX.Player.PlayerFunctions;

public partial class GameManager : MonoBehaviour {

	/// <summary>
	/// Rebuilds the prefab in each of the four CardSlots children from clubData and keeps the
	/// countdown fields (slotPackTimer1, slotPackLevel and the timer objects) pointing at the slot
	/// whose countdown is being shown.
	/// </summary>
	public void drawPackSlots(int packSlotHide)
	{
		// While pauseDrawPackSlots is set, the method returns at once and the slot objects already
		// on screen are left as they are.
		if (pauseDrawPackSlots == true)
			return;
		
		// packSlotHide is 1-based. After the shift, an argument of 0 becomes -1, which matches no
		// index, so drawPackSlots(0) redraws all four slots.
		packSlotHide = packSlotHide - 1; //selected pack slot is not shown
		
		int packLevelVar = 0;
		int arenaVar = 0;
		double packDateVar = 0;
		string packSlotString = String.Empty;
		
		int packOpenTime = 0;
		
		int packOpenCredits = 0;//credits per min
		int date_now = 0;
		
		// Current time as seconds since epochStart, shifted by serverTimeDifference so it is on
		// the same clock as the slot start dates the server sends.
		System.TimeSpan diff = DateTime.UtcNow - epochStart;
		date_now = (int)diff.TotalSeconds + serverTimeDifference;
		
		// A new array on each call; entries for the hidden slot and for empty slots stay null.
		packSlotPacks = new GameObject[4];
		
		bool packsAllLocked;
		// True only when no slot has a start date. In that case unstarted packs get the
		// tap-to-unlock prefab; once any slot has been started, unstarted packs get the locked
		// prefab instead.
		if(gameData.clubData.slot1PackDate <= 0 && gameData.clubData.slot2PackDate <= 0 && gameData.clubData.slot3PackDate <= 0 && gameData.clubData.slot4PackDate <= 0)
			packsAllLocked = true;
		else
			packsAllLocked = false;
		
		for(int currentPack = 0; currentPack < 4; currentPack++)
		{
			if(packSlotHide == currentPack)
				continue;
			
			// Loop index 0 to 3 maps to the slot1 to slot4 fields and the matching PackSlot1 to
			// PackSlot4 child; for example, index 2 reads the slot3 fields into PackSlot3.
			switch (currentPack)
			{
				case 0:
					packLevelVar = gameData.clubData.slot1PackLevel;
					packDateVar = gameData.clubData.slot1PackDate;
					arenaVar = gameData.clubData.slot1PackArena;
					packSlotString = "PackSlot1";
				break;
				case 1:
					packLevelVar = gameData.clubData.slot2PackLevel;
					packDateVar = gameData.clubData.slot2PackDate;
					arenaVar = gameData.clubData.slot2PackArena;
					packSlotString = "PackSlot2";
				break;
				case 2:
					packLevelVar = gameData.clubData.slot3PackLevel;
					packDateVar = gameData.clubData.slot3PackDate;
					arenaVar = gameData.clubData.slot3PackArena;
					packSlotString = "PackSlot3";
				break;
				case 3:
					packLevelVar = gameData.clubData.slot4PackLevel;
					packDateVar = gameData.clubData.slot4PackDate;
					arenaVar = gameData.clubData.slot4PackArena;
					packSlotString = "PackSlot4";
				break;
			}
			
			// A slot holding more than one child still has the pack drawn on the previous call,
			// which was renamed packSlotTemplate at the end of the loop. It is removed before the
			// new prefab is added.
			if(gameCanvas.transform.FindChild("ScreenScroller").FindChild("MainScreen").FindChild("CardSlots").FindChild(packSlotString).childCount > 1)
			{
				Destroy(gameCanvas.transform.FindChild("ScreenScroller").FindChild("MainScreen").FindChild("CardSlots").FindChild(packSlotString).FindChild("packSlotTemplate").gameObject);
			}
			
			Util.DebugLog(packSlotString+"packLevelVar: "+packLevelVar+"packDateVar: "+packDateVar);
			// A level of 0 or less means the slot is empty: nothing is instantiated, so the slot
			// stays blank once the old pack has been removed.
			if(packLevelVar > 0)
			{
				packOpenTime = Util.GetPackOpenNowTime(packLevelVar);
				packOpenCredits = Util.GetPackOpenNowCredits(packLevelVar);
				
				Util.DebugLog(packSlotString+"date_now: "+date_now+"packDateVar: "+packDateVar);
				if(packDateVar > 0)
				{
					// Turns the start time into the time the pack is ready. For example, a start
					// of 1,000 with an open time of 3,600 gives 4,600, so the pack shows as ready
					// once date_now reaches 4,600.
					packDateVar = packDateVar + packOpenTime;
					
					if(packDateVar <= date_now)	
					{
						Util.DebugLog(packSlotString+"ready to open ");
						packSlotPacks[currentPack] = Instantiate(packSlotOpen,gameCanvas.transform.FindChild("ScreenScroller").FindChild("MainScreen").FindChild("CardSlots").FindChild(packSlotString),false);
						
						// Slot numbers handed to the pack components are 1-based (currentPack +
						// 1), matching startPackSlot and buyPack.
						packSlotPacks[currentPack].transform.GetComponent<ShopBuyPack>().packLevel = packLevelVar;
						packSlotPacks[currentPack].transform.GetComponent<ShopBuyPack>().packSlot = currentPack+1;
						packSlotPacks[currentPack].transform.Find("Text").GetComponent<Text>().text = Translation.GetText("pack-open").ToUpper();
						
						// In tutorial mode, a ready pack raises tutorialHandPack; startPackSlot
						// clears it again.
						if(tutorialMode == true)
							tutorialHandPack = true;
					}
					else 
					{
						Util.DebugLog(packSlotString+"counting down pack ");
						packSlotPacks[currentPack] = Instantiate(packSlotCountDown,gameCanvas.transform.FindChild("ScreenScroller").FindChild("MainScreen").FindChild("CardSlots").FindChild(packSlotString),false);
						packSlotPacks[currentPack].transform.FindChild("OpenNowText").GetComponent<Text>().text =  Translation.GetText("pack-open-now");
						
						packSlotPacks[currentPack].transform.Find("Pack-Timer-Hour-Outter").Find("Pack-Timer-Hour-letter").GetComponent<Text>().text = Translation.GetText("string-time-H");
						packSlotPacks[currentPack].transform.Find("Pack-Timer-Hour-Outter").Find("Pack-Timer-Min-letter").GetComponent<Text>().text = Translation.GetText("string-time-Min");
						packSlotPacks[currentPack].transform.Find("Pack-Timer-Minute-Outter").Find("Pack-Timer-Min-letter").GetComponent<Text>().text = Translation.GetText("string-time-Min");
						packSlotPacks[currentPack].transform.Find("Pack-Timer-Minute-Outter").Find("Pack-Timer-Sec-letter").GetComponent<Text>().text = Translation.GetText("string-time-sec");
						packSlotPacks[currentPack].transform.Find("Pack-Timer-Seconds-Outter").Find("Pack-Timer-Sec-letter").GetComponent<Text>().text = Translation.GetText("string-time-sec");
						
						
						// There is only one set of countdown fields. If more than one slot were
						// counting down, the one drawn last in the loop would own them.
						slotPackStart = true;
						// packDateVar is server time, as date_now is; updateslotPackCountDown and
						// the price below both measure against this value.
						slotPackTimer1 = packDateVar;
						slotPackLevel = packLevelVar;
						
						slotPackCreditAmount = packSlotPacks[currentPack].transform.FindChild("CreditText").gameObject;
						
						//get timer to change to minutes/seconds
						slotPackTimerMinuteOutter = packSlotPacks[currentPack].transform.FindChild("Pack-Timer-Digital").gameObject;
						
						slotPackTimerSecondsOutter = packSlotPacks[currentPack].transform.FindChild("Pack-Timer-Digital-Seconds").gameObject;
						
						// Set by startPackSlot while its server request is pending. The countdown
						// pack is drawn without panel, timers, price or open-now parts, and its
						// button is disabled until the callback clears the flag and redraws.
						if(slotPackPauseDisplay == true)
						{
							packSlotPacks[currentPack].transform.FindChild("Panel").gameObject.SetActive(false);
							packSlotPacks[currentPack].transform.FindChild("Image").gameObject.SetActive(false);
							slotPackTimerMinuteOutter.SetActive(false);
							slotPackTimerSecondsOutter.SetActive(false);
							
							Destroy(packSlotPacks[currentPack].transform.FindChild("CreditImage").gameObject);
							Destroy(packSlotPacks[currentPack].transform.FindChild("OpenNowText").gameObject);
							Destroy(packSlotPacks[currentPack].transform.FindChild("BackPanelImage").gameObject);
							slotPackCreditAmount.GetComponent<Text>().text = String.Empty;
							
							packSlotPacks[currentPack].GetComponent<Button>().enabled = false;
						}
						else
						{
							// A level 1 countdown gets no buy-now price: its PackModalController
							// and credit parts are removed, and the timer is set to 15 seconds
							// from now.
							if(packLevelVar == 1)
							{
								Destroy(packSlotPacks[currentPack].transform.GetComponent<PackModalController>());
								slotPackTimer1 = date_now + 15;
								Destroy(packSlotPacks[currentPack].transform.FindChild("CreditImage").gameObject);
								Destroy(packSlotPacks[currentPack].transform.FindChild("OpenNowText").gameObject);
								Destroy(packSlotPacks[currentPack].transform.FindChild("BackPanelImage").gameObject);
								slotPackCreditAmount.GetComponent<Text>().text = String.Empty;
							}
							else
							{
								// The countdown target is the slot's start time plus its open
								// duration, so delta is seconds left;
								// the price is one credit per started ten minutes, minimum one.
								// Example: 1,500 seconds left gives 25 whole minutes and a price
								// of 3 credits; 30 seconds left gives 0 minutes, which is raised
								// to 1.
								float delta = Mathf.Abs((float)(date_now - slotPackTimer1));
								Util.DebugLog ("delta left:" + delta);
								float minsLeft = Mathf.Floor(delta/60);
								Util.DebugLog ("mins left:" + minsLeft);
								float mins_divided_10 = Mathf.Ceil(minsLeft/10);
								if (mins_divided_10 < 1.0f) { 
									mins_divided_10 = 1.0f;
								}
								Util.DebugLog ("20 mins left:" + mins_divided_10);
								packSlotPacks[currentPack].transform.FindChild("CreditText").GetComponent<Text>().text = mins_divided_10.ToString();
								
								// The price text turns red when it is higher than the club's
								// current credits; the pack is still drawn and its controller is
								// still filled.
								if(mins_divided_10 > gameData.clubData.credits)
								{
									slotPackCreditAmount.GetComponent<Text>().color = Util.HexToColour("FF0000");
								}
								
								packSlotPacks[currentPack].transform.GetComponent<PackModalController>().packLevel = packLevelVar;
								packSlotPacks[currentPack].transform.GetComponent<PackModalController>().packSlot = currentPack+1;
								// The controller receives the displayed whole-credit price, so
								// tapping the slot uses the same number the player sees.
								packSlotPacks[currentPack].transform.GetComponent<PackModalController>().CreditAmount = (int)mins_divided_10;
							}
							
							// Gives the countdown display its first values straight away, using
							// the date_now computed for this draw.
							updateslotPackCountDown(date_now);
						}
					}
				}
				else
				{
					// An unstarted pack, shown as unlockable because no slot has been started yet.
					if(packsAllLocked == true) //start testing unlock ready
					{
						Util.DebugLog(packSlotString+"not started opening yet packsAllLocked==true");
						packSlotPacks[currentPack] = Instantiate(packSlotUnlock,gameCanvas.transform.FindChild("ScreenScroller").FindChild("MainScreen").FindChild("CardSlots").FindChild(packSlotString),false);
						packSlotPacks[currentPack].transform.GetComponent<PackModalController>().packSlot = currentPack+1;
						packSlotPacks[currentPack].transform.GetComponent<PackModalController>().packLevel = packLevelVar;
						
						// Players with fewer than two tutorial wins see no arena label on the
						// pack.
						if(gameData.clubData.tutorialWins < 2)
							packSlotPacks[currentPack].transform.FindChild("ArenaText").gameObject.SetActive(false);
						else
							packSlotPacks[currentPack].transform.FindChild("ArenaText").GetComponent<Text>().text = Translation.GetText("string-arena")+" "+arenaVar;
						
						
						packSlotPacks[currentPack].transform.FindChild("StartUnlockImage").Find("Text").GetComponent<Text>().text = Translation.GetText("pack-tap-unlock");
						
						packSlotPacks[currentPack].transform.FindChild("PackLocked-Hour-letter").GetComponent<Text>().text = Translation.GetText("string-time-H");
						packSlotPacks[currentPack].transform.FindChild("PackLocked-Sec-letter").GetComponent<Text>().text = Translation.GetText("string-time-sec");
					}
					else//start ready to open next pack slot
					{
						Util.DebugLog(packSlotString+"not started opening yet packsAllLocked==false");
						// An unstarted pack while another slot is already started or ready; it
						// gets the locked prefab with a locked caption.
						packSlotPacks[currentPack] = Instantiate(packSlotLocked,gameCanvas.transform.FindChild("ScreenScroller").FindChild("MainScreen").FindChild("CardSlots").FindChild(packSlotString),false);
						packSlotPacks[currentPack].transform.GetComponent<PackModalController>().packSlot = currentPack+1;
						packSlotPacks[currentPack].transform.GetComponent<PackModalController>().packLevel = packLevelVar;
						
						if(gameData.clubData.tutorialWins < 2)
							packSlotPacks[currentPack].transform.FindChild("ArenaText").gameObject.SetActive(false);
						else
							packSlotPacks[currentPack].transform.FindChild("ArenaText").GetComponent<Text>().text = Translation.GetText("string-arena")+" "+arenaVar;
						
						
						packSlotPacks[currentPack].transform.FindChild("PackLocked-Hour-letter").GetComponent<Text>().text = Translation.GetText("string-time-H");
						packSlotPacks[currentPack].transform.FindChild("PackLocked-Sec-letter").GetComponent<Text>().text = Translation.GetText("string-time-sec");
						
						packSlotPacks[currentPack].transform.Find("Text (1)").GetComponent<Text>().text = Translation.GetText("pack-locked");
					}
					
					
					// Level 1 packs show their open time in seconds and hide the hour field; other
					// levels show whole hours and hide the seconds field.
					if(packLevelVar == 1)
					{
						if(packsAllLocked == false)
						{
							// On the locked prefab, a level 1 pack also loses its
							// PackModalController, so the slot and level set on it above are
							// discarded.
							Destroy(packSlotPacks[currentPack].transform.GetComponent<PackModalController>());
						}

						packSlotPacks[currentPack].transform.FindChild("PackLocked-Hour").GetComponent<Text>().text = "";
						packSlotPacks[currentPack].transform.FindChild("PackLocked-Hour-letter").GetComponent<Text>().text = "";
						packSlotPacks[currentPack].transform.FindChild("PackLocked-Sec").GetComponent<Text>().text = packOpenTime.ToString();
					}
					else
					{
						packSlotPacks[currentPack].transform.FindChild("PackLocked-Sec").GetComponent<Text>().text = "";
						packSlotPacks[currentPack].transform.FindChild("PackLocked-Sec-letter").GetComponent<Text>().text = "";
						// Integer division truncates: an open time of 10,800 seconds shows 3, and
						// 5,400 seconds shows 1.
						packSlotPacks[currentPack].transform.FindChild("PackLocked-Hour").GetComponent<Text>().text = (packOpenTime / 60 / 60).ToString();
					}
				}
				
				// Renaming the instance is what lets the next call find it and destroy it under
				// the same name.
				packSlotPacks[currentPack].name = "packSlotTemplate";
				packSlotPacks[currentPack].transform.FindChild("PackImage").GetComponent<PackImageController>().LoadPackImage(packLevelVar);
				
				// Centres the new instance in its slot, whichever prefab was chosen.
				packSlotPacks[currentPack].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
			}//end if packLevelVar>0
		}//end for  loop
	}//end method 
	
	void recreateGameCanvas()//this method is call by the client every time the gameCanvas in created
	{
		if(gameCanvas == null)
		{}
	}
	
	/// <summary>
	/// Both lists are indexed up to spawnedPlayerCards.Count, so spawnedTacticsCards must be at
	/// least as long as spawnedPlayerCards.
	/// </summary>
	public void toggleAllPlayerObjects(bool display)
	{
		for(int i=0; i<spawnedPlayerCards.Count; i++)
		{
			spawnedPlayerCards[i].SetActive(display);
			spawnedTacticsCards[i].SetActive(display);
		}
	}
	
	/// <summary>
	/// Re-points each list entry at the scene object named squad&lt;id&gt; or tactics&lt;id&gt; for
	/// the player at the same index in gameData.playerData. The lists must already hold at least as
	/// many entries as the squad has players.
	/// </summary>
	public void syncSquadSpawnedList()
	{
		PlayerData[] squadPlayers = gameData.playerData;
		
		// GameObject.Find only returns active objects, so every card is activated first; otherwise
		// hidden cards would come back as null.
		toggleAllPlayerObjects(true);//getting unique instances destroyed
		
		for(int i = 0; i<squadPlayers.Length; i++) 
		{
			string cardObjectName001 = "squad"+squadPlayers[i].playerDataID.ToString();
			string cardObjectName002 = "tactics"+squadPlayers[i].playerDataID.ToString();
			spawnedPlayerCards[i] = GameObject.Find(cardObjectName001);
			spawnedTacticsCards[i] = GameObject.Find(cardObjectName002);
			
		}

		// When the lists are longer than the squad, one trailing entry is dropped from each list
		// per call.
		if(spawnedPlayerCards.Count > squadPlayers.Length)
		{
			spawnedPlayerCards.Remove(spawnedPlayerCards[spawnedPlayerCards.Count-1]);
			spawnedTacticsCards.Remove(spawnedTacticsCards[spawnedTacticsCards.Count-1]);
		}
	}
	
	/// <summary>
	/// Lays out the already spawned cards without creating new ones. Index i of both card lists
	/// must belong to squadPlayers[i].
	/// </summary>
	public void redrawSquadScreen()
	{
		//squadPlayers.Length = normal squad size
		//spawnedPlayerCards.Count = number of objects in the list
		PlayerData[] squadPlayers = gameData.playerData;
		
		Transform TacticsPitchTemplate = GameObject.Find("SquadScreen").transform.FindChild("ScrollView").FindChild("Viewport").FindChild("Content").FindChild("TacticsPitchTemplate");
		squadList = GameObject.Find("SquadScreen").transform.FindChild("ScrollView").FindChild("Viewport").FindChild("Content").FindChild("SquadList");
		Vector2 squadListPos = squadList.GetComponent<RectTransform>().position;
		
		GameObject.Find("SquadCountText").GetComponent<Text>().text = squadPlayers.Length.ToString();
		
		//reset squad list
		int cardRows = 0;
		int cardCol = 0;
		int nonLinupCardCounter = 0;
		// cardPosX and cardPosY are fields. cardPosY is reset here and ends the loop at the last
		// row's offset, which is then used for the scroll limit.
		cardPosX = 0;
		cardPosY = 0;
		
		// Applies the upgrade shimmer to the cards before they are arranged.
		setShimmerOnUpgradablePlayers(squadPlayers);
		
		int currentFormation = gameData.tacticsData.formationID;
		
		RectTransform rPlayerCard;
		
		bool displayedTutorialHand = false;
		float cardHeight = 0f;
		Vector3 tutorialHandPosition = new Vector3(0,0,0);
		
		for(int i = 0; i<squadPlayers.Length; i++) 
		{
			//doing tactics squad cards first
			int lineupIndex = Array.IndexOf(gameData.tacticsData.lineup,squadPlayers[i].playerDataID);
			if(lineupIndex >= 0)//if player is in lineup destroy card in squad grid
			{
				//deactivate normal squad card
				spawnedPlayerCards[i].SetActive(false);
				//activate tactic squad card
				spawnedTacticsCards[i].SetActive(true);

				GameManager gm = GameObject.Find ("GameManager").GetComponent<GameManager>();
				gm.getPlayerImage(spawnedTacticsCards[i].transform.GetComponent<PlayerCard>().PlayerData.playerDataID,spawnedTacticsCards[i].transform.Find("CardTemplate-Image").gameObject,true,false);
				
				//place player card in right slot
				spawnedTacticsCards[i].transform.SetParent(TacticsPitchTemplate.FindChild("Formation"+currentFormation).FindChild("box"+lineupIndex),false);
				spawnedTacticsCards[i].transform.GetComponent<Button>().enabled = true;
				
				rPlayerCard = spawnedTacticsCards[i].transform.GetComponent<RectTransform>();
				rPlayerCard.anchoredPosition = new Vector2(rPlayerCard.rect.width/2, -rPlayerCard.rect.height/2);
				
				// Only the first upgradable player found, in lineup or grid, gets the tutorial
				// hand, because displayedTutorialHand is set once it has been placed.
				if(tutorialMode == true && displayedTutorialHand == false && PlayerFunctions.IsUpgradeAvailable(squadPlayers[i].level,squadPlayers[i].rating,squadPlayers[i].levelProgress))
				{
					//do tutorial hand for player
					Util.DebugLog("hand to upgrade? "+squadPlayers[i].playerName);
					tutorialHandPlayer = true;
					GameObject tutorialHandPS = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("Parent-TutorialHand-Player").gameObject;
					tutorialHandPS.SetActive(true);
					//get card details
					cardHeight = spawnedTacticsCards[i].transform.GetComponent<RectTransform>().rect.height;
					tutorialHandPosition = spawnedTacticsCards[i].transform.position;
				
					tutorialHandPS.GetComponent<RectTransform>().position = tutorialHandPosition;
					GameObject handReference = tutorialHandPS.transform.Find("TutorialHand-Player").gameObject;
					RectTransform rHandPlayer = handReference.GetComponent<RectTransform>();
					// On a pitch card the hand is moved down by the card's full height; on a grid
					// card it is moved by half the height.
					rHandPlayer.anchoredPosition = new Vector2(rHandPlayer.anchoredPosition.x,-cardHeight);	
					displayedTutorialHand = true;
				}
			}
			else//put in between
			{
				//deactvate tactics player card
				spawnedTacticsCards[i].SetActive(false);
				spawnedPlayerCards[i].transform.GetComponent<Button>().enabled = true;
				//activate normal squad card
				spawnedPlayerCards[i].SetActive(true);	
				
				spawnedPlayerCards[i].transform.Find("NewCard").Find("NewCardText").GetComponent<Text>().text = Translation.GetText("new-card").ToUpper();
				
				
				// The grid has three columns, 125 apart, and rows 180 apart. Bench cards 0, 1 and
				// 2 land at x 0, 125 and 250 in row 0; card 3 starts row 1 at y -180 and column 0.
				if (nonLinupCardCounter % 3 == 0 && nonLinupCardCounter > 0)
				{
					cardRows++;
					cardPosY = (0)-(180 * cardRows);
					cardCol = 0;
					rPlayerCard = spawnedPlayerCards[i].transform.GetComponent<RectTransform>();	
					rPlayerCard.anchoredPosition = new Vector2(squadListPos.x + (rPlayerCard.rect.width/2), cardPosY-(rPlayerCard.rect.height/2));
				}
				
				cardPosX = 125 * cardCol;
				
				rPlayerCard = spawnedPlayerCards[i].transform.GetComponent<RectTransform>();
				rPlayerCard.SetParent(squadList);
				rPlayerCard.anchoredPosition = new Vector2(cardPosX+(rPlayerCard.rect.width/2), cardPosY-(rPlayerCard.rect.height/2));
				
				//flash new card if new
				if(squadPlayers[i].newPlayer == 1)
				{
					spawnedPlayerCards[i].transform.Find("NewCard").gameObject.SetActive(true);
				}
				
				if(tutorialMode == true && displayedTutorialHand == false && PlayerFunctions.IsUpgradeAvailable(squadPlayers[i].level,squadPlayers[i].rating,squadPlayers[i].levelProgress))
				{
					//do tutorial hand for player
					Util.DebugLog("hand to upgrade? "+squadPlayers[i].playerName);
					tutorialHandPlayer = true;
					GameObject tutorialHandPS = GameObject.Find("SquadScreen").transform.Find("ScrollView").Find("Viewport").Find("Content").Find("Parent-TutorialHand-Player").gameObject;
					tutorialHandPS.SetActive(true);
					//get card details
					cardHeight = spawnedPlayerCards[i].transform.GetComponent<RectTransform>().rect.height;
					tutorialHandPosition = spawnedPlayerCards[i].transform.position;
				
					tutorialHandPS.GetComponent<RectTransform>().position = tutorialHandPosition;
					GameObject handReference = tutorialHandPS.transform.Find("TutorialHand-Player").gameObject;
					RectTransform rHandPlayer = handReference.GetComponent<RectTransform>();
					rHandPlayer.anchoredPosition = new Vector2(rHandPlayer.anchoredPosition.x,-cardHeight/2);	
					displayedTutorialHand = true;
				}
				cardCol++;
				nonLinupCardCounter++;
			}//end not in pups	
		}//for all players
		// Applies the current formation again after every lineup card has been re-parented.
		Tactics.changeFormation(gameData.tacticsData.formationID);

		// The squad screen's scroll limit is the depth of the last grid row plus 200; for example,
		// two bench rows (cardPosY -180) give 380.
		GameObject.Find ("ScreenScroller").transform.GetComponent<ScreenController>().squadMaxY = Math.Abs(cardPosY)+200;
	}
	
	/// <summary>
	/// Sets up the squad screen's labels and buttons, creates both card lists from squadPlayers,
	/// and then hands over to redrawSquadScreen for placement and visibility.
	/// </summary>
	public void drawSquadScreen(PlayerData[] squadPlayers)
	{
		GameManager gm = GameObject.Find ("GameManager").GetComponent<GameManager>();

		GameObject.Find("CardCollectionHeadingText").GetComponent<Text>().text = Translation.GetText("card-collection").ToUpper();
		GameObject.Find("TacticsHeadingText").GetComponent<Text>().text = Translation.GetText("squadscreen-tactics").ToUpper();

		// Listeners are added on every call and none are removed first.
		GameObject.Find("ManagerLevelButton").GetComponent<Button>().onClick.AddListener(delegate{DrawManagerScreen(gameData.clubData.level);});
		
		// The training match button is wired only once the tutorial is complete; before that it is
		// hidden.
		if(gm.gameData.clubData.tutorialComplete == 1)
		{
			GameObject.Find("TrainingMatchButton").GetComponent<Button>().onClick.AddListener(delegate{GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>().StartTrainingGame();});
		}
		else
		{
			GameObject.Find("TrainingMatchButton").gameObject.SetActive(false);
		}
		
		// Returns early when the game canvas or its ScreenScroller is gone, such as after leaving
		// a match or switching accounts. The heading text and buttons above are set up even in
		// that case.
		if(gameCanvas == null)
		{
			return;
		}//avoid lateload after exit match //more console errors if to not remove
		Transform gameCanvasScreenScroller = gameCanvas.transform.FindChild("ScreenScroller");
		if(gameCanvasScreenScroller == null)
		{
			return;
		}//avoid lateload on login switch to new account //more console errors if to not remove
		
		
		//SquadScreen
		Transform TacticsPitchTemplate = GameObject.Find("SquadScreen").transform.FindChild("ScrollView").FindChild("Viewport").FindChild("Content").FindChild("TacticsPitchTemplate");
		squadList = GameObject.Find("SquadScreen").transform.FindChild("ScrollView").FindChild("Viewport").FindChild("Content").FindChild("SquadList");
	
		GameObject.Find("FormationButtonLeft").GetComponent<Button>().onClick.AddListener(delegate{Tactics.changeFormation(gameData.tacticsData.formationID-1);});
		GameObject.Find("FormationButtonRight").GetComponent<Button>().onClick.AddListener(delegate{Tactics.changeFormation(gameData.tacticsData.formationID+1);});

		// New lists replace the old ones. Card objects that were already spawned are not destroyed
		// here.
		spawnedPlayerCards = new List<GameObject>();
		spawnedTacticsCards = new List<GameObject>();
		
		Util.DebugLog("Tactics = "+gameData.tacticsData.lineup.Length);
		
		GameObject.Find("SquadCountText").GetComponent<Text>().text = squadPlayers.Length.ToString();
		
		//spawn squad cards
		for(int i = 0; i<squadPlayers.Length; i++)
		{
			spawnedPlayerCards.Add(Instantiate(PlayerCard));
			// These names are what syncSquadSpawnedList later uses to find the cards again with
			// GameObject.Find.
			spawnedPlayerCards[i].name = "squad"+squadPlayers[i].playerDataID.ToString();
			spawnedTacticsCards.Add(Instantiate(TacticPlayerCard));
			spawnedTacticsCards[i].name = "tactics"+squadPlayers[i].playerDataID.ToString();

			spawnedTacticsCards[i].transform.GetComponent<PlayerCard>().PlayerData = squadPlayers[i];
			spawnedTacticsCards[i].transform.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.TacticsPlayer);
			spawnedTacticsCards[i].transform.SetParent(TacticsPitchTemplate, false);
			RectTransform rec = spawnedTacticsCards[i].transform.GetComponent<RectTransform>();
			rec.anchoredPosition = new Vector2(rec.rect.width/2, -rec.rect.height/2);
			
			spawnedPlayerCards[i].transform.GetComponent<PlayerCard>().PlayerData = squadPlayers[i];
			spawnedPlayerCards[i].transform.GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.SquadPlayer);
			spawnedPlayerCards[i].transform.SetParent(squadList,false);

			rec = spawnedPlayerCards[i].transform.GetComponent<RectTransform>();
			rec.anchoredPosition = new Vector2(rec.rect.width/2, -rec.rect.height/2);
		}
		// At this point every card sits in the top-left position of its parent; redrawSquadScreen
		// picks which card of each pair is shown and where.
		redrawSquadScreen();
	}
	//end squad screen
	
	//startPackSlot
	public void startPackSlot(int packSlot)
	{
		// packSlotReady blocks a second tap until startPackSlotCallback sets it back to true.
		if(packSlotReady == true)//to stop a secon click
		{
			tutorialHandPack = false;
			//allways on client first
			System.TimeSpan diff = DateTime.UtcNow - epochStart;
			// The start time is the same server-adjusted clock used by drawPackSlots, so the local
			// countdown starts from zero open time.
			int currentTime = (int)diff.TotalSeconds + serverTimeDifference;
			// Slots 1 to 4 are recorded; any other value changes no date, but the redraw and the
			// server post still happen.
			switch (packSlot)
			{
				case 1:
					gameData.clubData.slot1PackDate = currentTime;
					break;
				case 2:
					gameData.clubData.slot2PackDate = currentTime;
					break;
				case 3:
					gameData.clubData.slot3PackDate = currentTime;
					break;
				case 4:
					gameData.clubData.slot4PackDate = currentTime;
					break;
			}
			// Pauses the countdown display until the server replies; drawPackSlots(0) then redraws
			// every slot with it paused.
			slotPackPauseDisplay = true;
			drawPackSlots(0);
			packSlotReady = false;
			//update on the server
			AjaxRequest request = this.gameObject.AddComponent<AjaxRequest>();
			Dictionary<string, string> inputs = new Dictionary<string, string>();
			inputs.Add("postaction", "packstart");
			inputs.Add("ps", packSlot.ToString());
			request.Post(inputs, startPackSlotCallback);
		}//end
	}
	
	/// <summary>
	/// Runs when the packstart post returns. It re-enables starting, replaces the local slot data
	/// with the server's JSON, and redraws with the countdown unpaused.
	/// </summary>
	public void startPackSlotCallback(WWW response)
	{
		string getString = response.text;
		Util.DebugLog (getString);
		
		//allready on client first
		
		//update the client
		Util.DebugLog("jsonString"+getString);
		this.packSlotReady = true;
		PackSlotDataDownload slotDataDownload = JsonUtility.FromJson<PackSlotDataDownload>(getString);
		updatePackSlotData(slotDataDownload);
		this.slotPackPauseDisplay = false;
		drawPackSlots(0);
	}
	//end startPackSlot
	
	//updatePackSlotData
	public void updatePackSlotData(PackSlotDataDownload slotData)
	{
		// Overwrites every slot and timer field with the server's values, including the start date
		// written locally by startPackSlot.
		this.gameData.clubData.playerRequestTime = slotData.playerRequestTime;
		this.gameData.clubData.freePackDate = slotData.freePackDate;
		this.gameData.clubData.goalPackLevel = slotData.goalPackLevel;
		this.gameData.clubData.goalPackDate = slotData.goalPackDate;
		this.gameData.clubData.slot1PackDate = slotData.slot1PackDate;
		this.gameData.clubData.slot1PackLevel = slotData.slot1PackLevel;
		this.gameData.clubData.slot1PackArena = slotData.slot1PackArena;
		this.gameData.clubData.slot2PackDate = slotData.slot2PackDate;
		this.gameData.clubData.slot2PackLevel = slotData.slot2PackLevel;
		this.gameData.clubData.slot2PackArena = slotData.slot2PackArena;
		this.gameData.clubData.slot3PackDate = slotData.slot3PackDate;
		this.gameData.clubData.slot3PackLevel = slotData.slot3PackLevel;
		this.gameData.clubData.slot3PackArena = slotData.slot3PackArena;
		this.gameData.clubData.slot4PackDate = slotData.slot4PackDate;
		this.gameData.clubData.slot4PackLevel = slotData.slot4PackLevel;
		this.gameData.clubData.slot4PackArena = slotData.slot4PackArena;
		
		// Derived timers measured in seconds: 28,800 is 8 hours, 14,400 is 4 hours and 24*60*60 is
		// 24 hours. For example, a freePackDate of 1,000 gives free pack timers of 15,400 and
		// 29,800.
		this.requestPlayerTimer = this.gameData.clubData.playerRequestTime+28800;
		freePackTimer1 = this.gameData.clubData.freePackDate+14400;
      	freePackTimer2 = this.gameData.clubData.freePackDate+28800;
      	goalPackTimer1 = this.gameData.clubData.goalPackDate+(24*60*60);
		
	}
	//end updatePackSlotData


	//buy pack
	public void buyPack(int packLevel, int packSlot, int CreditAmount)
	{
		//# 1. Use packLevel to get buy amount  //# 2. Check if enough credits.
		int buyAmount = 0;
		// Price choice: a positive CreditAmount (the buy-now price from a counting-down slot) is
		// charged as given. Otherwise a pack from a slot costs 0, and only a pack bought with no
		// slot uses Util.GetBuyPackAmount. For example, level 3 from slot 2 with CreditAmount 0
		// costs 0 and always passes the check.
		if(CreditAmount > 0)
		{
			buyAmount = CreditAmount;
		}
		else if(packSlot > 0)
		{
			buyAmount  = 0;
		}
		else
		{
			buyAmount = Util.GetBuyPackAmount(packLevel,0);
		}
		
		// Credits are checked on the client only to decide whether to open the pack screen or the
		// no-credits modal; the amount itself is not deducted here.
		if(gameData.clubData.credits >= buyAmount)
		{
			//# 3. Show open pack screen. //# 4. Play open pack sound. //# 5. Play open pack animation.
			packReady = false;
			// The opening screen, pack model and sound start before the server call, so the
			// animation runs while buyPackCallback is awaited.
			openPackScreenTemp = (GameObject)Instantiate(openPackScreen,GameObject.Find("OverlayCanvas").transform,false);
			
			openPackScreenTemp.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
			
			openPackScreenTemp.transform.FindChild("PackOpenModel").GetComponent<PackAppearance>().LoadPackMaterial(packLevel);
			
			PlayClip(mac.Pack_Open, false);
			//# 6. While animation and sound is playing. Make call to server to buy pack.
			Util.DebugLog("buyPack: pl= "+packLevel+" ps="+packSlot+" ca="+CreditAmount);
			//via ajax
			AjaxRequest request = this.gameObject.AddComponent<AjaxRequest>() as AjaxRequest;
	        // The post sends the level, the slot and the CreditAmount exactly as passed in, not
	        // the buyAmount chosen above.
	        Dictionary<string, string> inputs = new Dictionary<string, string>();
	        inputs.Add("postaction", "buypack");
	        inputs.Add("pl", packLevel.ToString());
	        inputs.Add("ps", packSlot.ToString());
			inputs.Add("ca", CreditAmount.ToString());
	        request.Post(inputs, buyPackCallback);
			
			// The analytics event records CreditAmount as passed, so a free slot pack or a shop
			// buy with CreditAmount 0 is logged with an amount of 0.
			string eventName = "InGamePurchase";
			Dictionary<string, object> eventParams = new Dictionary<string, object>();
			eventParams.Add("Type", "PackSlot");
			eventParams.Add("PackLevel", packLevel);
			eventParams.Add("Amount", CreditAmount);
			Analytics.CustomEvent( eventName, eventParams );
		}
		else
		{
			// When credits are short, the modal is shown instead and no request is sent.
			string noCreditsTitle = Translation.GetText("not-enough-credits");
			string noCreditsMsg   = Translation.GetText("youre-out-of-credits-message");
			string goShopTitle	  = Translation.GetText("go-to-shop");
			ModalController.Instance().showNoCreditsModal(noCreditsTitle,noCreditsMsg,goShopTitle);
		}
    }
}
