/*
 * Button that asks GameManager to start the pack in this object's slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackStartController : MonoBehaviour {

    public int packSlot;

    // Use this for initialization
    void Start () {
       
         // GameManager is looked up at each click rather than cached at start.
         GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { 
         
        GameObject gameMan = GameObject.Find("GameManager");
        gameMan.GetComponent<GameManager>().startPackSlot(packSlot);

        }); //eo onClick

    }//eom

}//EOF
