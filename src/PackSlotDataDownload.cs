using UnityEngine;

/// <summary>
/// Reply to "packstart" and "sendPlayerRequestMessage": the club's pack slot and pack timer
/// fields, copied one by one into ClubData.
/// </summary>
[System.Serializable]
public class PackSlotDataDownload
{
	public int playerRequestTime;
	public int freePackDate;
	public int goalPackDate;
	public int goalPackLevel;
	public int slot1PackDate;
	public int slot1PackLevel;
	public int slot1PackArena;
	public int slot2PackDate;
	public int slot2PackLevel;
	public int slot2PackArena;
	public int slot3PackDate;
	public int slot3PackLevel;
	public int slot3PackArena;
	public int slot4PackDate;
	public int slot4PackLevel;
	public int slot4PackArena;
}
