using UnityEngine;

public class DataPackEditImgPanelController : MonoBehaviour
{
	/// <summary>
	/// Only holds the assigned data pack for this image panel.
	/// </summary>
	public DataPackData dpc;

	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
		
	}
}
