/*
 * Runs a modal that lists data packs from the server, shows the player's current pack with its
 * rating, and lets the player pick another pack, vote on the current one or open the pack editor.
 * Start caches the GameManager and calls GetDatapackList, which either posts getDataPackList
 * through an AjaxRequest or redraws from the cached dataPackList text. Picking a row posts
 * setDataPack, and getDatapackPlayersCallback pushes the reply into GameManager and refreshes card
 * names and images. Votes post voteDataPack, and doRatingUI recolours the like and dislike
 * buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;

public class DataPackListController : MonoBehaviour {

    /// <summary>
    /// Template copied once per pack row in ShowDatapackListPanel; its local scale is reapplied to
    /// every copy.
    /// </summary>
    public GameObject rowPrefab;

    public string dataPackData;
    /// <summary>
    /// Raw JSON list text; a non-empty value makes GetDatapackList redraw without a request. The
    /// setDataPack and voteDataPack replies are also written here.
    /// </summary>
    public string dataPackList;

	// Use this for initialization
	void Start () {

        // Cached in gm, which the vote, payment and edit handlers read later.
        GameObject gmGO = GameObject.Find("GameManager");
        if(gmGO) {
            gm = gmGO.GetComponent<GameManager>();
        }

        if(gm.gameData.dataPackID == 0 && gm.gameData.dataPackChanged == 0) {

            // Get rid of the buttons if the data pack ID is 0 (default) and it's not been changed
            GameObject.Find("DPCurPackBtn").SetActive(false);
            GameObject.Find("DPCurLike").SetActive(false);
            
        }

        // Either posts a request, whose callback draws the rows later, or draws at once from the
        // cached list; the title text below is set in both cases.
        GetDatapackList();

        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);

        #region localise text
        // The title is found by the instantiated modal's name and a fixed child path, so renaming
        // any of them breaks this lookup.
        GameObject myMC = GameObject.Find("DatapackSelectModal 3(Clone)");
        Transform topPanel = myMC.transform.FindChild("TopPanel").FindChild("ModalTopPanel").FindChild("TitleText");
        GameObject txtObj = topPanel.gameObject;
        Text txt = txtObj.GetComponent<Text>();
        txt.text = Translation.GetText("n-dp7");
        #endregion

        // Stops here for the unchanged default pack: DPCurPackBtn was deactivated above, and
        // GameObject.Find only returns active objects, so the lookup below would get null.
        if (gm.gameData.dataPackID == 0 && gm.gameData.dataPackChanged == 0) return;

        GameObject curPackBtn = GameObject.Find("DPCurPackBtn");
        GameObject curPackBtnText = curPackBtn.transform.Find("Text").gameObject;
        Text dpBtnTxt = curPackBtnText.GetComponent<Text>();
        dpBtnTxt.text = Translation.GetText("dp-edit");

    }
	
	// Update is called once per frame
	void Update () {
    }


    /// <summary>
    /// With nothing cached, shows the loading panel, sets up the paid-edit panel if it is in the
    /// scene, and posts the list request; otherwise redraws from dataPackList.
    /// </summary>
    void GetDatapackList() {

        if (dataPackList == null || dataPackList == string.Empty) {
            AjaxRequest ar = this.gameObject.AddComponent<AjaxRequest>();
            Dictionary<string, string> postData = new Dictionary<string, string>();

            postData.Add("postaction", "getDataPackList");

            // The loading panel stays visible until GetDatapackDataListCallback hides it; a
            // missing level is skipped.
            Transform bottomPanel = this.transform.FindChild("BottomPanel");
            if (bottomPanel) {
                Transform loadingPanel = bottomPanel.FindChild("LoadingPanel");
                if (loadingPanel) {
                    loadingPanel.gameObject.SetActive(true);
                }
            }

            // Only the cancel button is null-checked; when it exists, the confirm button,
            // description and panel are used without checks.
            GameObject cancelBtnGO = GameObject.Find("DPEECancelBtn");
            if (cancelBtnGO != null) {
                Button cancelBtn = cancelBtnGO.GetComponent<Button>();
                cancelBtn.onClick.AddListener(() => {
                    cancelDataPackEditPayment();
                });

                Text cancelBtnTxt = cancelBtnGO.transform.FindChild("Text").GetComponent<Text>();
                cancelBtnTxt.text = Translation.GetText("dp-canc");

                GameObject confBtnGO = GameObject.Find("DPEEConfBtn");
                Button confBtn = confBtnGO.GetComponent<Button>();
                confBtn.onClick.AddListener(() => {
                    confDataPackEditPayment();
                });

                Text confBtnTxt = confBtnGO.transform.FindChild("Text").GetComponent<Text>();
                confBtnTxt.text = Translation.GetText("dp-conf");

                GameObject messGO = GameObject.Find("DPPEDesc");
                Text messTxt = messGO.GetComponent<Text>();

                messTxt.text = Translation.GetText("dp-create-t");

                // Found and cached while still active, because GameObject.Find cannot find it once
                // hidden; tryOpenEditPanel later reactivates it through this field.
                dataPackPaidEditPanel = GameObject.Find("DataPackPaidEditPanel");
                dataPackPaidEditPanel.SetActive(false);
            }

            ar.Post(postData, GetDatapackDataListCallback);
        }
        else {
            // We must have already fetched and stored this data, no need to refetch
            ShowDatapackListPanel();

        }

    }
    public void cancelDataPackEditPayment() {
        dataPackPaidEditPanel = GameObject.Find("DataPackPaidEditPanel");
        dataPackPaidEditPanel.SetActive(false);
    }

    /// <summary>
    /// Confirm handler of the paid-edit panel; hands the purchase to GameManager.buyDataPackSlot
    /// with the value 100.
    /// </summary>
    public void confDataPackEditPayment() {

        Debug.Log("Buying data pack edit.");

        string notEnoughTitle = Translation.GetText("not-enough-credits");
        string notEnoughMessage = Translation.GetText("youre-out-of-credits-message");
        string confirmationTitle = Translation.GetText("go-to-shop");
        gm.buyDataPackSlot(100);
    }

    /// <summary>
    /// Requests a single pack's data unless dataPackData is already filled; the reply goes to
    /// GetDatapackDataCallback.
    /// </summary>
    void GetDatapackData() {
        
        if (dataPackData == null || dataPackData == string.Empty) {
            AjaxRequest ar = this.gameObject.AddComponent<AjaxRequest>();
            Dictionary<string, string> postData = new Dictionary<string, string>();

            postData.Add("postaction", "getDataPack");
            
            postData.Add("dataPackID", "1");

            ar.Post(postData, GetDatapackDataCallback);
        }
        else {
            // We must have already fetched and stored this data, no need to refetch
            ShowDatapackPanel();

        }

    }
    
    /// <summary>
    /// Rating buttons are redrawn from the vote and rating held in GameManager, not from this
    /// reply.
    /// </summary>
    void GetDatapackDataCallback(WWW response) {
        dataPackData = response.text;

        ShowDatapackPanel();

        doRatingUI(gm.gameData.dataPackVote,gm.gameData.dataPackRating);

    }

    /// <summary>
    /// Stores the list reply before drawing, since ShowDatapackListPanel reads the field, then
    /// hides the loading panel shown by GetDatapackList.
    /// </summary>
    void GetDatapackDataListCallback(WWW response) {
        dataPackList = response.text;

        ShowDatapackListPanel();

        Transform bottomPanel = this.transform.FindChild("BottomPanel");
        if (bottomPanel) {
            Transform loadingPanel = bottomPanel.FindChild("LoadingPanel");
            if (loadingPanel) {
                loadingPanel.gameObject.SetActive(false);
            }
        }

    }


    void DrawDatapackScreen() {

        GetDatapackData();

    }

    void ShowDatapackPanelClick() {

        ShowDatapackPanel();
    }




    void ShowDatapackPanel() {


    }


    /// <summary>
    /// Row click handler. The loading screen is drawn and dataPackChanged set to 1 before the
    /// reply; getDatapackPlayersCallback removes the screen.
    /// </summary>
    public void selectDataPack(string ID) {

        // save it to the data base
        AjaxRequest ar = this.gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> postData = new Dictionary<string, string>();

        postData.Add("postaction", "setDataPack");

        postData.Add("dataPackID", ID);

        GameObject gmGO = GameObject.Find("GameManager");

        GameManager.instance.DrawLoadingActionScreen();

        GameManager.instance.gameData.dataPackChanged = 1;

        ar.Post(postData, getDatapackPlayersCallback);

    }

    /// <summary>
    /// Applies the setDataPack reply to GameManager, closes pack modals and refreshes cards. The
    /// reply replaces dataPackList, so a later GetDatapackList draws from it instead of fetching.
    /// </summary>
    public void getDatapackPlayersCallback(WWW response) {
        dataPackList = response.text;

        // Json Version
        var N = JSON.Parse(dataPackList);
        var datumPack = N["pack"];

        // JsonUtility fills DPDataDownload's fields from top-level JSON keys with matching names;
        // keys the reply lacks leave their field defaults.
        DPDataDownload dataDown = JsonUtility.FromJson<DPDataDownload>(dataPackList);

        Dictionary<int, DataPackData> tempDictionary = new Dictionary<int, DataPackData>();

        GameObject gmGO = GameObject.Find("GameManager");
        GameManager gm = null;
        if (gmGO != null) {
            gm = gmGO.GetComponent<GameManager>();
        }

        // All seven reply values go to GameManager before the cards are redrawn below.
        gm.setPlayerDataPack(dataDown.pack, dataDown.dataPackID, dataDown.Name, dataDown.dataPackVote, dataDown.dataPackRating, dataDown.dataPackChanged,dataDown.numPackEditSlots);

        // Close any dp selection modals now
        GameObject packsMod = GameObject.Find("DatapackSelectModal(Clone)");
        Destroy(packsMod);

        ModalController.Instance().closeAllModals();

        #region Force the interface to update
        // FindGameObjectsWithTag returns only active objects, so inactive card templates are left
        // as they are.
        GameObject[] cardTemplates = GameObject.FindGameObjectsWithTag("CardTemplate");

        // Update cards already spawned
        foreach (GameObject card in gm.spawnedPlayerCards) {

            // GetComponentInChildren without includeInactive skips inactive objects, so an
            // inactive card is switched on for the lookup and off again afterwards.
            bool wasActive = true;
            if (!card.activeInHierarchy) {
                card.SetActive(true);
                wasActive = false;
            }

            PlayerCard pCard = card.GetComponentInChildren<PlayerCard>();
            int playerDataID = pCard.PlayerData.playerDataID;
            Transform nameTransform = pCard.transform.FindChild("CardTemplate-Name");
            GameObject nameGO = nameTransform.gameObject;
            Text nameText = nameGO.GetComponent<Text>();
            // The name is recomputed from the card's playerDataID, with an empty string as
            // getPlayerName's second argument.
            nameText.text = gm.getPlayerName(playerDataID, string.Empty);

            if (!wasActive) {
                card.SetActive(false);
            }
        }

        foreach (GameObject card in gm.spawnedTacticsCards) {

            bool wasActive = true;
            if (!card.activeInHierarchy) {
                card.SetActive(true);
                wasActive = false;
            }

            PlayerCard pCard = card.GetComponentInChildren<PlayerCard>();
            int playerDataID = pCard.PlayerData.playerDataID;
            Transform nameTransform = pCard.transform.FindChild("CardTemplate-Name");
            GameObject nameGO = nameTransform.gameObject;
            Text nameText = nameGO.GetComponent<Text>();
            nameText.text = gm.getPlayerName(playerDataID, string.Empty);

            if (!wasActive) {
                card.SetActive(false);
            }
        }
        foreach (GameObject card in cardTemplates) {

            bool wasActive = true;
            if (!card.activeInHierarchy) {
                card.SetActive(true);
                wasActive = false;
            }

            PlayerCard pCard = card.GetComponentInChildren<PlayerCard>();
            int playerDataID = pCard.PlayerData.playerDataID;

            Transform nameTransform = pCard.transform.FindChild("CardTemplate-Name");
            GameObject nameGO = nameTransform.gameObject;
            Text nameText = nameGO.GetComponent<Text>();
            nameText.text = gm.getPlayerName(playerDataID, string.Empty);

            if (!wasActive) {
                card.SetActive(false);
            }

            // Templates also get their image reloaded, after the card's active state has been
            // restored.
            Transform imageTransform = pCard.transform.FindChild("CardTemplate-Image");
            GameObject imageGO = imageTransform.gameObject;
            gm.getPlayerImage(playerDataID, imageGO, true, false);
        }

        #endregion

        // Destroy the data pack panel
        GameObject packModGO = GameObject.Find("DataPackModal(Clone)");
        Destroy(packModGO);

        gm.RemoveLoadingActionScreen();

        gm.ShowToast(Translation.GetText("m-dpl"));

        doRatingUI(gm.gameData.dataPackVote, gm.gameData.dataPackRating);
    }

    GameManager gm;

    /// <summary>
    /// Set in GetDatapackList and cancelDataPackEditPayment; shown by tryOpenEditPanel when
    /// numPackEditSlots is 0 or less.
    /// </summary>
    GameObject dataPackPaidEditPanel;

    /// <summary>
    /// Owned pack ID from the list reply; -1 when the value is missing or not an integer, so no row
    /// matches it.
    /// </summary>
    public int dataPackOwnID = -1;

    public void tryOpenEditPanel() {

        int numEditSlots = gm.gameData.numPackEditSlots;

        // Any positive slot count opens the editor straight away; 0 or less shows the paid-edit
        // panel, whose confirm button buys a slot.
        if(numEditSlots > 0) {
            openEditPanel();
        }
        else {
            dataPackPaidEditPanel.SetActive(true);
        }
        
    }

    public void openEditPanel() {
        ModalController.Instance().showDataPackEdit();
    }

    private GameObject rowPanel;

    /// <summary>
    /// Draws the current pack's label and one row per other pack from dataPackList. Rows are added
    /// under PlayersPanel without clearing earlier ones.
    /// </summary>
    void ShowDatapackListPanel() {

        GameObject gmGO = GameObject.Find("GameManager");
        if (gmGO != null) {
            GameManager gm = gmGO.GetComponent<GameManager>();

            // Get current datapack there
            int currentPackID = gm.gameData.dataPackID;

            Transform bottomPanel = this.gameObject.transform.FindChild("BottomPanel");
            Transform playersScrollView = bottomPanel.FindChild("PlayersScrollView");
            Transform playersPanel = playersScrollView.FindChild("PlayersPanel");

            GameObject grandPanel = playersPanel.gameObject;
            GameObject dislikeButtonGO = GameObject.Find("PackDislike");
            if (dislikeButtonGO != null) {

                Button clickerDislike = dislikeButtonGO.GetComponent<Button>();

                // Dislike votes 0 and like votes 1, the values doRatingUI colours red and green.
                clickerDislike.onClick.AddListener(() => votePack(0));

                GameObject likeButtonGO = GameObject.Find("PackLike");
                Button clickerLike = likeButtonGO.GetComponent<Button>();

                clickerLike.onClick.AddListener(() => votePack(1));

            }
            int j = 0;

            GameObject curPackTextGO = GameObject.Find("DPCurPackText");

            GameObject curPackBtn = GameObject.Find("DPCurPackBtn");

            // With the unchanged default pack the button is inactive and Find returned null, so it
            // is left unwired.
            if(gm.gameData.dataPackID == 0 && gm.gameData.dataPackChanged == 0) {

            }
            else {
                Button curPackButton = curPackBtn.GetComponent<Button>();
                curPackButton.onClick.AddListener(() => tryOpenEditPanel());
            }
            

            String currentPackName = String.Empty;

            // Manually populate with all the datapacks
            if (dataPackList != null) {

                // Expects a dataPackOwnID value and a packList array whose entries have Name,
                // Rating and DataPackID.
                SimpleJSON.JSONNode N = SimpleJSON.JSON.Parse(dataPackList);
                var owner = N["dataPackOwnID"];
                int PID = 0;

                dataPackOwnID = -1;
                // Anything that does not parse as an int leaves dataPackOwnID at -1.
                if (Int32.TryParse(owner, out PID)) {
                    dataPackOwnID = int.Parse(owner);
                }

                SimpleJSON.JSONNode dataList = N["packList"];

                for (int i = 0; i < dataList.Count; i++) {
                    var datum = dataList[i];

                    String n = datum["Name"];
                    String r = datum["Rating"];
                    String dpID = datum["DataPackID"];

                    // DataPackID must parse as an int. The current pack gets no row; its name goes
                    // into the DPCurPackText label instead.
                    if (int.Parse(dpID) == currentPackID) {
                        currentPackName = n;

                        GameObject curPackText = GameObject.Find("DPCurPackText");
                        // For example, a current pack named Alpha gives the j-cp text, a colon and
                        // Alpha, plus the j-ye text in parentheses when owned.
                        string curText = Translation.GetText("j-cp") + ": " + currentPackName;

                        
                        if(dataPackOwnID == int.Parse(dpID)) {
                            curText = curText + " (" + Translation.GetText("j-ye") + ")";
                        }

                        curPackText.GetComponent<Text>().text = curText;

                    }
                    else {


                        // Other packs get a row parented to PlayersPanel, keeping the prefab's
                        // local transform values rather than its world position.
                        GameObject newRow = Instantiate(rowPrefab, grandPanel.transform, false);

                        GameObject name = newRow.transform.FindChild("RowPanel").FindChild("NameText").gameObject;
                        GameObject lvl = newRow.transform.FindChild("RowPanel").FindChild("LevelPanel").FindChild("LevelText").gameObject;
                        GameObject btnText = newRow.transform.FindChild("RowPanel").FindChild("SelectButton").FindChild("Text").gameObject;

                        Text btnTxt = btnText.GetComponent<Text>();
                        btnTxt.text = Translation.GetText("select");

                        Text nameText = name.GetComponentInChildren<Text>();
                        Text lvlText = lvl.GetComponentInChildren<Text>();
                        

                        if (dataPackOwnID == int.Parse(dpID)) {
                            n = n + " (" + Translation.GetText("j-ye") + ")";
                        }

                        nameText.text = n;
                        lvlText.text = r;

                        Button clicker = newRow.transform.FindChild("RowPanel").gameObject.GetComponent<Button>();

                        // dpID is declared inside the loop, so each lambda captures its own row's
                        // ID.
                        clicker.onClick.AddListener(() => selectDataPack(dpID));

                        newRow.transform.localScale = rowPrefab.transform.localScale;

                        // Rows sit 50 units apart by list index: with j at 0, entry 3 sits at y
                        // -150, and the current pack's index leaves an empty slot.
                        newRow.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, (-50 * (i + j)), 0);
                    }

                }


            }
        }
    }

    /// <summary>
    /// Posts voteDataPack with the vote (1 like, 0 dislike) and the current pack ID; the reply goes
    /// to voteDatapackCallback.
    /// </summary>
    public void votePack(int like) {

        // save it to the data base
        AjaxRequest ar = this.gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> postData = new Dictionary<string, string>();

        postData.Add("postaction", "voteDataPack");
        postData.Add("vote", like.ToString());

        GameObject gmGO = GameObject.Find("GameManager");
        int currentPackID = 0;

        if (gmGO) {
            GameManager gm = gmGO.GetComponent<GameManager>();
            if (gm) {
                currentPackID = gm.gameData.dataPackID;
            }
        }

        postData.Add("dataPackID", currentPackID.ToString());


        ar.Post(postData, voteDatapackCallback);

    }

    public void voteDatapackCallback(WWW response) {

        dataPackList = response.text;

        DPDataDownload dataDown = JsonUtility.FromJson<DPDataDownload>(dataPackList);

        gm.gameData.dataPackRating = dataDown.dataPackRating;
        gm.gameData.dataPackVote = dataDown.dataPackVote;

        int currentPackNumVotes = dataDown.dataPackNumVotes;
        // Packs with fewer than 5 votes also get the m-dpRateLim toast; e.g. 4 shows it, 5 does
        // not.
        if (currentPackNumVotes < 5) {
            gm.ShowToast(Translation.GetText("m-dpRateLim"));
        }

        doRatingUI(dataDown.dataPackVote, dataDown.dataPackRating);

    }

    /// <summary>
    /// vote 1 greens like, 0 reddens dislike, -1 greys both, any other value leaves colours
    /// unchanged; the rating text is set independently of the buttons.
    /// </summary>
    public void doRatingUI(int vote, int rating) {
        GameObject likeButtonGO = GameObject.Find("PackLike");
        GameObject dislikeButtonGO = GameObject.Find("PackDislike");

        if(likeButtonGO != null && dislikeButtonGO != null) {

            Image likeImage = likeButtonGO.GetComponent<Image>();
            Image dislikeImage = dislikeButtonGO.GetComponent<Image>();

            if (vote == 1) {
                likeImage.color = new Color(0.0f, 0.8f, 0.0f);
                dislikeImage.color = new Color(0.7f, 0.7f, 0.7f);
            }
            else if (vote == 0) {
                dislikeImage.color = new Color(0.8f, 0.0f, 0.0f);
                likeImage.color = new Color(0.7f, 0.7f, 0.7f);
            }
            else if (vote == -1) {
                // No current vote
                dislikeImage.color = new Color(0.7f, 0.7f, 0.7f);
                likeImage.color = new Color(0.7f, 0.7f, 0.7f);
            }
        }

        GameObject ratingText = GameObject.Find("RatingThing");
        if(ratingText != null) {
            Text ratText = ratingText.GetComponent<Text>();
            ratText.text = rating.ToString();
        }
    }

}
