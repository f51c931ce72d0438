/*
 * Holds achievement identifier strings as compile-time constants, so callers name each achievement
 * by field instead of repeating the literal text.
 */
using UnityEngine;

public static class GPGS_Constants {
	public const string achievement_achievement_5 = "YOUR_ACHIEVEMENT_ID_5";
	public const string achievement_achievement_4 = "YOUR_ACHIEVEMENT_ID_4";
	public const string achievement_achievement_2 = "YOUR_ACHIEVEMENT_ID_2";
	public const string achievement_achievement_3 = "YOUR_ACHIEVEMENT_ID_3";
	public const string achievement_first_match = "YOUR_ACHIEVEMENT_ID_FIRST_MATCH";
}
