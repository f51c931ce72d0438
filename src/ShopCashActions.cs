/*
 * When its Button is clicked, finds the GameManager and asks it to buy cash at this cashLevel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCashActions : MonoBehaviour {
    public int cashLevel;

    void Start() {
        this.GetComponent<Button>().onClick.AddListener(() => { 
            GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
            gm.buyCash(cashLevel);
        });
    }
}
