/*
 * Shows a card type's sprite, with type 1 taken from powerCardImages[0].
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerCardImageController : MonoBehaviour {

	public Sprite[] powerCardImages;

	public void LoadCardTypeImage(int Type){
		int num = Type - 1;
		gameObject.GetComponent<Image> ().sprite = powerCardImages [num];
	}
}
