/*
 * Drives the clan features end to end. Each test calls a Clan method (the private ones through
 * reflection) or taps a button of the clan leaderboard modal, and passes Run the action together
 * with the condition that marks its answer as handled. It then compares the client's game data
 * with the backend's state, read through Backend. Before every test, the constructor builds the
 * scene parts these flows look up by name, and single tests add the parts of their own screens.
 * ClanState hands out deep copies of the backend's clan records, so a test that wants to change
 * the state writes it inside Backend.
 */
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The clan jobs through Clan and the clan modal, against the backend stand-in; the club starts
/// as leader of clan 1, which clans 2 (invite, 400 trophies) and 3 (open) are suggested beside.</summary>
public class ClanTests : JobTestBase
{
	readonly Clan clan;
	readonly ModalController modals;

	public ClanTests()
	{
		// The Clan component under test is taken from the scene object named "Clan".
		clan = GameObject.Find("Clan").GetComponent<Clan>();
		modals = Modals();
		// The loading screen over the overlay canvas, the toast, the screens' scroller (its own updates off) and the badges.
		gm.loadingActionScreen = Prefab("LoadingActionScreen", "Panel/LoadingPanel/LoadingText");
		Art(new GameObject("OverlayCanvas"), "ClubOverlay/ClubHeading/ClubHeading-Default/BadgeImage");
		Toasts();
		ScreenController screens = Ui("ScreenScroller").AddComponent<ScreenController>();
		screens.enabled = false;
		screens.currentScreen = 1;
		// Ten empty sprite slots: badges looked up by index 0 to 9 find an entry, with no art in
		// it.
		GameObject.Find("MenuGlobals").GetComponent<ClanImageController>().clanBadges = new Sprite[10];
		// The leaderboard modal gets text parts, including a NameText inside a member row
		// template. The loop below then adds the five buttons the modal's code reaches by path:
		// join and leave, plus promote, demote and kick in that row's ManagePanel.
		modals.clanLeaderboardModal = Modal("DescriptionText", "ScoreText", "BadgeImage", "MembersPanel/MemberRow/NameText");
		foreach (string button in new[] { "JoinButton", "LeaveButton", "MembersPanel/MemberRow/ManagePanel/PromoteButton", "MembersPanel/MemberRow/ManagePanel/DemoteButton", "MembersPanel/MemberRow/ManagePanel/KickButton" })
		{
			Add<Button>(modals.clanLeaderboardModal, button);
		}
	}

	/// <summary>
	/// First throws if no clan in the backend's list has this id. DeepClone detaches the node from
	/// the backend's state, so callers can read it outside Backend, or edit it without effect until
	/// they write it back.
	/// </summary>
	JsonNode ClanState(int id)
	{
		return Backend(s => s.State["clans"].AsArray().First(c => (int)c["clanID"] == id).DeepClone());
	}

	bool Member(int clanID)
	{
		// True when any member record of that clan carries the club's own clubID.
		return ClanState(clanID)["clanMembers"].AsArray().Any(m => (int)m["clubID"] == data.clubData.clubID);
	}

	object Call(string method, params object[] args)
	{
		// Looks up a non-public instance method of Clan by name. A wrong name leaves GetMethod
		// returning null, so Invoke then fails. An exception thrown inside the method reaches the
		// test wrapped in a TargetInvocationException.
		return typeof(Clan).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(clan, args);
	}

	[Fact]
	public void CreateClan_EmptyNamePostsNothing_NewClanLedByTheClub()
	{
		// An empty clan name must stop the creation before anything is posted.
		PostsNothing(() => clan.CreateClan("", "0", Clan.CLAN_TYPE_OPEN, ""));
		Run(() => clan.CreateClan("Hill Stars", "600", Clan.CLAN_TYPE_INVITE, "Weekend players"), () => data.clanData.clanName == "Hill Stars");
		int id = data.clanData.clanID;
		Assert.Equal(id, data.clubData.clanID);
		Assert.Equal("Hill Stars", data.clubData.clanName);
		// The creator's role id is 4, the one the test name calls leader.
		Assert.Equal(4, data.clubData.clanRoleID);
		Assert.Equal(600, data.clanData.requiredTrophies);
		Assert.Equal(id, Backend(s => (int)s.Club["clanID"]));
		Assert.Equal(50, Backend(s => (int)s.Club["credits"]));
		Assert.True(Member(id));
		// Creating a clan also takes the club out of clan 1, which it led when the test began.
		Assert.False(Member(1));
	}

