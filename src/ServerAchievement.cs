using UnityEngine;

/// <summary>
/// One achievement's state on the server; achieved and claimed are 0 or 1.
/// </summary>
[System.Serializable]
public class ServerAchievement
{
	/// <summary>
	/// The number of an Achievement.type.
	/// </summary>
	public int achievementType;
	public int achieved;
	public int claimed;
}
