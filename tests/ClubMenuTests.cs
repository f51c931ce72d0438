/*
 * Exercises menu logic of GameManager, PlayerIOMultiplayer, Translation, CodeModal and
 * OpenPackController on scenes built from bare objects, each of which Ui gives an Image and a
 * Text. NewGameManager builds a disabled GameManager from a game data JSON string, private members
 * are reached by reflection with the Private flags, and time advances only through
 * PlayerLoop.Step. PostLog captures the form posts the code sends through WWW by mapping the
 * backend's host name to a local HttpListener while it is open. It answers every post with the
 * same session id, so tests check the posted fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ClubMenuTests : UnityTestBase
{
	/// <summary>
	/// Flags for non-public instance members, used for every reflective lookup here.
	/// </summary>
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

	[Fact]
	public void ManagerLevelPoints_EarnedLessSpent_BadgeShowsOnlyWhenPositive()
	{
		// Level 4 with unlock entries summing to 1 + 2 = 3. The notification is a child of
		// TopBarLevelPanel inside "TopBar2(Clone)", where the code looks for it.
		GameManager gm = NewGameManager("{\"clubData\":{\"level\":4,\"tutorialWins\":2,\"tutorialStage\":2},\"managerLevelUnlocksData\":[1,2,0,0,0,0,0]}");
		GameObject badge = Ui("ManagerLevelNotification", Ui("TopBarLevelPanel", Ui("TopBar2(Clone)")));
		Ui("Text", badge);
		badge.SetActive(false);
		// (4-1)*2+1 = 7 earned, 1+2 spent.
		Assert.Equal(4, gm.GetAvailableManagerLevelPoints());
		gm.SetManagerLevelPointsNotification();
		Assert.True(badge.activeSelf);
		Assert.Equal("4", badge.GetComponentInChildren<Text>().text);

		// A single unlock of 7 spends all 7 earned points. With 0 left the badge is hidden, since
		// it only shows a positive count.
		gm.gameData.managerLevelUnlocksData = new[] { 7 };
		Assert.Equal(0, gm.GetAvailableManagerLevelPoints());
		gm.SetManagerLevelPointsNotification();
		Assert.False(badge.activeSelf);
	}

	[Fact]
	public void PackTimers_FreeAndGoalPackStatesFromServerDates()
	{
		GameManager gm = NewGameManager("{\"clubData\":{\"tutorialWins\":2}}");
		// The widgets, found by name and kept in fields as drawInitialScreens does.
		string[] widgets = {
			"fpOpen=FreePack-Open", "fpOpenButton=FreePack", "fpNextIn=FreePack-NextIn", "FreePackTimerMinuteOutter=FreePack-Timer-Digital",
			"FreePackTimerSecondsOutter=FreePack-Timer-Digital-seconds", "gpOpen=GoalPack-Open", "gpOpenButton=GoalPack", "gpNextIn=GoalPack-NextIn",
			"gpNextInText=GoalPack-NextInText", "gpToOpenText=GoalPack-ToOpenText", "gpProgressBall=GoalPack-Ball", "gpProgressBar=GoalPack-ProgressBar",
			"gpProgressInner=GoalPack-ProgressInner", "gpProgressGrid=GoalPack-ProgressGrid", "goalPackTimerMinuteOutter=GoalPack-Timer-Digital",
			"goalPackTimerSecondsOutter=GoalPack-Timer-Digital-seconds" };
		foreach (string widget in widgets) {
			// Each entry is "field=object". The named private field of GameManager is set to a new
			// UI object of the given name.
			string[] pair = widget.Split('=');
			typeof(GameManager).GetField(pair[0], Private).SetValue(gm, Ui(pair[1]));
		}
		Ui("FreePackImage1");
		GameObject freePackImage2 = Ui("FreePackImage2");
		Ui("GoalPackImage", GameObject.Find("GoalPack"));
		// Both pack buttons get the Outline and PackOnClick components the state changes work on.
		foreach (string pack in new[] { "FreePack", "GoalPack" }) {
			GameObject.Find(pack).AddComponent<Outline>();
			GameObject.Find(pack).AddComponent<PackOnClick>();
		}
		Text freeTimer = GameObject.Find("FreePack-Timer-Digital").GetComponent<Text>(), goalTimer = GameObject.Find("GoalPack-Timer-Digital").GetComponent<Text>();

		// The server's dates: free pack after 4 h (timer 1014400) and 8 h, goal pack after 24 h (timer 1086400).
		gm.updatePackSlotData(JsonUtility.FromJson<PackSlotDataDownload>("{\"freePackDate\":1000000,\"goalPackDate\":1000000,\"goalPackLevel\":0}"));
		// 3725 s before the timer: 1 h 2 min 5 s.
		gm.updateFreePackCountDown(1014400 - 3725);
		Assert.Equal(PackState.WaitForNextPack, gm.freePackState);
		Assert.Equal("01:02", freeTimer.text);
		Assert.Equal(".05", GameObject.Find("FreePack-Timer-Digital-seconds").GetComponent<Text>().text);
		// One second past the free pack's timer the pack becomes available and the open widget is
		// shown. The second pack image is then tinted grey (0.5, 0.5, 0.5).
		gm.updateFreePackCountDown(1014401);
		Assert.Equal(PackState.PackAvailable, gm.freePackState);
		Assert.True(GameObject.Find("FreePack-Open").activeSelf);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f), freePackImage2.GetComponent<Image>().color);

		// 60 s before the goal pack's timer shows as "00:01": the minute text holds hours and
		// minutes.
		gm.updateGoalPackCountDown(1086400 - 60);
		Assert.Equal(GoalPackState.WaitForNextPack, gm.goalPackState);
		Assert.Equal("00:01", goalTimer.text);
		// Past the timer with goal level 0, the pack waits for goals and shows 0 of the 20 needed.
		gm.updateGoalPackCountDown(1086401);
		Assert.Equal(GoalPackState.NeedMoreGoals, gm.goalPackState);
		Assert.Equal("0 / 20", GameObject.Find("GoalPack-NextIn").GetComponent<Text>().text);
		// With goal level 20, the state is GoalPackAvailable even at 1000001, long before the
		// 1086400 timer.
		gm.updatePackSlotData(JsonUtility.FromJson<PackSlotDataDownload>("{\"freePackDate\":1000000,\"goalPackDate\":1000000,\"goalPackLevel\":20}"));
		gm.updateGoalPackCountDown(1000001);
		Assert.Equal(GoalPackState.GoalPackAvailable, gm.goalPackState);
		Assert.True(GameObject.Find("GoalPack-Open").activeSelf);
	}

	[Fact]
	public void PackSlots_ReadyCountingAndLockedFromServerDates()
	{
		GameManager gm = NewGameManager("{\"clubData\":{\"credits\":2,\"tutorialWins\":2}}");
		gm.gameCanvas = Ui("GameCanvas");
		// Slots are found under GameCanvas/ScreenScroller/MainScreen/CardSlots as PackSlot1 to
		// PackSlot4, each holding only a Background at first.
		GameObject cardSlots = Ui("CardSlots", Ui("MainScreen", Ui("ScreenScroller", gm.gameCanvas)));
		for (int slot = 1; slot <= 4; slot++) {
			Ui("Background", Ui("PackSlot" + slot, cardSlots));
		}
		// Three slot templates are built: ready to open, counting down, and locked. The slot
		// drawing copies one of them into each slot as "packSlotTemplate".
		gm.packSlotOpen = SlotTemplate("Text");
		gm.packSlotOpen.AddComponent<ShopBuyPack>();
		gm.packSlotCountDown = SlotTemplate("OpenNowText", "CreditText", "Pack-Timer-Digital", "Pack-Timer-Digital-Seconds",
			"Pack-Timer-Hour-Outter/Pack-Timer-Hour-letter", "Pack-Timer-Hour-Outter/Pack-Timer-Min-letter", "Pack-Timer-Minute-Outter/Pack-Timer-Min-letter",
			"Pack-Timer-Minute-Outter/Pack-Timer-Sec-letter", "Pack-Timer-Seconds-Outter/Pack-Timer-Sec-letter");
		gm.packSlotCountDown.AddComponent<PackModalController>();
		gm.packSlotLocked = SlotTemplate("ArenaText", "Text (1)", "PackLocked-Hour", "PackLocked-Hour-letter", "PackLocked-Sec", "PackLocked-Sec-letter");
		gm.packSlotLocked.AddComponent<PackModalController>();

		// The server's clock is 600 s ahead of the device's; slot dates are server times.
		gm.serverTimeDifference = 600;
		// Device time plus the 600 s offset, so the dates below are in server time.
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 600;
		// Slot 1 (level 3, 3 h) started 3 h 5 s ago; slot 2 (level 4, 8 h) has 1500 s left; slot 3 is empty; slot 4 (level 5) is not started.
		gm.updatePackSlotData(JsonUtility.FromJson<PackSlotDataDownload>("{\"slot1PackLevel\":3,\"slot1PackDate\":" + (now - 10805)
			+ ",\"slot2PackLevel\":4,\"slot2PackDate\":" + (now - 28800 + 1500) + ",\"slot4PackLevel\":5,\"slot4PackArena\":3}"));
		gm.drawPackSlots(0);

		Transform ready = cardSlots.transform.Find("PackSlot1/packSlotTemplate");
		Assert.Equal(1, ready.GetComponent<ShopBuyPack>().packSlot);
		Assert.Equal(3, ready.GetComponent<ShopBuyPack>().packLevel);
		// 1500 s left: 25 whole minutes, one credit per started 10 minutes = 3, more than the club's 2 credits.
		Transform counting = cardSlots.transform.Find("PackSlot2/packSlotTemplate");
		Assert.Equal("3", counting.Find("CreditText").GetComponent<Text>().text);
		// The price is shown in red because 3 credits exceed the club's 2.
		Assert.Equal(Util.HexToColour("FF0000"), counting.Find("CreditText").GetComponent<Text>().color);
		Assert.Equal(3, counting.GetComponent<PackModalController>().CreditAmount);
		// Empty slot 3 keeps just its Background, with no template added.
		Assert.Equal(1, cardSlots.transform.Find("PackSlot3").childCount);
		// Another slot is counting, so slot 4 shows locked with its 12 h open time.
		Transform locked = cardSlots.transform.Find("PackSlot4/packSlotTemplate");
		// Locked level 5 shows 12 in its hours field.
		Assert.Equal("12", locked.Find("PackLocked-Hour").GetComponent<Text>().text);
		Assert.Equal(Translation.GetText("string-arena") + " 3", locked.Find("ArenaText").GetComponent<Text>().text);
		Assert.Equal(4, locked.GetComponent<PackModalController>().packSlot);
	}

	[Fact]
	public void Achievements_ClubDataEarnsNestedTiers_HeldOnesNotSentAgain_UnclaimedCounted()
	{
		GameManager gm = NewGameManager("{\"clubData\":{\"gamePoints\":1250,\"wins\":100,\"consecutiveWinsThreeGoal\":5,\"cleanSheets\":1,"
			+ "\"consecutiveCleanSheets\":4,\"consecutiveWin\":9},\"achievementsData\":[{\"achievementType\":2,\"achieved\":1,\"claimed\":1},"
			+ "{\"achievementType\":17,\"achieved\":1,\"claimed\":0},{\"achievementType\":12,\"achieved\":1,\"claimed\":0}]}");
		using (PostLog log = new PostLog()) {
			// The private check runs against the club data above and posts each newly earned
			// achievement as its own form.
			typeof(GameManager).GetMethod("CheckMatchDayAchievements", Private).Invoke(gm, null);
			// Arena 4 (1250 points): Arena2 (held), Arena4=3; 100 wins: NovicePlayer (held), SupremePlayer=19; Attacker=25;
			// CleanSheet (held); 4 clean sheets in a row < 5; 9 wins in a row: WinningStreak=29 only.
			List<Dictionary<string, string>> posts = log.WaitFor(4);
			Assert.All(posts, p => Assert.Equal("achievementmade", p["postaction"]));
			// The types are compared as strings in ordinal order, so "3" sorts after "29".
			Assert.Equal(new[] { "19", "25", "29", "3" }, posts.Select(p => p["achievementtype"]).OrderBy(t => t));
		}

		GameObject badge = Ui("AchievementNotification", Ui("AchievementsButton"));
		Ui("Text", badge);
		// The badge shows "2", as many as the stored entries with achieved 1 and claimed 0 (types
		// 17 and 12).
		gm.checkUnClaimedAchievements();
		Assert.True(badge.activeSelf);
		Assert.Equal("2", badge.transform.Find("Text").GetComponent<Text>().text);
	}

	[Fact]
	public void CodeModal_ShowsAndPostsSameNineDigitCode_ClosesTopModalAfter90s()
	{
		GameManager gm = NewGameManager("{\"clubData\":{}}");
		gm.gameObject.AddComponent<AjaxRequest>();
		// Some modal is open on top.
		ModalController modals = Ui("ModalCanvas").AddComponent<ModalController>();
		modals.tvListModal = PlayerLoop.CreatePrefab("TVListModal");
		modals.ShowTVListModal();
		GameObject top = modals.transform.GetChild(0).gameObject;
		Ui("LinkDevice").AddComponent<CodeModal>();
		Text codeText = Ui("CodeText").GetComponent<Text>(), timer = Ui("CountdownLabel").GetComponent<Text>();
		using (PostLog log = new PostLog()) {
			// After 30 s the code is shown and the countdown reads 60, counting down from 90 s.
			PlayerLoop.Step(30f);
			int code = int.Parse(codeText.text);
			// A nine-digit code; the same text is posted as linkcode.
			Assert.InRange(code, 100000000, 999999998);
			Assert.Equal("60", timer.text);
			Dictionary<string, string> post = log.WaitFor(1)[0];
			Assert.Equal("setlinkcode", post["postaction"]);
			Assert.Equal(codeText.text, post["linkcode"]);
		}
		// At 89 s the top modal still exists. One more second, 90 in all, destroys it, and Unity's
		// object-to-bool test then gives false.
		PlayerLoop.Step(59f);
		Assert.True(top);
		PlayerLoop.Step(1f);
		Assert.False(top);
	}

	[Fact]
	public void PlayerIOMultiplayer_LadderBandByPointsShiftedPerEmptySearch_RepeatedActionDropped()
	{
		GameManager gm = NewGameManager("{\"clubData\":{\"gamePoints\":500}}");
		PlayerIOMultiplayer mp = Ui("Multiplayer").AddComponent<PlayerIOMultiplayer>();
		// A zero step lets the new component's start-up code run before its methods are called.
		PlayerLoop.Step(0f);
		MethodInfo search = typeof(PlayerIOMultiplayer).GetMethod("GenerateLadderSearchValue", Private);
		Func<int, object> band = attempt => search.Invoke(mp, new object[] { attempt });
		// 500 points is band 2: own band, one up, one down, then own again.
		Assert.Equal(new object[] { 2, 3, 1, 2 }, new[] { 0, 1, 2, 3 }.Select(band));
		gm.gameData.clubData.gamePoints = 1000;
		Assert.Equal(new object[] { 3, 2 }, new[] { 1, 2 }.Select(band));
		gm.gameData.clubData.gamePoints = 299;
		Assert.Equal(1, band(2));

		List<int> sent = new List<int>();
		// The connection records the first integer of each message, the action, into sent.
		typeof(PlayerIOMultiplayer).GetField("connection", Private).SetValue(mp, new Connection(m => sent.Add(m.GetInt(0))));
		mp.SendActionMessage(3, 1, 50, 0f, 0f, 0, 0);
		// Trace: the first 3 is sent at 0 s; the repeat at 0 s and the one at 0.1 s are dropped;
		// at 0.25 s, past 0.2 s from the first send, 3 goes out again. Action 4 right after is
		// sent, as it differs from the last action.
		mp.SendActionMessage(3, 1, 50, 0f, 0f, 0, 0);
		PlayerLoop.Step(0.1f);
		mp.SendActionMessage(3, 1, 50, 0f, 0f, 0, 0);
		// A dropped repeat does not restart the 0.2 s window: 0.1 + 0.15 s after the first send.
		PlayerLoop.Step(0.15f);
		mp.SendActionMessage(3, 1, 50, 0f, 0f, 0, 0);
		mp.SendActionMessage(4, 1, 50, 0f, 0f, 0, 0);
		Assert.Equal(new[] { 3, 3, 4 }, sent);
	}

	[Fact]
	public void Translation_ZuluModeMasksTexts_BackendLanguageNames()
	{
		Translation translation = Ui("Startup").AddComponent<Translation>();
		// The static dictionary is cleared so UpdateLanguage fills it again for the new mode.
		Translation.translationDictionary = null;
		using (PostLog log = new PostLog()) {
			// The display name "isiZulu" is posted to the backend as "Zulu".
			translation.UpdateLanguage("isiZulu", "ZULU");
			Dictionary<string, string> post = log.WaitFor(1)[0];
			Assert.Equal("updatelang", post["postaction"]);
			Assert.Equal("Zulu", post["lang"]);
		}
		// Zulu mode shows a masked form of the text. A key with no entry comes back wrapped in ###
		// marks.
		Assert.Equal("Z..Z", Translation.GetText("j-cancel"));
		Assert.Equal("###no-such-key###", Translation.GetText("no-such-key"));

		Assert.Equal("Spanish", Translation.GetLanguageCodeForBackEnd("Español"));
		Assert.Equal("ChineseTraditional", Translation.GetLanguageCodeForBackEnd("中文 (繁體)"));
		// An unknown language falls back to English for the backend, and to en-US as the culture
		// below.
		Assert.Equal("English", Translation.GetLanguageCodeForBackEnd("Klingon"));
		// The culture for the help screen's dates, xx-XX as .NET names it.
		Assert.Equal("pl-PL", Translation.GetLanguageISOCultureCode("Polski"));
		Assert.Equal("en-US", Translation.GetLanguageISOCultureCode("Klingon"));
	}

	[Fact]
	public void OpenPackScreen_CloseButtonShownAfterTenSeconds()
	{
		GameObject screen = new GameObject("OpenPackScreen");
		GameObject close = new GameObject("CloseButton");
		close.transform.SetParent(screen.transform);
		close.AddComponent<Button>();
		screen.AddComponent<OpenPackController>();
		PlayerLoop.Step(0.1f);
		Assert.False(close.activeSelf);
		// 1 + 105 steps of 0.1 s make 10.6 s, past the ten seconds after which the close button
		// shows.
		for (int i = 0; i < 105; i++) {
			PlayerLoop.Step(0.1f);
		}
		Assert.True(close.activeSelf);
	}

	// A GameManager as the scene holds it, with the backend's data; disabled so that Start does not sign in and draw the menus.
	static GameManager NewGameManager(string gameDataJson)
	{
		GameManager gm = Ui("GameManager").AddComponent<GameManager>();
		gm.enabled = false;
		// The JSON fills only the fields it names; everything else keeps its default.
		gm.gameData = JsonUtility.FromJson<GameData>(gameDataJson);
		return gm;
	}

	// A UI object (Image and Text) in the scene, or under parent.
	static GameObject Ui(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) {
			// False keeps the local position, so the child is not moved to stay in place in world
			// space.
			go.transform.SetParent(parent.transform, false);
		}
		go.AddComponent<Image>();
		go.AddComponent<Text>();
		return go;
	}

	// A pack slot template outside the scene (as a prefab): a Text at each path and the PackImage every slot has.
	static GameObject SlotTemplate(params string[] paths)
	{
		GameObject template = PlayerLoop.CreatePrefab("PackSlotTemplate");
		// PackImage is added to every template. The walk reuses a part it already created, so a
		// shared parent such as Pack-Timer-Hour-Outter is made once with both letters under it.
		foreach (string path in paths.Append("PackImage")) {
			GameObject parent = template;
			foreach (string name in path.Split('/')) {
				Transform found = parent.transform.Find(name);
				parent = found != null ? found.gameObject : Ui(name, parent);
			}
		}
		// Seven empty sprites give the pack image a slot for each pack level it looks up.
		template.transform.Find("PackImage").gameObject.AddComponent<PackImageController>().packImages = new Sprite[7];
		return template;
	}

	// Stands for the backend host: records the game's form posts and answers each with a session id only.
	sealed class PostLog : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly List<Dictionary<string, string>> posts = new List<Dictionary<string, string>>();

		public PostLog()
		{
			// Binding port 0 lets the system pick a free port. The listener is then given that
			// port once the probe has released it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add(address + "/");
			listener.Start();
			// From here on, WWW requests to the backend's host name reach this listener. Dispose
			// removes the mapping.
			WWW.HostMap["api.matchday.example"] = address;
			// A background thread, so a listener still waiting does not hold the process open.
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			try {
				while (true) {
					// Blocks until a request arrives. Once the listener is closed it throws, and
					// the catch below ends the loop.
					HttpListenerContext context = listener.GetContext();
					string body = new StreamReader(context.Request.InputStream).ReadToEnd();
					lock (posts) {
						// Each urlencoded field is split at its '=' and both sides are decoded.
						// Each post becomes one dictionary, added under the lock that WaitFor also
						// takes.
						posts.Add(body.Split('&').Select(f => f.Split('=')).ToDictionary(f => WebUtility.UrlDecode(f[0]), f => WebUtility.UrlDecode(f[1])));
					}
					byte[] answer = System.Text.Encoding.UTF8.GetBytes("{\"SessionID\":\"test\"}");
					context.Response.OutputStream.Write(answer, 0, answer.Length);
					context.Response.Close();
				}
			} catch (Exception) {
				// The listener was closed.
			}
		}

		// The posts once count have come in, and any more that come in a moment after.
		public List<Dictionary<string, string>> WaitFor(int count)
		{
			// Polls for up to 500 × 10 ms, about 5 s, and returns early once enough posts have
			// come.
			for (int i = 0; i < 500 && posts.Count < count; i++) {
				Thread.Sleep(10);
			}
			// The extra 200 ms lets posts beyond the awaited count arrive too, so a test can see
			// that no more were sent.
			Thread.Sleep(200);
			lock (posts) {
				// A copy, so the list returned does not change as the serving thread adds posts.
				return new List<Dictionary<string, string>>(posts);
			}
		}

		public void Dispose()
		{
			WWW.HostMap.Remove("api.matchday.example");
			// Closing the listener makes the serving thread's wait throw, which ends it.
			listener.Close();
		}
	}
}
