using UnityEngine;

/// <summary>
/// One player's entry in a data pack: the names and image URLs shown for that playerDataID.
/// </summary>
[System.Serializable]
public class DataPackData
{
	public int PlayerDataID;
	public string Forename;
	public string Surname;
	public string Nickname;
	public string ImageURL;
	public string ImageURLAction;
}

/// <summary>
/// A data pack entry keyed by its player; the same shape as DataPackData.
/// </summary>
[System.Serializable]
public class PlayerDataPackData : DataPackData
{
}

/// <summary>
/// Where one image sits inside a combined data pack texture, in pixels, y measured from the top.
/// </summary>
public class DataPackTextureInfo
{
	public string fileName;
	public int x;
	public int y;
	public int w;
	public int h;
}

/// <summary>
/// The index of a combined data pack texture: {"frames":[{"filename":..,"frame":{"x","y","w","h"}}]}.
/// </summary>
[System.Serializable]
public class DPTextureDataList
{
	public DPTextureData[] frames;
}

[System.Serializable]
public class DPTextureData
{
	public string filename;
	public DPTextureFrame frame;
}

[System.Serializable]
public class DPTextureFrame
{
	public int x;
	public int y;
	public int w;
	public int h;
}
