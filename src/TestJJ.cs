/*
 * Sets up UTNotifications at start, and when the manager reports a push registration ID, posts it
 * with the device identifier and provider name to a web server. The outcome is kept in a status
 * string that is then logged.
 */
using UnityEngine;
using System.Collections;

public class TestJJ : MonoBehaviour
{
	private const string m_initializeTextOriginal = "Initialize";
	private bool m_notificationsEnabled;
	protected string m_webServerAddress = "https://203.0.113.10:8080";
	private string m_initializeText = m_initializeTextOriginal;

	protected void Initialize()
	{
		UTNotifications.Manager notificationsManager = UTNotifications.Manager.Instance;
		bool result = notificationsManager.Initialize(true, 0, false);
		Debug.Log("UTNotifications Initialize: " + result);
		m_notificationsEnabled = notificationsManager.NotificationsEnabled();
	}

	public void Start()
	{
		UTNotifications.Manager notificationsManager = UTNotifications.Manager.Instance;
		// The handler is attached before Initialize runs, so an ID reported during initialization
		// is not missed.
		notificationsManager.OnSendRegistrationId += SendRegistrationId;

		if (!string.IsNullOrEmpty(m_webServerAddress))
		{
			Initialize();
		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	protected void SendRegistrationId(string providerName, string registrationId)
	{
		string userId = SystemInfo.deviceUniqueIdentifier;
		// Event handlers cannot yield, so this two-argument handler starts the three-argument
		// coroutine overload.
		StartCoroutine(SendRegistrationId(userId, providerName, registrationId));
	}

	protected IEnumerator SendRegistrationId(string userId, string providerName, string registrationId)
	{
		// An empty address stops before any request is built.
		if (string.IsNullOrEmpty(m_webServerAddress))
		{
			m_initializeText = m_initializeTextOriginal + "\nUnable to send the registrationId: please fill the running demo server address";
			yield break;
		}

		m_initializeText = m_initializeTextOriginal + "\nSending registrationId...\nPlease make sure the example server is running as " + m_webServerAddress;

		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField("uid", userId);
		wwwForm.AddField("provider", providerName);
		wwwForm.AddField("id", registrationId);

		WWW www = new WWW(m_webServerAddress + "/sma-push-register", wwwForm);
		// The coroutine pauses here until the POST finishes.
		yield return www;

		// On failure both the error and any response body are kept.
		if (www.error != null)
		{
			m_initializeText = m_initializeTextOriginal + "\n" + www.error + " " + www.text;
		}
		else
		{
			m_initializeText = m_initializeTextOriginal + "\n" + www.text;
		}

		Debug.Log(m_initializeText);
	}
}
