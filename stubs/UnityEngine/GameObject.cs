// Stand-in for Unity's GameObject: the host engine is not on this machine; only what the game calls.
// Every GameObject's transform is a RectTransform, so UI code may cast it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal int m_scene = PlayerLoop.ActiveScene;
		string m_tag = "Untagged";

		/// <summary>A new active root object in the active scene.</summary>
		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		// Instantiate builds its copies bare (no transform, outside the scene) and fills them.
		internal GameObject(string name, bool inScene)
		{
			m_name = name;
			if (!inScene)
				return;
			m_transform = new RectTransform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			PlayerLoop.s_roots.Add(this);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return m_tag; }
			set { m_tag = value; }
		}

		public bool activeSelf
		{
			get { return m_activeSelf; }
		}

		/// <summary>Active itself and all its parents, in a scene (not a prefab asset).</summary>
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed)
					return false;
				for (Transform t = m_transform; ; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
						return false;
					if (t.m_parent == null)
						return t.m_gameObject.m_scene != PlayerLoop.AssetScene;
				}
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value)
				return;
			m_activeSelf = value;
			PlayerLoop.RefreshTree(this);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				PlayerLoop.s_behaviours.Add(b);
				PlayerLoop.Refresh(b);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_components)
				if (!c.m_destroyed && c is T)
					found.Add((T)(object)c);
			return found.ToArray();
		}

		/// <summary>This object's component first, active or not, then its children's, depth first;
		/// active children only, unless includeInactive.</summary>
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T own = GetComponent<T>();
			if (own != null)
				return own;
			List<T> found = new List<T>();
			CollectInChildren(m_transform, includeInactive || activeInHierarchy, found, true, includeInactive);
			return found.Count == 0 ? default(T) : found[0];
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			CollectInChildren(m_transform, activeInHierarchy, found, false, false);
			return found.ToArray();
		}

		static bool CollectInChildren<T>(Transform t, bool active, List<T> found, bool firstOnly, bool includeInactive)
		{
			if (!active)
				return false;
			foreach (Component c in t.m_gameObject.m_components)
			{
				if (!c.m_destroyed && c is T)
				{
					found.Add((T)(object)c);
					if (firstOnly)
						return true;
				}
			}
			foreach (Transform child in t.m_children)
				if (CollectInChildren(child, includeInactive || child.m_gameObject.m_activeSelf, found, firstOnly, includeInactive))
					return true;
			return false;
		}

		internal T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.activeInHierarchy)
					continue;
				foreach (Component c in t.m_gameObject.m_components)
					if (!c.m_destroyed && c is T)
						return (T)(object)c;
			}
			return default(T);
		}

		// ---- find ----

		/// <summary>The first active object of that name; "a/b" names a path of parents, a leading
		/// "/" a path from a root.</summary>
		public static GameObject Find(string name)
		{
			bool fromRoot = name.StartsWith("/");
			string[] path = name.TrimStart('/').Split('/');
			string last = path[path.Length - 1];
			foreach (GameObject go in PlayerLoop.AllObjects(true, false))
			{
				if (go.m_name != last)
					continue;
				Transform t = go.m_transform;
				int i = path.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.m_parent;
					if (t == null || t.m_gameObject.m_name != path[i])
						break;
				}
				if (i < 0 && (!fromRoot || t.m_parent == null))
					return go;
			}
			return null;
		}

		/// <summary>Active objects with that tag.</summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in PlayerLoop.AllObjects(true, false))
				if (go.m_tag == tag)
					found.Add(go);
			return found.ToArray();
		}
	}
}