	[Fact]
	public void CreatePage_DrawnAgain_OneTapPostsOnce_NoNameLeavesCreateEnabled()
	{
		// Each part name is prefixed twice, so "TypeButtonLeft" becomes
		// "Club-CreateClub/Club-TypeButtonLeft" under the screen.
		GameObject screen = Art(new GameObject("Club-NotInClubScreen"), new[] { "TypeButtonLeft", "TypeButtonRight", "TrophiesButtonLeft", "TrophiesButtonRight", "BadgeImage",
			"HomeShirtImage", "LocationBrowseButton", "CreateClubButton", "TypeSelected", "TrophiesSelected", "NameInput", "DescriptionInput" }.Select(part => "Club-CreateClub/Club-" + part).ToArray());
		// Drawn again, as after leaving a clan.
		Call("DrawCreateClanPage", screen);
		// A second draw over the same screen must not give the create button a second click
		// handler. The single createClan post counted below checks this.
		Call("DrawCreateClanPage", screen);
		Button create = Get<Button>(screen, "Club-CreateClub/Club-CreateClubButton");
		// No name has been typed yet, so the tap posts nothing and the button stays usable.
		PostsNothing(create.onClick.Invoke);
		Assert.True(create.interactable);

		// Setting the stub InputField's text raises onValueChanged, as typing would, so the page's
		// code sees the name.
		Get<InputField>(screen, "Club-CreateClub/Club-NameInput").text = "Hill Stars";
		Run(create.onClick.Invoke, () => data.clanData.clanName == "Hill Stars");
		// Extra time lets a second post, if one were sent, reach the backend before the count.
		StepFor(0.5f);
		Assert.Equal(1, Posts("createClan"));
		// After a successful create the button is switched off, so further taps cannot post again.
		Assert.False(create.interactable);
		Assert.Equal(50, Backend(s => (int)s.Club["credits"]));
	}

	[Fact]
	public void SearchAndAdvancedSearch_ListTheMatchingClans_ASearchedClanCanBeJoined()
	{
		GameObject panel = Art(new GameObject("SearchPanel"), "NoResultsText", "SearchListPanel/SearchListRow/NameText", "SearchListPanel/SearchListRow/PointsText", "SearchListPanel/SearchListRow/Club-ClubBadge");
		Add<Button>(panel, "SearchListPanel/SearchListRow");
		Transform list = panel.transform.Find("SearchListPanel");
		// The template row is hidden, so Listed only sees rows that a search has drawn. Listed
		// returns the names of active rows in child order.
		list.Find("SearchListRow").gameObject.SetActive(false);
		string[] Listed() => list.Cast<Transform>().Where(row => row.gameObject.activeSelf).Select(row => row.Find("NameText").GetComponent<Text>().text).ToArray();
		// A clan founded since the suggestions came, known to the client only from a search.
		JsonNode founded = ClanState(3);
		// The copy of clan 3 becomes clan 5, renamed and with no members. It is added only to the
		// backend's list, so the client learns of it only through a search answer.
		founded["clanID"] = 5;
		founded["clanName"] = "Kingsway Athletic";
		founded["clanMembers"] = new JsonArray();
		Backend(s => { s.State["clans"].AsArray().Add(founded); return 0; });

		// At least 1000 points and 2 members, any country: clan 4 has one member.
		Run(() => Call("AdvancedSearchForClan", Ui("Input").AddComponent<InputField>(), "1000", "2", "50", "0"), () => Posts("advancedSearchForClan") == 1 && Listed().Length > 0);
		Assert.Equal(new[] { "Northside Legends", "Coastal Kings" }, Listed());
		// The lowercase "kings" matches both "Coastal Kings" and "Kingsway Athletic". The
		// condition waits for the new clan because rows of the previous search may still be listed
		// when the call returns.
		Run(() => Call("SearchForClan", "kings"), () => Listed().Contains("Kingsway Athletic"));
		Assert.Equal(new[] { "Coastal Kings", "Kingsway Athletic" }, Listed());

		// The last row is Kingsway Athletic, clan 5. Tapping it opens that clan's modal on top,
		// where the join button must be offered.
		list.Cast<Transform>().Last().GetComponent<Button>().onClick.Invoke();
		Assert.True(Top(modals).transform.Find("JoinButton").gameObject.activeSelf);
		Run(() => Click(Top(modals), "JoinButton"), () => data.clubData.clanID == 5);
		Assert.Equal(5, Backend(s => (int)s.Club["clanID"]));
		Assert.True(Member(5));
	}

