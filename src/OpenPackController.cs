/*
 * Sets up the pack-opening screen. The close button starts hidden and appears after ten seconds,
 * and the whole panel acts as a button. Depending on initialPack, a click calls either
 * GameManager.openInitialPack or openPack.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PlayerIOClient;

public class OpenPackController : MonoBehaviour {

    Transform closeButton;
    /// <summary>
    /// Set in the Inspector; it decides which texts are shown and which GameManager method the
    /// panel click calls.
    /// </summary>
    public bool initialPack;


	// Use this for initialization
	void Start () {

        closeButton = transform.Find("CloseButton");
        // Hidden until ShowCloseBtn shows it.
        closeButton.gameObject.SetActive(false);
        StartCoroutine(ShowCloseBtn());


        // The listener is attached while the button is still hidden, so it takes effect as soon as
        // the coroutine shows the button.
        closeButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => 
        {
            GameManager.Instance().OpenPackScreenCloseButton();  
        }); 

        if (initialPack){//initial pack setup

            transform.Find("IntiPackSetText").GetComponent<Text>().text = Translation.GetText("default-datapack-loaded");
            transform.Find("IntiPackTitle").GetComponent<Text>().text = Translation.GetText("welcome-open-pack");
            // The title text is translated, then hidden straight away; only the set text stays
            // visible.
            transform.Find("IntiPackTitle").gameObject.SetActive(false);

            GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { 

                GameObject gameMan = GameObject.Find("GameManager");
                gameMan.GetComponent<GameManager>().openInitialPack();

            }); 

        }
        else{

            transform.Find("IntiPackSetText").gameObject.SetActive(false);
            transform.Find("IntiPackTitle").gameObject.SetActive(false);

            GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { 

                GameObject gameMan = GameObject.Find("GameManager");
                gameMan.GetComponent<GameManager>().openPack();

            }); 

        }//EOIF

	}//eom

    /// <summary>
    /// WaitForSeconds uses scaled time, so with Time.timeScale at 0 the close button never appears.
    /// </summary>
    IEnumerator ShowCloseBtn()
    {
        yield return new WaitForSeconds(10);
        closeButton.gameObject.SetActive(true);
    }

}
