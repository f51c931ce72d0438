/*
 * Holds the shirt ID and keeper flag set through SetSubButton.
 */
using UnityEngine;

public class SubPitchButton : MonoBehaviour
{
	public int playerShirtID;
	public bool isKeeper;

	public void SetSubButton(int playerID, bool keeper)
	{		
		playerShirtID = playerID;
		isKeeper = keeper;
	}
}
