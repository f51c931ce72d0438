/*
 * Builds the fixed catalogue of achievements, one entry for each enum member, and exposes the live
 * dictionary, so callers and the two setters change the same Achievement objects. Entries are
 * grouped by the parent number passed to each constructor. Groups 1 and 2 hold a single tier, and
 * groups 3 to 13 hold three tiers ordered 1 to 3. In every three-tier group the rewards rise with
 * tier. Achieved and Claimed start false for every entry and change only through the flags on the
 * shared objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class Achievements {

	/// <summary>
	/// Keyed by type; Dictionary.Add throws ArgumentException on a repeated key, so each type can
	/// be registered only once in the constructor.
	/// </summary>
	private Dictionary<Achievement.type, Achievement> achievements;

	public Achievements(){
		achievements = new Dictionary<Achievement.type, Achievement>();
		// The arguments are credits, manager points, type, group, tier and tier count; TeamPlayer
		// is group 1 with a single tier.
		achievements.Add(Achievement.type.TeamPlayer, new Achievement(5, 5, Achievement.type.TeamPlayer, 1, 1, 1));
        achievements.Add(Achievement.type.UltimatePack, new Achievement(50, 10, Achievement.type.UltimatePack, 2, 1, 1));
        //arena
		achievements.Add(Achievement.type.Arena2, new Achievement(5, 5, Achievement.type.Arena2, 3, 1, 3));
		achievements.Add(Achievement.type.Arena4, new Achievement(10, 10, Achievement.type.Arena4, 3, 2, 3));
		achievements.Add(Achievement.type.Arena8, new Achievement(50, 100, Achievement.type.Arena8, 3, 3, 3));
        //friend in need
		achievements.Add(Achievement.type.FriendInNeed, new Achievement(5, 5, Achievement.type.FriendInNeed, 4, 1, 3));
		achievements.Add(Achievement.type.GreatFriend, new Achievement(10, 10, Achievement.type.GreatFriend, 4, 2, 3));
		achievements.Add(Achievement.type.SuperFriend, new Achievement(20, 20, Achievement.type.SuperFriend, 4, 3, 3));
        //clean sheet
		achievements.Add(Achievement.type.CleanSheet, new Achievement(5, 5, Achievement.type.CleanSheet, 5, 1, 3));
        achievements.Add(Achievement.type.TightAtTheBack, new Achievement(10, 10, Achievement.type.TightAtTheBack, 5, 2, 3));
        achievements.Add(Achievement.type.TheWall, new Achievement(20, 20, Achievement.type.TheWall, 5, 3, 3));
        // winning streak 
        achievements.Add(Achievement.type.WinningStreak, new Achievement(5, 5, Achievement.type.WinningStreak, 6, 1, 3));
        achievements.Add(Achievement.type.Unbeatable, new Achievement(10, 10, Achievement.type.Unbeatable, 6, 2, 3));
        achievements.Add(Achievement.type.Invincible, new Achievement(20, 20, Achievement.type.Invincible, 6, 3, 3));
        //player level
        achievements.Add(Achievement.type.NovicePlayer, new Achievement(5, 5, Achievement.type.NovicePlayer, 7, 1, 3));
        achievements.Add(Achievement.type.SupremePlayer, new Achievement(10, 10, Achievement.type.SupremePlayer, 7, 2, 3));
        achievements.Add(Achievement.type.UltimatePlayer, new Achievement(20, 20, Achievement.type.UltimatePlayer, 7, 3, 3));
        //3goalwin
        achievements.Add(Achievement.type.ThreeGoalWin, new Achievement(5, 5, Achievement.type.ThreeGoalWin, 8, 1, 3));
		achievements.Add(Achievement.type.Attacker, new Achievement(10, 10, Achievement.type.Attacker, 8, 2, 3));
		achievements.Add(Achievement.type.SuperAttacker, new Achievement(20, 20, Achievement.type.SuperAttacker, 8, 3, 3));
        //saver
		achievements.Add(Achievement.type.Saver, new Achievement(5, 5, Achievement.type.Saver, 9, 1, 3));
        achievements.Add(Achievement.type.SuperSaver, new Achievement(10, 10, Achievement.type.SuperSaver, 9, 2, 3));
        // Hoarder is tier 3 of the Saver group (9), so group membership comes only from the parent
        // argument, never from the member name.
        achievements.Add(Achievement.type.Hoarder, new Achievement(20, 20, Achievement.type.Hoarder, 9, 3, 3));
        //collector
        achievements.Add(Achievement.type.Collector, new Achievement(5, 5, Achievement.type.Collector, 10, 1, 3));
        achievements.Add(Achievement.type.VeteranCollector, new Achievement(10, 10, Achievement.type.VeteranCollector, 10, 2, 3));
        achievements.Add(Achievement.type.SuperCollector, new Achievement(50, 100, Achievement.type.SuperCollector, 10, 3, 3));
        //good player
        achievements.Add(Achievement.type.SquadPlayerGood, new Achievement(5, 5, Achievement.type.SquadPlayerGood, 11, 1, 3));
        achievements.Add(Achievement.type.ProfessionalPlayerGood, new Achievement(10, 10, Achievement.type.ProfessionalPlayerGood, 11, 2, 3));
        // VeteranPlayerGood has value 22, lower than the other members of its group, so ordering
        // again comes from the tier argument.
        achievements.Add(Achievement.type.VeteranPlayerGood, new Achievement(20, 20, Achievement.type.VeteranPlayerGood, 11, 3, 3));
        //superb
        achievements.Add(Achievement.type.SquadPlayerSuperb, new Achievement(10, 10, Achievement.type.SquadPlayerSuperb, 12, 1, 3));
        achievements.Add(Achievement.type.ProfessionalPlayerSuperb, new Achievement(20, 20, Achievement.type.ProfessionalPlayerSuperb, 12, 2, 3));
        achievements.Add(Achievement.type.VeteranPlayerSuperb, new Achievement(50, 50, Achievement.type.VeteranPlayerSuperb, 12, 3, 3));
        //elite
        achievements.Add(Achievement.type.SquadPlayerElite, new Achievement(20, 20, Achievement.type.SquadPlayerElite, 13, 1, 3));
        achievements.Add(Achievement.type.ProfessionalPlayerElite, new Achievement(50, 50, Achievement.type.ProfessionalPlayerElite, 13, 2, 3));
        achievements.Add(Achievement.type.VeteranPlayerElite, new Achievement(100, 100, Achievement.type.VeteranPlayerElite, 13, 3, 3));
	}

	/// <summary>
	/// Returns the dictionary itself, not a copy, so additions, removals or flag changes made
	/// through it affect this catalogue.
	/// </summary>
	public Dictionary<Achievement.type, Achievement> List{
		get{
			return achievements;
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException for a type with no entry, such as an int cast to the enum that
	/// matches no member.
	/// </summary>
	public void SetAchieved(Achievement.type type, bool achieved){
		achievements[type].Achieved = achieved;
	}

	/// <summary>
	/// Sets only the Claimed flag and neither checks nor changes Achieved, so keeping the two
	/// consistent is left to the caller.
	/// </summary>
	public void SetClaimed(Achievement.type type, bool claimed){
		achievements[type].Claimed = claimed;
	}

}
