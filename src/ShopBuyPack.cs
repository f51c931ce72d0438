/*
 * When its Button is clicked, asks GameManager to buy a pack using the pack level, slot and credit
 * amount set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopBuyPack : MonoBehaviour {
    public int packLevel;
    public int packSlot;
    public int CreditAmount;
    public Sprite freePackBkgnd;

    void Start() {

        this.GetComponent<Button>().onClick.AddListener(() => { 
            GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();
            gm.buyPack(packLevel, packSlot, CreditAmount);
        });
    }
}
