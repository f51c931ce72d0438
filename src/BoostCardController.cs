/*
 * Holds a card's ID, player ID and name on its GameObject and has no behaviour of its own.
 */
using UnityEngine;

public class BoostCardController : MonoBehaviour {

	public int cardID;
	public int playerID;
	public string cardName = string.Empty;



}
