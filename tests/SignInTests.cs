using Backend;
using UnityEngine;
using Xunit;

/// <summary>The sign-in job through GameManager and AjaxRequest, against the backend stand-in,
/// with the scene's roots as the start program builds them.</summary>
public class SignInTests : UnityTestBase
{
	const string SessionKey = "ASDFLKJASFD2321-O1000zk";
	readonly BackendServer server = BackendServer.Start(0);

	public SignInTests()
	{
		Host.MapHosts(server);
		Host.LoadMenuScene();
	}

	public override void Dispose()
	{
		server.Stop();
		base.Dispose();
	}

	static bool ClubLoaded()
	{
		return GameManager.instance != null && GameManager.instance.gameData != null && GameManager.instance.gameData.clubData != null;
	}

	int Count(string section)
	{
		lock (server.SyncRoot)
		{
			return section == "customers" ? server.State["customers"].AsArray().Count : server.State["sessions"].AsObject().Count;
		}
	}

	[Fact]
	public void NewDeviceSignsInAsGuest_NextStartAuthenticatesWithStoredSession()
	{
		Assert.True(StepUntil(ClubLoaded));
		string clubName;
		lock (server.SyncRoot)
		{
			clubName = (string)server.Club["clubName"];
		}
		Assert.Equal(clubName, GameManager.instance.gameData.clubData.clubName);
		// getguest made one customer under the device's stored guest code and opened one session.
		Assert.Equal(PlayerPrefs.GetString("ASDFLKJASFD2321-O2000zk"), (string)server.State["customers"][0]["PlatformUserID"]);
		string session = PlayerPrefs.GetString(SessionKey);
		Assert.Equal((int)server.State["customers"][0]["CustomerID"], (int)server.State["sessions"][session]);

		// A new launch on the same device: the stored session is posted with authenticate, which
		// opens no session and makes no customer (getguest would open a new session).
		PlayerLoop.Reset();
		Host.LoadMenuScene();
		Assert.True(StepUntil(ClubLoaded));
		Assert.Equal(session, PlayerPrefs.GetString(SessionKey));
		Assert.Equal(1, Count("sessions"));
		Assert.Equal(1, Count("customers"));
	}

	[Fact]
	public void AnswerWithoutSessionId_DropsTheSessionAndSignsInAgain()
	{
		Assert.True(StepUntil(ClubLoaded));
		string old = PlayerPrefs.GetString(SessionKey);
		lock (server.SyncRoot)
		{
			server.State["sessions"].AsObject().Remove(old);
		}
		// Pausing posts "active" with the dropped session; the answer lacks SessionID, so the
		// client deletes its session and AuthenticateUser signs the same guest in again.
		PlayerLoop.ApplicationPause(true);
		Assert.True(StepUntil(() => PlayerPrefs.HasKey(SessionKey) && PlayerPrefs.GetString(SessionKey) != old));
		string renewed = PlayerPrefs.GetString(SessionKey);
		Assert.Equal((int)server.State["customers"][0]["CustomerID"], (int)server.State["sessions"][renewed]);
		Assert.Equal(1, Count("customers"));
	}
}
