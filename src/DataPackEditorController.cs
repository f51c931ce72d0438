/*
 * Drives the data pack edit modal. On Start it finds the modal's UI objects, translates their
 * labels and builds one row per entry of gm.gameData.dataPackData, each row holding its own copy
 * of that entry in a DPERowPanelController. The search field filters those rows, and the image
 * panel edits one row's image URLs, writing the result back through setDPD. Saving takes two
 * server round trips: checkPack sends the name, and if the reply's dataPackID is -1 the confirm
 * panel opens, whose button runs savePack to post every row's names and URLs. That reply goes to
 * getDatapackPlayersCallback, which stores the pack in GameManager, closes the modals and
 * refreshes names and images on the cards.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.IO;
using BRITEVEX.Player.PlayerFunctions;
using PlayerIOClient;
using SimpleJSON;

public class DataPackEditorController : MonoBehaviour
{
	private GameObject list = null;
	/// <summary>
	/// Prefab cloned once per pack entry in Start; each clone copies its localScale.
	/// </summary>
	public GameObject row = null;
	private GameObject dpecp = null;
	private GameObject dpeicp = null;
	private GameObject dpen = null;
    /// <summary>
    /// Seconds since the name-taken label was shown; Update hides the label once this exceeds
    /// dpenActMaxTime, so at 60 frames per second it stays up for roughly 300 frames.
    /// </summary>
    private float dpenActTime = 0.0f;
    private float dpenActMaxTime = 5.0f;
	private bool dpenActive = false;
	private GameObject dpEIPanel = null;
	private GameManager gm = null;
	private GameObject dpeiImage = null;

	/// <summary>
	/// Sprites taken off buttons by disableButton, keyed by the button GameObject's name, so that
	/// enableButton can put them back.
	/// </summary>
	public Dictionary<string, Sprite> bSprites = new Dictionary<string, Sprite>();
	/// <summary>
	/// Enabled flag per button name, written by disableButton and enableButton. updateImage and
	/// checkImgAction read it and return early on false. Indexing a name that was never written
	/// throws KeyNotFoundException; editImg disables both image panel buttons before the panel can
	/// be used, which creates their entries.
	/// </summary>
	public Dictionary<string, bool> bEnables = new Dictionary<string, bool>();

	/// <summary>
	/// rows and rpcs are appended together in Start, so index i refers to the same row in both;
	/// search relies on this pairing.
	/// </summary>
	private List<GameObject> rows = new List<GameObject> ();
	private List<DPERowPanelController> rpcs = new List<DPERowPanelController> ();

	// Use this for initialization
	void Start ()
	{
		list = GameObject.Find ("DPERowPanel");

        // Everything below needs GameManager. If the object or its component is missing, nothing
        // is wired or labelled.
        GameObject gameManager = GameObject.Find("GameManager");
        if (gameManager != null)
        {
            gm = gameManager.GetComponent<GameManager>();
			if(gm!=null)
			{
				GameObject dpep = GameObject.Find("DPEPanel");
				GameObject dpecont = GameObject.Find("DPEContPanel");

				Transform dpecontt = dpecont.transform;
				InputField nameField = dpecontt.FindChild("DPENameField").GetComponent<InputField>();
				// Prefilled from local game data; ownPackDetailsCallback may later replace it with
				// the name sent by the server.
				nameField.text=gm.gameData.dataPackName;
				

				GameObject currentDPNameField = dpecontt.transform.FindChild("SearchPanel").FindChild("DPEPlayerSearchField").gameObject;
				InputField ifCDPNameField = currentDPNameField.GetComponent<InputField>();

				// Every change to the search text reruns search, so the row list filters as the
				// user types.
				ifCDPNameField.onValueChanged.AddListener(delegate
				{
					search();
				});

				dpeiImage = GameObject.Find("DPEIImage");

				dpecp = GameObject.Find("DataPackEditConfPanel");
				
				GameObject currentDPConfBtn = GameObject.Find("DPEConfBtn");
				Button btnCDPConfBtn = currentDPConfBtn.GetComponent<Button>();
				btnCDPConfBtn.onClick.AddListener(delegate {
					savePack();
				});
				Text txtCDPConfBtn = currentDPConfBtn.GetComponentInChildren<Text>();
				txtCDPConfBtn.text = Translation.GetText("dp-conf");
				
				
				GameObject currentDPCanBtn = GameObject.Find("DPECancelBtn");
				Button btnCDPCanBtn = currentDPCanBtn.GetComponent<Button>();
				btnCDPCanBtn.onClick.AddListener(delegate {
					hideSaveConf();
				});
				Text txtCDPCanBtn = currentDPCanBtn.GetComponentInChildren<Text>();
				txtCDPCanBtn.text = Translation.GetText("dp-canc");
				
				GameObject desc = GameObject.Find("DPDesc");
				Text txtdesc = desc.GetComponent<Text>();
				txtdesc.text = Translation.GetText("j-ow");
				
				// Hidden only after GameObject.Find has located it, because Find does not return
				// inactive objects; dpEIPanel below follows the same order.
				dpecp.SetActive(false);
				
				DataPackData[] dpde = gm.gameData.dataPackData;
				
				
				GameObject currentDPEIConfBtn = GameObject.Find("DPEIConfBtn");
				Button btnDPEIConfBtn = currentDPEIConfBtn.GetComponent<Button>();
				btnDPEIConfBtn.onClick.AddListener(delegate {
					updateImage();
				});
				Text txtDPEIConfBtn = currentDPEIConfBtn.transform.FindChild ("Text").GetComponent<Text> ();
				txtDPEIConfBtn.text = Translation.GetText ("dp-conf");
				
				
				GameObject currentDPEICanBtn = GameObject.Find("DPEICancelBtn");
				Button btnDPEICBtn = currentDPEICanBtn.GetComponent<Button>();
				btnDPEICBtn.onClick.AddListener(delegate {
					hideImgEdit();
				});
				Text txtDPEICanBtn = currentDPEICanBtn.transform.FindChild ("Text").GetComponent<Text> ();
				txtDPEICanBtn.text = Translation.GetText ("dp-canc");
				
				GameObject currentDPDPEICheckBtnAction = GameObject.Find("DPEICheckBtnAction");
				Button btnCDPDPEICheckBtnAction = currentDPDPEICheckBtnAction.GetComponent<Button>();
				btnCDPDPEICheckBtnAction.onClick.AddListener(delegate {
					checkImgAction();
				});
				Text txtCDPDPEICheckBtnAction = currentDPDPEICheckBtnAction.transform.FindChild ("Text").GetComponent<Text> ();
				txtCDPDPEICheckBtnAction.text = Translation.GetText ("dp-icheck");

				dpEIPanel = GameObject.Find("DataPackEditImgPanel");
				dpEIPanel.SetActive(false);
				
				// Builds one row for each pack entry. An empty dataPackData array leaves rows and
				// rpcs empty.
				for(int i=0;i<dpde.Length;i++)
				{
					DataPackData dp = dpde[i];
					
					GameObject nRow = GameObject.Instantiate(row);
					GameObject nameText = nRow.transform.FindChild("NameText").gameObject;
					Text tNameText = nameText.GetComponent<Text>();
					tNameText.text = dp.Nickname;
					
					nRow.transform.SetParent(dpep.transform);
					nRow.transform.localScale = row.transform.localScale;
					nRow.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f,0f,0f);
					
					Transform firstNameInTrans = nRow.transform.FindChild("FirstnameInput");
					InputField ifFirstName = firstNameInTrans.GetComponent<InputField>();

					ifFirstName.transform.FindChild ("Placeholder").gameObject.GetComponent<Text> ().text = Translation.GetText ("dp-fnam");
					
					// The name fields start from GameManager's current names for this
					// PlayerDataID, not from dp.Forename or dp.Surname. The surname field below
					// reuses the ifFirstName variable.
					ifFirstName.text = gm.getPlayerName(dp.PlayerDataID,"f");


					Transform surNameInTrans = nRow.transform.FindChild("SurnameInput");
					ifFirstName = surNameInTrans.GetComponent<InputField>();
					ifFirstName.text = gm.getPlayerName(dp.PlayerDataID,"s");
					ifFirstName.transform.FindChild ("Placeholder").gameObject.GetComponent<Text> ().text = Translation.GetText ("dp-surn");
					
					Transform dpeimgTrans = nRow.transform.FindChild("DPEPicture");
					GameObject DPEImage = dpeimgTrans.gameObject;
					Button btnDPEImage = DPEImage.GetComponent<Button>();
					// Copied inside the loop so each row's click handler captures its own player
					// ID.
					int playerID = dp.PlayerDataID;
					btnDPEImage.onClick.AddListener(delegate {
						editImg(playerID);
					});

					// When the entry has an ImageURL, the row's picture is loaded from its
					// ImageURLAction.
					if(dp.ImageURL!=string.Empty)
					{
						gm.getPlayerImageFromURL(dp.ImageURLAction,DPEImage,true,false,false);
					}

					DPERowPanelController dpec = nRow.GetComponent<DPERowPanelController>();
					// A fresh DataPackData is built with six fields copied one by one, so changing
					// a row's dpc later means assigning a new object, not editing
					// gm.gameData.dataPackData.
					dpec.dpc = new DataPackData();
					
					dpec.dpc.Forename = dp.Forename;
					dpec.dpc.ImageURL = dp.ImageURL;
					dpec.dpc.ImageURLAction = dp.ImageURLAction;
					dpec.dpc.Nickname = dp.Nickname;
					dpec.dpc.PlayerDataID = dp.PlayerDataID;
					dpec.dpc.Surname = dp.Surname;

					
					rows.Add(nRow);
					rpcs.Add(dpec);
				}

				GameObject searchField = GameObject.Find("DPEPlayerSearchField");
				searchField.GetComponent<InputField> ().transform.FindChild ("Placeholder").gameObject.GetComponent<Text> ().text = Translation.GetText ("dp-sp");
				GameObject.Find("DPESaveBtn").transform.FindChild ("Text").gameObject.GetComponent<Text> ().text = Translation.GetText ("dp-spve");
				// Found by its instantiated name, including the space before "(Clone)".
				GameObject go = GameObject.Find("DatapackEditModal (Clone)");
				go.transform.FindChild ("TopPanel").FindChild ("ModalTopPanel").FindChild ("TitleText").gameObject.GetComponent<Text> ().text = Translation.GetText ("pack-edit");

				// Asks the server for the pack name; the reply arrives later through
				// ownPackDetailsCallback.
				getOwnPackDetails();

				GameObject currentDPESaveBtn = GameObject.Find("DPESaveBtn");
				Button btnCDPESaveBtn = currentDPESaveBtn.GetComponent<Button>();
				btnCDPESaveBtn.onClick.AddListener(delegate {
					checkPack();
				});

                // Null-checked here, in checkPackCallback and in Update, so the modal works
                // without this label.
                dpen = GameObject.Find("DPENameTakenText");
                if(dpen != null)
                {
                    dpen.SetActive(false);
                }

			}
        }
    }

	/// <summary>
	/// Greys a button's image and label, stores its sprite and marks it false in bEnables. The
	/// Button component stays interactable, so each click handler has to check bEnables itself.
	/// </summary>
	public void disableButton(GameObject button)
	{
		Button btn = button.GetComponent<Button>();
		bEnables[button.name] = false;
		
		Image img = button.GetComponent<Image>();
		img.color = Color.gray;
		// A null sprite is not stored. Disabling the same button twice therefore keeps the sprite
		// saved the first time instead of overwriting it with null.
		if(img.sprite!=null)
		{
			bSprites[button.name] = img.sprite;
		}
		img.sprite = null;
		
		Text t1= button.GetComponentInChildren<Text>();
		t1.color = Color.gray;
	}
	
	/// <summary>
	/// Reverses disableButton: restores the white tint and the sprite saved under the button's
	/// name. The bSprites lookup requires that the button was disabled earlier while it still had a
	/// sprite.
	/// </summary>
	public void enableButton(GameObject button)
	{
		Button btn = button.GetComponent<Button>();
		bEnables[button.name] = true;

		Image img = button.GetComponent<Image>();
		img.color = Color.white;
		
		img.sprite = bSprites[button.name];
		
		Text t1= button.GetComponentInChildren<Text>();
		t1.color = Color.white;
	}
	
	/// <summary>
	/// Shows a row when its stored nickname, forename or surname contains the search text,
	/// lowercasing both sides. Empty text shows every row, since every string contains the empty
	/// string. Matching uses the row's dpc, not the text currently typed into the row's name
	/// fields.
	/// </summary>
	public void search()
	{
		GameObject dpep = GameObject.Find("DPEPanel");
		GameObject dpecont = GameObject.Find("DPEContPanel");
		
		Transform dpet = dpecont.transform;

		Transform dpecontt = dpecont.transform;
		GameObject currentDPNameField = dpecontt.transform.FindChild("SearchPanel").FindChild("DPEPlayerSearchField").gameObject;

		InputField ifCDPNameField = currentDPNameField.GetComponent<InputField>();
		
		string searchVal = ifCDPNameField.text.ToLower ();

		
		for(int i=0;i<rpcs.Count;i++)
		{
			DPERowPanelController dpec = rpcs[i];
			if(dpec.dpc.Nickname.ToLower().Contains(searchVal) || dpec.dpc.Forename.ToLower().Contains(searchVal) || dpec.dpc.Surname.ToLower().Contains(searchVal))
			{
                rows[i].SetActive(true);
            }
            else
            {
                rows[i].SetActive(false);
            }
        }
    }

	/// <summary>
	/// Posts postaction=ownPackDetails through a new AjaxRequest component added to this
	/// GameObject; the reply is handled by ownPackDetailsCallback.
	/// </summary>
	public void getOwnPackDetails()
    {
        AjaxRequest ajaxRequest = this.gameObject.AddComponent<AjaxRequest>();
        Dictionary<string, string> postValues = new Dictionary<string, string>();
        postValues.Add("postaction", "ownPackDetails");
        ajaxRequest.Post(postValues, ownPackDetailsCallback);
    }

	public void ownPackDetailsCallback(WWW response)
	{
		JSONNode postCallback = JSON.Parse (response.text);
		DPPack dpc = JsonUtility.FromJson<DPPack> (response.text);
		
		
		// Only a non-empty name from the server overwrites the field; a null or empty name leaves
		// the value filled in Start.
		if(dpc.dataPackName!=null && dpc.dataPackName.Length > 0){
			GameObject dpName = GameObject.Find("DPENameField");
			InputField dpNameInputField = dpName.GetComponent<InputField>();
			dpNameInputField.text = dpc.dataPackName;
		}
	}

    /// <summary>
    /// First step of saving: sends the current name field text with postaction=checkPack. The reply
    /// decides between the confirm panel and the name-taken label.
    /// </summary>
    public void checkPack()
    {
		AjaxRequest ajaxRequest = this.gameObject.AddComponent<AjaxRequest>();
		Dictionary<string, string> postValues = new Dictionary<string, string>();
		postValues.Add("postaction", "checkPack");

		GameObject dpecont = GameObject.Find("DPEContPanel");
		
		Transform dpects = dpecont.transform;
		
		Transform nameFieldTr = dpects.FindChild("DPENameField");
		GameObject nameFieldGo = nameFieldTr.gameObject;
		InputField nameField = nameFieldGo.GetComponent<InputField>();

		string dataPackName = nameField.text;



		postValues.Add("dataPackName", dataPackName);

		
		ajaxRequest.Post(postValues, checkPackCallback);
	}

	public void checkPackCallback(WWW response)
	{
		JSONNode postCallback = JSON.Parse (response.text);
		DPPack dpp = JsonUtility.FromJson<DPPack> (response.text);
		
		// A dataPackID of -1 opens the confirm panel. Any other value shows the name-taken label
		// and restarts its timer at zero, so a repeated check shows it for a full dpenActMaxTime
		// again.
		if(dpp.dataPackID==-1)
		{
			showSaveConf();
		}
		else
		{
            dpenActTime = 0;
            dpenActive = true;
            if (dpen != null)
            {
                dpen.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hides the name-taken label once its timer passes dpenActMaxTime. While dpen is null the
    /// timer keeps counting with no visible effect.
    /// </summary>
    void Update()
    {
        if (dpenActive)
        {
            dpenActTime += Time.deltaTime;
            if(dpen != null)
            {
                if (dpenActTime > dpenActMaxTime)
                {
                    dpen.SetActive(false);
                    dpenActive = false;
                }
            }
            
        }
        
    }

    public void showSaveConf()
	{
        dpecp.SetActive(true);
	}

	public void hideSaveConf()
	{
		dpecp.SetActive(false);
	}

	/// <summary>
	/// Runs from the confirm panel's button: hides both panels, shows the loading panel if this
	/// object has one, then posts editDataPack with the pack name and four values per row.
	/// </summary>
	public void savePack()
	{
		AjaxRequest ajaxRequest = this.gameObject.AddComponent<AjaxRequest>();
		dpEIPanel.SetActive(false);
		// Looked up again before hiding. Find succeeds here because the confirm panel is showing
		// when its button is clicked.
		dpecp = GameObject.Find("DataPackEditConfPanel");
		dpecp.SetActive(false);
		
		
		//show loading
		Transform bottomPanelTrans=this.transform.FindChild("BottomPanel");
		if(bottomPanelTrans){
			Transform loadingTrans=bottomPanelTrans.FindChild("DPELoadingPanel");
			if(loadingTrans){
				loadingTrans.gameObject.SetActive(true);
			}
		}
		
		
		GameObject dpep = GameObject.Find("DPEPanel");
		GameObject dpecont = GameObject.Find("DPEContPanel");
		
		Transform dpects = dpecont.transform;

		Transform nameFieldTr = dpects.FindChild("DPENameField");
		GameObject nameFieldGo = nameFieldTr.gameObject;
		InputField nameField = nameFieldGo.GetComponent<InputField>();
		string dataPackName = nameField.text;
		Dictionary<string, string> postValues = new Dictionary<string, string>();
		postValues.Add("postaction", "editDataPack");
		postValues.Add("dataPackName", dataPackName);

		// Keys carry the player ID, so player 42 adds fn-42, ln-42, url-42 and urla-42.
		// Dictionary.Add throws ArgumentException if two rows share a PlayerDataID.
		int rows_len=rows.Count;

		for(int i=0;i<rows_len;i++)
		{
			GameObject row = rows[i];
			Transform firstNameTr = row.transform.Find("FirstnameInput");
			Transform surNameTr = row.transform.Find("SurnameInput");


			GameObject firstNameGo = firstNameTr.gameObject;
			GameObject surnameGo = surNameTr.gameObject;


			InputField firstNameField = firstNameGo.GetComponent<InputField>();
			InputField surnameField = surnameGo.GetComponent<InputField>();

			// Names come from the row's input fields as the user typed them; the URLs come from
			// the row's dpc, which the image panel sets through setDPD.
			string firstName = firstNameField.text;
			string surname = surnameField.text;

			DPERowPanelController dpec = row.GetComponent<DPERowPanelController>();
			int playerID=dpec.dpc.PlayerDataID;
			postValues.Add("fn-" + playerID, firstName);
			postValues.Add("ln-" + playerID, surname);

			postValues.Add("url-" + playerID, dpec.dpc.ImageURL);
			postValues.Add("urla-" + playerID, dpec.dpc.ImageURLAction);


		}

		// The loading screen drawn here is removed at the end of getDatapackPlayersCallback.
		gm.DrawLoadingActionScreen ();

		ajaxRequest.Post (postValues, editDatapackCallback);
    }

	/// <summary>
	/// The save reply is handled like a pack download, so it goes straight to
	/// getDatapackPlayersCallback.
	/// </summary>
	public void editDatapackCallback(WWW response)
	{
		getDatapackPlayersCallback(response);
	}

    /// <summary>
    /// Confirm button of the image panel. While DPEIConfBtn is marked disabled it does nothing.
    /// Otherwise it copies the panel's DataPackData into the matching row through setDPD, closes
    /// the panel and shows a toast.
    /// </summary>
    public void updateImage()
    {
        if (bEnables["DPEIConfBtn"] == false) { return; }

		DataPackEditImgPanelController dpedic = dpEIPanel.GetComponent<DataPackEditImgPanelController> ();
		setDPD (dpedic.dpc);

		hideImgEdit ();

		gm.ShowToast (Translation.GetText ("m-dpu"));
    }

	/// <summary>
	/// Applies a pack reply. It stores the pack in GameManager, destroys the select modal and
	/// closes all modals. It then rewrites the names and images shown on cards so they come from
	/// the new pack, and finally removes the loading screen and shows a toast.
	/// </summary>
	public void getDatapackPlayersCallback(WWW response)
	{
		JSONNode postCallback = JSON.Parse (response.text);
		JSONNode packPlayersJSON = postCallback ["pack"];
		
		DPDataDownload dpdd = JsonUtility.FromJson<DPDataDownload> (response.text);
		
		Dictionary<int, DataPackData> playersData = new Dictionary<int, DataPackData> ();
		
		GameObject gameManagerGo = GameObject.Find ("GameManager");
		
		GameManager gmc = null;
		if (gameManagerGo != null) {
			gmc = gameManagerGo.GetComponent<GameManager> ();
		}


		gmc.setPlayerDataPack(dpdd.pack, dpdd.dataPackID, dpdd.Name, dpdd.dataPackVote, dpdd.dataPackRating, 1,0);

		GameObject dataPackSelectModal = GameObject.Find ("DatapackSelectModal(Clone)");
		Destroy (dataPackSelectModal);
		ModalController.Instance().closeAllModals();

		

		GameObject[] playerCardTemplates = GameObject.FindGameObjectsWithTag ("CardTemplate");
		List<GameObject> allPlayers = gmc.spawnedPlayerCards;

		// An inactive card is switched on for the name update and switched back off afterwards,
		// because GetComponentInChildren without arguments skips inactive objects; bGoWasActive
		// records which cards to restore.
		for(int i=0; i<allPlayers.Count;i++)
		{
			GameObject go = allPlayers [i];
			bool bGoWasActive = true;
			if(go.activeInHierarchy==false)
			{
				go.SetActive (true);
				bGoWasActive = false;
			}

			PlayerCard pc = go.GetComponentInChildren<PlayerCard>();
			int playerID = pc.PlayerData.playerDataID;

			Transform playerNameTransform = pc.transform.FindChild("CardTemplate-Name");
			GameObject playerNameGameObject = playerNameTransform.gameObject;
			Text playerNameText = playerNameGameObject.GetComponent<Text>();
			playerNameText.text = gmc.getPlayerName(playerID,string.Empty);

			if(bGoWasActive==false)
			{
				go.SetActive (false);
			}

			// The image request is made after the card may have been switched back off.
			Transform playerImageTransform = pc.transform.FindChild("CardTemplate-Image");
			GameObject playerImageGameObject = playerImageTransform.gameObject;
			
			gmc.getPlayerImage(playerID,playerImageGameObject,false,false);
		}

		// Tactics cards only get their names refreshed here; their images are not requested.
		allPlayers = gmc.spawnedTacticsCards;
		for(int i=0; i<allPlayers.Count;i++)
		{
			GameObject go = allPlayers [i];
			bool bGoWasActive = true;
			if(go.activeInHierarchy==false)
			{
				go.SetActive (true);
				bGoWasActive = false;
			}
			
			PlayerCard pc = go.GetComponentInChildren<PlayerCard>();
			int playerID = pc.PlayerData.playerDataID;

			Transform playerNameTransform = pc.transform.FindChild("CardTemplate-Name");
			GameObject playerNameGameObject = playerNameTransform.gameObject;
			Text playerNameText = playerNameGameObject.GetComponent<Text>();
			playerNameText.text = gmc.getPlayerName(playerID,string.Empty);
			
			if(bGoWasActive==false)
			{
				go.SetActive (false);
			}
		}



		// Only direct children of TacticsPitchTemplate are checked. Those tagged CardTemplate get
		// their image refreshed.
		GameObject tacticsPitchTemplate = GameObject.Find ("TacticsPitchTemplate");
		for(int j=0;j<tacticsPitchTemplate.transform.childCount;j++){
			Transform child=tacticsPitchTemplate.transform.GetChild(j);
			GameObject childGameObject=child.gameObject;
			if(childGameObject.tag == "CardTemplate")
			{
				PlayerCard pc = childGameObject.GetComponent<PlayerCard>();
				int playerID = pc.PlayerData.playerDataID;

				Transform playerImageTransform = child.FindChild("CardTemplate-Image");
				GameObject playerImageGameObject = playerImageTransform.gameObject;
				
				gmc.getPlayerImage(playerID,playerImageGameObject,false,false);
				
			}
		}

		// Every active object tagged CardTemplate gets its name and image refreshed, including any
		// already updated through spawnedPlayerCards.
		playerCardTemplates = GameObject.FindGameObjectsWithTag ("CardTemplate");

		for (int i=0; i<playerCardTemplates.Length; i++)
		{
			GameObject go = playerCardTemplates [i];
			bool bGoWasActive = true;
			if(go.activeInHierarchy==false)
			{
				go.SetActive (true);
				bGoWasActive = false;
			}
			

			PlayerCard pc = go.GetComponentInChildren<PlayerCard>();
			int playerID = pc.PlayerData.playerDataID;

			Transform playerNameTransform = pc.transform.FindChild("CardTemplate-Name");
			GameObject playerNameGameObject = playerNameTransform.gameObject;
			Text playerNameText = playerNameGameObject.GetComponent<Text>();
			playerNameText.text = gmc.getPlayerName(playerID,string.Empty);
			
			if(bGoWasActive==false)
			{
				go.SetActive (false);
			}
			
			Transform playerImageTransform = pc.transform.FindChild("CardTemplate-Image");
			GameObject playerImageGameObject = playerImageTransform.gameObject;
			
			gmc.getPlayerImage(playerID,playerImageGameObject,false,false);
			
		
			
		}

		// CardTemplateAction objects get only an image, applied to the tagged object itself
		// instead of a child image object.
		GameObject[] playerCardTemplatesAction = GameObject.FindGameObjectsWithTag ("CardTemplateAction");
		
		for (int i=0; i<playerCardTemplatesAction.Length; i++)
		{
			GameObject go = playerCardTemplatesAction [i];

			PlayerCard pc = go.GetComponentInChildren<PlayerCard>();
			int playerID = pc.PlayerData.playerDataID;

			gmc.getPlayerImage(playerID,go,false,false);
		}
		
		
		
		Destroy (GameObject.Find ("DataPackModal(Clone)"));


		gmc.RemoveLoadingActionScreen ();
		gmc.ShowToast(Translation.GetText ("m-dpl"));
		
	}

	public void hideImgEdit()
	{
		dpEIPanel.SetActive(false);
	}

    /// <summary>
    /// Check button for the action image URL, which returns while marked disabled. If
    /// Path.GetExtension finds an extension, for example ".png" for a URL ending in pic.png, a
    /// toast is shown and both buttons are greyed. A URL with no extension is loaded into the
    /// DPEIImageAction preview by the UpdateDPTestImageAction coroutine.
    /// </summary>
    public void checkImgAction()
    {
        if (bEnables["DPEICheckBtnAction"] == false)
        {
            return;
        }

        string imgUrl = string.Empty;
        int showLoad=0;
        
        
        GameObject imgURLA=GameObject.Find("DPEIImgURLAction");
        GameObject imgURLTA=imgURLA.transform.FindChild("Text").gameObject;
        Text imgURLTextA=imgURLTA.GetComponent<Text>();
        imgUrl = imgURLA.GetComponent<InputField>().text;
        
        GameObject imgA = GameObject.Find("DPEIImageAction");

        string theExt = string.Empty;

        // If GetExtension throws, theExt stays empty and the URL goes on to the coroutine.
        try
        {
            theExt = System.IO.Path.GetExtension(imgUrl);
        }
        catch { }

        if (theExt != string.Empty)
        {

            //disable the cb and playerimage still - show toast - wrong type...
            gm.ShowToast(Translation.GetText("dpiu-type"));
            disableButton(GameObject.Find("DPEICheckBtnAction"));
            disableButton(GameObject.Find("DPEIConfBtn"));
        }
        else
        {
            StartCoroutine(PlayerFunctions.UpdateDPTestImageAction(imgUrl, imgA.gameObject, showLoad));
        }
    }

	/// <summary>
	/// Loads the DPEIImgURL field into the DPEIImage preview, then stores both URL fields in the
	/// image panel's dpc, which updateImage later hands to setDPD.
	/// </summary>
	public void checkImg()
	{
        string imgUrl = string.Empty;
        int showLoad=0;
        
        
        GameObject imgURL=GameObject.Find("DPEIImgURL");
        GameObject imgURLT=imgURL.transform.FindChild("Text").gameObject;
        Text imgURLText=imgURLT.GetComponent<Text>();
        imgUrl = imgURL.GetComponent<InputField>().text;

        GameObject imgURLA=GameObject.Find("DPEIImgURLAction");
        string imgUrlA = imgURLA.GetComponent<InputField>().text;

        GameObject img = GameObject.Find("DPEIImage");

        string theExt = System.IO.Path.GetExtension(imgUrl);

        StartCoroutine(PlayerFunctions.UpdateDPTestImage(imgUrl, img.gameObject, showLoad));
		
		
		DataPackEditImgPanelController dpec = dpEIPanel.GetComponent<DataPackEditImgPanelController> ();
		dpec.dpc.ImageURL = imgUrl;
        dpec.dpc.ImageURLAction = imgUrlA;
    }

    /// <summary>
    /// Any edit to the action URL enables the check button and greys the confirm button again.
    /// </summary>
    public void editImgFieldChanged()
    {
        enableButton(GameObject.Find("DPEICheckBtnAction"));
        disableButton(GameObject.Find("DPEIConfBtn"));
    }

	/// <summary>
	/// Opens the image panel for one player. It clears both previews and shows the player's current
	/// image, greys both buttons and fills the action URL field from GameManager. It then gives the
	/// panel that row's data.
	/// </summary>
	public void editImg(int playerID)
    {
        dpEIPanel.SetActive(true);

        GameObject imgA = GameObject.Find("DPEIImageAction");
        gm.getPlayerImageFromURL(string.Empty, imgA, false, false, true);

        gm.getPlayerImageFromURL(string.Empty, dpeiImage, false, false, true);
        gm.getPlayerImage(playerID, dpeiImage, false, false);
        disableButton(GameObject.Find("DPEICheckBtnAction"));
        disableButton(GameObject.Find("DPEIConfBtn"));

        string theImgURL = string.Empty;
        string theImgURLA = string.Empty;
        // Takes the stored URLs of the first row with this player ID. With no match, both stay
        // empty and the preview is loaded from an empty URL.
        for(int i=0;i<rpcs.Count;i++)
        {
            if(rpcs[i].dpc.PlayerDataID == playerID)
            {
                theImgURL = rpcs[i].dpc.ImageURL;
                theImgURLA = rpcs[i].dpc.ImageURLAction;
                break;
            }
        }

        gm.getPlayerImageFromURL(theImgURLA, imgA, false, false, true);

        

        GameObject imgURLA = GameObject.Find("DPEIImgURLAction");
        InputField imgURLInputFieldA = imgURLA.GetComponent<InputField>();

        imgURLInputFieldA.text = gm.getPlayerUrl(playerID, true);

        gm.getPlayerImageFromURL(theImgURLA, imgA, false, false, true);

        imgURLInputFieldA.onValueChanged.AddListener(delegate
        {
            // More than three characters enables checking; for example "abc" keeps the check
            // button grey and "abcd" enables it.
            if (imgURLInputFieldA.text.Length > 3)
            {
                editImgFieldChanged();
            }
            else
            {
                disableButton(GameObject.Find("DPEICheckBtnAction"));
            }
        });

		
		// Gives the panel the row's DataPackData so that updateImage can pass it back through
		// setDPD; with no matching row the panel keeps its previous dpc.
		DataPackEditImgPanelController dpec = dpEIPanel.GetComponent<DataPackEditImgPanelController> ();
		
		for(int i=0;i<rows.Count;i++)
		{
			GameObject dpRow = rows[i];
			DPERowPanelController rpc = dpRow.GetComponent<DPERowPanelController>();
			
			if(rpc.dpc.PlayerDataID==playerID)
			{
				dpec.dpc = rpc.dpc;
                break;
			}
		}
	}

	/// <summary>
	/// Replaces the dpc of the first row whose PlayerDataID matches and reloads that row's picture
	/// from the new ImageURLAction; with no match nothing changes. rpcs holds the same controller
	/// components, so search, editImg and savePack all see the new data.
	/// </summary>
	public void setDPD(DataPackData dpd)
	{
		for(int i=0;i<rows.Count;i++)
		{
			GameObject dpRow = rows[i];
			DPERowPanelController rpc = dpRow.GetComponent<DPERowPanelController>();

			if(dpd.PlayerDataID==rpc.dpc.PlayerDataID)
			{
				rpc.dpc = dpd;
				Transform playerImageTransform = dpRow.transform.FindChild("DPEPicture");
				gm.getPlayerImageFromURL(dpd.ImageURLAction,playerImageTransform.gameObject,false,false,true);
                break;
			}
		}
	}

    /// <summary>
    /// Writes a fixed marker string to the Unity console.
    /// </summary>
    public void editImgLog()
    {
        Debug.Log("eil");
    }
}
