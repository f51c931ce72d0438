/*
 * Connects a push notification manager to the clan screen and to the game server. Startup
 * subscribes to the manager's registration and received events and then initialises the manager,
 * and OnDestroy removes both handlers. A received batch is processed only if more than one second
 * has passed since the last processed batch or since initialisation. In each processed batch,
 * every notification's notification_type selects a Clan handler when a Clan object exists. A
 * registration ID is posted only when it differs from the ID saved after the last successful post,
 * and only while a session value is stored.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Script being used in sma_-_static_data scene and sever address used is external.
/// </summary>
public class PushNotifications : MonoBehaviour {

	private List<UTNotifications.ReceivedNotification> m_receivedNotifications = new List<UTNotifications.ReceivedNotification>();
	/// <summary>
	/// UTC time of the last processed batch. It is set on initialisation, so a batch that arrives
	/// within the first second is also dropped.
	/// </summary>
	private DateTime lastReceived;

	protected void Initialize()
	{
		Util.DebugLog ("~~~~~~~PushNotifications.Initialize()~~~~~~~~~~");

		bool resOK = UTNotifications.Manager.Instance.Initialize(true, 0, false);

		Util.DebugLog ("~~~~~~~PushNotifications.Initialize() - notificationsManager.Initialize result: " + resOK);

		lastReceived = DateTime.UtcNow;
	}

	// Use this for initialization
	public void Startup () {

		Util.DebugLog ("~~~~~~~PushNotifications.Startup()~~~~~~~~~~");

		// Nothing here runs until Startup is called. Handlers are subscribed first, and then
		// Initialize sets lastReceived.
		UTNotifications.Manager.Instance.OnSendRegistrationId += SendRegistrationId;
		UTNotifications.Manager.Instance.OnNotificationsReceived += OnNotificationsReceived;

		Initialize();
	}

	// The manager outlives this object (GameManager.RestartApp destroys it), so its handlers go with it.
	void OnDestroy()
	{
		UTNotifications.Manager.Instance.OnSendRegistrationId -= SendRegistrationId;
		UTNotifications.Manager.Instance.OnNotificationsReceived -= OnNotificationsReceived;
	}
	
	protected void HideNotification(int id)
	{
		UTNotifications.Manager.Instance.HideNotification(id);
	}

	protected void OnNotificationsReceived(IList<UTNotifications.ReceivedNotification> receivedNotifications)
	{
		Util.DebugLog ("~~~~~~~OnNotificationsReceived.DateTime.UtcNow: " +  String.Format ("" + DateTime.UtcNow.ToLongTimeString ()) + "~~~~~~~~~~");
		Util.DebugLog ("~~~~~~~OnNotificationsReceived.lastReceived: " + String.Format ("" + lastReceived.ToLongTimeString ()) + "~~~~~~~~~~");
		Util.DebugLog ("~~~~~~~OnNotificationsReceived.seconds between: " +  String.Format ("" + (DateTime.UtcNow - lastReceived).TotalSeconds) + "~~~~~~~~~~");

		// Example: a batch 0.4 s after the last processed one is logged and dropped whole, while
		// one at 1.2 s is processed and resets the timer.
		if ((DateTime.UtcNow - lastReceived).TotalSeconds > 1) {
			Util.DebugLog ("~~~~~~~PushNotifications.OnNotificationsReceived()~~~~~~~~~~");
			lastReceived = DateTime.UtcNow;
			
			foreach (UTNotifications.ReceivedNotification receivedNotification in receivedNotifications) {

				//test received notification
				HandleReceivedNotification(receivedNotification);
			}
			
		} else {
			Util.DebugLog ("~~~~~~~PushNotifications.OnNotificationsReceived() NOT PROCESSING AS WITHIN 1 SECOND~~~~~~~~~~");
		}


	}
	

	private void HandleReceivedNotification(UTNotifications.ReceivedNotification notification) {
		
		foreach (KeyValuePair<string, string> kvp in notification.userData) {
			Util.DebugLog ("~~~~~~~PushNotifications.HandleReceivedNotification.userData key:" + kvp.Key + ", value: " + kvp.Value + "~~~~~~~~~~");
		}
		
		//this won't match when user has clicked notification because app goes into foreground and restarts
		//just using the notification as a signal to tell us to pull new messages
		//need to check if instantiated object exists, i.e. they're already in the clan screen
		if (notification.userData != null && notification.userData.ContainsKey("notification_type")) {
			
			GameObject clanScreen = GameObject.Find ("Clan");
			int messageType = Int32.Parse(notification.userData["notification_type"]);
			
			// Types 1 and 3 go to the clan message handler, 2 to donations, 4 to deleted messages,
			// and 5 and 6 to updated messages; other values are ignored. Nothing happens when no
			// object named Clan exists.
			switch (messageType) {
			case 1:
			case 3:
				Util.DebugLog ("~~~~~~~PushNotifications.HandleReceivedNotification() in clan message case. ~~~~~~~~~~");
				if(clanScreen != null){
					//use ref member variable
					clanScreen.GetComponent<Clan>().PushedClanMessageHandler(notification.userData);
				}
				break;
			case 2:
				Util.DebugLog ("~~~~~~~PushNotifications.HandleReceivedNotification() in donation received case. ~~~~~~~~~~");
				
				if(clanScreen != null){
					
					//use ref member variable
					clanScreen.GetComponent<Clan>().PushedReceivedDonationHandler(notification.userData);
				}
				break;
			case 4:
				//message deleted
				if(clanScreen != null){
					clanScreen.GetComponent<Clan>().PushedClanFriendlyMessageDeletedHandler(notification.userData);
				}
				break;
			case 5:
			case 6:
				if(clanScreen != null){
					clanScreen.GetComponent<Clan>().PushedClanFriendlyMessageUpdatedHandler(notification.userData);
				}
				break;
			default:
				break;
			}
			
		}
		
	}

	protected void SendRegistrationId(string providerName, string registrationId)
	{
		Util.DebugLog ("~~~~~~~PushNotifications.SendRegistrationId(), registrationId: " + registrationId + "~~~~~~~~~~");

		// Only an ID that differs from the one saved after the last successful post starts a
		// request.
		if (!PlayerPrefs.GetString ("ASDFLKJASFPDPD2321-psh3", string.Empty).Equals (registrationId)) {
			StartCoroutine(SendRegistrationIdToServer (providerName, registrationId));
		}

	}

	protected IEnumerator SendRegistrationIdToServer (string providerName, string registrationId) {

		Util.DebugLog ("~~~~~~~PushNotifications.SendRegistrationIdToServer() 1");
		// Yields once before the request is built.
		yield return new WaitForSeconds(0);


		// Without the stored session value, no request is made and nothing is saved, so a later
		// registration event with the same ID will try again.
		if(PlayerPrefs.HasKey("ASDFLKJASFD2321-O1000zk")) {

			Util.DebugLog ("~~~~~~~PushNotifications.SendRegistrationIdToServer() 2");

			WWWForm form = new WWWForm();

			form.AddField("postaction", "pushdata");

			form.AddField("pushdeviceid", SystemInfo.deviceUniqueIdentifier);
			// Platform is sent as 1 on Android and as 2 on every other platform.
			form.AddField("platform", (Application.platform == RuntimePlatform.Android) ? 1 : 2);
			
			form.AddField("pushprovidername", providerName);
			form.AddField("pushregistrationid", registrationId);
			form.AddField("sessionid", PlayerPrefs.GetString("ASDFLKJASFD2321-O1000zk"));
			
			WWW www = new WWW("https://game.example/game-ajax.php", form);
			yield return www;
			
			// On error nothing is stored, so the check in SendRegistrationId lets the same ID be
			// sent again later.
			if (www.error != null) {
				Util.DebugLog ("~~~~~~~PushNotifications.SendRegistrationIdToServer() , webresponse error = " + www.error + " " + www.text + "~~~~~~~~~~");	
			} else {
				
				//just store in player prefs
				PlayerPrefs.SetInt("ASDFLKJASFPDPD2321-psh4", 1);
				// Saving the registration ID here is what stops later sends of the same ID.
				PlayerPrefs.SetString("ASDFLKJASFPDPD2321-psh1", SystemInfo.deviceUniqueIdentifier);
				PlayerPrefs.SetString("ASDFLKJASFPDPD2321-psh2", providerName);
				PlayerPrefs.SetString("ASDFLKJASFPDPD2321-psh3", registrationId);
				
				Util.DebugLog ("~~~~~~~PushNotifications.SendRegistrationIdToServer() , webresponse text = " + www.text + "~~~~~~~~~~");
				
			}
		} else {
			Util.DebugLog ("~~~~~~~PushNotifications.SendRegistrationIdToServer(), not doing web request because we've not session stored.");
		}

	}

}
