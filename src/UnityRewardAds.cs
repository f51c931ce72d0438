/*
 * Attached to a button that plays the "rewardedVideo" ad placement through Unity Ads and pays the
 * player when it completes. Awake hides "AdsButton" if no ad is ready, and Start wires the click.
 * ShowRewardVideo plays only when an ad is ready, then hides the button. HandleShowResult calls
 * GameManager.giveRewardVideoCash only on Finished.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class UnityRewardAds : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<Button>().onClick.AddListener(() => {
            ShowRewardVideo();
        });
	}

    void Awake() {
        if (!Advertisement.IsReady()) {
            GameObject.Find("AdsButton").SetActive(false);
        }
    }
	
    public void ShowRewardVideo() {
        if (Advertisement.IsReady()) {
            ShowOptions options = new ShowOptions {
                resultCallback = HandleShowResult
            };
            Advertisement.Show("rewardedVideo", options);
            // The button is hidden once the ad starts, so it cannot be pressed again while the ad
            // plays.
            GetComponent<Button>().gameObject.SetActive(false);
        }
    }

    private void HandleShowResult (ShowResult result) {
        switch (result) {
            // Only a finished video pays out; skipped and failed results are just logged.
            case ShowResult.Finished:
                Debug.Log("Video completed.");
                // Give cash to player.
                GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
                gm.giveRewardVideoCash();
                break;
            case ShowResult.Skipped:
                Debug.Log("Video was skipped.");
                break;
            case ShowResult.Failed:
                Debug.Log("Video failed to show.");
                break;
        }
    }
}
