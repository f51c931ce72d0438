/// <summary>
/// Plain data snapshot of one ability, built fresh by PlayerAbility.GetCurrentState; the played-at
/// position is split into three floats, and playerID defaults to -1.
/// </summary>
public class AbilityState
{
	public float abilityFactor;
	public float timerFillAmount;
	public float playedAtX;
	public float playedAtY;
	public float playedAtZ;
	public int timePassed;
	public int abilityID;
	public int teamIndex;
	public int playerIndex;
	public int rarity;
	public bool onCooldown;
	public bool useCoords;
	public int abilityCost = 1;
	public int level = 1;
	public int playerID = -1;
	public string name = string.Empty;
}
