using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button that opens the pack modal through ModalController, passing this object's Inspector-set
/// level, slot, credit amount and type.
/// </summary>
public class PackModalController : MonoBehaviour {

    public int packLevel;
    public int packSlot;
    public int CreditAmount;
    public int packType;

    // Use this for initialization
    void Start () {
     
        this.GetComponent<Button>().onClick.AddListener(() => { 

            ModalController.Instance().showPackModal(packLevel, packSlot, CreditAmount, packType); 

        }); //eo onClick

    }//eom

}
