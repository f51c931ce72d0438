/*
 * Handles the settings screen's actions. A club rename is checked for length and posted through
 * the AjaxRequest on this object; ChangeNameCallBack then copies the server's returned name and
 * counter into GameManager's club data, refreshes the "Name" label and closes the modal. The music
 * and sound toggles flip a 0/1 PlayerPrefs flag and show translated on/off text. Music also sets
 * the main screen's audio volume. The play services toggle relabels its button after Social
 * authentication.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

public class Settings : MonoBehaviour {

    private GameManager gm;

    void Awake () {
        // This setting applies to the whole app, not only to this object.
        Application.targetFrameRate = 60;
    }
    
    public void ChangeNameRequest(string text) {

        // Names under three characters never reach the server: "AB" (length 2) only shows a toast,
        // while "ABC" is posted.
        if (text.Length < 3) {

            GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
            gm.ShowToast(Translation.GetText("settings-minimum-letters"));

        } else {

            // The AjaxRequest must sit on this same GameObject, and the reply arrives later
            // through ChangeNameCallBack.
            AjaxRequest ajax = this.gameObject.GetComponent<AjaxRequest>();
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("postaction", "changeClubName");
            data.Add("clubName", text);
            ajax.Post(data, new AjaxRequestWWWCallback(ChangeNameCallBack));
        }
    }
    
    public void ChangeNameCallBack(WWW response) {

        JSONNode responseJson = JSON.Parse (response.text);
        GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        // The stored and shown name is the one the server returns in "ClubName", not the typed
        // text.
        gm.gameData.clubData.clubName = responseJson["ClubName"];
        gm.gameData.clubData.changeNameCounter = responseJson["ChangeNameCounter"].AsInt;
        GameObject.Find("Name").GetComponent<Text>().text = gm.gameData.clubData.clubName;
        // The modal closes only after the club data and the label are updated.
        ModalController.Instance().closeModal();
    }
    

    public void MusicEnabled(Button musicBtn) {

        string enabledText = string.Empty;
        
        // Any stored value other than 1, including the unset default of 0, counts as off, so the
        // first press turns music on.
        if (PlayerPrefs.GetInt("Music") == 1) {
            PlayerPrefs.SetInt("Music", 0);
            enabledText = Translation.GetText("settings-off");
        }
        else {
            PlayerPrefs.SetInt("Music", 1);
            enabledText = Translation.GetText("settings-on");
        }
        
        // The 0/1 flag is used directly as the volume, so music is either silent or at full
        // volume.
        GameObject.Find("MainScreen").transform.Find("Audio Source").GetComponent<AudioSource>().volume = PlayerPrefs.GetInt("Music");
        musicBtn.transform.Find("MusicEnabledText").GetComponentInChildren<Text>().text = enabledText;
    }
    
    
    public void SfxEnabled(Button sfxBtn) {

        string enabledText = string.Empty;
        
        if (PlayerPrefs.GetInt("Sfx") == 1) {
            PlayerPrefs.SetInt("Sfx", 0);
            enabledText = Translation.GetText("settings-off");
        }
        else {
            PlayerPrefs.SetInt("Sfx", 1);
            enabledText = Translation.GetText("settings-on");
        }

        sfxBtn.transform.Find("SfxEnabledText").GetComponentInChildren<Text>().text = enabledText;
    }
    
    
    public void SocialUserConnectToggle(Button playServicesBtn) {
        
        // When the user is already authenticated, only the label text changes here.
        if (Social.localUser.authenticated) {

            Debug.Log("Settings.SocialUserConnect user is authenticated, signing them out");
            playServicesBtn.transform.Find("PlayServicesConnectedText").GetComponent<Text>().text = Translation.GetText("settings-disconnected");

        } else {
            
            // Authentication completes asynchronously, and the label changes only on success, so a
            // failure leaves the old text.
            Social.localUser.Authenticate ((bool success) => {
                Debug.Log("Settings.SocialUserConnect authenticated success: " + success);
                if (success) {
                    playServicesBtn.transform.Find("PlayServicesConnectedText").GetComponent<Text>().text = Translation.GetText("settings-connected");
                }
            });
        }        
    }

}
