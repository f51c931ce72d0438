/*
 * Sets this object's Image sprite from one of two sprite arrays, both indexed directly by the
 * player type number.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CardImageController : MonoBehaviour{
	public Sprite[] cardImages;
	public Sprite[] cardImagesFront;

	public void LoadCardTypeImage(int playerType){
		this.GetComponent<Image>().sprite = cardImages[playerType];
	}

	public void LoadCardTypeImageFront(int playerType){
		this.GetComponent<Image>().sprite = cardImagesFront[playerType];
	}
}
