using UnityEngine;

/// <summary>
/// A club's tactics: formation, the playerDataIDs of the line-up by formation slot, and the
/// power cards chosen. Sent back to the backend as JSON by "saveLineup".
/// </summary>
[System.Serializable]
public class TacticsData
{
	/// <summary>
	/// 1-based; the match engine uses formationID - 1.
	/// </summary>
	public int formationID;
	public int[] lineup;
	public int[] powerCards;
}
