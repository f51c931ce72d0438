/*
 * Holds integer codes for abilities, animations and input buttons, and maps each ability code to
 * the button that fires it with one switch. Ability codes run from 0 to 41, and each value is used
 * once. Button codes reuse the small numbers 0 to 8, so the two kinds of code cannot be told apart
 * by value alone.
 */
using UnityEngine;

public static class AbilityCatalogue
{

    /// <summary>
    /// Ability IDs are grouped by family, not by value. They serve as case labels in
    /// GetAbilityTriggerButton, so giving two abilities handled there the same value would stop the
    /// file compiling.
    /// </summary>
    public const int POWER_SHOT = 1;
    public const int ACCURATE_SHOT = 4;
    public const int SUPER_POWER_SHOT = 14;
    public const int ULTIMATE_POWER_SHOT = 19;
    public const int ROCKET_SHOT = 20;
    public const int SUPER_ACCURATE_SHOT = 25;
    public const int ULTIMATE_ACCURATE_SHOT = 30;
    public const int SUPER_ROCKET_SHOT = 31;
    public const int ULTIMATE_ROCKET_SHOT = 32;
    public const int SUPER_PASS = 10;
    public const int QUICK_LONG_PASS = 17;
    public const int QUICK_PASS = 22;
    public const int ULTIMATE_PASS = 23;
    public const int SUPER_LONG_PASS = 27;
    public const int ULTIMATE_LONG_PASS = 28;
    public const int QUICK_TACKLE = 3;
    public const int STRONG_TACKLE = 8;
    public const int SUPER_TACKLE = 9;
    public const int ULTIMATE_TACKLE = 11;
    public const int CRUNCHING_TACKLE = 12;
    public const int TOUGH_TACKLE = 15;
    public const int ULTIMATE_RAGE = 0;
    public const int SUPER_RAGE = 7;
    public const int RAGE = 13;
    public const int SUPER_KEEPER_BOOST = 2;
    public const int KEEPER_BOOST = 16;
    public const int ULTIMATE_KEEPER_BOOST = 21;
    public const int ULTIMATE_DRIBBLE = 5;
    public const int SUPER_DRIBBLE = 6;
    public const int QUICK_DRIBBLE = 24;
    public const int SUPER_PACE = 18;
    public const int QUICK_PACE = 26;
    public const int ULTIMATE_PACE = 29;
    public const int STRENGTH = 33;
    public const int SUPER_STRENGTH = 34;
    public const int ULTIMATE_STRENGTH = 35;
    public const int STAMINA = 36;
    public const int SUPER_STAMINA = 37;
    public const int ULTIMATE_STAMINA = 38;
    public const int KEEPER_CHARGE = 39;
    public const int SUPER_KEEPER_CHARGE = 40;
    public const int ULTIMATE_KEEPER_CHARGE = 41;

    /// <summary>
    /// Animation IDs start at 101, above every ability ID, so an animation code never equals an
    /// ability code.
    /// </summary>
    public const int PLAYER_TACKLE_ANIM = 101;
    public const int PLAYER_ROLL_ANIM = 102;
    public const int KEEPER_DIVE_LEFT_ANIM = 103;
    public const int KEEPER_DIVE_RIGHT_ANIM = 104;
    public const int PLAYER_CELEBRATE_ANIM = 105;
    public const int PLAYER_SHOOT_ANIM = 106;
    public const int PLAYER_PASS_ANIM = 107;
    public const int PLAYER_LOB_ANIM = 108;
    public const int PLAYER_DRIBBLE_ANIM = 109;

    /// <summary>
    /// Button codes overlap ability IDs in value; for example, SHOOT_BUTTON and POWER_SHOT are both
    /// 1. Callers need to know which kind of number they hold.
    /// </summary>
    public const int UNKNOWN_BUTTON = 0;
    public const int SHOOT_BUTTON = 1;
    public const int PASS_BUTTON = 2;
    public const int TACKLE_BUTTON = 3;
    public const int SPECIAL_BUTTON = 4;
    public const int DRIBBLE_BUTTON = 5;
    public const int RUN_BUTTON = 6;
    public const int STANDING_TACKLE_BUTTON = 7;
    public const int KEEPER_CHARGE_BUTTON = 8;

    /// <summary>
    /// Returns the button that fires an ability, or UNKNOWN_BUTTON for unlisted IDs.
    /// </summary>
    public static int GetAbilityTriggerButton(int abilityID)
    {
        // Several IDs fall through to each return. An ID with no case, such as the three keeper
        // boost IDs or any out-of-range number, gets UNKNOWN_BUTTON.
        switch (abilityID)
        {
            case POWER_SHOT:
            case ACCURATE_SHOT:
            case SUPER_POWER_SHOT:
            case ULTIMATE_POWER_SHOT:
            case ROCKET_SHOT:
            case SUPER_ACCURATE_SHOT:
            case ULTIMATE_ACCURATE_SHOT:
            case SUPER_ROCKET_SHOT:
            case ULTIMATE_ROCKET_SHOT:
                return SHOOT_BUTTON;
            case SUPER_PASS:
            case QUICK_LONG_PASS:
            case QUICK_PASS:
            case ULTIMATE_PASS:
            case SUPER_LONG_PASS:
            case ULTIMATE_LONG_PASS:
                return PASS_BUTTON;
            // Only these three tackles use TACKLE_BUTTON. The rage abilities and the quick, super
            // and ultimate tackles map to STANDING_TACKLE_BUTTON below.
            case STRONG_TACKLE:
            case CRUNCHING_TACKLE:
            case TOUGH_TACKLE:
                return TACKLE_BUTTON;
            case ULTIMATE_RAGE:
            case QUICK_TACKLE:
            case SUPER_RAGE:
            case SUPER_TACKLE:
            case ULTIMATE_TACKLE:
            case RAGE:
                return STANDING_TACKLE_BUTTON;
            // The pace, strength and stamina abilities share DRIBBLE_BUTTON with the dribbles.
            case ULTIMATE_DRIBBLE:
            case SUPER_DRIBBLE:
            case SUPER_PACE:
            case QUICK_DRIBBLE:
            case QUICK_PACE:
            case ULTIMATE_PACE:
            case STRENGTH:
            case SUPER_STRENGTH:
            case ULTIMATE_STRENGTH:
            case STAMINA:
            case SUPER_STAMINA:
            case ULTIMATE_STAMINA:
                return DRIBBLE_BUTTON;
            case KEEPER_CHARGE:
            case SUPER_KEEPER_CHARGE:
            case ULTIMATE_KEEPER_CHARGE:
                return KEEPER_CHARGE_BUTTON;
            // No ability returns SPECIAL_BUTTON or RUN_BUTTON.
            default:
                return UNKNOWN_BUTTON;
        }
    }
}
