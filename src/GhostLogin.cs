/*
 * Signs in as one fixed customer ID at startup. It requests customer details from the backend,
 * stores them in PlayerPrefs and loads the GeneratedMenu scene. When the stored customer ID
 * already matches that fixed ID, the request is skipped and the menu loads at once. Control runs
 * from Start to GLoginRequest and on to GLoginRequestCallback.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System;
using SimpleJSON;
using UnityEngine.SceneManagement;

public class GhostLogin : MonoBehaviour {

    /// <summary>
    /// This ID is sent with the request and compared as a string with the stored customer ID.
    /// </summary>
    const int cid = 104;

    // Use this for initialization
    void Start () {

        // The comparison is a string match against the key that the callback fills with
        // CustomerID. A missing key reads as an empty string, so the request is made.
        if (!cid.ToString().Equals(PlayerPrefs.GetString ("ASDFLKJASFD2321-S01zk"))) {
            Debug.Log("GhostLogin.Start() making the request");
            StartCoroutine (GLoginRequest ());
        } else {
            Debug.Log("GhostLogin.Start() NOT, I repeat NOT, making the request as already logged in as required user.");
            SceneManager.LoadScene("GeneratedMenu");
        }

	}
	
    /// <summary>
    /// Yields until the download finishes and then hands the result to the callback, whether or not
    /// it reported an error.
    /// </summary>
    IEnumerator GLoginRequest() {
        Debug.Log("GhostLogin.GLoginRequest()");
        WWW www = new WWW("https://fixes.game-backend.example/sma-glog.php?gcid=" + cid + "&tok=YOUR_GHOST_LOGIN_TOKEN");
        yield return www;

        GLoginRequestCallback(www);
    }

    public void GLoginRequestCallback (WWW response)
    {
        Debug.Log("###GhostLogin.GLoginRequestCallback() error: " + response.error);
        Debug.Log("###GhostLogin.GLoginRequestCallback() response: " + response.text);

        // Only a reply containing a Data node stores anything and changes scene. Without one, the
        // game stays on this scene.
        var jsonNode = JSON.Parse(response.text);

        var customerData = jsonNode ["Data"];

        if (customerData != null) {
            Debug.Log("###GLoginRequestCallback customerData exists");
            Debug.Log("###GLoginRequestCallback customerData.CustomerID: " + customerData ["CustomerID"]);
            Debug.Log("###GLoginRequestCallback customerData.PlatformUserID: " + customerData ["PlatformUserID"]);
            Debug.Log("###GLoginRequestCallback customerData.PlatformUserName: " + customerData ["PlatformUserName"]);
            Debug.Log("###GLoginRequestCallback customerData.Language: " + customerData ["Language"]);
            Debug.Log("###GLoginRequestCallback customerData.Registered: " + customerData ["Registered"]);

            //Clear the onboarding state as we are now logged in.
            PlayerPrefs.DeleteKey("ASDFLKJASFD2321-O1000zk");
            // The CustomerID key is the one Start checks, so the next launch skips the request.
            // PlatformUserID is written under two keys, the second of them read for auto login.
            PlayerPrefs.SetString ("ASDFLKJASFD2321-L03zk", customerData ["PlatformUserID"]);
            PlayerPrefs.SetString ("ASDFLKJASFD2321-L04zk", customerData ["PlatformUserName"]);
            PlayerPrefs.SetString ("ASDFLKJASFD2321-S01zk", customerData ["CustomerID"]);
            PlayerPrefs.SetString ("ASDFLKJASFD2321-O2000zk", customerData ["PlatformUserID"]); //For auto login process in animation script

            Debug.Log ("Logged in as customer: " + PlayerPrefs.GetString ("ASDFLKJASFD2321-S01zk"));

            SceneManager.LoadScene("GeneratedMenu");
        }
    }
}
