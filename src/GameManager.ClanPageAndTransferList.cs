/*
 * Keeps the main-menu club page, request-player countdown, free-pack countdown, transfer-list
 * cards and opened pack slots in step with `gameData` by finding scene objects by name and
 * toggling, tinting or re-spawning them. `DrawClanPage` chooses among the in-club, not-in-club and
 * low-level club screens. Only in the in-club case does it cache the message-bar objects and
 * `requestPlayerTimer`, which `updateRequestPlayerCountDown` needs. Until then `rpRequestButton`
 * is null, so the countdown returns early. The two countdown methods take the current time in
 * seconds as `date_now`. On each call they choose between an available and a waiting state, and
 * they keep the club nav badge count in step through the `requestNotificationSet` flag.
 */
using UnityEngine;
using System; //Needed for our system time
using SimpleJSON; //our JSON reader
using System.Linq;
using PlayerIOClient; //The client library
using UnityEngine.UI;
using BRITEVEX.Player.PlayerFunctions;



public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Called with a time in seconds comparable to `requestPlayerTimer`, which `DrawClanPage` sets
    /// to the last request time plus eight hours.
    /// </summary>
    public void updateRequestPlayerCountDown(int date_now)
    {
        // The message-bar objects are cached only by the in-club branch of `DrawClanPage`, so this
        // returns until the club page has been drawn for a club member.
        if (rpRequestButton == null)
        {
            return;
        }
        //pediodic countdown to next chest
        if (requestPlayerTimer < date_now)
        {
            //timer has expired, make this chest available
            if(!requestNotificationSet){
                // The flag makes the badge increment happen once per expiry, not on every tick,
                // and the waiting branch below undoes it once.
                requestNotificationSet = true;
                string  badgeCountText =  clubNotificationImage.GetComponentInChildren<Text>(true).text;
                // The badge text must parse as an integer, otherwise `int.Parse` throws; the
                // waiting branch writes "0" rather than clearing it so this stays parseable.
                int badgeCount = int.Parse(badgeCountText);
                clubNotificationImage.GetComponentInChildren<Text>(true).text = (badgeCount +1).ToString();
                clubNotificationImage.SetActive(true);
            }

            // When the timer has expired, the clock and digits are hidden and the enabled request
            // button replaces the disabled one.
            requestPlayerState = PackState.PackAvailable;
            RequestClock.SetActive(false);
            RequestTimerMinuteOutter.SetActive(false);
            RequestTimerSecondsOutter.SetActive(false);
            rpDisabledButton.SetActive(false);
            rpRequestButton.SetActive(true);
        }
        else
        {
            //chest is not time expired yet
            if(requestNotificationSet){
                // This reverses the single increment made on expiry. The not-in-club branch of
                // `DrawClanPage` also sets the flag to true, so the first waiting tick after that
                // takes one off the badge.
                requestNotificationSet = false;
                string  badgeCountText =  clubNotificationImage.GetComponentInChildren<Text>(true).text;
                int badgeCount = int.Parse(badgeCountText);
                // The count is clamped at zero, and the badge is hidden when nothing is left. For
                // example, text "1" becomes "0" and the image is deactivated.
                if(badgeCount-1 <=0){
                    clubNotificationImage.GetComponentInChildren<Text>(true).text = "0";
                    clubNotificationImage.SetActive(false);
                }else{
                    clubNotificationImage.GetComponentInChildren<Text>(true).text = (badgeCount-1).ToString();
                    clubNotificationImage.SetActive(true);
                }



            }

            requestPlayerState = PackState.WaitForNextPack;
            rpRequestButton.SetActive(false);
            rpDisabledButton.SetActive(true);



            // The timer is still in the future here, so the absolute difference is the remaining
            // seconds. Whole days are removed and not displayed, and the hours are wrapped mod 24.
            float timeDiff = Mathf.Abs((float)(date_now - requestPlayerTimer));
            float days = (Mathf.Floor(timeDiff / (86400)));
            timeDiff -= days * (86400);
            float hours = Mathf.Floor(timeDiff / (3600)) % 24;
            timeDiff -= hours * (3600);
            float minutes = Mathf.Floor(timeDiff / (60)) % 60;
            timeDiff -= minutes * (60);
            // Worked example: 3725 seconds remaining gives days 0, hours 1, then 125 s left,
            // minutes 2, then 5 s left, seconds 5.
            float seconds = Mathf.Floor((timeDiff % 60));
    

            RequestClock.SetActive(true);
            RequestTimerMinuteOutter.SetActive(true);
            RequestTimerSecondsOutter.SetActive(true);
            // The first label shows hours and minutes and the second shows seconds, so 3725 s
            // renders as "01:02" and ".05".
            RequestTimerMinuteOutter.transform.GetComponent<Text>().text = hours.ToString("00") + ":" + minutes.ToString("00");
            RequestTimerSecondsOutter.transform.GetComponent<Text>().text = "." + seconds.ToString("00");
        }



    }

	/// <summary>
	/// Mirrors the request countdown for the free pack. Only `freePackTimer1` decides the state and
	/// the displayed time, while `freePackTimer2` only affects the tint of the second pack image.
	/// </summary>
	public void updateFreePackCountDown(int date_now)
	{
        if (FreePackTimerMinuteOutter == null)
        {
            // Returns until the timer label is assigned. The later lookups by name expect
            // "FreePackImage1", "FreePackImage2" and "FreePack" to be present in the scene.
            return;
        }
		GameObject fp1 = GameObject.Find("FreePackImage1");
		GameObject fp2 = GameObject.Find("FreePackImage2");

		Color tempColor1 = fp1.GetComponent<Image> ().color;
		Color tempColor2 = fp2.GetComponent<Image> ().color;


		// A timer earlier than `date_now` means the first free pack is ready. The second image is
		// lit only if its own timer has also passed, otherwise it is greyed.
		if (freePackTimer1 < date_now) {
			freePackState = PackState.PackAvailable;
			fp1.GetComponent<Image> ().color = new Color (1f, 1f, 1f); //white
			if (freePackTimer2 < date_now) {
				fp2.GetComponent<Image> ().color = new Color (1f, 1f, 1f); //white
			} else {
				fp2.GetComponent<Image> ().color = new Color (0.5f, 0.5f, 0.5f);
			}
			// Full alpha on the open button marks it usable, while the waiting branch drops it to
			// 0.35.
			fpOpenButton.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f); //alfa
			FreePackTimerMinuteOutter.SetActive(false);
			FreePackTimerSecondsOutter.SetActive(false);
			fpOpen.SetActive(true);
			fpNextIn.SetActive(false);
			// The sprite swap takes the full-pack background from the `PackOnClick` component on
			// the same "FreePack" object.
			Sprite fullPackTexture = GameObject.Find ("FreePack").GetComponent<PackOnClick> ().freePackBkgnd;
			GameObject.Find ("FreePack").GetComponent<Image> ().sprite = fullPackTexture;
		} else {
			freePackState = PackState.WaitForNextPack;
			fp1.GetComponent<Image> ().color = new Color (0.5f, 0.5f, 0.5f);
			fp2.GetComponent<Image> ().color = new Color (0.5f, 0.5f, 0.5f);
			// Only the waiting branch sets the outline colour, so after becoming available the
			// outline keeps whatever colour was last applied.
			GameObject.Find ("FreePack").GetComponent<Outline> ().effectColor = Util.HexToColour ("FFFFFF63");
			fpOpen.SetActive (false);
			fpOpenButton.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 0.35f);
			fpNextIn.SetActive (true);

			//get the time from the timer
			//This is the difference stuff we use to get remaining time
			float timeDiff = Mathf.Abs ((float)(date_now - freePackTimer1));
			float days = (Mathf.Floor (timeDiff / (86400)));
			timeDiff -= days * (86400);
			float hours = Mathf.Floor (timeDiff / (3600)) % 24;
			timeDiff -= hours * (3600);
			float minutes = Mathf.Floor (timeDiff / (60)) % 60;
			timeDiff -= minutes * (60);
			float seconds = Mathf.Floor ((timeDiff % 60));

			FreePackTimerMinuteOutter.SetActive(true);
			FreePackTimerSecondsOutter.SetActive(true);
			FreePackTimerMinuteOutter.transform.GetComponent<Text> ().text = hours.ToString ("00") + ":" + minutes.ToString ("00");
			FreePackTimerSecondsOutter.transform.GetComponent<Text> ().text = "." + seconds.ToString ("00");

			Sprite noPackTexture = GameObject.Find ("FreePack").GetComponent<PackOnClick> ().noPackBkgnd;
			GameObject.Find ("FreePack").GetComponent<Image> ().sprite = noPackTexture;
		}
	}





	/// <summary>
	/// Builds the club page from `gameData.clanData` and `gameData.clubData`. A `clanID` of 0 means
	/// the player is not in a club, and a club level below 2 then shows the locked screen.
	/// </summary>
	public void DrawClanPage ()
	{
		Clan clan = GameObject.Find ("Clan").GetComponent<Clan> ();
		GameObject topBar = GameObject.Find ("NavigationBarSlide").gameObject; 
		GameObject clubOverlay = GameObject.Find ("OverlayCanvas").transform.Find ("ClubOverlay").gameObject;
		GameObject inClubHeading = clubOverlay.transform.Find ("ClubHeading").gameObject;
		GameObject messageBar = GameObject.Find ("OverlayCanvas").transform.Find ("ClubOverlay").transform.Find ("Club-MessageBar").gameObject;
		GameObject clubsScreen = GameObject.Find ("ClubsScreen").transform.Find ("Club-InClubScreen").gameObject;
		GameObject existingClubsTabs = GameObject.Find ("OverlayCanvas").transform.Find ("ClubOverlay").transform.Find ("TabsPanel").gameObject;
		GameObject noClubScreen = GameObject.Find ("ClubsScreen").transform.Find ("Club-NotInClubScreen").gameObject;
		GameObject noExistingClubTabs = noClubScreen.transform.Find ("Club-Tabs").gameObject;
		GameObject lowLevelScreen = GameObject.Find ("ClubsScreen").transform.Find ("Club-CantJoinScreen").gameObject;
		GameObject lowLevelClubsTabs = lowLevelScreen.transform.Find ("Club-Tabs").gameObject;

		// These headings are stored in fields for use outside this method. The hosting-friendly
		// heading gets its translated text and is then hidden.
		clanPageHostingFriendly = inClubHeading.transform.Find ("ClubHeading-HostingFriendly").gameObject;
		clanPageHeadingDefault = inClubHeading.transform.Find ("ClubHeading-Default").gameObject;

		GameObject hfText1 = clanPageHostingFriendly.transform.Find ("Club-HostingFriendly-Message1").gameObject;
		GameObject hfText2 = clanPageHostingFriendly.transform.Find ("Club-HostingFriendly-Message2").gameObject;
		hfText1.GetComponent<Text> ().text = Translation.GetText ("friendly-match");
		hfText2.GetComponent<Text> ().text = Translation.GetText ("waiting-for-club-member");
		clanPageHostingFriendly.SetActive (false);

		GameObject clanName = GameObject.Find ("ClubName");
		clanName.GetComponent<Text> ().text = gameData.clanData.clanName;

		Transform badgeImage = GameObject.Find ("UserInfo").transform.Find ("Info").transform.Find ("BadgeImage");
		// The badge image is loaded into the user-info badge through the `ClanImageController` on
		// "MenuGlobals".
		GameObject.Find ("MenuGlobals").GetComponent<ClanImageController> ().LoadClanBadge (gameData.clanData.badgeID, badgeImage);
		// Earlier listeners are removed before adding, so repeated calls leave one handler on
		// each button.
		badgeImage.GetComponent<Button> ().onClick.RemoveAllListeners ();
		// The delegate reads `clanID` when clicked, not when added, so a later change of club
		// changes where the button goes: screen 1 when not in a club, otherwise that club's
		// leaderboard modal.
		badgeImage.GetComponent<Button> ().onClick.AddListener (delegate {
			if (gameData.clanData.clanID == 0) {
                GameObject.Find ("ScreenScroller").GetComponentInChildren<ScreenController> ().MoveToScreen (1);
            } else {
				ModalController.Instance().ShowClanLeaderboardModal (gameData.clanData.clanID);
			}
		});
		
		//if were not in a club
		if (gameData.clanData.clanID == 0) {
			// Outside a club, the whole club overlay, in-club screen and message bar are hidden.
			clubOverlay.SetActive (false);
			clubsScreen.SetActive (false);
			messageBar.SetActive (false);
			// Marking the notification as set makes the first waiting tick of
			// `updateRequestPlayerCountDown` decrement the badge, if the message-bar objects were
			// cached by an earlier in-club draw.
			requestNotificationSet = true;
			//if were not in a club amd not high enough level
			if (gameData.clubData.level < 2) {
				// At a level below 2 only the locked screen is shown. Its two tabs call
				// `LockedClanTabs` with 5 and 4.
				lowLevelScreen.SetActive (true);
				lowLevelClubsTabs.transform.Find ("ClubsLockedTab").GetComponent<Button> ().onClick.RemoveAllListeners ();
				lowLevelClubsTabs.transform.Find ("ClubsLockedTab").GetComponent<Button> ().onClick.AddListener (delegate {
					clan.LockedClanTabs (5);
				});
				lowLevelClubsTabs.transform.Find ("FriendsClubTab").GetComponent<Button> ().onClick.RemoveAllListeners ();
				lowLevelClubsTabs.transform.Find ("FriendsClubTab").GetComponent<Button> ().onClick.AddListener (delegate {
					clan.LockedClanTabs (4);
				});
				lowLevelClubsTabs.transform.Find ("ClubsLockedTab").GetComponentInChildren<Text> ().text = Translation.GetText ("club");
				lowLevelClubsTabs.transform.Find ("FriendsClubTab").GetComponentInChildren<Text> ().text = Translation.GetText ("string-friends");
				
				lowLevelScreen.transform.Find ("ClubsLockedScreen").transform.Find ("ClubUnlocksText").GetComponent<Text> ().text = Translation.GetText ("unlocks-club");
				lowLevelScreen.transform.Find ("ClubsLockedScreen").transform.Find ("ClubUnlocksText1").GetComponent<Text> ().text = Translation.GetText ("manager-level");
				lowLevelScreen.transform.Find ("ClubsLockedScreen").transform.Find ("Club-LowLevel").GetComponent<Text> ().text = Translation.GetText ("club-heading");
				
				// `DrawSocialPage` receives the low-level screen as its container.
				clan.DrawSocialPage (lowLevelScreen);
				noClubScreen.SetActive (false);
			} else {
				//if were not in a club amd enough level
				lowLevelScreen.SetActive (false);
				// At a high enough level, four tabs map to `SwitchNotInClanTabs` indices 0, 1, 2
				// and 4, and index 3 is not bound here.
				noClubScreen.SetActive (true);
				noExistingClubTabs.transform.Find ("ClubsTab").GetComponent<Button> ().onClick.RemoveAllListeners ();
				noExistingClubTabs.transform.Find ("ClubsTab").GetComponent<Button> ().onClick.AddListener (delegate {
					clan.SwitchNotInClanTabs (0);
				});
				noExistingClubTabs.transform.Find ("CreateClubTab").GetComponent<Button> ().onClick.RemoveAllListeners ();
				noExistingClubTabs.transform.Find ("CreateClubTab").GetComponent<Button> ().onClick.AddListener (delegate {
					clan.SwitchNotInClanTabs (1);
				});
				noExistingClubTabs.transform.Find ("SearchClubTab").GetComponent<Button> ().onClick.RemoveAllListeners ();
				noExistingClubTabs.transform.Find ("SearchClubTab").GetComponent<Button> ().onClick.AddListener (delegate {
					clan.SwitchNotInClanTabs (2);
				});
				noExistingClubTabs.transform.Find ("FriendsClubTab").GetComponent<Button> ().onClick.RemoveAllListeners ();
				noExistingClubTabs.transform.Find ("FriendsClubTab").GetComponent<Button> ().onClick.AddListener (delegate {
					clan.SwitchNotInClanTabs (4);
				});
				// `SetupNotInClanScreens` runs after the tabs are wired and the screen is active.
				clan.SetupNotInClanScreens ();
			}
		} else {
			//if were in a club
			lowLevelScreen.SetActive (false);
			// The in-club path shows the overlay, message bar and in-club screen, and hides both
			// not-in-club screens.
			clubOverlay.SetActive (true);
			messageBar.SetActive (true);
			clubsScreen.SetActive (true);
			noClubScreen.SetActive (false);
			clan.SetupInClanScreens ();
			// For example, a request time of 1000 gives a timer of 29800. The countdown stays in
			// the waiting state until `date_now` passes that value.
			requestPlayerTimer = gameData.clubData.playerRequestTime + 28800;//28800 = 8 hours
			// These cached references are what `updateRequestPlayerCountDown` toggles. They are
			// assigned only on this path.
			RequestClock = messageBar.transform.Find("RequestClock").gameObject;
			
			
			RequestTimerMinuteOutter = messageBar.transform.Find("Request-Timer-Digital").gameObject;
			RequestTimerSecondsOutter = messageBar.transform.Find ("Request-Timer-Digital-Second").gameObject;
			rpDisabledButton = messageBar.transform.Find ("Club-DonateButton-disabled").gameObject;
			rpDisabledButton.transform.Find("Club-DonateText").GetComponent<Text> ().text = Translation.GetText ("request-players");
			rpRequestButton = messageBar.transform.Find ("Club-DonateButton").gameObject;
			rpDisabledButton.transform.Find("Club-DonateText").GetComponent<Text> ().text = Translation.GetText ("request-players");
			// The nav-bar badge object is found by path under "NavImageLayer" so the countdown can
			// adjust its count.
			clubNotificationImage = topBar.transform.Find("NavImageLayer").transform.Find("ClubImage").transform.Find("MsgNotificationImage").gameObject;
			
			
			requestPlayerStart = true;
			// Resetting the flag lets the next expired tick add one to the badge.
			requestNotificationSet = false;
		}
	}








	/// <summary>
	/// Rebuilds the shop's transfer cards. It does nothing until `tutorialWins` reaches 2.
	/// </summary>
	public void drawTransferList(PlayerData[] transferPlayers)
	{
        if(gameData.clubData.tutorialWins < 2){
			return;
		}
        int[] readyArray = gameData.playerDataIDs;

        // Each card is placed under one of the "Shop-PlayerCardN" sections of this container.
        Transform shopCanvas = GameObject.Find("ShopScreenScroll").transform.FindChild("ScrollView").
            FindChild("Viewport").FindChild("Content").FindChild("PlayerCardsSection");

        // This loop is 1-based and covers sections 1 to `Length`, removing any "PlayerCard" child
        // left from an earlier draw. It expects a section to exist for each index up to `Length`.
        for(int i=1;i<= transferPlayers.Length;i++){
            Transform thisCard = shopCanvas.Find("Shop-PlayerCard"+i.ToString());
            if(thisCard.Find("PlayerCard")){
                Destroy(thisCard.Find("PlayerCard").gameObject);
            }
        }

        // The array is replaced on each call. Cards from earlier draws are removed only through
        // the loop above, not through this array.
        spawnedTransferCards = new GameObject[transferPlayers.Length];
        for(int i=0;i<transferPlayers.Length;i++){
            spawnedTransferCards[i] = Instantiate(PlayerCard);
            spawnedTransferCards[i].transform.name = "PlayerCard";
            spawnedTransferCards[i].GetComponent<PlayerCard>().PlayerData = transferPlayers[i];

            // When the player already owns this player, the owned copy's level, progress and
            // rating are written onto the card's data before the card is filled.
            int playerIndex = Array.IndexOf(gameData.playerDataIDs, transferPlayers[i].playerDataID);
            if(playerIndex > -1){
                spawnedTransferCards[i].GetComponent<PlayerCard>().PlayerData.level = gameData.playerData[playerIndex].level;
                spawnedTransferCards[i].GetComponent<PlayerCard>().PlayerData.levelProgress = gameData.playerData[playerIndex].levelProgress;
                spawnedTransferCards[i].GetComponent<PlayerCard>().PlayerData.levelRating = gameData.playerData[playerIndex].levelRating;
            }

            spawnedTransferCards[i].GetComponent<PlayerCard>().FillPlayerCard(PlayerCardType.ShopPlayer);

            string transferSection = string.Empty;
            string transferText = string.Empty;

            // The rating picks the section. Types 0, 1 and 2 map to sections 1, 2 and 3 and to
            // their price labels.
            int type = PlayerFunctions.GetPlayerCardType(transferPlayers[i].rating);
            switch (type)
            {
			case 0:
                transferSection = "Shop-PlayerCard1";
                transferText = "Shop-PlayerCard1-text";
                break;
            case 1:
                transferSection = "Shop-PlayerCard2";
                transferText = "Shop-PlayerCard2-text";
                break;
            case 2:
                transferSection = "Shop-PlayerCard3";
                transferText = "Shop-PlayerCard3-text";
                break;
            }


            // An unmatched type leaves `transferSection` empty, and the card is then parented to
            // whatever `FindChild("")` returns.
            spawnedTransferCards[i].transform.SetParent(shopCanvas.FindChild(transferSection), false);
            // The price label is found by its global name, so two players of the same type write
            // to the same label and the last one wins.
            GameObject.Find(transferText).GetComponent<Text>().text = Util.NumberFormatter(transferPlayers[i].coinValue);


            spawnedTransferCards[i].transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            RectTransform cardRect = spawnedTransferCards[i].transform.GetComponent<RectTransform>();
            // The card is offset by half its size from the anchor. For example, a 200×300 rect
            // ends up at (100, -150).
            cardRect.anchoredPosition = new Vector2(cardRect.rect.width / 2, -cardRect.rect.height / 2);
        }
    }





    //packs in the middle
    public void drawOpenPackSlot()
    {
        // Holds the pack level of the slot being processed. `pOpenArena` is read per slot but not
        // applied to the spawned pack here.
        int temppackLevel = 0; //will hold our pack levels 0,1,2,3
        int pOpenArena = 0;
        double packDateTime = 0;
        string packSlotText = string.Empty;

        int packSlot = 0;
        int queuePosition = 0;

        // In tutorial mode this sets `tutorialHandPack`.
        if (tutorialMode)
        {
            tutorialHandPack = true;
        }

        int time = (int)(DateTime.UtcNow - epochStart).TotalSeconds + serverTimeDifference;


        //draw open packs
        packSlotPacks = new GameObject[4];
        // Iterates the four pack slots of `clubData`, with the switch loading each slot's level,
        // date, arena and scene-object name.
        for (int i = 0; i < 4; i++)
        {
            switch (i)
            {
				case 0:
					temppackLevel = gameData.clubData.slot1PackLevel;
					packDateTime = gameData.clubData.slot1PackDate;
					pOpenArena = gameData.clubData.slot1PackArena;
					packSlotText = "PackSlot1";
					break;
				case 1:
					temppackLevel = gameData.clubData.slot2PackLevel;
					packDateTime = gameData.clubData.slot2PackDate;
					pOpenArena = gameData.clubData.slot2PackArena;
					packSlotText = "PackSlot2";
					break;
				case 2:
					temppackLevel = gameData.clubData.slot3PackLevel;
					packDateTime = gameData.clubData.slot3PackDate;
					pOpenArena = gameData.clubData.slot3PackArena;
					packSlotText = "PackSlot3";
					break;
				case 3:
					temppackLevel = gameData.clubData.slot4PackLevel;
					packDateTime = gameData.clubData.slot4PackDate;
					pOpenArena = gameData.clubData.slot4PackArena;
					packSlotText = "PackSlot4";
					break;
            }

            // Only a slot with a positive pack date gets an open-pack object. Other slots are left
            // as they are.
            if (packDateTime > 0)
            {
				// The slot is located by path from the main screen's "CardSlots" object.
				Transform cardSlot = gameCanvas.transform.FindChild("ScreenScroller").FindChild("MainScreen").FindChild("CardSlots").FindChild(packSlotText);

				//remove the old template
				if (cardSlot.childCount > 1)
				{
					// Here `childCount` above 1 is taken to mean a "packSlotTemplate" is present.
					// Unity's `Destroy` takes effect at the end of the frame, so the new instance
					// with the same name briefly coexists with it.
					Destroy(cardSlot.FindChild("packSlotTemplate").gameObject);
				}

				Util.DebugLog(packSlotText + "ready to open ");
				GameObject openPack = Instantiate(packSlotOpen);
				openPack.transform.GetComponent<ShopBuyPack>().packLevel = temppackLevel;
				// `packSlot` is stored 1-based, so loop index 0 becomes slot 1.
				openPack.transform.GetComponent<ShopBuyPack>().packSlot = i + 1;
				openPack.name = "packSlotTemplate";
				openPack.transform.FindChild("PackImage").GetComponent<PackImageController>().LoadPackImage(temppackLevel);
				openPack.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("pack-open").ToUpper();
				openPack.transform.SetParent(cardSlot, false);
				// `SetParent` with false keeps local values. Setting the anchored position to zero
				// then puts the pack at the slot's anchor.
				openPack.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }
        }
    }

}
