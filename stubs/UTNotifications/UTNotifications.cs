// Stand-in for the UTNotifications push notification service. It registers nothing with any push
// provider and delivers no notification on its own: only a test's own call to the ...ForTest
// methods raises the events.
using System.Collections.Generic;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public IDictionary<string, string> userData;
	}

	public class Manager
	{
		public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);
		public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);

		private static Manager instance;

		public static Manager Instance
		{
			get
			{
				if (instance == null) {
					instance = new Manager();
				}
				return instance;
			}
		}

		public event OnSendRegistrationIdHandler OnSendRegistrationId;
		public event OnNotificationsReceivedHandler OnNotificationsReceived;

		// Nothing to register with: initialisation always succeeds.
		public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
		{
			return true;
		}

		public bool NotificationsEnabled()
		{
			return true;
		}

		// No notification is ever shown here, so there is nothing to hide.
		public void HideNotification(int id)
		{
		}

		/// <summary>Test only: raises OnSendRegistrationId as the push provider would.</summary>
		public void RaiseSendRegistrationIdForTest(string providerName, string registrationId)
		{
			if (OnSendRegistrationId != null) {
				OnSendRegistrationId(providerName, registrationId);
			}
		}

		/// <summary>Test only: raises OnNotificationsReceived with the test's notifications.</summary>
		public void RaiseNotificationsReceivedForTest(IList<ReceivedNotification> receivedNotifications)
		{
			if (OnNotificationsReceived != null) {
				OnNotificationsReceived(receivedNotifications);
			}
		}
	}

	/// <summary>
	/// The library's JSON node, which the game's UTNotifications.JSON forwards to: it reads with the
	/// SimpleJSON stand-in and hands every lookup on to the node read.
	/// </summary>
	public class JSONNode : SimpleJSON.JSONNode
	{
		private readonly SimpleJSON.JSONNode node;

		private JSONNode(SimpleJSON.JSONNode node)
		{
			this.node = node;
		}

		public static JSONNode Parse(string aJSON)
		{
			return new JSONNode(SimpleJSON.JSON.Parse(aJSON));
		}

		public override SimpleJSON.JSONNode this[string aKey] { get { return node[aKey]; } }

		public override SimpleJSON.JSONNode this[int aIndex] { get { return node[aIndex]; } }

		public override string Value { get { return node.Value; } }

		public override int Count { get { return node.Count; } }

		public override SimpleJSON.JSONClass AsObject { get { return node.AsObject; } }

		protected override bool IsNull { get { return node == null; } }

		public override string ToString()
		{
			return node.ToString();
		}
	}
}
