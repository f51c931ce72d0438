using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The help screen's support ticket through HelpController, against the backend stand-in, and the tips panel.</summary>
public class HelpAndTipsTests : JobTestBase
{
	[Fact]
	public void Help_TicketAndReplyPostedAndReadBack_TooShortMessagePostsNothing()
	{
		// The help screen's art, the tooltip template and the support badge of the club panel.
		const string ticket = "BottomPanel/SupportTicketScreen/SupportTicketPanel/", form = "BottomPanel/SupportFormScreen/SupportFormPanel/";
		GameObject screen = Art(Ui("HelpScreen"), "TopPanel/BackButton", "TopPanel/Title", "TopPanel/ConversationButton", "TopPanel/SendButton", "BottomPanel/AllScreens",
			"BottomPanel/Overlay", "BottomPanel/LoadingPanel", form + "MessageBox/Placeholder", form + "NameBox/Placeholder", ticket + "ConversationPanel/Conversation",
			ticket + "CustomerMessage/MessageBubble", ticket + "CustomerMessage/MessageInfo/Name", ticket + "CustomerMessage/MessageInfo/DateTime", ticket + "StaffMessage",
			ticket + "SupportTicketOverlay/InputField/Placeholder", ticket + "SupportTicketOverlay/SendButton", ticket + "SupportTicketOverlay/NewQuestion");
		screen.AddComponent<AjaxRequest>();
		HelpController help = screen.AddComponent<HelpController>();
		GameObject toolTips = Art(Ui("ToolTips"), "TextToolTip/TTPanel");
		// The tooltip object also needs a CanvasGroup, added at its path.
		Add<CanvasGroup>(toolTips, "TextToolTip");
		toolTips.AddComponent<ToolTipController>();
		Art(Ui("UserInfo"), "SupportNotificationImage");
		// Set inside the wait condition at the ticket post, so later checks reuse the same
		// transform.
		Transform conversation = null;

		// LoadHelp shows the form when the club has no ticket yet.
		Run(help.LoadHelp, () => GameObject.Find("SupportFormPanel") != null);
		InputField message = GameObject.Find("MessageBox").GetComponent<InputField>();
		Button send = Get<Button>(screen, "TopPanel/SendButton");
		message.text = "Players?";
		// PostsNothing compares the backend's action count before the click and half a second
		// after it.
		PostsNothing(send.onClick.Invoke);
		Assert.Equal(Translation.GetText("support-morewords"), Get<Text>(toolTips, "NewToolTip(Clone)/TTPanel").text);
		// Sent too short again while the tip shows: one tip stays.
		PostsNothing(send.onClick.Invoke);
		// Cast enumerates only the direct children of the tooltip root.
		Assert.Single(toolTips.transform.Cast<Transform>(), t => t.name == "NewToolTip(Clone)");

		message.text = "My new players do not show in the squad.";
		// One bubble in the conversation means the ticket was posted and drawn.
		Run(send.onClick.Invoke, () => (conversation = GameObject.Find("Conversation")?.transform) != null && conversation.childCount == 1);
		// The backend stores the club's name as the ticket's name.
		Assert.Equal(data.clubData.clubName, Backend(s => (string)s.State["supportTicket"]["name"]));
		GameObject.Find("SupportTicketOverlay").transform.Find("InputField").GetComponent<InputField>().text = "Any news?";
		// The send button shows once the reply is long enough.
		Assert.True(StepUntil(() => GameObject.Find("SupportTicketOverlay/SendButton") != null));
		Run(GameObject.Find("SupportTicketOverlay/SendButton").GetComponent<Button>().onClick.Invoke, () => conversation.childCount == 2);
		Assert.Equal(2, Backend(s => s.State["supportTicket"]["messages"].AsArray().Count));

		// An unread answer: reopening reads the ticket back and clears the count on both sides.
		data.numSupportMsgs = 1;
		Backend(s => s.State["gameData"]["numSupportMsgs"] = 1);
		Run(help.LoadHelp, () => data.numSupportMsgs == 0);
		// Reloading redraws the two messages without duplicating them.
		Assert.Equal(2, conversation.childCount);
		Assert.Equal("Any news?", conversation.GetChild(1).Find("MessageBubble").GetComponent<Text>().text);
		Assert.Equal(0, Backend(s => (int)s.State["gameData"]["numSupportMsgs"]));
	}

	[Fact]
	public void Tips_NeverTheSameTipTwiceRunning()
	{
		GameObject panel = Art(Ui("Tips"), "TipsText", "TipsTitle");
		panel.AddComponent<Animator>();
		panel.AddComponent<TipsController>();
		// Gives TipsController time to start and show its first tip.
		StepFor(0.1f);
		Text tip = Get<Text>(panel, "TipsText");
		// Each of the 100 clicks is compared only with the tip shown just before it.
		for (int i = 0; i < 100; i++) {
			string last = tip.text;
			panel.GetComponent<Button>().onClick.Invoke();
			Assert.NotEqual(last, tip.text);
		}
	}
}
