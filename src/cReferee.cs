/// <summary>
/// The referee's verdict on a challenge: isFoul above 0 means a foul.
/// </summary>
public class cFoulResult
{
	public int isFoul;

	public cFoulResult(int isFoul)
	{
		this.isFoul = isFoul;
	}
}

/// <summary>
/// Judges challenges between two close players (cPlayer.checkFoul calls it within 2 m).
/// </summary>
public static class cReferee
{
	/// <summary>
	/// A challenge is a foul with a chance that grows with the tackler's aggression (slot 0) and
	/// falls with his tackling (slot 11; a keeper's slot 13, as the tackle roll uses), plus a
	/// surcharge when he comes from behind the tackled player's run. The chances are chosen: 0.1
	/// base, +0.3 times aggression, -0.2 times tackling, +0.2 from behind. For example, an
	/// average tackler (0.35, 0.35) from the front fouls about 14% of the time.
	/// </summary>
	public static cFoulResult checkForFoul(cSoccerEngine soccerEngine, cPlayer tackled, cPlayer tackler, float delayTime)
	{
		float tackling = tackler.currentAttributes[11];
		if (tackler.teamPos == 1)
		{
			tackling = tackler.currentAttributes[13];
		}
		float chance = 0.1f + 0.3f * tackler.currentAttributes[0] - 0.2f * tackling;

		v3d tackledRun = tackled.getVelocity(delayTime);
		v3d toTackler = v3d.sub(tackler.getPosition(delayTime), tackled.getPosition(delayTime), true);
		if (v3d.dot(tackledRun, toTackler) < 0f)
		{
			chance += 0.2f;
		}

		if (soccerEngine.rand.Float() < chance)
		{
			return new cFoulResult(1);
		}
		return new cFoulResult(0);
	}
}
