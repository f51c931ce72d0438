/// <summary>
/// The first hit found along a sampled ball path (p3d.collidePoints). A post or force-field hit has
/// postIndex above -1; a boundary crossing has hitBoundary set and boundaryInfo [kind, side], kind
/// 0 for an end line, 1 for a touchline, 2 for the goal mouth.
/// </summary>
public class cCollisionInfo
{
	public float t;
	public v3d pos;
	public v3d vel;
	public v3d p1;
	public v3d p2;
	public v3d pPos;
	public v3d pVel;
	public int postIndex;
	public bool hitBoundary;
	public int[] boundaryInfo;

	public cCollisionInfo() {}
}

/// <summary>
/// Earliest hit so far within one path segment: ratio along the segment (1 = none yet), the post
/// or field it hit (-1 = none), where, and the surface normal there.
/// </summary>
public class collideData
{
	public float ratio = 1f;
	public int postIndex = -1;
	public v3d pos;
	public v3d normal;

	public collideData() {}
}
