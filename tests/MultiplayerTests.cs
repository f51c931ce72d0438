using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The match jobs through PlayerIOMultiplayer as the start program builds it, against the
/// stand-in match server (a bot that never acts) and the backend stand-in.</summary>
public class MultiplayerTests : JobTestBase
{
	readonly Multiplayer matchServer = new Client().Multiplayer;

	// The persistent canvas and the splash screens are art: plain objects with the names the code finds.
	PlayerIOMultiplayer Multiplayer()
	{
		GameObject canvas = Ui("PersistantCanvas");
		Object.DontDestroyOnLoad(canvas);
		Ui("BadConnectionImage", canvas);
		GameObject splash = PlayerLoop.CreatePrefab("SplashScreen");
		Ui("MPStatus", splash);
		Ui("Players", splash);
		Ui("Text", Ui("Quit", splash));
		GameObject arena = Ui("ArenaImageTemplate", splash);
		Ui("ArenaName", arena);
		Ui("ArenaLevel", arena);
		arena.AddComponent<ArenaImageController>().arenaImages = new Sprite[9];
		PlayerIOMultiplayer mp = GameObject.Find("Multiplayer").GetComponent<PlayerIOMultiplayer>();
		mp.splashScreen = mp.splashScreenLite = splash;
		return mp;
	}

	RoomInfo[] LadderRooms()
	{
		RoomInfo[] found = null;
		matchServer.ListRooms("ArenaMatch", new Dictionary<string, string> { { "gameType", "1" } }, 5, 0, rooms => found = rooms, null);
		return found;
	}

	[Fact]
	public void LadderSearch_HostsWhenNoneListed_FixtureDataThenGoallessDraw()
	{
		PlayerIOMultiplayer mp = Multiplayer();
		mp.FindLadderGame();
		// 450 points: band 2, searched at 2, 3 and 1, then hosted at 2.
		Assert.Equal("2", Assert.Single(LadderRooms()).RoomData["searchValue"]);
		Assert.True(StepUntil(() => SceneManager.GetActiveScene().name == "Match"));
		Assert.True(StepUntil(() => data.mpData.initialDataReceived));
		Assert.Equal(1, Posts("getFixtureData"));
		Assert.Equal(new[] { 1, 2 }, data.mpData.clubData.Select(c => c.clubID).OrderBy(id => id));
		Assert.Equal("Riverside United", data.mpData.GetUserClubData().clubName);

		Run(mp.SendSetupCompleteMessage, () => data.mpData.matchEnd);
		Assert.Equal(MatchResult.Draw, data.mpData.result);
		Assert.Equal(0, data.mpData.gamePointsWon + data.mpData.cashWon + data.mpData.packSlot + data.mpData.finalHomeScore + data.mpData.finalAwayScore);
		Assert.Empty(LadderRooms());
	}

	[Fact]
	public void LadderSearch_JoinsAListedRoom()
	{
		PlayerIOMultiplayer mp = Multiplayer();
		string listed = null;
		matchServer.CreateRoom(null, "ArenaMatch", true, new Dictionary<string, string> { { "clubId", "2" }, { "gameType", "1" }, { "searchValue", "2" } }, id => listed = id, null);
		Run(() => mp.FindLadderGame(), () => data.mpData.initialDataReceived);
		// Joined, not hosted: the listed room is still the only one.
		Assert.Equal(listed, Assert.Single(LadderRooms()).Id);
		Run(mp.SendSetupCompleteMessage, () => data.mpData.matchEnd);
	}

	[Fact]
	public void Friendly_HostPostsRoomToClan_JoinByIdAnswered_UnknownIdDropsTheInvite()
	{
		PlayerIOMultiplayer mp = Multiplayer();
		Run(mp.HostFriendlyGame, () => data.mpData.initialDataReceived && Posts("createFriendlyMessage") == 1);
		JsonArray messages = Backend(s => s.State["clans"][0]["clanMessages"].AsArray());
		string roomId = Backend(s => (string)messages.Last()["roomID"]);

		// Back in the menu, a join to an unknown id deletes club 1's invite as stale; the room id
		// still answers a join (as a spectator).
		Run(() => SceneManager.LoadScene("GeneratedMenu"), () => SceneManager.GetActiveScene().name == "GeneratedMenu");
		Run(() => mp.JoinFriendlyGame(1, "gone"), () => Posts("deleteFriendlyMessages") == 1);
		Assert.True(Backend(s => messages.All(m => (string)m["roomID"] != roomId)));

		Run(() => mp.SpectateFriendly(1, roomId), () => data.mpData.initialDataReceived);
		Assert.True(data.mpData.isSpectating && data.mpData.isFriendly);
	}

	[Fact]
	public void Rejoin_AfterARestart_KeepsItsConnection()
	{
		// The match that the earlier run was playing; its connection went with it.
		string roomId = null;
		matchServer.CreateRoom(null, "ArenaMatch", false, new Dictionary<string, string> { { "gameType", "1" } }, id => roomId = id, null);
		matchServer.JoinRoom(roomId, new Dictionary<string, string> { { "clubId", "1" }, { "IsSpectator", "0" } }, c => c.Disconnect(), null);
		Backend(s => s.Club["roomID"] = roomId);

		PlayerLoop.Reset();
		Host.LoadMenuScene();
		Assert.True(StepUntil(() => GameManager.instance != null && GameManager.instance.gameData != null && GameManager.instance.gameData.clubData != null));
		Run(() => Multiplayer().AttemptReJoinGame(), () => GameManager.instance.gameData.mpData.initialDataReceived);
		Assert.True(GameManager.instance.gameData.mpData.isRejoining);
		Assert.Equal("Match", SceneManager.GetActiveScene().name);
	}
}
