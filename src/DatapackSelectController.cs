using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SimpleJSON;

/// <summary>
/// Fills a leaderboard-style scroll view with rows from the pack data; gameCanvas must hold
/// ScreenScroller/LeaderboardScreen.
/// </summary>
public class DatapackSelectController : MonoBehaviour {

    public GameObject gameCanvas;

    public string dataPackData;
    public string dataPackList;
	
    // Use this for initialization
	void Start () {
        GetDatapackList();

    }
	
	// Update is called once per frame
	void Update () {
	
	}


    void GetDatapackList() {

        // Null or an empty string triggers a fetch.
        if (string.IsNullOrEmpty(dataPackList)) {
            AjaxRequest ar = this.gameObject.AddComponent<AjaxRequest>();
            Dictionary<string, string> postData = new Dictionary<string, string>();

            postData.Add("postaction", "getDataPackList");

            ar.Post(postData, GetDatapackDataListCallback);
        }
        else {
            // We must have already fetched and stored this data, no need to refetch
            ShowDatapackListPanel();

        }

    }


    void GetDatapackData() {

        if (string.IsNullOrEmpty(dataPackData)) {
            AjaxRequest ar = this.gameObject.AddComponent<AjaxRequest>();
            Dictionary<string, string> postData = new Dictionary<string, string>();

            postData.Add("postaction", "getDataPack");

            // Always asks for pack 1.
            postData.Add("dataPackID", "1");

            ar.Post(postData, GetDatapackDataCallback);
        }
        else {
            // We must have already fetched and stored this data, no need to refetch
            ShowDatapackPanel();

        }

    }
    
    void GetDatapackDataCallback(WWW response) {
        dataPackData = response.text;

        ShowDatapackPanel();

    }

    void GetDatapackDataListCallback(WWW response) {
        dataPackList = response.text;

        // ShowDatapackListPanel reads the list stored here and adds one row per entry.
        ShowDatapackListPanel();

    }


    void DrawDatapackScreen() {

        Transform screenScroller = gameCanvas.transform.Find("ScreenScroller");
        Transform leaderboardScreen = screenScroller.Find("LeaderboardScreen");

        Transform topPanel = leaderboardScreen.Find("TopPanel");
        Transform tabsPanel = topPanel.Find("TabsPanel");

        GetDatapackData();

    }

    void ShowDatapackPanelClick() {

        ShowDatapackPanel();
    }




    void ShowDatapackPanel() {
        // Get a ref to the leaderboard screen
        Transform leaderboardScreen = gameCanvas.transform.Find("ScreenScroller").Find("LeaderboardScreen");

        // Get refs to all the UI elements we need to play with
        Transform topPanel = leaderboardScreen.transform.Find("TopPanel");
        Transform tabsPanel = topPanel.transform.Find("TabsPanel");

        Transform bottomPanel = leaderboardScreen.transform.Find("BottomPanel");

        GameObject playersTabButton = tabsPanel.Find("PlayersButton").gameObject;
        GameObject clubTabButton = tabsPanel.Find("ClubsButton").gameObject;
        GameObject friendsTabButton = tabsPanel.Find("FriendsButton").gameObject;

        GameObject playerLeaderboardPanel = bottomPanel.transform.Find("PlayersScrollView").gameObject;

        // Turn on the current leaderboard panel
        playerLeaderboardPanel.SetActive(true);

        if (dataPackData != null) {

            SimpleJSON.JSONNode N = SimpleJSON.JSON.Parse(dataPackData);

            SimpleJSON.JSONNode dataList = N["Data"];

            Debug.Log("###ShowLeaderboardPanel() leaderboardData.Count " + dataList.Count);

            GameObject parentLeaderboardPanel = playerLeaderboardPanel.transform.Find("PlayersPanel").gameObject;
            GameObject prefabRow = parentLeaderboardPanel.transform.Find("RowPanel").gameObject;
            GameObject rankGO = prefabRow.transform.Find("RankPanel").gameObject;
            Text rankText = rankGO.transform.Find("RankText").GetComponent<Text>();

            Text nameText = prefabRow.transform.Find("NameText").GetComponent<Text>();
            Text clubText = prefabRow.transform.Find("ClanText").GetComponent<Text>();
            Text levelText = prefabRow.transform.Find("LevelPanel").transform.Find("LevelText").GetComponent<Text>();
            Text pointsText = prefabRow.transform.Find("PointsPanel").transform.Find("PointsText").GetComponent<Text>();

            Color rowBackgroundColour = prefabRow.GetComponent<Image>().color;

            for (int i = 0; i < dataList.Count; i++) {
                var datum = dataList[i];
                String clanName = datum["ClanName"];

                // Each row copies the prefab after its texts are set, so the prefab itself is used
                // as a template.
                int rank = i + 1;
                rankText.text = rank.ToString() + ".";
                nameText.text = (String)((datum["Name"] == null) ? datum["PlatformUsername"] : datum["Name"]);
                clubText.text = (datum["ClanName"] == null) ? "No club" : clanName;
                levelText.text = datum["Level"];
                pointsText.text = datum["GamePoints"];

                // Spawn a new row
                GameObject newRow = Instantiate(prefabRow, parentLeaderboardPanel.transform, false);
                newRow.SetActive(true);

                // Re-apply the scale otherwiset it gets lost
                newRow.transform.localScale = prefabRow.transform.localScale;

                newRow.SetActive(true);

                // datum is declared in the loop body, so each row's handler opens its own
                // CustomerID.
                newRow.GetComponent<Button>().onClick.AddListener(() => ModalController.Instance().ProfileHandler(datum["CustomerID"].AsInt));

                // Fix the alpha
                rowBackgroundColour.a = (i % 2 == 0) ? 1f : 0.8f;
                newRow.GetComponent<Image>().color = rowBackgroundColour;

                // Rank 2 keeps the prefab's rank colour; all ranks after 3 are cleared.
                switch (rank) {
                    case 1:
                        newRow.transform.Find("RankPanel").GetComponent<Image>().color = Color.yellow;
                        break;
                    case 2:
                        break;
                    case 3:
                        newRow.transform.Find("RankPanel").GetComponent<Image>().color = Color.red;
                        break;
                    default:
                        newRow.transform.Find("RankPanel").GetComponent<Image>().color = Color.clear;
                        break;
                }
            }

            // The template is hidden after the copies are made; each copy is shown itself, since
            // on a second call the template is already inactive.
            prefabRow.SetActive(false);

        }




    }
    
