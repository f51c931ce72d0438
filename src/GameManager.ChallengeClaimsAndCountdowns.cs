/*
 * Builds the challenge screen for one arena, sends a claim for a finished challenge to the server
 * and applies the reply, and refreshes the countdown displays for the slot pack, goal pack and
 * transfer list. ShowChallengePanel reads gameData.challengeData as a flat list with six entries
 * per arena and creates rows named Challenge1 to Challenge6. Each row's green button either calls
 * ChallengeClaimed or starts ladder matchmaking. ChallengeClaimed posts the claim, and
 * GetChallengeClaimedCallback finds the row again by that same name, so the naming has to stay in
 * step on both sides. The countdown methods take the current time in seconds and compare it with
 * stored timer fields, then split the remaining seconds into hh:mm and .ss labels on shared UI
 * GameObject fields.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Rebuilds the six challenge rows for one arena. The left and right arrow buttons call back
    /// into this method with the neighbouring arena, so it is both the entry point and the
    /// navigation handler.
    /// </summary>
    private void ShowChallengePanel(int ArenaLevel)
    {

        // The two checks wrap the value so the arrows cycle through eight arenas. For example, 8 +
        // 1 becomes 1 and 1 - 1 becomes 8. Any value above 8 goes to 1 and any value below 1 goes
        // to 8.
        if (ArenaLevel > 8)
        {
            ArenaLevel = 1;
        }

        if (ArenaLevel < 1)
        {
            ArenaLevel = 8;
        }

        Util.DebugLog("###ShowLeaderboardPanel() ArenaLevel " + ArenaLevel);


        GameObject.Find("ChallengesHeadingText").GetComponent<Text>().text = Translation.GetText("challenges");
        GameObject.Find("ChallengesHeadingInfo").GetComponent<Text>().text = string.Empty;

        GameObject.Find("ChallengeArenaLevel").GetComponent<Text>().text = Util.GetArenaLevelName(ArenaLevel);
        GameObject.Find("ChallengeArenaName").GetComponent<Text>().text = Util.GetArenaName(ArenaLevel);
        GameObject.Find("ChallengeArenaImage").GetComponent<ArenaImageController>().LoadArenaImage(ArenaLevel);

        // The player's reached arena, derived from club game points. Rows for any arena above it
        // get the locked button instead of a playable one.
        int currentArenaLevel = Util.GetArenaLevel(gameData.clubData.gamePoints);

        // delete old if they are displayed
        for (int i = 1; i < 7; i++)
        {
            // Removes the rows from an earlier call, matched by the Challenge1..Challenge6 names
            // given below. Without this, each arrow press would stack another set of rows in the
            // panel.
            if(GameObject.Find("Challenge"+ i)!=null)
            Destroy(GameObject.Find("Challenge" + i));

        }
       // The row container is reached by walking down from ScreenScroller, because GameObject.Find
       // only finds active objects by name.
       Transform rowPanel = GameObject.Find("ScreenScroller").transform.Find("ChallengeScreen").Find("BottomPanel").Find("ScrollView").Find("ChallengePanel");


        // Listeners are cleared before adding a new one. Otherwise every visit would add another
        // handler, and one click would jump several arenas. The lambda captures the
        // already-wrapped ArenaLevel.
        GameObject.Find("ChallengeButtonLeft").GetComponent<Button>().onClick.RemoveAllListeners();
        GameObject.Find("ChallengeButtonLeft").GetComponent<Button>().onClick.AddListener(() => { ShowChallengePanel(ArenaLevel - 1); });
     
        GameObject.Find("ChallengeButtonRight").GetComponent<Button>().onClick.RemoveAllListeners();
        GameObject.Find("ChallengeButtonRight").GetComponent<Button>().onClick.AddListener(() => { ShowChallengePanel(ArenaLevel + 1); });

        // Grows by 100 per row, so six rows give 600. The scroller's drag limit is later set to
        // 600 - 280 = 320.
        float totalY = 0;
        // challengeData holds six entries per arena in order. For example, arena 3 uses indices 12
        // to 17 and arena 8 uses 42 to 47, so the array needs at least 48 entries.
        int startIndex = (ArenaLevel - 1) * 6;
        int rowNo = 1;
        // Each row uses a pair of star images: the odd number when completed and the even number
        // when not. Row 1 uses 1/2, row 2 uses 3/4, up to row 6 with 11/12. The claim callback
        // relies on the same pairing when it computes (localChallengeId * 2) + 1.
        int starImage = 1;
        // forLimit is the progress needed before the claim button appears. imageNumber is the
        // first of the eleven ChallengeProgressImage slots that the form string paints.
        int forLimit = 0;
        int goalForLimit = 0;
        int rewardCredits = 0;
        int rewardLevel = 0;
        int imageNumber = 0;
        for (int i = startIndex; i< startIndex+ 6;i++)
        {
            // Instantiating with worldPositionStays false keeps the prefab's local layout under
            // the row panel.
            GameObject obj = Instantiate(challengeRowPanel, rowPanel, false);
            obj.name = "Challenge" + rowNo;
            totalY += 100;

            Transform ChallengeProgressPanel = obj.transform.Find("ChallengeProgressPanel");

            // completed == 1 hides the progress strip and shows the gold star. Any other value
            // shows the grey star and hides the completed label.
            if (gameData.challengeData[i].completed == 1)
            {
                ChallengeProgressPanel.gameObject.SetActive(false);
                obj.transform.Find("CompleteText").GetComponent<Text>().text = Translation.GetText("completed");
                obj.transform.Find("StarGold").GetComponent<ChallengeImageController>().LoadChallengeImage((starImage));
            }
            else
            {
                obj.transform.Find("CompleteText").gameObject.SetActive(false);
                obj.transform.Find("StarGold").GetComponent<ChallengeImageController>().LoadChallengeImage((starImage + 1));
            }
            starImage += 2;

            obj.transform.Find("TitleText").GetComponent<Text>().text = Util.GetChallengeName(rowNo);
            obj.transform.Find("DescriptionText").GetComponent<Text>().text = Util.GetChallengeManagersName(rowNo);

            Transform rewardsPanel = obj.transform.Find("RewardsPanel");
            // Each row number has a fixed rule: the progress threshold, reward multipliers per
            // arena, and which block of progress slots is visible. For example, row 1 in arena 3
            // rewards 3 * 3 = 9 credits and 5 * 3 = 15 level points.
            switch (rowNo)
            {
                case 1:
                    forLimit = 2;
                    goalForLimit = 3;
                    rewardCredits = 3 * ArenaLevel;
                    rewardLevel = 5 * ArenaLevel;
                    // Row 1 paints its form results into slots 5, 6 and 7, starting at slot 5.
                    imageNumber = 5;
                    if (gameData.challengeData[i].form.Length > 0)
                    {
                        for (int xx = 0; xx < gameData.challengeData[i].form.Length; xx++)
                        {
                            // Each character of form paints one slot: 'W' is painted green, and
                            // any other character is painted red.
                            if (gameData.challengeData[i].form[xx] == 'W')
                            {
                                ChallengeProgressPanel.Find("ChallengeProgressImage" + imageNumber).GetComponent<Image>().color = Util.HexToColour("78BD56FF");
                            }
                            else
                            {
                                ChallengeProgressPanel.Find("ChallengeProgressImage" + imageNumber).GetComponent<Image>().color = Util.HexToColour("EC265BFF");
                            }
                            imageNumber++;
                        }
                    }
                    // The unused slots are made transparent after the painting loop, so slot 8 is
                    // cleared too. A form longer than three characters would colour slot 8 and
                    // then lose that colour here, which leaves slots 5 to 7 as the visible strip.
                    ChallengeProgressPanel.Find("ChallengeProgressImage1").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage2").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage3").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage4").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage8").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage9").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage10").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage11").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    break;
                case 2:
                    forLimit = 1;
                    goalForLimit = 1;
                    rewardCredits = 3 * ArenaLevel;
                    rewardLevel = 5 * ArenaLevel;
                    // Row 2 has a single slot, number 6, with a threshold of 1. It turns green
                    // only when progress is exactly 1; otherwise it keeps the prefab colour.
                    if (gameData.challengeData[i].progress == 1)
                    {
                        ChallengeProgressPanel.Find("ChallengeProgressImage6").GetComponent<Image>().color = Util.HexToColour("78BD56FF");
                    }
                    ChallengeProgressPanel.Find("ChallengeProgressImage1").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage2").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage3").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage4").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage5").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage7").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage8").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage9").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage10").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage11").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    break;
                case 3:
                    forLimit = 4;
                    goalForLimit = 7;
                    rewardCredits = 3 * ArenaLevel;
                    rewardLevel = 5 * ArenaLevel;
                    // Row 3 starts at slot 3, and only slots 1, 2, 10 and 11 are cleared, so slots
                    // 3 to 9 form a seven-slot strip. The claim threshold is 4.
                    imageNumber = 3;
                    if (gameData.challengeData[i].form.Length > 0)
                    {
                        for (int xx = 0; xx < gameData.challengeData[i].form.Length; xx++)
                        {
                            if (gameData.challengeData[i].form[xx] == 'W')
                            {
                                ChallengeProgressPanel.Find("ChallengeProgressImage" + imageNumber).GetComponent<Image>().color = Util.HexToColour("78BD56FF");
                            }
                            else
                            {
                                ChallengeProgressPanel.Find("ChallengeProgressImage" + imageNumber).GetComponent<Image>().color = Util.HexToColour("EC265BFF");
                            }
                            imageNumber++;
                        }
                    }
                    ChallengeProgressPanel.Find("ChallengeProgressImage1").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage2").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage10").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage11").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    break;
                case 4:
                    forLimit = 3;
                    goalForLimit = 3;
                    rewardCredits = 4 * ArenaLevel;
                    rewardLevel = 6 * ArenaLevel;
                    // Row 4 uses the same three slots as row 1 (5 to 7) but needs progress 3, and
                    // it pays 4x credits and 6x level points.
                    imageNumber = 5;
                    if (gameData.challengeData[i].form.Length > 0)
                    {
                        for (int xx = 0; xx < gameData.challengeData[i].form.Length; xx++)
                        {
                            if (gameData.challengeData[i].form[xx] == 'W')
                            {
                                ChallengeProgressPanel.Find("ChallengeProgressImage" + imageNumber).GetComponent<Image>().color = Util.HexToColour("78BD56FF");
                            }
                            else
                            {
                                ChallengeProgressPanel.Find("ChallengeProgressImage" + imageNumber).GetComponent<Image>().color = Util.HexToColour("EC265BFF");
                            }
                            imageNumber++;
                        }
                    }
                    ChallengeProgressPanel.Find("ChallengeProgressImage1").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage2").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage3").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage4").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage8").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage9").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage10").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage11").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    break;
                case 5:
                    forLimit = 6;
                    goalForLimit = 11;
                    rewardCredits = 5 * ArenaLevel;
                    rewardLevel = 7 * ArenaLevel;
                    // Row 5 starts at slot 1 and clears nothing, so all eleven slots are visible.
                    // The claim threshold is 6.
                    imageNumber = 1;
                    if (gameData.challengeData[i].form.Length > 0)
                    {
                        for (int xx = 0; xx < gameData.challengeData[i].form.Length; xx++)
                        {
                            if (gameData.challengeData[i].form[xx] == 'W')
                            {
                                ChallengeProgressPanel.Find("ChallengeProgressImage" + imageNumber).GetComponent<Image>().color = Util.HexToColour("78BD56FF");
                            }
                            else
                            {
                                ChallengeProgressPanel.Find("ChallengeProgressImage" + imageNumber).GetComponent<Image>().color = Util.HexToColour("EC265BFF");
                            }
                            imageNumber++;
                        }
                    }
                    break;
                case 6:
                    forLimit = 5;
                    goalForLimit = 5;
                    rewardCredits = 6 * ArenaLevel;
                    rewardLevel = 8 * ArenaLevel;
                    // Row 6 starts at slot 4, and clearing 1 to 3 and 9 to 11 leaves slots 4 to 8
                    // as a five-slot strip. The claim threshold is 5.
                    imageNumber = 4;
                    if (gameData.challengeData[i].form.Length > 0)
                    {
                        for (int xx = 0; xx < gameData.challengeData[i].form.Length; xx++)
                        {
                            if (gameData.challengeData[i].form[xx] == 'W')
                            {
                                ChallengeProgressPanel.Find("ChallengeProgressImage" + imageNumber).GetComponent<Image>().color = Util.HexToColour("78BD56FF");
                            }
                            else
                            {
                                ChallengeProgressPanel.Find("ChallengeProgressImage" + imageNumber).GetComponent<Image>().color = Util.HexToColour("EC265BFF");
                            }
                            imageNumber++;
                        }
                    }
                    ChallengeProgressPanel.Find("ChallengeProgressImage1").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage2").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage3").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage9").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage10").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    ChallengeProgressPanel.Find("ChallengeProgressImage11").GetComponent<Image>().color = Util.HexToColour("FFFFFF00"); ;
                    break;

            }
            // The reward values come from the last switch branch, which always runs because rowNo
            // only takes the values 1 to 6 here.
            rewardsPanel.Find("CreditsText").GetComponent<Text>().text = rewardCredits.ToString();
            rewardsPanel.Find("LevelText").GetComponent<Text>().text = rewardLevel.ToString();
            rewardsPanel.Find("RewardsText").GetComponent<Text>().text = Translation.GetText("rewards");



           

            GameObject greenButton = rewardsPanel.Find("GreenButton").gameObject;
            GameObject lockedButton = rewardsPanel.Find("LockedButton").gameObject;

            // Arenas beyond the player's reached arena show only the locked button. Pressing it
            // shows a toast instead of starting a challenge.
            if (ArenaLevel > currentArenaLevel)
            {
                greenButton.SetActive(false);
                lockedButton.GetComponent<Button>().onClick.AddListener(() => { ShowToast(Translation.GetText("challenges-reach-arena")); });
            }

            else
            {
                if (gameData.challengeData[i].completed == 0)
                {
                    // Challenge not completed
                    lockedButton.SetActive(false);
                    // A per-iteration copy of i. A for-loop variable is shared across iterations,
                    // so capturing i directly would give every button the final value, startIndex
                    // + 6.
                    int challengeID = i;

    
                    // Claimable once progress reaches the row's threshold. For example, row 3 with
                    // progress 4 or more shows the claim button, and with progress 3 it shows the
                    // challenge button.
                    if (gameData.challengeData[i].progress >= forLimit) // completed
                    {
                        // show claim button                    
                        greenButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("claim");
                        greenButton.transform.GetComponent<Button>().onClick.AddListener(() =>{ChallengeClaimed(greenButton, challengeID); } );
                    }
                    else
                    {
                        // show challenge button
                        greenButton.transform.Find("Text").GetComponent<Text>().text = Translation.GetText("challenge");
                        // Starts matchmaking with the global challenge index, for example 14 for
                        // row 3 of arena 3, not the row number.
                        greenButton.transform.GetComponent<Button>().onClick.AddListener(() => { GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>().FindLadderGame(challengeID); });
                    }
                }
                else
                {
                    // Challenge is completed for this arena already
                    lockedButton.SetActive(false);
                    greenButton.SetActive(false);
                    // Already claimed in this arena: both buttons are hidden, and the progress bar
                    // label shows the completed text instead.
                    obj.transform.Find("ChallengeProgressBar").Find("CardTemplate-LevelProgress").GetComponent<Text>().text = Translation.GetText("completed");
                }

            }

            // rowNo runs in step with i from 1 to 6. It drives the row name, the rule in the
            // switch and the titles.
            rowNo++;
        }

        // adjust the maximum Y for dragging, based on content
        GameObject.Find("ScreenScroller").GetComponent<ScreenController>().challengeMaxY = totalY - 280;


    }

    /// <summary>
    /// Clears the button's listeners first, so repeated taps while the request is in flight can't
    /// post the same claim again. A new AjaxRequest component is added to this object for each
    /// claim, and the reply is handled by GetChallengeClaimedCallback.
    /// </summary>
    public void ChallengeClaimed(GameObject greenButton,int challengeID)
    {
        greenButton.GetComponent<Button>().onClick.RemoveAllListeners();

        AjaxRequest ajax = gameObject.AddComponent<AjaxRequest>();

        // Sends the global challenge index (arena offset plus row), the same value used for
        // matchmaking.
        Dictionary<string, string> variables = new Dictionary<string, string> { { "postaction", "challengeclaimed" }, { "challengeID", challengeID.ToString() } };
        ajax.Post(variables, new AjaxRequestWWWCallback(GetChallengeClaimedCallback));

    }

    /// <summary>
    /// Applies the server's answer to a claim. A success value below zero leaves gameData and the
    /// UI unchanged, and the pressed button stays visible with no listeners.
    /// </summary>
    public void GetChallengeClaimedCallback(WWW response)
    {
        string json = response.text;

        Util.DebugLog("###GetChallengeClaimedCallback: " + response.text);

       
        if (JsonUtility.FromJson<GameData>(json).success >= 0)
        {
            Util.DebugLog("###GetChallengeClaimedCallback: data OK");
            // The balances are read before clubData is replaced, so the deltas below measure what
            // the claim added.
            int startingCredits = gameData.clubData.credits;
            int startingMp = gameData.clubData.managerPoints;
            // Server copies replace the local challenge and club data wholesale, so the next
            // ShowChallengePanel call reflects the claim.
            gameData.challengeData = JsonUtility.FromJson<GameData>(json).challengeData;
            gameData.clubData = JsonUtility.FromJson<GameData>(json).clubData;
            int success = JsonUtility.FromJson<GameData>(json).success;

            int currentarenaLevel = 1;
            if (success > 0)
            {
                currentarenaLevel = (int)Math.Ceiling((decimal)success / 5);
            }
            // The remainder by six picks the row within the arena, counted from zero. For example,
            // success 14 gives 14 % 6 = 2, so the row is Challenge3 and the star image is 2 * 2 +
            // 1 = 5, the completed image for row 3.
            int localChallengeId = success % 6;

            // credits transition
            int creditsDelta = gameData.clubData.credits - startingCredits;

            // mp transition
            int mpDelta = gameData.clubData.managerPoints - startingMp;

            // Row lookup relies on the names set in ShowChallengePanel. The row is null when the
            // challenge screen is not showing, and then only the balance feedback below runs.
            GameObject row = GameObject.Find("Challenge" + (localChallengeId + 1));
            if (row != null)
            {
                row.GetComponent<Animator>().SetTrigger("startbounce");
                row.transform.Find("StarGold").GetComponent<ChallengeImageController>().LoadChallengeImage((localChallengeId * 2) + 1);

                Transform rewardsPanel = row.transform.Find("RewardsPanel");
                Transform greenButton = rewardsPanel.Find("GreenButton");
                // The button is hidden rather than only disabled, matching how ShowChallengePanel
                // draws a row that is already completed.
                greenButton.gameObject.SetActive(false);

                rewardsPanel.Find("CreditsTextToast").GetComponent<Text>().text = "+"+creditsDelta; ;

                row.transform.Find("MPTextToast").GetComponent<Text>().text = "+" + mpDelta;



                // The progress strip is swapped for the completed label, which is the same end
                // state ShowChallengePanel draws for completed == 1.
                row.transform.Find("ChallengeProgressPanel").gameObject.SetActive(false);
                row.transform.Find("CompleteText").gameObject.SetActive(true);
                row.transform.Find("CompleteText").GetComponent<Text>().text = Translation.GetText("completed");


            }

            // Both feedback calls receive the row, which may be null, along with the new totals
            // and the deltas.
            UpdateCreditsBalanceFeedback(gameData.clubData.credits, creditsDelta, row);
            UpdateLevelPointsFeedback(gameData.clubData.managerPoints, mpDelta, row);



        }
    }

    public void ProfileHandler(int cid)
    {
        Util.DebugLog("###ModalController.ProfileHandler.cid: "+cid);
        InfoBoxButton[] buttons = new InfoBoxButton[]
        {
                new InfoBoxButton("Close", InfoBoxButton.ACTION_CLOSE),
        };
        InfoBox.Show("TODO show profile", "TODO, show the profile modal for CID: " + cid, buttons, true);
    }

    public void ClanHandler(int clanID)
    {
        Util.DebugLog("###ModalController.ClanHandler.clanID: " + clanID);
        InfoBoxButton[] buttons = new InfoBoxButton[]
        {
                new InfoBoxButton("Close", InfoBoxButton.ACTION_CLOSE),
        };
        InfoBox.Show("TODO show clan", "TODO, show the clan modal for clan id: " + clanID, buttons, true);
    }

/// <summary>
/// Drives the slot pack timer once the timer labels exist. When the unlock time has passed, it
/// clears slotPackStart and redraws the slot as openable. Otherwise, unless paused, it shows the
/// time left and the credit price to open early.
/// </summary>
public void updateslotPackCountDown(int date_now)
    {
      
       
        if (slotPackTimerMinuteOutter == null)
        {
            return;
        }

          // Uses <=, so at the exact unlock second the pack is already treated as open.
          if (slotPackTimer1 <= date_now)
            {
                slotPackStart = false;

                drawOpenPackSlot();
            }
            else
            {
            if (slotPackPauseDisplay == false)
            {
                // Worked example for 3725 seconds left. minsLeft is 62 and days is 0. hours is 1,
                // leaving 125 seconds. minutes is 2, leaving 5, so seconds is 5. The labels read
                // "01:02" and ".05". Whole days are subtracted but never shown, so 90000 seconds
                // displays as "01:00".
                float delta1 = Mathf.Abs((float)(date_now - slotPackTimer1));

                // minsLeft is the total number of whole minutes left and drives the price for opening
                // early.
                float minsLeft = Mathf.Floor(delta1 / 60);

                float days = Mathf.Floor(delta1 / 86400);
                delta1 -= days * 86400;

                float hours = Mathf.Floor(delta1 / 3600) % 24;
                delta1 -= hours * 3600;

                float minutes = Mathf.Floor(delta1 / 60) % 60;
                delta1 -= minutes * 60;

                float seconds = Mathf.Floor(delta1 % 60);

                slotPackTimerMinuteOutter.SetActive(true);
                slotPackTimerSecondsOutter.SetActive(true);

                slotPackTimerMinuteOutter.transform.GetComponent<Text>().text = hours.ToString("00") + ":" + minutes.ToString("00");
                slotPackTimerSecondsOutter.transform.GetComponent<Text>().text = "." + seconds.ToString("00");

                // Every level except 1 shows an early-open price of one credit per started ten
                // minutes. For example, 62 minutes left gives ceil(6.2) = 7.
                if (slotPackLevel != 1)
                {
                    // update the credit cost
                    float creditCost = Mathf.Ceil(minsLeft / 10);

                    // With under a minute left, minsLeft is 0 and ceil gives 0, so the price is
                    // raised to a minimum of 1.
                    if (creditCost < 1)
                    {
                        creditCost = 1;
                    }
                        slotPackCreditAmount.GetComponent<Text>().text = creditCost.ToString();
                    // The price turns red when the club has fewer credits than it costs.
                    if (creditCost > gameData.clubData.credits)
                    {
                        slotPackCreditAmount.GetComponent<Text>().color = Util.HexToColour("FF0000");
                    }
                }
            }
         }   
    }

    /// <summary>
    /// Redraws the goal pack button with the club's current goal count on each tick, unless
    /// pauseGoalPackCountdown holds the display.
    /// </summary>
    public void updateGoalPackCountDown(int date_now)
    {
       
        GameObject goalPack = GameObject.Find("GoalPack");
        if (pauseGoalPackCountdown == false)
        {

            drawGoalPackButton(date_now, false);
        }
    }
   

    /// <summary>
    /// Sets goalPackState from the goal count and timer, then shows the matching widgets. When
    /// drawPreviousGoalCount is true, the count shown comes from previousGoalPackLevel instead of
    /// the club data.
    /// </summary>
    public void drawGoalPackButton(int date_now, bool drawPreviousGoalCount)
    {

       

        GameObject goalPack = GameObject.Find("GoalPack");
        int goalPackLevel = gameData.clubData.goalPackLevel;
        if (drawPreviousGoalCount)
        {
            goalPackLevel = previousGoalPackLevel;
        }

        // Returns before any state is set if the goal pack or its timer label is missing, so
        // goalPackState keeps its old value.
        if ((goalPack == null) || (goalPackTimerMinuteOutter == null))
        {
            return;
        }

        // Below the required goal count, the pack needs more goals if the timer has passed or the
        // club's own count is above zero. Only a zero count with a timer still running waits for
        // the next pack. For example, count 0 with a future timer gives WaitForNextPack. Reaching
        // the requirement makes the pack available whatever the timer says.
        if (goalPackLevel < Constants.GOAL_PACK_GOALS_REQ)
        {
            // This test reads the club's current goal count, not the possibly substituted
            // goalPackLevel above.
            if (goalPackTimer1 < date_now || gameData.clubData.goalPackLevel > 0)
            {
                goalPackState = GoalPackState.NeedMoreGoals;
            }
            else
            {

                goalPackState = GoalPackState.WaitForNextPack;
            }

        }
        else
        {
            goalPackState = GoalPackState.GoalPackAvailable;

        }


        // An available pack gets the free-pack background and a full-white icon. Every other state
        // gets the no-pack background and a half-grey icon.
        if (goalPackState == GoalPackState.GoalPackAvailable)
        {
            Sprite freebkgnd = goalPack.GetComponent<PackOnClick>().freePackBkgnd;
            goalPack.transform.GetComponent<Image>().sprite = freebkgnd;
            goalPack.transform.Find("GoalPackImage").GetComponent<Image>().color = new Color(1f, 1f, 1f);
        }
        else
        {
            // update background
            Sprite nopackbkgnd = goalPack.GetComponent<PackOnClick>().noPackBkgnd;

            goalPack.GetComponent<Image>().sprite = nopackbkgnd;
            goalPack.transform.Find("GoalPackImage").GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);
        }
        goalPack.GetComponent<Outline>().effectColor = Util.HexToColour("FFFFFF63");


        // Shows the count and progress bar, hides the timer, and dims the open button to 35%
        // alpha.
        if (goalPackState == GoalPackState.NeedMoreGoals)
        {
            goalPackTimerMinuteOutter.SetActive(false);
            goalPackTimerSecondsOutter.SetActive(false);
            gpOpen.SetActive(false);

            gpOpenButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.35f);
            gpNextIn.SetActive(true);
            gpNextInText.SetActive(false);
            gpToOpenText.SetActive(true);
            gpProgressBall.SetActive(true);
            gpProgressBar.SetActive(true);
            setGoalPackProgress(goalPackLevel);

        }
        else if (goalPackState == GoalPackState.WaitForNextPack)
        {

            goalPackTimerMinuteOutter.SetActive(true);
            goalPackTimerSecondsOutter.SetActive(true);
            gpOpen.SetActive(false);
            gpOpenButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.35f);
            gpNextInText.SetActive(true);
            gpToOpenText.SetActive(false);
            gpNextIn.SetActive(false);
                gpProgressBall.SetActive(false);
                gpProgressBar.SetActive(false);

            // Same breakdown as the slot pack timer. Days are removed but not displayed, so only
            // hours, minutes and seconds appear.
            float delta = Mathf.Abs((float)(date_now - goalPackTimer1));
            float days = Mathf.Floor(delta / 86400);
            delta -= days * 86400;

            float hours = Mathf.Floor(delta / 3600) % 24;
            delta -= hours * 3600;

            float minutes = Mathf.Floor(delta / 60) % 60;
            delta -= minutes * 60;

            float seconds = Mathf.Floor(delta % 60);

            goalPackTimerMinuteOutter.transform.GetComponent<Text>().text = hours.ToString("00") + ":" + minutes.ToString("00");
            goalPackTimerSecondsOutter.transform.GetComponent<Text>().text = "." + seconds.ToString("00");
        }
        else if (goalPackState == GoalPackState.GoalPackAvailable)
        {
            // Available state: only the open label shows, and the open button returns to full
            // opacity.
            goalPackTimerMinuteOutter.SetActive(false);
            goalPackTimerSecondsOutter.SetActive(false);
            gpOpen.SetActive(true);
            gpOpenButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            gpNextIn.SetActive(false);
            gpProgressBall.SetActive(false);
            gpProgressBar.SetActive(false);
            gpNextInText.SetActive(false);
            gpToOpenText.SetActive(false);
        }

    }

    /// <summary>
    /// Writes the "count / required" label and sizes the inner bar as a fraction of the grid. The
    /// grid is measured and then hidden, so it acts only as a size reference.
    /// </summary>
    public void setGoalPackProgress(int goalPackLevel)
    {

        gpNextIn.GetComponent<Text>().text = goalPackLevel + " / " + Constants.GOAL_PACK_GOALS_REQ;

        float progressGridBarWidth = gpProgressGrid.GetComponent<RectTransform>().rect.width - 1;
        float progressGridBarHeight = gpProgressGrid.GetComponent<RectTransform>().rect.height - 1;

        // The float cast avoids integer division, which would give zero for every count below the
        // requirement. For instance, with a grid 201 wide and a requirement of 5, a count of 2
        // gives 200 * 0.4 = 80.
        progressGridBarWidth *= (((float)goalPackLevel) / Constants.GOAL_PACK_GOALS_REQ);

        gpProgressInner.GetComponent<RectTransform>().sizeDelta = new Vector2(progressGridBarWidth, progressGridBarHeight);

        gpProgressGrid.SetActive(false);
    }
    /// <summary>
    /// Counts down to the next transfer list refresh while the shop heading exists. Once the timer
    /// has passed, it requests new transfer data and clears transferTimerStart.
    /// </summary>
    public  void  updateTransferCountDown(int date_now)
    {
        GameObject ShopHeading1Text = GameObject.Find("ShopHeading1Text");
        if (ShopHeading1Text == null)
        {
            return;
        }

        // Uses a strict <, so at the exact refresh second the label shows 00:00.00 for one more
        // tick before the refresh.
        if (TransferTimer < date_now)
        {
            getNewTransferData();
            transferTimerStart = false;
        }
        else
        {
            
            // delta, days, hours, minutes and seconds are class members here, not locals, so they
            // keep this breakdown after the call.
            delta = Mathf.Abs((float)(TransferTimer - date_now));

            days = Mathf.Floor(delta / 86400);
            delta -= days * 86400;

            hours = Mathf.Floor(delta / 3600) % 24;
            delta -= hours * 3600;

            minutes = Mathf.Floor(delta / 60) % 60;
            delta -= minutes * 60;

            seconds = Mathf.Floor(delta % 60);

            TransferTimerMinuteOutter.SetActive(true);
            TransferTimerSecondsOutter.SetActive(true);

            TransferTimerMinuteOutter.transform.GetComponent<Text>().text = hours.ToString("00") + ":" + minutes.ToString("00");
            TransferTimerSecondsOutter.transform.GetComponent<Text>().text = "." + seconds.ToString("00");
        }
    }
}
