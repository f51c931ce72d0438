/*
 * Checks when a push registration id reaches the local backend: raising the notification manager's
 * send event posts it only once a session is stored, and it then lands in PlayerPrefs and in the
 * server's registrations under the device id, while the same id raised again is not posted.
 */
using Backend;
using UnityEngine;
using Xunit;

/// <summary>Push registration through PushNotifications, against the backend stand-in.</summary>
public class PushNotificationsTests : UnityTestBase
{
	const string StoredId = "ASDFLKJASFPDPD2321-psh3";

	[Fact]
	public void RegistrationId_SentOnlyWithSession_StoredAndNotSentAgainUnchanged()
	{
		BackendServer server = BackendServer.Start(0);
		try {
			// Requests for game.example go to the local server's port.
			WWW.HostMap["game.example"] = "http://127.0.0.1:" + server.Port;
			PushNotifications push = new GameObject("NotificationManager").AddComponent<PushNotifications>();
			push.Startup();
			string device = SystemInfo.deviceUniqueIdentifier;

			// No stored session: no request, nothing stored.
			UTNotifications.Manager.Instance.RaiseSendRegistrationIdForTest("FCM", "reg-1");
			// Half a second of frames with the key still absent shows that nothing was stored.
			Assert.False(StepUntil(() => PlayerPrefs.HasKey(StoredId), 0.5f));

			PlayerPrefs.SetString("ASDFLKJASFD2321-O1000zk", "session-1");
			UTNotifications.Manager.Instance.RaiseSendRegistrationIdForTest("FCM", "reg-1");
			Assert.True(StepUntil(() => PlayerPrefs.HasKey(StoredId)));
			Assert.Equal("reg-1", PlayerPrefs.GetString(StoredId));
			Assert.Equal(device, PlayerPrefs.GetString("ASDFLKJASFPDPD2321-psh1"));
			lock (server.SyncRoot) {
				Assert.Equal("reg-1", (string)server.State["pushRegistrations"][device]["registrationId"]);
				// Dropping the device's entry lets the later check tell a resend apart from this
				// first post.
				server.State["pushRegistrations"].AsObject().Remove(device);
			}

			// The same id again is not sent.
			UTNotifications.Manager.Instance.RaiseSendRegistrationIdForTest("FCM", "reg-1");
			// Half a second of frames gives a resend time to reach the server before the entry is
			// checked.
			StepUntil(() => false, 0.5f);
			lock (server.SyncRoot) {
				Assert.Null(server.State["pushRegistrations"][device]);
			}
		}
		finally {
			// The finally block stops the server even when an assertion fails.
			server.Stop();
		}
	}
}
