using UnityEngine;

/// <summary>
/// The game's tables, sent once with "clubdataunity". Per-level arrays are indexed by level - 1
/// unless a caller says otherwise; per-arena arrays by arena level - 1.
/// </summary>
[System.Serializable]
public class ConfigData
{
	public ConfigManagerLevelData configManagerLevel;
	/// <summary>
	/// One entry per pack level; entries 0 and 1 also carry arena points and cash wins, 4 and 5
	/// the donation limits, in their arenaData.
	/// </summary>
	public ConfigPackData[] configPackData;
	/// <summary>
	/// One entry per card type (see configCardBoundaries).
	/// </summary>
	public ConfigPlayerUpgradeData[] configPlayerUpgrades;
	/// <summary>
	/// Indexed by power card id - 1.
	/// </summary>
	public ConfigPowerCardData[] configPowerCards;
	/// <summary>
	/// Two ascending ratings splitting the cards into three types.
	/// </summary>
	public int[] configCardBoundaries;
	public string[] configChallengeName;
	public string[] configChallengeManagerName;
	/// <summary>
	/// Config token, kept in PlayerPrefs.
	/// </summary>
	public string configTok;
}

/// <summary>
/// What each manager level gives in a match. xpNextLevel is indexed by the level itself.
/// </summary>
[System.Serializable]
public class ConfigManagerLevelData
{
	public int[] xpNextLevel;
	public float[] goalWidth;
	public float[] goalHeight;
	public float[] fitnessRegain;
	public float[] abilityCooldown;
	public float[] playerPowerRecharge;
}

[System.Serializable]
public class ConfigPackData
{
	public int[] arenaData;
	public int[] buyPackAmount;
	public int[] packCardRewardsTotal;
	public int[] packCardRewardsGuaranteedSuperb;
	public int[] packCardRewardsGuaranteedElite;
	public int[] packCashRewardsLower;
	public int[] packCashRewardsHigher;
}

/// <summary>
/// Upgrade costs of one card type, indexed by the player's current level. The length of
/// requiredCards is the type's maximum level. requriedGold keeps the backend's spelling.
/// </summary>
[System.Serializable]
public class ConfigPlayerUpgradeData
{
	public int[] requiredCards;
	public int[] requriedGold;
	public int[] xpGained;
}

/// <summary>
/// One power card (ability). The powerCard* arrays are indexed by the card's level - 1.
/// </summary>
[System.Serializable]
public class ConfigPowerCardData
{
	public string abilityName;
	public string abilityDesc;
	/// <summary>
	/// 1 affects players in a radius around the user, 2 in a radius around the target, 3 the
	/// whole team with no radius.
	/// </summary>
	public int abilityDeployment;
	public float abilityAffected;
	public int[] powerCardCost;
	public float[] powerCardCoolDown;
	public float[] powerCardDuration;
	public float[] powerCardRadius;
	public float[] powerCardDeployTime;
	public float[] powerCardEffect;
	public ConfigPowerCardEffect[] effects;
}

/// <summary>
/// One effect of a power card; amount is a percentage per level.
/// </summary>
[System.Serializable]
public class ConfigPowerCardEffect
{
	public int id;
	public string name;
	public float[] amount;
}
