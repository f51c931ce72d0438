/*
 * Row panel component holding a DataPackData reference; Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class DPERowPanelController : MonoBehaviour
{

	public DataPackData dpc;

	void Start()
	{

	}

	void Update()
	{
		
	}
}
