/*
 * Drives the data pack modals through their own controllers against the backend server that
 * JobTestBase starts. The constructor builds the modal templates and the objects the callbacks
 * look up by name, and OpenList opens the list and waits for its row. Each test clicks through a
 * job with Run, which steps frames until a condition holds, so every check after it sees the
 * handled reply. The checks then compare the client's gameData with the backend's stored state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The data pack jobs (list, vote, select, buy an edit slot, save an edit) through the pack modals' own controllers, against the backend stand-in.</summary>
public class DataPackTests : JobTestBase
{
	/// <summary>
	/// Holds the templates that the modal controller clones; both tests open their modals through
	/// it.
	/// </summary>
	readonly ModalController modals;

	public DataPackTests()
	{
		// The modals' prefabs and the screens the callbacks reach for: loading screen, toast, squad cards (none drawn) and the tactics pitch.
		modals = Modals();
		modals.dataPackSelectModal = Prefab("DatapackSelectModal 3", "TopPanel/ModalTopPanel/TitleText", "BottomPanel/PlayersScrollView/PlayersPanel", "BottomPanel/LoadingPanel",
			"DPCurPackBtn/Text", "DPCurPackText", "PackLike", "PackDislike", "RatingThing", "DataPackPaidEditPanel/DPPEDesc", "DataPackPaidEditPanel/DPEECancelBtn/Text", "DataPackPaidEditPanel/DPEEConfBtn/Text");
		// The list controller clones this row template once per listed pack.
		modals.dataPackSelectModal.AddComponent<DataPackListController>().rowPrefab = Prefab("DPRow", "RowPanel/NameText", "RowPanel/LevelPanel/LevelText", "RowPanel/SelectButton/Text");
		modals.dataPackEditModal = Prefab("DatapackEditModal ", "TopPanel/ModalTopPanel/TitleText", "BottomPanel/DPELoadingPanel", "DPERowPanel/DPEPanel", "DPEContPanel/DPENameField",
			"DPEContPanel/SearchPanel/DPEPlayerSearchField/Placeholder", "DPEIImage", "DataPackEditConfPanel/DPEConfBtn", "DataPackEditConfPanel/DPECancelBtn", "DPDesc", "DPESaveBtn/Text", "DPENameTakenText",
			"DataPackEditImgPanel/DPEIConfBtn/Text", "DataPackEditImgPanel/DPEICancelBtn/Text", "DataPackEditImgPanel/DPEICheckBtnAction/Text");
		GameObject row = Prefab("DPERow", "NameText", "FirstnameInput/Placeholder", "SurnameInput/Placeholder", "DPEPicture");
		row.AddComponent<DPERowPanelController>();
		// The editor clones this row template once per player of the pack.
		modals.dataPackEditModal.AddComponent<DataPackEditorController>().row = row;
		Ui("OverlayCanvas");
		gm.loadingActionScreen = Prefab("LoadingActionScreen", "Panel/LoadingPanel/LoadingText");
		Toasts();
		gm.spawnedPlayerCards = new List<GameObject>();
		gm.spawnedTacticsCards = new List<GameObject>();
		Ui("TacticsPitchTemplate");
	}

	// Opens the pack list and waits for its rows, one per pack other than the current one.
	GameObject OpenList()
	{
		modals.ShowDataPackSelectModal();
		GameObject list = null;
		// Instantiate names the clone with a "(Clone)" suffix; waiting for exactly one row means
		// the list reply has been drawn, and a timeout fails the Assert.
		Assert.True(StepUntil(() => (list = GameObject.Find("DatapackSelectModal 3(Clone)")) != null && list.transform.Find("BottomPanel/PlayersScrollView/PlayersPanel").childCount == 1));
		return list;
	}

	int Game(string field)
	{
		// Reads gameData from the backend's stored state, under the server lock, to check what the
		// server saved.
		return Backend(s => (int)s.State["gameData"][field]);
	}

	static Button Button(string name)
	{
		// GameObject.Find searches the whole scene by name, so these names must be unique while
		// the modal is open.
		return GameObject.Find(name).GetComponent<Button>();
	}

	[Fact]
	public void DataPacks_ListVoteSelect_UnknownPackRefused()
	{
		GameObject list = OpenList();
		Assert.Equal(Translation.GetText("j-cp") + ": Classic Legends", GameObject.Find("DPCurPackText").GetComponent<Text>().text);
		Assert.Equal("Street Names", Get<Text>(list, "BottomPanel/PlayersScrollView/PlayersPanel/DPRow(Clone)/RowPanel/NameText").text);

		// Waits for the client's vote to become 1, then checks that the backend stored the same
		// vote.
		Run(() => Button("PackLike").onClick.Invoke(), () => data.dataPackVote == 1);
		Assert.Equal(1, Backend(s => (int)s.State["dataPacks"][0]["votes"]["5001"]));
		// 41 likes of 46 votes.
		Assert.Equal(89, data.dataPackRating);

		// An unknown pack id still closes the modal, but the current pack stays 1 on both sides.
		Run(() => list.GetComponent<DataPackListController>().selectDataPack("99"), () => !GameObject.Find("DatapackSelectModal 3(Clone)"));
		Assert.Equal(1, data.dataPackID);
		Assert.Equal(1, Game("dataPackID"));

		list = OpenList();
		// Clicking the row panel selects the only listed pack, id 2.
		Run(() => Get<Button>(list, "BottomPanel/PlayersScrollView/PlayersPanel/DPRow(Clone)/RowPanel").onClick.Invoke(), () => data.dataPackID == 2);
		Assert.Equal(2, Game("dataPackID"));
		Assert.Equal("Street Names", data.dataPackName);
		Assert.Equal("https://api.matchday.example/img/street/101.png", data.dataPackData[0].ImageURL);
	}

	[Fact]
	public void DataPacks_BuyEditSlot_SaveEditAsOwnPack()
	{
		// The list has to be open, because the edit button and its paid panel live in the list
		// modal.
		OpenList();
		int credits = Backend(s => (int)s.Club["credits"]);
		// No edit slot: the edit button shows the paid panel, whose confirm buys one and opens the editor.
		Button("DPCurPackBtn").onClick.Invoke();
		// Waits until the editor shows one row per player of the current pack.
		Run(() => Button("DPEEConfBtn").onClick.Invoke(), () => GameObject.Find("DPEPanel") != null && GameObject.Find("DPEPanel").transform.childCount == data.dataPackData.Length);
		// Buying the slot costs 100 credits and records one slot.
		Assert.Equal(credits - 100, Backend(s => (int)s.Club["credits"]));
		Assert.Equal(1, Game("numPackEditSlots"));

		GameObject.Find("DPENameField").GetComponent<InputField>().text = "Riverside Names";
		Get<InputField>(GameObject.Find("DPEPanel"), "DPERow(Clone)/FirstnameInput").text = "Tommy";
		// Saving first shows the confirm panel; nothing is posted until its confirm button is
		// clicked.
		Run(() => Button("DPESaveBtn").onClick.Invoke(), () => GameObject.Find("DataPackEditConfPanel") != null);
		Run(() => Button("DPEConfBtn").onClick.Invoke(), () => data.dataPackName == "Riverside Names");
		// The saved edit becomes a new, third pack with id 3, and it uses up the bought slot.
		Assert.Equal(3, data.dataPackID);
		Assert.Equal(3, Game("dataPackID"));
		Assert.Equal(0, Game("numPackEditSlots"));
		Assert.Equal("Tommy", data.dataPackData[0].Forename);
		// Index 2 is the third pack in the backend's list, the one just saved.
		Assert.Equal("Tommy", Backend(s => (string)s.State["dataPacks"][2]["pack"][0]["Forename"]));
	}
}
