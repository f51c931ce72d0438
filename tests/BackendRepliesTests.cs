using System.Text.Json.Nodes;
using Backend;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>AjaxRequest's handling of the backend's MaintenanceMode and RequiredVersion answers and
/// of a failed request, on the sign-in that GameManager starts.</summary>
public class BackendRepliesTests : UnityTestBase
{
	const string SessionKey = "ASDFLKJASFD2321-O1000zk";
	const string CustomerKey = "ASDFLKJASFD2321-S01zk";
	readonly BackendServer server = BackendServer.Start(0);

	public BackendRepliesTests()
	{
		Host.MapHosts(server);
		StartMenuScene();
	}

	public override void Dispose()
	{
		server.Stop();
		base.Dispose();
	}

	// The start program's scene, plus the general canvas's dialog with the parts InfoBox fills in
	// (art that the scene holds).
	static void StartMenuScene()
	{
		Host.LoadMenuScene();
		System.Action<string> build = PlayerLoop.SceneBuilder;
		PlayerLoop.SceneBuilder = scene => {
			build(scene);
			GameObject box = Part("InfoBox", new GameObject("GeneralCanvas"));
			box.SetActive(false);
			box.AddComponent<InfoBox>();
			Part("Image", box);
			GameObject container = Part("Container", box);
			Part("Title", container).AddComponent<Text>();
			Part("Info", container).AddComponent<Text>();
			foreach (string side in new[] { "Left", "Right" })
			{
				Part("Button" + side + "Text", Part("Button" + side, container)).AddComponent<Text>();
				container.transform.Find("Button" + side).gameObject.AddComponent<Button>();
			}
			Part("ButtonCloseX", container).AddComponent<Button>();
		};
	}

	static GameObject Part(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	static Transform Box()
	{
		GameObject canvas = GameObject.Find("GeneralCanvas");
		return canvas == null ? null : canvas.transform.Find("InfoBox");
	}

	static bool BoxShown()
	{
		return Box() != null && Box().gameObject.activeSelf;
	}

	static string BoxText(string path)
	{
		return Box().Find("Container/" + path).GetComponent<Text>().text;
	}

	void SetState(string field, JsonNode value)
	{
		lock (server.SyncRoot)
		{
			server.State[field] = value;
		}
	}

	[Fact]
	public void Maintenance_ShowsTryAgainBox_WhoseButtonReloadsTheSceneAndSignsIn()
	{
		SetState("MaintenanceMode", 1);
		Assert.True(StepUntil(BoxShown));
		Assert.Equal("Maintenance", BoxText("Title"));
		Assert.Equal("Try again", BoxText("ButtonLeft/ButtonLeftText"));
		Assert.False(Box().Find("Container/ButtonRight").gameObject.activeSelf);
		Assert.Null(Box().Find("Image").GetComponent<EventTrigger>()); // not closed by a touch outside
		Assert.False(PlayerPrefs.HasKey(CustomerKey)); // the sign-in callback was not called
		Assert.False(PlayerPrefs.HasKey(SessionKey));

		// Once maintenance is over, the button (action 1) destroys the GameManager and reloads
		// the scene, whose new GameManager signs in.
		SetState("MaintenanceMode", null);
		GameManager first = GameManager.instance;
		Box().Find("Container/ButtonLeft").GetComponent<Button>().onClick.Invoke();
		Assert.True(StepUntil(() => !ReferenceEquals(GameManager.instance, first) && GameManager.instance.gameData != null));
		Assert.True(first == null);
		Assert.True(PlayerPrefs.HasKey(SessionKey));
	}

	[Fact]
	public void RequiredVersion_StopsTheSignIn_WithNoBoxOnThisPlatform()
	{
		// The desktop client posts no version, so the backend asks for the required one. Only
		// Android and iOS show a box; here the answer just ends the request: the stored session
		// is kept (an answer read as a lost session would delete it) and nothing is loaded.
		SetState("RequiredVersion", "1.0.70");
		PlayerPrefs.SetString(SessionKey, "stored");
		StepUntil(() => Time.time > 0.1f); // the scene loaded and GameManager.Start posted
		StepUntil(() => false, 1f); // time for the answer
		Assert.False(BoxShown());
		Assert.Equal("stored", PlayerPrefs.GetString(SessionKey));
		Assert.False(PlayerPrefs.HasKey(CustomerKey));
		Assert.Null(GameManager.instance.gameData);
	}

	[Fact]
	public void FailedRequest_ShowsConnectionBox_RetryForGuest_TryAgainForAuthenticate()
	{
		// getguest to an unmapped host: the default case.
		WWW.HostMap.Remove("api.matchday.example");
		Assert.True(StepUntil(BoxShown));
		Assert.Equal("Connection problem", BoxText("Title"));
		Assert.Equal("We could not reach the server. Please check your connection.", BoxText("Info"));
		Assert.Equal("Retry", BoxText("ButtonLeft/ButtonLeftText"));

		// authenticate (a stored session) to a stopped server: its own case.
		Host.MapHosts(server);
		server.Stop();
		PlayerPrefs.SetString(SessionKey, "stored");
		PlayerLoop.Reset();
		StartMenuScene();
		Assert.True(StepUntil(BoxShown));
		Assert.Equal("Connection problem", BoxText("Title"));
		Assert.Equal("Try again", BoxText("ButtonLeft/ButtonLeftText"));
	}
}
