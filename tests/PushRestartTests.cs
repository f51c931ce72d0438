using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UTNotifications;
using Xunit;

/// <summary>Push handling across GameManager.RestartApp, against the backend stand-in.</summary>
public class PushRestartTests : JobTestBase
{
	// Earlier tests' scenes were dropped without OnDestroy: their handlers go before this scene starts (a field
	// initialiser runs before the base constructors).
	readonly bool cleared = ClearHandlers();

	static bool ClearHandlers()
	{
		foreach (string handlers in new[] { "OnSendRegistrationId", "OnNotificationsReceived" })
		{
			typeof(Manager).GetField(handlers, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Manager.Instance, null);
		}
		return true;
	}

	[Fact]
	public void AfterRestart_AClanPushAddsItsMessageOnce()
	{
		Run(() => gm.RestartApp(), () => GameManager.instance != gm && GameManager.instance != null && GameManager.instance.gameData?.clubData != null);
		// The chat's join message template and the screens' scroller on the club screen, built by the new scene.
		GameObject content = Art(new GameObject("ClubsScreen"), "Club-InClubScreen/ScrollView/Viewport/Content/MessageJoin/Box").transform.Find("Club-InClubScreen/ScrollView/Viewport/Content").gameObject;
		Add<Animator>(content, "MessageJoin/Box");
		content.transform.Find("MessageJoin").gameObject.SetActive(false);
		ScreenController screens = Ui("ScreenScroller").AddComponent<ScreenController>();
		screens.enabled = false;
		screens.currentScreen = 1;
		// Batches within a second of the start are dropped.
		StepFor(1.2f);

		List<ClanMessages> messages = GameManager.instance.gameData.clanData.clanMessages;
		int before = messages.Count;
		ReceivedNotification push = new ReceivedNotification { userData = new Dictionary<string, string> {
			["notification_type"] = "1",
			["message_data"] = "{\"clanData\":{\"clanMessages\":[{\"clanMessageID\":90,\"type\":1,\"customerID\":9004,\"message\":\"Bayside City joined the club\"}]}}",
		} };
		Manager.Instance.RaiseNotificationsReceivedForTest(new[] { push });
		Assert.Equal(before + 1, messages.Count);
		Assert.Equal("Bayside City joined the club", content.transform.Find("Message90/Box").GetComponent<UnityEngine.UI.Text>().text);

		// On another screen a push counts on the club badge (its count on a child), hidden since the chat was read.
		GameObject badge = new GameObject("MsgNotificationImage");
		badge.transform.SetParent(Art(new GameObject("NavigationBarSlide"), "NavImageLayer/ClubImage").transform.Find("NavImageLayer/ClubImage"), false);
		UnityEngine.UI.Text count = new GameObject("Count").AddComponent<UnityEngine.UI.Text>();
		count.transform.SetParent(badge.transform, false);
		count.text = "0";
		badge.SetActive(false);
		screens.currentScreen = 0;
		StepFor(1.2f);
		push.userData["message_data"] = push.userData["message_data"].Replace("90", "91");
		Manager.Instance.RaiseNotificationsReceivedForTest(new[] { push });
		Assert.True(badge.activeSelf);
		Assert.Equal("1", count.text);
	}
}
