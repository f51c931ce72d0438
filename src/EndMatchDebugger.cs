/*
 * Wires the attached Button so that each click finds the GameManager object by name and calls its
 * drawEndMatchScreen.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndMatchDebugger : MonoBehaviour {

    public int packLevel;
    public int packSlot;

    public int CreditAmount;

    // Use this for initialization
    void Start() {
        
        Button clicker = gameObject.GetComponent<Button>();
        clicker.onClick.AddListener(() => GameObject.Find("GameManager").GetComponent<GameManager>().drawEndMatchScreen());
    }
}
