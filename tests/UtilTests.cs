/*
 * Checks Util's number formatting, hex colour parsing and arena-level lookup. Arena results depend
 * on the tutorial win count on a GameManager, so the arena test builds one with the helper and
 * changes that count between asserts.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class UtilTests : UnityTestBase
{
	static GameManager NewGameManager(int tutorialWins)
	{
		GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
		// Only clubData.tutorialWins is set; for 2 the JSON is {"clubData":{"tutorialWins":2}}.
		gm.gameData = JsonUtility.FromJson<GameData>("{\"clubData\":{\"tutorialWins\":" + tutorialWins + "}}");
		return gm;
	}

	[Fact]
	public void NumberFormatter_RoundsToWholeNumber_GroupsWithSpaces()
	{
		// Fixes the culture so the expected spaces don't depend on the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// 1234567.6 rounds up to 1234568 before grouping.
		Assert.Equal("1 234 568", Util.NumberFormatter(1234567.6f));
		Assert.Equal("999", Util.NumberFormatter(999f));
	}

	[Fact]
	public void HexToColour_ReadsBytesAsFractions_AlphaOnlyFromEightDigits()
	{
		Color orange = Util.HexToColour("FF8000");
		Assert.Equal(1f, orange.r, 4);
		// The middle byte 0x80 is 128, read as 128/255.
		Assert.Equal(128f / 255f, orange.g, 4);
		Assert.Equal(0f, orange.b, 4);
		Assert.Equal(1f, orange.a, 4);
		Assert.Equal(128f / 255f, Util.HexToColour("00FF0080").a, 4);
	}

	[Fact]
	public void GetArenaLevel_FromGamePoints_TrainingUntilTwoTutorialWins()
	{
		GameManager gm = NewGameManager(0);
		// With no tutorial wins, 399 points give level 0 rather than 1.
		Assert.Equal(0, Util.GetArenaLevel(399));
		gm.gameData.clubData.tutorialWins = 2;
		Assert.Equal(1, Util.GetArenaLevel(399));
		Assert.Equal(2, Util.GetArenaLevel(400));
		Assert.Equal(4, Util.GetArenaLevel(1250));
		Assert.Equal(7, Util.GetArenaLevel(2999));
		Assert.Equal(8, Util.GetArenaLevel(99999));
		// Each arena's minimum points lead back to that arena; arena 9's 4000 points still give 8.
		for (int level = 1; level <= 8; level++)
			Assert.Equal(level, Util.GetArenaLevel(Util.GetMinPointsRequiredForArenaLevel(level)));
		Assert.Equal(8, Util.GetArenaLevel(Util.GetMinPointsRequiredForArenaLevel(9)));
	}
}
