/*
 * On Start, wires the Button to open the cash modal; the lambda reads the three fields at click
 * time.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashModalController : MonoBehaviour
{
	public int cashLevel;
	public int CreditAmount;
	public int CashAmount;

	// Use this for initialization
	void Start()
	{
		this.GetComponent<Button>().onClick.AddListener(() => { ModalController.Instance().showCashModal(cashLevel, CreditAmount, CashAmount); });
	}
}
