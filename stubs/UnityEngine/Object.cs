// Stand-in for Unity's UnityEngine.Object: the host engine is not on this machine; only what the
// game calls. A destroyed object compares equal to null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal string m_name = "";
		internal bool m_destroyed;

		public string name
		{
			get
			{
				Component c = this as Component;
				if (c != null)
					return c.m_gameObject == null ? null : c.m_gameObject.m_name;
				return m_name;
			}
			set
			{
				Component c = this as Component;
				if (c != null)
					c.m_gameObject.m_name = value;
				else
					m_name = value;
			}
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.m_destroyed;
			bool yNull = ReferenceEquals(y, null) || y.m_destroyed;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_destroyed;
		}

		// ---- destroy ----

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null))
				PlayerLoop.Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			PlayerLoop.DestroyNow(obj);
		}

		/// <summary>Keeps the object's root through scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.m_gameObject;
			if (go == null)
				return;
			Transform root = go.m_transform;
			while (root.m_parent != null)
				root = root.m_parent;
			if (root.m_gameObject.m_scene != PlayerLoop.AssetScene)
				root.m_gameObject.m_scene = PlayerLoop.KeptScene;
		}

		// ---- find ----

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjects(type, true, false, true);
			return found.Length == 0 ? null : found[0];
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])FindObjects(typeof(T), true, false, false);
		}

		// GameObjects or components of the given type, in scene order, as an array of that type.
		internal static Object[] FindObjects(Type type, bool activeOnly, bool includeAssets, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in PlayerLoop.AllObjects(activeOnly, includeAssets))
			{
				if (type.IsInstanceOfType(go))
					found.Add(go);
				else
					foreach (Component c in go.m_components)
						if (type.IsInstanceOfType(c))
							found.Add(c);
				if (firstOnly && found.Count > 0)
					break;
			}
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				array.SetValue(found[i], i);
			return (Object[])array;
		}

		// ---- instantiate ----

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, true);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Clone(original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Clone(original, parent, worldPositionStays);
		}

		// Copies the object tree of a GameObject or Component: every component's fields are copied,
		// references into the copied tree pointing at the copies. Other objects are copied shallowly.
		static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(original, null) || original.m_destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.m_gameObject;
			if (source == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(source, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				Component from = pair.Key as Component;
				if (from != null)
					CopyFields(from, (Component)pair.Value, map);
			}
			root.m_name = source.m_name + "(Clone)";
			Transform t = root.m_transform;
			if (parent == null)
			{
				t.m_localPosition = source.m_transform.position;
				t.m_localRotation = source.m_transform.WorldRotation;
				PlayerLoop.s_roots.Add(root);
			}
			else
			{
				Vector3 world = source.m_transform.position;
				t.m_parent = parent;
				parent.m_children.Add(t);
				if (worldPositionStays)
					t.position = world;
			}
			PlayerLoop.RefreshTree(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.m_name, false);
			copy.m_activeSelf = source.m_activeSelf;
			copy.tag = source.tag;
			map[source] = copy;
			foreach (Component c in source.m_components)
			{
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_gameObject = copy;
				copy.m_components.Add(cc);
				map[c] = cc;
				MonoBehaviour b = cc as MonoBehaviour;
				if (b != null)
					PlayerLoop.s_behaviours.Add(b);
			}
			copy.m_transform = (Transform)copy.m_components[0];
			foreach (Transform child in source.m_transform.m_children)
			{
				GameObject childCopy = CloneTree(child.m_gameObject, map);
				childCopy.m_transform.m_parent = copy.m_transform;
				copy.m_transform.m_children.Add(childCopy.m_transform);
			}
			return copy;
		}

		static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			Behaviour fromBehaviour = from as Behaviour;
			if (fromBehaviour != null)
				((Behaviour)to).m_enabled = fromBehaviour.m_enabled;
			Transform fromTransform = from as Transform;
			if (fromTransform != null)
				fromTransform.CopyLocalTo((Transform)to);
			for (Type t = from.GetType(); t != null && !IsCoreType(t); t = t.BaseType)
				CopyDeclaredFields(t, from, to, map, true);
		}

		static void CopyDeclaredFields(Type t, object from, object to, Dictionary<object, object> map, bool keepFreshState)
		{
			// Every instance field is copied here, private and [NonSerialized] ones included.
			// Unity's Instantiate copies only serialized fields (public or marked
			// [SerializeField]), so a private field there keeps the value the new instance gave
			// it. Here it takes the original's value, or a copy of it. The one exception is a
			// reference field that the new instance already filled and whose value is not of a
			// copied kind.
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				object value = f.GetValue(from);
				// A field Unity would not serialize, that the new instance already filled itself
				// (a collection made by a field initializer), keeps its own fresh value.
				if (keepFreshState && !ReferenceEquals(value, null) && !IsCopied(value.GetType()) && !f.FieldType.IsValueType && f.GetValue(to) != null)
					continue;
				f.SetValue(to, Remap(value, map));
			}
		}

		// Values Instantiate copies (not just shares): objects, arrays, lists, serializable classes.
		static bool IsCopied(Type t)
		{
			return t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsArray
				|| (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || IsDeepCopied(t);
		}

		static bool IsDeepCopied(Type t)
		{
			if (t.IsValueType || t.IsArray || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
				return false;
			for (Type b = t; b != null; b = b.BaseType)
				if (b.FullName == "UnityEngine.Events.UnityEventBase")
					return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
				return value;
			object mapped;
			if (map.TryGetValue(value, out mapped))
				return mapped;
			if (value is Object)
				return value;
			Type type = value.GetType();
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
					return value;
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in (IList)value)
					copy.Add(Remap(item, map));
				return copy;
			}
			if (IsDeepCopied(type))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					CopyDeclaredFields(t, value, copy, map, false);
				return copy;
			}
			return value;
		}
	}
}