	[Fact]
	public void JoinOfferedOnlyWhenTheClubMeetsTheClan_JoinMovesTheClub()
	{
		// Opens the modal for the clan with the given id and reports whether the join button of
		// the topmost modal is active.
		bool JoinShown(int id)
		{
			modals.ShowClanLeaderboardModal(id);
			return Top(modals).transform.Find("JoinButton").gameObject.activeSelf;
		}
		Assert.True(JoinShown(2));
		// Trophies lost since the suggestions came: under clan 2's 400.
		data.clubData.gamePoints = 350;
		Assert.False(JoinShown(2));
		Assert.True(JoinShown(3));

		Run(() => Click(Top(modals), "JoinButton"), () => data.clubData.clanID == 3);
		Assert.Equal("Midland Stars", data.clanData.clanName);
		Assert.Equal(3, Backend(s => (int)s.Club["clanID"]));
		Assert.True(Member(3));
		Assert.False(Member(1));
	}

	[Fact]
	public void OwnClanPage_PromoteFromAMemberRow_LeaveButtonLeaves()
	{
		// On another clan's page the manage panel of the row at child index 1 stays hidden. The
		// club leads clan 1, so clan 1's own page is opened next.
		modals.ShowClanLeaderboardModal(2);
		Assert.False(Top(modals).transform.Find("MembersPanel").GetChild(1).Find("ManagePanel").gameObject.activeSelf);
		modals.ShowClanLeaderboardModal(1);
		Transform rows = Top(modals).transform.Find("MembersPanel");
		// Picks the drawn (active) row whose name is Eastfield Rovers; hidden template rows are
		// skipped.
		Transform eastfield = rows.Cast<Transform>().First(row => row.gameObject.activeSelf && row.Find("NameText").GetComponent<Text>().text == "Eastfield Rovers");
		Run(() => Click(eastfield.gameObject, "ManagePanel/PromoteButton"), () => Posts("promoteClanMember") == 1);
		// After one promotion the backend stores role id 2 for Eastfield Rovers.
		Assert.Equal(2, (int)ClanState(1)["clanMembers"].AsArray().First(m => (string)m["clubName"] == "Eastfield Rovers")["clanRoleID"]);

		Run(() => Click(Top(modals), "LeaveButton"), () => data.clubData.clanID == 0);
		Assert.Equal(0, data.clanData.clanID);
		// Once the club has left, its former clan appears among bestSuitedClans.
		Assert.Contains(data.bestSuitedClans, c => c.clanID == 1);
		Assert.Equal(0, Backend(s => (int)s.Club["clanID"]));
		Assert.False(Member(1));
	}

	[Fact]
	public void ClanSettings_StoreTheTrophiesShown()
	{
		string shown = null;
		for (int i = 0; i < 3; i++)
		{
			// Each call presses the right arrow once and returns the value now shown. Three
			// presses from the clan's current setting end on "600".
			shown = clan.CycleClanTrophies(Clan.OptionButtons.rightButton, false, false);
		}
		Assert.Equal("600", shown);
		// The save sends the shown value, so both the client's clan data and the backend store
		// 600.
		Run(() => clan.ChangeClanSettings("Top clubs only"), () => data.clanData.description == "Top clubs only");
		Assert.Equal(600, data.clanData.requiredTrophies);
		Assert.Equal(600, (int)ClanState(1)["requiredTrophies"]);
	}

