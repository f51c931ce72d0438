/*
 * Plays the away side automatically as team 1. The constructor pairs each away player with one
 * ability built from its power-card config. Callers pass elapsed time to DoSubstitutes and
 * UseAbilityIfAvailable, and each of these runs down its own cooldown before acting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Bot {
	private const int ABILITY_COOLDOWN = 4;
	private const int SUB_COOLDOWN = 10;
	private const int SUB_AT_FITNESS = 25;
	private const int TEAM_ID = 1;

	private float botAbilityCooldown;
	private float botSubCooldown;
	/// <summary>
	/// Keyed by a counter that advances only for non-null fixture players; each value holds one
	/// ability.
	/// </summary>
	private Dictionary<int, PlayerAbility[]> playerAbilities = new Dictionary<int, PlayerAbility[]>();

	public Bot () {
		GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

		SeFixtureInfo.SePlayerInfo[] opponent = gameManager.g_fixInfo.fixtureInfo.away.players;

		ConfigPowerCardData[] powerCardConfigs = gameManager.configData.configPowerCards;

		int i = 0;
		foreach (SeFixtureInfo.SePlayerInfo pi in opponent)
		{
			if(pi != null)
			{
				PlayerAbility[] abilities = new PlayerAbility[1];

				for(int b = 0; b < 1; b++)
				{
					int abilityID = pi.abilities[b];
					// The player is taken from the away team at the same index, matching the
					// away players the abilities come from.
					abilities[b] = new PlayerAbility(abilityID, powerCardConfigs[abilityID], i, TEAM_ID, GameObject.Find("PitchHolder").GetComponent<SeController>().sm.match.teams["away"].players[i], TEAM_ID);
				}

				playerAbilities.Add(i, abilities);

				i++;
			}
		}
	}

	public void DoSubstitutes(float deltaTime)
	{
		// Both cooldowns start at zero, so the first call acts immediately.
		botSubCooldown -= deltaTime;

		if(botSubCooldown <= 0)
		{
			SeController seController = GameObject.Find("PitchHolder").GetComponent<SeController>();
			cTeam team = seController.sm.match.teams["away"];

			Dictionary<int, cPlayer> dict = team.playerCache;
			cPlayer subPlayer = null;

			foreach(KeyValuePair<int, cPlayer> kvp in dict)
			{
				cPlayer player = kvp.Value;
				float fitness = player.getFitness();

				// The first tired on-pitch player in dictionary order is chosen, so at most one
				// substitution is made per check.
				if(player.onPitch && fitness < SUB_AT_FITNESS)
				{
					subPlayer = player;
					break;
				}
			}

			if(subPlayer != null)
			{
				//now get substitute
				cPlayer playerOn = FindSub(team, subPlayer, true);

				if (playerOn == null)
				{
					playerOn = FindSub(team, subPlayer, false);
				}

				if(playerOn != null)
				{
					seController.RequestSubstitution(playerOn.playerNum, subPlayer.playerNum, TEAM_ID);
					// The cooldown is reset only after a request, so with no tired player or no
					// bench player the check repeats on every call.
					botSubCooldown = SUB_COOLDOWN;
				}
			}
		}
	}

	public void UseAbilityIfAvailable (float deltaTime, float currentPower, int playerId)
	{
		botAbilityCooldown -= deltaTime;
		try {
			if(botAbilityCooldown <= 0)
			{
				PlayerAbility[] abilities = playerAbilities[playerId];
				// Random.Range with int arguments excludes the maximum, giving an index from 0 to
				// Length - 1.
				int rnd = UnityEngine.Random.Range (0, abilities.Length);
				PlayerAbility ability = abilities[rnd];

				if(ability.GetCurrentState().abilityCost <= currentPower)
				{
					ability = null;
				}

				botAbilityCooldown = ABILITY_COOLDOWN;
			}
		}
		catch (Exception ee) {
			// A playerId missing from playerAbilities ends up here; resetting the cooldown stops
			// the error from being logged on every call.
			Debug.LogError(ee.Message);
			botAbilityCooldown = ABILITY_COOLDOWN;
		}
	}

	//Find a player that can come on.
	private cPlayer FindSub(cTeam team, cPlayer playerOff, bool mustBeSamePos)
	{
		cPlayer playerOn = null;
		int posOff = playerOff.posType;

		foreach(KeyValuePair<int, cPlayer> kvp in team.playerCache)
		{
			cPlayer player = kvp.Value;

			if(!player.onPitch)
			{
				int posOn = player.posType;

				// With mustBeSamePos false any off-pitch player qualifies; null is returned when
				// none does.
				if(!mustBeSamePos || (mustBeSamePos && posOn == posOff))
				{
					playerOn = player;
					break;
				}
			}
		}

		return playerOn;
	}
}
