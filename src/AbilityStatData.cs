using UnityEngine;

/// <summary>
/// One line of a power card's stats as shown on the upgrade and ability screens.
/// </summary>
public class AbilityStatData
{
	/// <summary>
	/// 0 for an effect, otherwise the stat type (2 duration, 3 radius, 7 player power).
	/// </summary>
	public int type;
	/// <summary>
	/// The effect's id; 0 for the other stats.
	/// </summary>
	public int id;
	public string name;
	public float value;
	public int numDP;
	public string unit;
	public string prefix;
}
