/*
 * Runs one player's ability through a recharge cycle. The constructor copies per-level values from
 * the power card config arrays. The owning button calls UpdateAbility each frame, which advances a
 * timer and marks the ability usable once the duration has passed and the player's fitness is at
 * least 99. UseAbility spends the ability and restarts the cycle. GetCurrentState packs the fields
 * into an AbilityState for the UI and the engine controller. The timer counts against duration;
 * cooldownTime only sets the number shown right after use.
 */
using UnityEngine;

public class PlayerAbility
{
	private int activationType = 1;

	private float cooldownTime;
	private int abilityID;
	private float abilityFactor;
	private int abilityCost;
	private bool useCoords;
	private Vector3 playedAt = new Vector3(0f,0f,0f);
    private int playerShirtID = -1;
	private string abilityName = string.Empty;
	private float duration;
	private float radius;
	private int abilityRarity;
	private float cooldownRemaining;
	private float timePassed;
	private float timerFill;
    private int abilityLevel = 1;
	private int currentValueDisplayed;
	private bool usable = false;
	private int playerIndex;
	private int teamIndex;
	private cPlayer currentPlayer;

	/// <summary>
	/// level is 1-based: level 2 reads element 1 of each config array. A level of 0, or one past
	/// the array length, throws. The player's rechargeSpeed is also set here from the cost array.
	/// </summary>
	public PlayerAbility(int ID, ConfigPowerCardData abilityData, int index, int teamID, cPlayer player, int level = 1)
	{
		abilityLevel = level;
		int lvlIndex = level - 1;
		abilityID = ID;
		abilityName = abilityData.abilityName;
		cooldownTime = abilityData.powerCardCoolDown[lvlIndex];
		abilityCost = abilityData.powerCardCost[lvlIndex];
		activationType = abilityData.abilityDeployment;
		playerIndex = index;
		teamIndex = teamID;
		currentPlayer = player;
		duration = abilityData.powerCardDuration[lvlIndex];
        radius = abilityData.powerCardRadius[lvlIndex];
        player.rechargeSpeed = abilityData.powerCardCost[lvlIndex];

    }

	public void UpdateAbility()
	{
		// Nothing advances while the ability is usable; the timer restarts only through
		// UseAbility.
		if(!usable)
		{
            float fitnessLeft = currentPlayer.getFitness();

            timePassed += Time.deltaTime;

			// Once the duration has passed but fitness is under 99, the fill drops to 0 and the
			// check repeats every frame while timePassed keeps growing. With a duration of 0, the
			// first update goes straight to this check.
			if(timePassed >= duration)
			{
              
               if(fitnessLeft >= 99f)
                {
                    AbilityReady();
                }
                else
                {
                    timerFill = 0f;
                }
				
			}
			else
			{
				// Remaining whole seconds, rounded. For example, a duration of 10 with 3.4 seconds
				// passed gives RoundToInt(6.6) = 7 and a fill of 0.66.
				int newValue = Mathf.RoundToInt((duration - timePassed));
				
				if(newValue != currentValueDisplayed)
					currentValueDisplayed = newValue;
				
				timerFill = (duration - timePassed) / duration;
			}
		}
	}

	public bool UseAbility(PlayerAbilityButton buttonUsedToActivate = null, bool isBotAction = false)
	{
        // Bot actions skip the usable check and always succeed; a player press succeeds only when
        // the ability is ready.
        if (usable || isBotAction)
		{
            if (isBotAction)
            {
                SeController seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
                // The state is captured before the reset below, so the engine receives the values
                // from before this use.
                seController.UsePlayerAbility(GetCurrentState());
            }
            else
            {
                GameObject localPlayer = GameObject.Find("NetworkedPlayer(Clone)");
            }

			// The display starts at the rounded cooldownTime, but the next UpdateAbility replaces
			// it with the remaining duration. Setting usable to false lets UpdateAbility run
			// again.
			currentValueDisplayed = Mathf.RoundToInt(cooldownTime);
			timePassed = 0.0f;
			timerFill = 1;

			if(buttonUsedToActivate != null)
				buttonUsedToActivate.playerButton.DeselectPlayer();

			usable = false;

			return true;
		}
		else
		{
			return false;
		}
	}

	private void AbilityReady()
	{
		usable = true;
	}

	public AbilityState GetCurrentState()
	{
		AbilityState state  = new AbilityState();
		// This field carries the rounded seconds remaining, not the seconds elapsed.
		state.timePassed = currentValueDisplayed;
		state.abilityID = abilityID;
		state.abilityFactor = abilityFactor;
		state.abilityCost = abilityCost;
		state.timerFillAmount = timerFill;
		state.onCooldown = !usable;
		state.name = abilityName;
		state.teamIndex = teamIndex;
		state.playerIndex = playerIndex;
		state.useCoords = useCoords;
		state.playedAtX = playedAt.x;
		state.playedAtY = playedAt.y;
		state.playedAtZ = playedAt.z;
        state.playerID = playerShirtID;
		state.rarity = abilityRarity;
        state.level = abilityLevel;

		return state;
	}

	public void SetAbilityPos(UnityEngine.Vector3 pitchCoords)
	{
		// useCoords becomes true here and nothing shown sets it back.
		playedAt = pitchCoords;
		useCoords = true;
	}

	public void SetTargetPlayer(int playerID)
	{
		// Stays -1 until a target is set.
		playerShirtID = playerID;
	}

	public int GetAbilityUsageType()
	{
		return activationType;
	}

	public int GetAbilityCost()
	{
		return abilityCost;
	}

	public void SetCardRarity(int rarity)
	{
		abilityRarity = rarity;
	}

	public int GetAbilityPlayArea()
	{
		// Maps IDs to area codes: 20–23, 26, 27, 31, 34 and 36 give 2, 24 and 25 give 3, 33 gives
		// 4, and every other ID, including unlisted ones, gives 1.
		switch(abilityID)
		{
		case 0:
			return 1;
			
		case 1:
			return 1;
			
		case 2:
			return 1;
		case 3:
			return 1;
		case 4:
			return 1;
		case 5:
			return 1;
		case 6:
			return 1;
		case 7:
			return 1;
		case 8:
			return 1;
		case 9:
			return 1;
		case 10:
			return 1;
		case 11:
			return 1;
		case 12:
			return 1;
		case 13:
			return 1;
		case 14:
			return 1;
		case 15:
			return 1;
		case 16:
			return 1;
		case 17:
			return 1;
		case 18:
			return 1;
		case 19:
			return 1;
		case 20:
			return 2;
		case 21:
			return 2;
		case 22:
			return 2;
		case 23:
			return 2;
		case 24:
			return 3;
		case 25:
			return 3;
		case 26:
			return 2;
		case 27:
			return 2;
		case 28:
			return 1;
		case 29:
			return 1;
		case 30:
			return 1;
		case 31:
			return 2;
		case 32:
			return 1;
        case 33:
            return 4;
        case 34:
            return 2;
        case 35:
            return 1;
        case 36:
            return 2;
        default:
			return 1;
		}
	}

    public cPlayer GetCurrentPlayer()
    {
        return currentPlayer;
    }

    public bool Ready()
	{
		return usable;
	}

	/// <summary>
	/// Returns the remaining fraction from 1 down to 0, not seconds.
	/// </summary>
	public float GetCooldownValue()
	{
		return timerFill;	
	}

	public int GetAbilityID()
	{
		return abilityID;
	}

	public string GetAbilityName()
	{
		return abilityName;
	}

    public float GetAbilityRadius()
    {
        return radius;
    }
}
