using UnityEngine;
using UnityEngine.UI;

public class DataPackEditorPanelController : MonoBehaviour
{
	/// <summary>
	/// Player data held by this panel.
	/// </summary>
	public DataPackData dpd;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
