// Stand-in for Unity's player loop: the host engine is not on this machine. The host program and
// tests drive frames with Step/Run; this class also keeps the scene graph and the message tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		// Where a root object lives: the active scene, the DontDestroyOnLoad scene, or outside any
		// scene as a prefab asset (not found, not updated, only instantiated).
		internal const int ActiveScene = 0, KeptScene = 1, AssetScene = 2;

		internal static readonly List<GameObject> s_roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, double due)> s_invokes = new List<(MonoBehaviour, string, double)>();
		static readonly List<Object> s_pendingDestroy = new List<Object>();
		static readonly List<(Object obj, double due)> s_delayedDestroy = new List<(Object, double)>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Type[] s_boolArg = { typeof(bool) };
		internal static string s_sceneName = "";
		static string s_pendingScene;
		internal static double s_time;
		internal static int s_frame;

		/// <summary>Set by Application.Quit; Run stops when it is set.</summary>
		public static bool QuitRequested { get; set; }

		/// <summary>Called on a scene load with the scene's name, once the old scene's objects are
		/// gone, to build the new scene's objects (the scene files are not on this machine).</summary>
		public static Action<string> SceneBuilder;

		/// <summary>A new root object outside every scene, like a prefab asset: Find does not see
		/// it, it gets no messages and no scene load destroys it; Instantiate copies it into the
		/// scene. Parent children under it before adding their components, so none of them awakes.</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.m_scene = AssetScene;
			return go;
		}

		/// <summary>One frame: Start (first frame of each component), Update, coroutines,
		/// LateUpdate, OnGUI, due Invoke calls, then the destroys and scene load asked for.</summary>
		public static void Step(float deltaTime)
		{
			s_frame++;
			Time.deltaTime = deltaTime;
			s_time += deltaTime;
			s_behaviours.RemoveAll(b => b.m_destroyed);
			MonoBehaviour[] list = s_behaviours.ToArray();
			foreach (MonoBehaviour b in list)
			{
				if (!b.m_destroyed && !b.m_started && b.m_onEnabled)
				{
					b.m_started = true;
					Send(b, "Start");
				}
			}
			foreach (MonoBehaviour b in list)
				if (!b.m_destroyed && b.m_started && b.m_onEnabled)
					Send(b, "Update");
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done)
					continue;
				if (co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy)
					co.m_done = true;
				else if (co.Ready)
					co.Advance();
			}
			s_coroutines.RemoveAll(c => c.m_done);
			foreach (MonoBehaviour b in list)
				if (!b.m_destroyed && b.m_started && b.m_onEnabled)
					Send(b, "LateUpdate");
			foreach (MonoBehaviour b in list)
				if (!b.m_destroyed && b.m_started && b.m_onEnabled)
					Send(b, "OnGUI");
			for (int i = 0; i < s_invokes.Count; i++)
			{
				var inv = s_invokes[i];
				if (inv.due > s_time + 1e-9)
					continue;
				s_invokes.RemoveAt(i--);
				if (inv.owner.m_destroyed)
					continue;
				MethodInfo m = FindMethod(inv.owner.GetType(), inv.method, Type.EmptyTypes);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
				else
					Call(inv.owner, m, null);
			}
			for (int i = 0; i < s_delayedDestroy.Count; i++)
			{
				if (s_delayedDestroy[i].due <= s_time + 1e-9)
				{
					s_pendingDestroy.Add(s_delayedDestroy[i].obj);
					s_delayedDestroy.RemoveAt(i--);
				}
			}
			while (s_pendingDestroy.Count > 0)
			{
				Object o = s_pendingDestroy[0];
				s_pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			if (s_pendingScene != null)
			{
				string scene = s_pendingScene;
				s_pendingScene = null;
				s_sceneName = scene;
				foreach (GameObject root in s_roots.ToArray())
					if (root.m_scene == ActiveScene)
						DestroyNow(root);
				if (SceneBuilder != null)
					SceneBuilder(scene);
			}
		}

		/// <summary>Steps frames of frameTime until seconds of game time passed or Application.Quit
		/// was called. While a WWW request is under way a frame takes at least frameTime of real
		/// time, so that game time does not run ahead of the network.</summary>
		public static void Run(float seconds, float frameTime)
		{
			double end = s_time + seconds - 1e-6;
			Stopwatch watch = Stopwatch.StartNew();
			while (!QuitRequested && s_time < end)
			{
				while (WWW.s_pending > 0 && watch.Elapsed.TotalSeconds < frameTime)
					Thread.Sleep(1);
				watch.Restart();
				Step(frameTime);
			}
		}

		/// <summary>Sends OnApplicationPause(paused) to the components of active objects.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_destroyed || !b.m_awoken || !b.gameObject.activeInHierarchy)
					continue;
				MethodInfo m = FindMethod(b.GetType(), "OnApplicationPause", s_boolArg);
				if (m != null)
					Call(b, m, new object[] { paused });
			}
		}

		/// <summary>Sends OnApplicationQuit to the components of active objects.</summary>
		public static void ApplicationQuit()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (!b.m_destroyed && b.m_awoken && b.gameObject.activeInHierarchy)
					Send(b, "OnApplicationQuit");
		}

		/// <summary>For tests: drops every object (no messages), the scene state, time, coroutines,
		/// invokes, destroy queues and the quit flag.</summary>
		public static void Reset()
		{
			foreach (GameObject root in s_roots)
				foreach (GameObject go in Subtree(root))
				{
					go.m_destroyed = true;
					foreach (Component c in go.m_components)
						c.m_destroyed = true;
				}
			s_roots.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_pendingDestroy.Clear();
			s_delayedDestroy.Clear();
			s_pendingScene = null;
			s_sceneName = "";
			s_time = 0;
			s_frame = 0;
			Time.deltaTime = 0;
			QuitRequested = false;
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name, Type[] args)
		{
			lock (s_methods)
			{
				MethodInfo found;
				if (s_methods.TryGetValue((type, name), out found))
					return found;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
					found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
				s_methods[(type, name)] = found;
				return found;
			}
		}

		internal static void Send(MonoBehaviour b, string message)
		{
			MethodInfo m = FindMethod(b.GetType(), message, Type.EmptyTypes);
			if (m != null)
				Call(b, m, null);
		}

		static void Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				IEnumerator routine = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null) as IEnumerator;
				if (routine != null)
					b.StartCoroutine(routine);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// Brings Awake/OnEnable/OnDisable of a component in line with its object's state.
		internal static void Refresh(MonoBehaviour b)
		{
			if (b.m_destroyed)
				return;
			bool active = b.gameObject.activeInHierarchy;
			if (active && !b.m_awoken)
			{
				b.m_awoken = true;
				Send(b, "Awake");
				if (b.m_destroyed)
					return;
				active = b.gameObject.activeInHierarchy;
			}
			bool on = active && b.m_enabled;
			if (on != b.m_onEnabled)
			{
				b.m_onEnabled = on;
				Send(b, on ? "OnEnable" : "OnDisable");
			}
			if (!active)
				StopCoroutines(b, null);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (GameObject g in Subtree(go))
				foreach (Component c in g.m_components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null)
						Refresh(b);
				}
		}

		// Pre-order list of an object and all its descendants, inactive ones included.
		internal static List<GameObject> Subtree(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(go.m_transform, list);
			return list;
		}

		static void AddSubtree(Transform t, List<GameObject> list)
		{
			list.Add(t.m_gameObject);
			foreach (Transform child in t.m_children)
				AddSubtree(child, list);
		}

		// Every object of every root, depth first in order; active ones only (inactive branches are
		// skipped) and assets only when asked.
		internal static IEnumerable<GameObject> AllObjects(bool activeOnly, bool includeAssets)
		{
			Stack<Transform> stack = new Stack<Transform>();
			for (int i = s_roots.Count - 1; i >= 0; i--)
				if (s_roots[i].m_scene != AssetScene || includeAssets)
					stack.Push(s_roots[i].m_transform);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				if (activeOnly && (!t.m_gameObject.m_activeSelf || t.m_gameObject.m_scene == AssetScene && t.m_parent == null))
					continue;
				yield return t.m_gameObject;
				for (int i = t.m_children.Count - 1; i >= 0; i--)
					stack.Push(t.m_children[i]);
			}
		}

		// ---- coroutines, invokes, destroys, scenes ----

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_coroutines)
				if (ReferenceEquals(co.m_owner, owner) && (routine == null || ReferenceEquals(co.m_routine, routine)))
					co.m_done = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			s_invokes.Add((owner, method, s_time + delay));
		}

		internal static void Destroy(Object o, float delay)
		{
			if (delay > 0)
				s_delayedDestroy.Add((o, s_time + delay));
			else if (!s_pendingDestroy.Exists(p => ReferenceEquals(p, o)))
				s_pendingDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.m_destroyed)
				return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				List<GameObject> tree = Subtree(go);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray())
					{
						MonoBehaviour b = c as MonoBehaviour;
						if (b != null && b.m_onEnabled && !b.m_destroyed)
						{
							b.m_onEnabled = false;
							Send(b, "OnDisable");
						}
					}
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray())
					{
						MonoBehaviour b = c as MonoBehaviour;
						if (b != null && b.m_awoken && !b.m_destroyed)
							Send(b, "OnDestroy");
					}
				go.m_transform.Detach();
				foreach (GameObject g in tree)
				{
					g.m_destroyed = true;
					foreach (Component c in g.m_components)
						c.m_destroyed = true;
				}
				return;
			}
			if (o is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Component comp = o as Component;
			if (comp != null)
			{
				MonoBehaviour b = comp as MonoBehaviour;
				if (b != null && b.m_onEnabled)
				{
					b.m_onEnabled = false;
					Send(b, "OnDisable");
				}
				if (b != null && b.m_awoken)
					Send(b, "OnDestroy");
				comp.gameObject.m_components.RemoveAll(c => ReferenceEquals(c, comp));
			}
			o.m_destroyed = true;
		}

		internal static void LoadScene(string name)
		{
			s_pendingScene = name;
		}
	}
}
