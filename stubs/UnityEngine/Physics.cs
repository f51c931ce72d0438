// Stand-in for Unity's physics types: the host engine is not on this machine; only what the game calls.
// There is no physics world here: colliders hold their values and raycasts hit nothing.

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
	}

	public class BoxCollider2D : Behaviour
	{
	}

	public struct RaycastHit
	{
		public Transform transform { get; }
		public Vector3 point { get; }
	}

	public struct RaycastHit2D
	{
		public Transform transform { get; }
	}

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) { return new RaycastHit[0]; }
	}

	public static class Physics2D
	{
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return new RaycastHit2D[0]; }
	}
}
