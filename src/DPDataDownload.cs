/*
 * Serializable shape of a pack reply; getDatapackPlayersCallback fills it with JsonUtility and
 * passes its fields to GameManager.
 */
using UnityEngine;

[System.Serializable]
public class DPDataDownload
{
	public DataPackData[] pack;
	public int dataPackID;
    public string Name;
    public int dataPackVote;
    public int dataPackRating;
    public int dataPackOwnID;
    public int dataPackNumVotes;
    public int dataPackChanged;
    public int numPackEditSlots;
    public int success;
}
