/*
 * Opens the change name and settings modals on plain objects and presses their buttons to check
 * the settings jobs. It checks that the name check blocks a short name, that the music and sound
 * toggles change PlayerPrefs and the menu music without a post, and that picking a language posts
 * it, stores it and reloads the game into a new GameManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The settings jobs through the settings and change name modals, against the backend stand-in.</summary>
public class SettingsTests : JobTestBase
{
	/// <summary>
	/// PlayerPrefs key that holds the chosen language's name, read back as "English" after the
	/// reload.
	/// </summary>
	const string LanguageKey = "ASDFLKJASFD2321-O3000zk";

	[Fact]
	public void ClubNameChange_ShortNamePostsNothing_NewNameSavedBothSides()
	{
		ModalController modals = Modals();
		modals.changeNameModal = Modal();
		modals.changeNameModal.AddComponent<Settings>();
		modals.changeNameModal.AddComponent<AjaxRequest>();
		Add<InputField>(modals.changeNameModal, "NameInput");
		Add<Button>(modals.changeNameModal, "OkButton");
		Toasts();
		Text shownName = Ui("Name").GetComponent<Text>();

		modals.ShowChangeNameModal(null);
		GameObject modal = Top(modals);
		InputField input = modal.transform.Find("NameInput").GetComponent<InputField>();
		// The modal opens holding the current club name.
		Assert.Equal(data.clubData.clubName, input.text);
		// A two-letter name is refused before any post.
		input.text = "AB";
		PostsNothing(() => Click(modal, "OkButton"));
		input.text = "Hilltop Athletic";
		// Run waits until the answer sets the new club name in the client data.
		Run(() => Click(modal, "OkButton"), () => data.clubData.clubName == "Hilltop Athletic");
		Assert.Equal("Hilltop Athletic", Backend(s => (string)s.Club["clubName"]));
		Assert.Equal(1, data.clubData.changeNameCounter);
		Assert.Equal("Hilltop Athletic", shownName.text);
		// The modal object counts as false once destroyed, so a saved name closes the modal.
		Assert.False(modal);
	}

	[Fact]
	public void MusicAndSoundToggles_SwitchTheStoredSettingAndTheMenuMusic()
	{
		AudioSource music = Add<AudioSource>(new GameObject("MainScreen"), "Audio Source");
		// GameManager starts both on (JobTestBase turned the sound off).
		PlayerPrefs.SetInt("Sfx", 1);
		GameObject modal = OpenSettings();
		Assert.Equal(1, PlayerPrefs.GetInt("Music"));
		// The music toggle only changes the stored setting and the menu music, and posts nothing.
		PostsNothing(() => Click(modal, "MusicButton"));
		Assert.Equal(0, PlayerPrefs.GetInt("Music"));
		Assert.Equal(0f, music.volume);
		// A second press switches the music back on at full volume.
		Click(modal, "MusicButton");
		Assert.Equal(1f, music.volume);
		Click(modal, "SfxButton");
		Assert.Equal(0, PlayerPrefs.GetInt("Sfx"));
		// The sound button's label shows the translated off text.
		Assert.Equal(Translation.GetText("settings-off"), modal.transform.Find("SfxButton/SfxEnabledText").GetComponent<Text>().text);
	}

	[Fact]
	public void LanguageChosenInSettings_PostedAndStored_GameReloaded()
	{
		// Stored as Español locally and as Spanish on the backend, so choosing English changes
		// both.
		PlayerPrefs.SetString(LanguageKey, "Español");
		Backend(s => s.State["customers"][0]["Language"] = "Spanish");
		// The NameText assert below confirms that the row at index 1 is the English row.
		Transform row = OpenSettings().transform.Find("LanguagesPanel").GetChild(1);
		Assert.Equal("English", row.Find("NameText").GetComponent<Text>().text);

		// A new GameManager instance with club data means the game reloaded.
		Run(() => row.GetComponent<Button>().onClick.Invoke(), () => GameManager.instance != gm && GameManager.instance != null && GameManager.instance.gameData?.clubData != null);
		Assert.Equal(1, Posts("updatelang"));
		Assert.Equal("English", Backend(s => (string)s.State["customers"][0]["Language"]));
		Assert.Equal("English", PlayerPrefs.GetString(LanguageKey));
	}

	/// <summary>
	/// Builds the settings modal's buttons and language row, shows the modal and returns the shown
	/// copy.
	/// </summary>
	GameObject OpenSettings()
	{
		ModalController modals = Modals();
		modals.settingsModal = Modal("MusicButton/MusicEnabledText", "SfxButton/SfxEnabledText", "PlayServicesButton/PlayServicesConnectedText", "LanguagesPanel/LanguageRow/NameText");
		modals.settingsModal.AddComponent<Settings>();
		foreach (string button in new[] { "MusicButton", "SfxButton", "PlayServicesButton", "HelpButton", "LanguagesPanel/LanguageRow" })
		{
			Add<Button>(modals.settingsModal, button);
		}
		modals.ShowSettingsModal();
		return Top(modals);
	}
}
