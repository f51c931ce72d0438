/*
 * Sets this object's Image sprite to the taunt at a zero-based index.
 */
using UnityEngine;
using UnityEngine.UI;

public class TauntImageController : MonoBehaviour {

	public Sprite[] tauntImages = null;

	public void LoadTaunt(int tauntId)
	{
		
		this.transform.GetComponent<Image>().sprite = tauntImages[tauntId];
	}
}
