/*
 * Serializable pair of a data pack's numeric ID and display name.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class DPPack
{
	public int dataPackID;
	public string dataPackName;
}
