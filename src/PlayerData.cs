using UnityEngine;
using System;

/// <summary>
/// One player card as the backend sends it (squad, transfer list, match line-ups). A zero or null
/// field on a fresh PlayerData means "no override" to PlayerAttributes.getPlayerAttributes.
/// </summary>
[System.Serializable]
public class PlayerData : ICloneable
{
	public int playerDataID;
	public string playerName;
	public string playerPhotoFilename;
	public string countryDataID;
	/// <summary>
	/// Bit flags of the positions played; 1 is the goalkeeper (Position.Keeper).
	/// </summary>
	public int positionID;
	public string positionString;
	public int positionDescription;
	public int positionFormationID;
	public int rating;
	public int levelRating;
	public int level;
	public int levelProgress;
	public int age;
	/// <summary>
	/// 0 right, 1 left, anything else both.
	/// </summary>
	public int foot;
	public float height;
	public float weight;
	public int hairColour;
	public int hairstyle;
	public int skinColour;
	public int facialHair;
	public int[] abilities;
	public int attrNumVotes;
	public string attrStr;
	public int coinValue;
	public int playerCost;
	/// <summary>
	/// 1 until the player's card menu is first opened.
	/// </summary>
	public int newPlayer;
	public int donateProgress;
	public int donateTarget;
	/// <summary>
	/// Unix time in seconds when the transfer list changes; sent on transfer list entries.
	/// </summary>
	public int TransferTime;

	/// <summary>
	/// A shallow copy: the preview of an upgrade changes the copy's numbers only, and the arrays
	/// stay shared with the original.
	/// </summary>
	public object Clone()
	{
		return this.MemberwiseClone();
	}
}

/// <summary>
/// Reply to "getTransferList".
/// </summary>
[System.Serializable]
public class PlayerDataArray
{
	public PlayerData[] PlayerData;
}
