using UnityEngine;

/// <summary>
/// Simple tuple-like class used to store (string, AbilityState, ConfigPowerCardData).
/// </summary>
public class cAbilityState
{
    /// <summary>
    /// Holds "home" or "away" to name the side that owns the ability.
    /// </summary>
    public string homeAway;
    public AbilityState ability;
    public ConfigPowerCardData abilityData;

    public cAbilityState(string homeAway, AbilityState ability, ConfigPowerCardData abilityData)
    {
        this.homeAway = homeAway;
        this.ability = ability;
        this.abilityData = abilityData;
    }
}

/// <summary>
/// Simple tuple used to store (string, int, int).
/// </summary>
public class cSubState
{
    public string homeAway;
    /// <summary>
    /// on and off are the player numbers coming on and going off.
    /// </summary>
    public int on;
    public int off;

    public cSubState(string homeAway, int on, int off)
    {
        this.homeAway = homeAway;
        this.on = on;
        this.off = off;
    }
}
