/// <summary>
/// Rectangle given by two corner points; nothing orders them.
/// </summary>
public class cRect
{
	public v3d topLeft;
	public v3d bottomRight;

	public cRect(v3d topLeft, v3d bottomRight) {
		this.topLeft = topLeft; this.bottomRight = bottomRight;
	}
}

public static class cGameutil
{
	/// <summary>
	/// ifPositive for a goal direction above 0, ifNegative otherwise.
	/// </summary>
	public static int convertGoalDir(int goalDir, int ifPositive, int ifNegative) {
		if (goalDir > 0) { return ifPositive; }
		return ifNegative;
	}

	/// <summary>
	/// Reads a flat list of pairs (x0, s0, x1, s1, ...) in rising x: the score at x is interpolated
	/// linearly between the pairs around it, and held at s0 before x0 and at the last score after
	/// the last x.
	/// </summary>
	public static float scoreFromArray(float x, float[] pairs) {
		if (x <= pairs[0]) { return pairs[1]; }
		for (int i = 2; i + 1 < pairs.Length; i += 2) {
			if (x <= pairs[i]) {
				float x0 = pairs[i - 2], s0 = pairs[i - 1];
				return s0 + (x - x0) / (pairs[i] - x0) * (pairs[i + 1] - s0);
			}
		}
		return pairs[pairs.Length - 1];
	}

	/// <summary>
	/// Whether p lies in the rect in the x-z plane (edges included), whichever way round its
	/// corners are.
	/// </summary>
	public static bool inVerticalRectX(v3d p, cRect r) {
		float minX = System.MathF.Min(r.topLeft.vx, r.bottomRight.vx);
		float maxX = System.MathF.Max(r.topLeft.vx, r.bottomRight.vx);
		float minZ = System.MathF.Min(r.topLeft.vz, r.bottomRight.vz);
		float maxZ = System.MathF.Max(r.topLeft.vz, r.bottomRight.vz);
		return p.vx >= minX && p.vx <= maxX && p.vz >= minZ && p.vz <= maxZ;
	}
}
