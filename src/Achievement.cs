/*
 * Holds one achievement's reward amounts, its place in a tiered group and its achieved and claimed
 * flags. Its name and description come from Translation when the object is built. The enum's
 * numeric values, not the member names, form the translation keys, so renumbering a member changes
 * which text it shows.
 */
using UnityEngine;

public class Achievement {

    public enum type {
		TeamPlayer = 1,
		Arena2 = 2,
		Arena4 = 3,
		Arena8 = 5,
		FriendInNeed = 6,
		GreatFriend = 7,
		SuperFriend = 8,
		CleanSheet = 12,
		Unbeatable = 13,
		Invincible = 14,
		UltimatePack = 15,
		NovicePlayer = 17,
		SupremePlayer = 19,
		UltimatePlayer = 21, // veteran 22
		ThreeGoalWin = 23,
		TightAtTheBack = 24,
		Attacker = 25,
		Hoarder = 26,
		Collector = 27,
		VeteranCollector = 33,
		SuperCollector = 28,
		WinningStreak= 29,
		SuperAttacker = 30,
		Saver = 31,
		SuperSaver = 32,
        TheWall = 34,
        SquadPlayerGood = 35,
        ProfessionalPlayerGood = 36,
        VeteranPlayerGood = 22,
        SquadPlayerSuperb = 37,
        ProfessionalPlayerSuperb = 38,
        VeteranPlayerSuperb = 39,
        SquadPlayerElite = 40,
        ProfessionalPlayerElite = 41, 
        VeteranPlayerElite  = 42
	}

    /// <summary>
    /// Kept as the enum's int value, which AchievementType casts back; Arena8 (value 5) builds the
    /// key "achievement-name-5".
    /// </summary>
    private int achievementType;

    private int creditsReward;
    private int managerPointsReward;

    /// <summary>
    /// These three fields are the group number, this entry's tier within the group and the group's
    /// tier count; Arena4 is built with 3, 2, 3, the second of three tiers in group 3.
    /// </summary>
    private int parentReward;
    private int parentOrder;
    private int childrenNumber;

    private string achievementName;
    private string description;

    private bool achieved;
    private bool claimed;


    public Achievement(int credits, int managerPoints, type type, int parent, int order, int children){
        this.creditsReward = credits;
        this.managerPointsReward = managerPoints;
        this.achievementType = (int)type;
        // The text is resolved once here, so a later language change does not reach
        // AchievementName or AchievementDescription.
        this.achievementName = Translation.GetText("achievement-name-" + this.achievementType);
        this.description = Translation.GetText("achievement-description-" + this.achievementType);
        this.achieved = false;
        this.claimed = false;

        this.parentReward = parent;
        this.parentOrder = order;
        this.childrenNumber = children;
	}

    /// <summary>
    /// Looks the name up on every call and logs the numeric type, without needing an Achievement
    /// instance.
    /// </summary>
    public static string GetAchievementName(type achievementType){
        Debug.Log("Achievements.GetAchievementName type: " + (int)achievementType);
        return Translation.GetText("achievement-name-" + (int)achievementType);
	}

	public type AchievementType{
		get{
			return (type)this.achievementType;
		}
	}

	public string AchievementName {
		get{
			return this.achievementName;
		}
	}

	public string AchievementDescription{
		get{
			return this.description;
		}
	}

	public int CreditsReward{
		get{
			return this.creditsReward;
		}
	}

	public int ManagerPointsReward{
		get{
			return this.managerPointsReward;
		}
	}

	public bool Achieved{
		get{
			return this.achieved;
		}
		set{
			this.achieved = value;
		}
	}

	public bool Claimed{
		get{
			return this.claimed;
		}
		set{
			this.claimed = value;
		}
	}

	public int ParentReward{
		get{
			return this.parentReward;
		}
	}

	public int ParentOrder{
		get{
			return this.parentOrder;
		}
	}

	public int ChildrenNumber{
		get{
			return this.childrenNumber;
		}
	}
}
