using UnityEngine;

/// <summary>
/// Reply to the "clubdataunity" request, read by JsonUtility: the game's config and the club's
/// whole state in one download.
/// </summary>
[System.Serializable]
public class InitialDataDownload
{
	public ConfigData configData;
	public GameData gameData;
}
