// Stand-in for Unity's Transform and RectTransform: the host engine is not on this machine; only
// what the game calls. World position is the parents' positions plus the local one (no parent
// rotation or scale applied to it); rotations compose as quaternions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps each object's parent, children and local position, rotation and scale, and moves an
	/// object between a parent's children and the scene roots held by PlayerLoop, refreshing its
	/// tree after each move. Rotations compose as unit quaternions, but unlike Unity, where a
	/// parent's rotation and scale also act on the child's position, the world position here is
	/// only the sum of local positions.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = new Quaternion(0f, 0f, 0f, 1f);
		internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);

		internal Transform()
		{
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_children.Count; i++)
				yield return m_children[i];
		}

		/// <summary>The child of that name, or the descendant at a path "a/b"; inactive ones too.</summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_children)
				{
					if (child.m_gameObject.m_name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, null) || parent.m_destroyed)
				parent = null;
			if (ReferenceEquals(parent, m_parent))
				return;
			Vector3 world = position;
			Quaternion worldRotation = WorldRotation;
			Transform root = this;
			while (root.m_parent != null)
				root = root.m_parent;
			Detach();
			m_parent = parent;
			if (parent != null)
				parent.m_children.Add(this);
			else
			{
				m_gameObject.m_scene = root.m_gameObject.m_scene;
				PlayerLoop.s_roots.Add(m_gameObject);
			}
			// Unlike Unity, which also keeps the world scale when worldPositionStays is true, this
			// stub keeps only the world position and rotation, and localScale is left as it was.
			if (worldPositionStays)
			{
				position = world;
				m_localRotation = parent == null ? worldRotation : Multiply(Inverse(parent.WorldRotation), worldRotation);
			}
			PlayerLoop.RefreshTree(m_gameObject);
		}

		public void SetAsLastSibling()
		{
			List<Transform> siblings = m_parent == null ? null : m_parent.m_children;
			if (siblings != null)
			{
				siblings.Remove(this);
				siblings.Add(this);
			}
			else if (PlayerLoop.s_roots.RemoveAll(g => ReferenceEquals(g, m_gameObject)) > 0)
				PlayerLoop.s_roots.Add(m_gameObject);
		}

		// Takes the object out of its parent's children (or the scene roots).
		internal void Detach()
		{
			if (m_parent != null)
				m_parent.m_children.RemoveAll(t => ReferenceEquals(t, this));
			else
				PlayerLoop.s_roots.RemoveAll(g => ReferenceEquals(g, m_gameObject));
			m_parent = null;
		}

		internal virtual void CopyLocalTo(Transform to)
		{
			to.m_localPosition = m_localPosition;
			to.m_localRotation = m_localRotation;
			to.m_localScale = m_localScale;
		}

		// ---- position, rotation, scale ----

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Vector3 position
		{
			get
			{
				if (m_parent == null)
					return m_localPosition;
				Vector3 p = m_parent.position;
				return new Vector3(p.x + m_localPosition.x, p.y + m_localPosition.y, p.z + m_localPosition.z);
			}
			set
			{
				if (m_parent == null)
				{
					m_localPosition = value;
					return;
				}
				Vector3 p = m_parent.position;
				m_localPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
			}
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return ToEuler(m_localRotation); }
			set { m_localRotation = FromEuler(value.x, value.y, value.z); }
		}

		public Vector3 eulerAngles
		{
			get { return ToEuler(WorldRotation); }
			set
			{
				Quaternion q = FromEuler(value.x, value.y, value.z);
				m_localRotation = m_parent == null ? q : Multiply(Inverse(m_parent.WorldRotation), q);
			}
		}

		public Vector3 forward
		{
			get { return Rotate(WorldRotation, new Vector3(0f, 0f, 1f)); }
		}

		/// <summary>Rotates by Euler angles (degrees) around the object's own axes.</summary>
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			m_localRotation = Multiply(m_localRotation, FromEuler(xAngle, yAngle, zAngle));
		}

		/// <summary>Moves along the object's own axes.</summary>
		public void Translate(Vector3 translation)
		{
			Vector3 d = Rotate(WorldRotation, translation);
			Vector3 p = position;
			position = new Vector3(p.x + d.x, p.y + d.y, p.z + d.z);
		}

		internal Quaternion WorldRotation
		{
			get { return m_parent == null ? m_localRotation : Multiply(m_parent.WorldRotation, m_localRotation); }
		}

		static Quaternion Multiply(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			float tx = 2f * (q.y * v.z - q.z * v.y), ty = 2f * (q.z * v.x - q.x * v.z), tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}

		// Unity's order: around z, then x, then y.
		static Quaternion FromEuler(float x, float y, float z)
		{
			double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return Multiply(Multiply(qy, qx), qz);
		}

		static Vector3 ToEuler(Quaternion q)
		{
			double sinX = 2.0 * (q.w * q.x - q.y * q.z);
			double x = Math.Asin(Math.Max(-1.0, Math.Min(1.0, sinX)));
			double y, z;
			if (Math.Abs(sinX) > 0.99999)
			{
				y = Math.Atan2(-2.0 * (q.x * q.z - q.w * q.y), 1.0 - 2.0 * (q.y * q.y + q.z * q.z));
				z = 0;
			}
			else
			{
				y = Math.Atan2(2.0 * (q.x * q.z + q.w * q.y), 1.0 - 2.0 * (q.x * q.x + q.y * q.y));
				z = Math.Atan2(2.0 * (q.x * q.y + q.w * q.z), 1.0 - 2.0 * (q.x * q.x + q.z * q.z));
			}
			return new Vector3(Degrees(x), Degrees(y), Degrees(z));
		}

		static float Degrees(double radians)
		{
			double d = radians * 180.0 / Math.PI % 360.0;
			if (d < 0)
				d += 360.0;
			return (float)d;
		}
	}

	/// <summary>Anchors and pivot stay at the centre, so anchoredPosition is the local x, y and
	/// rect is sizeDelta around the pivot.</summary>
	public class RectTransform : Transform
	{
		internal Vector2 m_sizeDelta = new Vector2(100f, 100f);

		internal RectTransform()
		{
		}

		public Vector2 sizeDelta
		{
			get { return m_sizeDelta; }
			set { m_sizeDelta = value; }
		}

		public Vector2 anchoredPosition
		{
			get { return new Vector2(m_localPosition.x, m_localPosition.y); }
			set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
		}

		public Rect rect
		{
			get { return new Rect(-m_sizeDelta.x / 2f, -m_sizeDelta.y / 2f, m_sizeDelta.x, m_sizeDelta.y); }
		}

		public Vector2 offsetMin
		{
			get { return new Vector2(m_localPosition.x - m_sizeDelta.x / 2f, m_localPosition.y - m_sizeDelta.y / 2f); }
			set
			{
				Vector2 max = offsetMax;
				SetOffsets(value, max);
			}
		}

		public Vector2 offsetMax
		{
			get { return new Vector2(m_localPosition.x + m_sizeDelta.x / 2f, m_localPosition.y + m_sizeDelta.y / 2f); }
			set
			{
				Vector2 min = offsetMin;
				SetOffsets(min, value);
			}
		}

		void SetOffsets(Vector2 min, Vector2 max)
		{
			m_sizeDelta = new Vector2(max.x - min.x, max.y - min.y);
			m_localPosition = new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, m_localPosition.z);
		}

		internal override void CopyLocalTo(Transform to)
		{
			base.CopyLocalTo(to);
			RectTransform rt = to as RectTransform;
			if (rt != null)
				rt.m_sizeDelta = m_sizeDelta;
		}
	}
}
