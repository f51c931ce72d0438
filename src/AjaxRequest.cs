/*
 * Sends form posts to one server endpoint as a coroutine and routes the reply. Transport errors go
 * to an error box chosen by postaction, and maintenance or required-version replies show notices.
 * A reply carrying SessionID stores it and then runs the caller's callback. A reply without one
 * drops the stored session and asks GameManager to authenticate again. Post reads the stored
 * session key, and WaitForPostRequest writes or deletes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class AjaxRequest : MonoBehaviour {
	/// <summary>
	/// Gates Post, which sends only while this is below 2; a successful reply resets it to 0.
	/// </summary>
	private int requestAttempts;

	/// <summary>
	/// Adds fields to the caller's dictionary, so passing one that already has platform, version or
	/// pushdeviceid makes Dictionary.Add throw ArgumentException.
	/// </summary>
	public void Post(Dictionary<string, string> postData, AjaxRequestWWWCallback callback){
		if(requestAttempts < 2){
            if(Application.platform == RuntimePlatform.Android){
				// The platform is sent as the MobilePlatforms enum's int value; the third branch
				// sends no version field.
				postData.Add("platform", ((int)MobilePlatforms.Android).ToString());
				postData.Add("version", Application.version);
			}else if(Application.platform == RuntimePlatform.IPhonePlayer){
				postData.Add("platform", ((int)MobilePlatforms.iOS).ToString());
				postData.Add("version", "1.0.63");
			}else{
				postData.Add("platform", ((int)MobilePlatforms.Web).ToString());
			}

			// ALWAYS PASS SESSION ID & PUSH DEVICE ID TO THE SERVER IF PLAYER GAVE US THEM
			if(PlayerPrefs.HasKey("ASDFLKJASFD2321-O1000zk") && !postData.ContainsKey("sessionid")){
				postData.Add("sessionid", PlayerPrefs.GetString("ASDFLKJASFD2321-O1000zk"));
				postData.Add("pushdeviceid", SystemInfo.deviceUniqueIdentifier);
            }

			WWWForm form = new WWWForm();
			foreach(KeyValuePair<string, string> item in postData){
				form.AddField(item.Key, item.Value);
				Util.DebugLog("###AjaxRequest.Post() key = " + item.Key + ", value = " + (item.Key == "sessionid" ? "***" : item.Value));
			}

            WWW postRequest = new WWW(Uri.EscapeUriString("https://api.matchday.example/endpoint.php"), form);
			// The post data and callback travel with the coroutine so the error handler can pick a
			// message by postaction.
			StartCoroutine(WaitForPostRequest(postRequest, postData, callback));
		}
	}

	/// <summary>
	/// Does nothing when postaction is missing; unlisted actions fall to the default branch, which
	/// also clears matchJustFinished before offering a reload.
	/// </summary>
	private void HandleSpecificError(Dictionary<string, string> postData, AjaxRequestWWWCallback callback){
		Util.DebugLog("###AjaxRequest.HandleSpecificError()");

		if (postData.ContainsKey ("postaction")) {
			Util.DebugLog ("###AjaxRequest.HandleSpecificError(), postaction:" + postData ["postaction"]);
            string action = postData["postaction"];
			switch (action) {
				case "authenticate":
                case "clubdataunity":
                    InfoBoxButton[] buttons = {
                        new InfoBoxButton(Translation.GetText("error-tryagain"), InfoBoxButton.ACTION_RELOAD_SCENE)
                    };
                    InfoBox.Show(Translation.GetText("error-connection"), Translation.GetText("error-server"), buttons, false);
					break;
				case "buycredits":
                    InfoBox.Show(Translation.GetText("error-error"), Translation.GetText("error-credits"), null, true);
					break;
                case "leaderboarddata":
                    InfoBox.Show(Translation.GetText("error-error"), Translation.GetText("error-leaderboard"), null, true);
					break;
				default:
                    Util.DebugLog("###HandleSpecificError() in default");
                    InfoBoxButton[] retryButtons = {
                        new InfoBoxButton(Translation.GetText("error-retry"), InfoBoxButton.ACTION_RELOAD_SCENE)
                    };

                    GameManager gameManagerScript = GameObject.Find("GameManager").GetComponent<GameManager>();
                    gameManagerScript.matchJustFinished = false;

                    InfoBox.Show(Translation.GetText("error-connection"), Translation.GetText("error-server"), retryButtons, false);
					break;
			}
		}
	}

	/// <summary>
	/// Turns the bad-connection feedback on, waits the given seconds in scaled game time, then
	/// turns it off; it has to run through StartCoroutine.
	/// </summary>
	private IEnumerator ShowBadConnectivityIcon(float seconds){
        Util.DebugLog("###ShowBadConnectivityIcon()");
		GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

		gameManager.ToggleBadConnectionFeedback(true);
		yield return new WaitForSeconds(seconds);
		gameManager.ToggleBadConnectionFeedback(false);
	}

	private IEnumerator WaitForPostRequest(WWW response, Dictionary<string, string> postData, AjaxRequestWWWCallback callback){
		yield return response;
		bool hasErrors = (response.error != null);

		if (hasErrors) {
			Util.DebugLog("### waitForPostRequest() response.error: " + response.error + " response.text: " + response.text );
			// On a transport error the callback is not run; only HandleSpecificError reacts.
			HandleSpecificError(postData, callback);
        }else{
			requestAttempts = 0;
            
            Util.DebugLog("### waitForPostRequest() www.text: " + response.text );
            JSONNode jsonData = JSON.Parse(response.text);
            if(jsonData["MaintenanceMode"] != null){
                InfoBoxButton[] retryButtons = {
                    new InfoBoxButton(Translation.GetText("error-tryagain"), InfoBoxButton.ACTION_RELOAD_SCENE)
                };
                InfoBox.Show(Translation.GetText("maintenance-title"), Translation.GetText("maintenance-message"), retryButtons, false);
            }else if(jsonData["RequiredVersion"] != null){ // NEW VERSION AVAILABLE: REDIRECT TO APP STORE
                // Platforms other than Android and iOS get no notice here, and the callback is not
                // run.
                if(Application.platform == RuntimePlatform.Android){

					InfoBoxButton[] updateButtons = {
						new InfoBoxButton(Translation.GetText("update-button"), InfoBoxButton.ACTION_SHOW_APP_STORE)
					};
					InfoBox.Show(Translation.GetText("update-title"), Translation.GetText("update-message"), updateButtons, false);
				}else if(Application.platform == RuntimePlatform.IPhonePlayer){
					InfoBox.Show("Please update to version " + (string)jsonData["RequiredVersion"], null, null, true);
				}
            }else{
                JSONNode sessionId = jsonData["SessionID"];
                if(sessionId != null){
					Util.DebugLog("###waitForPostRequest SessionID received");
                    // The session from this reply replaces any stored one before the callback
                    // runs, so requests the callback starts send it.
                    PlayerPrefs.SetString("ASDFLKJASFD2321-O1000zk", (string)sessionId);
					callback(response);
                }else{
                    Util.DebugLog("###waitForPostRequest deleting PREFS_SESSION_ID key");
                    // A reply without SessionID is treated as a lost session: the stored key is
                    // dropped, so the next Post sends none.
                    PlayerPrefs.DeleteKey("ASDFLKJASFD2321-O1000zk");

                    GameObject gameManagerObject = GameObject.Find("GameManager");
                    GameManager gameManagerScript = (GameManager)gameManagerObject.GetComponent(typeof(GameManager));
                    gameManagerScript.AuthenticateUser();
                }
            }
        }
	}
}