	[Fact]
	public void ChatMessage_SentWhenTheKeyboardIsDoneWithText()
	{
		// Each call opens a fresh keyboard through WriteClanMessage, then reads Clan's private
		// keyboard field by reflection.
		TouchScreenKeyboard Keyboard()
		{
			clan.WriteClanMessage();
			return (TouchScreenKeyboard)typeof(Clan).GetField("keyboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(clan);
		}
		// Finishing a keyboard with no text must send nothing.
		PostsNothing(() => Keyboard().done = true);
		TouchScreenKeyboard keyboard = Keyboard();
		keyboard.text = "Kick-off at eight";
		Run(() => keyboard.done = true, () => Posts("sendClanMessage") == 1);
		JsonNode sent = ClanState(1)["clanMessages"].AsArray().Last();
		Assert.Equal("Kick-off at eight", (string)sent["message"]);
		Assert.Equal(data.clubData.clubName, (string)sent["clubName"]);
	}

	[Fact]
	public void PlayerRequest_PostsTheRequestAndStartsItsTimer()
	{
		// The player id is passed as a string. The request is handled once the club's
		// playerRequestTime turns positive.
		Run(() => clan.sendPlayerRequestMessage("110"), () => data.clubData.playerRequestTime > 0);
		// The client keeps the backend's request time, not one of its own.
		Assert.Equal(Backend(s => (int)s.Club["playerRequestTime"]), data.clubData.playerRequestTime);
		JsonNode request = ClanState(1)["clanMessages"].AsArray().Last();
		// Type 3 is the kind of clan message this request is stored as, carrying the requested
		// player's id.
		Assert.Equal(3, (int)request["type"]);
		Assert.Equal(110, (int)request["requestedPlayer"]["playerDataID"]);
	}

	[Fact]
	public void Donation_TooFewCardsPostsNothing_DonatedCardsMoveAndCashIsPaid()
	{
		// Clan message 4 asks for player 119 (25 of 100 cards given); the club holds 9 of his.
		GameObject row = Art(new GameObject("Message4"), "DonateCardMessage/DonationTemplateProgressBarLarge/CardTemplate-LevelOutterImage/ProgressBarInner",
			"DonateCardMessage/DonationTemplateProgressBarLarge/CardTemplate-LevelProgress", "DonateCardMessage/Donate-CardsYouHaveBar/Donate-CardYouHaveText",
			"DonateCardMessage/Donate-YouHaveText", "DonateCardMessage/Donate-ReceivedText", "DonateCardMessage/DonateButton/Text", "DonateCardMessage/CashTextToast", "DonateCardMessage/MPTextToast");
		GameObject message = row.transform.Find("DonateCardMessage").gameObject;
		Add<Button>(message, "DonateButton");
		// The card template shows the player that clan message 4 requests.
		Add<PlayerCard>(message, "DonateCardTemplate").PlayerData = data.clanData.clanMessages.First(m => m.clanMessageID == 4).requestedPlayer;
		Art(new GameObject("NavigationBarSlide"), "NavImageLayer/SquadImage/NewPlayerNotificationImage");
		Ui("SquadList");
		PlayerData own = data.playerData.First(p => p.playerDataID == 119);
		int cash = data.clubData.cash;

		// The last argument is the clan message id, 4. With 9 cards held, the tap below posts
		// nothing.
		clan.drawDonationCard(message, "9002", "3", 4);
		PostsNothing(() => Click(message, "DonateButton"));
		// 30 cards since, on both sides.
		own.levelProgress = 30;
		// The card count is raised in both the client's and the backend's game data, so both sides
		// agree before the second draw.
		Backend(s => s.State["gameData"]["playerData"].AsArray().First(p => (int)p["playerDataID"] == 119)["levelProgress"] = 30);
		clan.drawDonationCard(message, "9002", "3", 4);
		Run(() => Click(message, "DonateButton"), () => data.clubData.donatedTotal > 0);
		// Traced from the numbers: 25 cards go out, leaving 30 - 25 = 5 held, and the message's
		// progress goes from 25 to 25 + 25 = 50 of 100. The club is paid 10 cash.
		Assert.Equal(25, data.donationData.xPSent[0]);
		Assert.Equal(5, own.levelProgress);
		Assert.Equal(cash + 10, data.clubData.cash);
		Assert.Equal(data.clubData.cash, Backend(s => (int)s.Club["cash"]));
		Assert.Equal(50, (int)ClanState(1)["clanMessages"].AsArray().First(m => (int)m["clanMessageID"] == 4)["requestedPlayer"]["donateProgress"]);
	}
}