    void ShowDatapackListPanel() {
        // Get a ref to the leaderboard screen
        Transform leaderboardScreen = gameCanvas.transform.Find("ScreenScroller").Find("LeaderboardScreen");

        // Get refs to all the UI elements we need to play with
        Transform topPanel = leaderboardScreen.transform.Find("TopPanel");
        Transform tabsPanel = topPanel.transform.Find("TabsPanel");

        Transform bottomPanel = leaderboardScreen.transform.Find("BottomPanel");

        GameObject playersTabButton = tabsPanel.Find("PlayersButton").gameObject;
        GameObject clubTabButton = tabsPanel.Find("ClubsButton").gameObject;
        GameObject friendsTabButton = tabsPanel.Find("FriendsButton").gameObject;

        GameObject playerLeaderboardPanel = bottomPanel.transform.Find("PlayersScrollView").gameObject;

        // Turn on the current leaderboard panel
        playerLeaderboardPanel.SetActive(true);

        // Checks and parses dataPackList and draws one row per entry.
        if (dataPackList != null) {

            SimpleJSON.JSONNode N = SimpleJSON.JSON.Parse(dataPackList);

            SimpleJSON.JSONNode dataList = N["Data"];

            Debug.Log("###ShowLeaderboardPanel() leaderboardData.Count " + dataList.Count);

            GameObject parentLeaderboardPanel = playerLeaderboardPanel.transform.Find("PlayersPanel").gameObject;
            GameObject prefabRow = parentLeaderboardPanel.transform.Find("RowPanel").gameObject;
            GameObject rankGO = prefabRow.transform.Find("RankPanel").gameObject;
            Text rankText = rankGO.transform.Find("RankText").GetComponent<Text>();

            Text nameText = prefabRow.transform.Find("NameText").GetComponent<Text>();
            Text clubText = prefabRow.transform.Find("ClanText").GetComponent<Text>();
            Text levelText = prefabRow.transform.Find("LevelPanel").transform.Find("LevelText").GetComponent<Text>();
            Text pointsText = prefabRow.transform.Find("PointsPanel").transform.Find("PointsText").GetComponent<Text>();

            Color rowBackgroundColour = prefabRow.GetComponent<Image>().color;

            for (int i = 0; i < dataList.Count; i++) {
                var datum = dataList[i];
                String clanName = datum["ClanName"];

                int rank = i + 1;
                rankText.text = rank.ToString() + ".";
                nameText.text = (String)((datum["Name"] == null) ? datum["PlatformUsername"] : datum["Name"]);
                clubText.text = (datum["ClanName"] == null) ? "No club" : clanName;
                levelText.text = datum["Level"];
                pointsText.text = datum["GamePoints"];

                // Spawn a new row
                GameObject newRow = Instantiate(prefabRow, parentLeaderboardPanel.transform, false);
                newRow.SetActive(true);

                // Re-apply the scale otherwiset it gets lost
                newRow.transform.localScale = prefabRow.transform.localScale;

                newRow.GetComponent<Button>().onClick.AddListener(() => ModalController.Instance().ProfileHandler(datum["CustomerID"].AsInt));

                // Fix the alpha
                rowBackgroundColour.a = (i % 2 == 0) ? 1f : 0.8f;
                newRow.GetComponent<Image>().color = rowBackgroundColour;

                switch (rank) {
                    case 1:
                        newRow.transform.Find("RankPanel").GetComponent<Image>().color = Color.yellow;
                        break;
                    case 2:
                        break;
                    case 3:
                        newRow.transform.Find("RankPanel").GetComponent<Image>().color = Color.red;
                        break;
                    default:
                        newRow.transform.Find("RankPanel").GetComponent<Image>().color = Color.clear;
                        break;
                }
            }

            // The template is hidden after the copies are made; each copy is shown itself, since
            // on a second call the template is already inactive.
            prefabRow.SetActive(false);

        }




    }

}
