// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the host engine is not on this
// machine; only what the game calls. PlayerLoop sends the messages (Awake, Start, Update...).
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.m_transform; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return m_gameObject.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>();
		}

		public T GetComponentInParent<T>()
		{
			return m_gameObject.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b != null && m_gameObject != null)
					PlayerLoop.Refresh(b);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnabled;

		/// <summary>Runs the routine up to its first yield now, the rest in later frames.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			PlayerLoop.s_coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null)
				PlayerLoop.StopCoroutines(this, routine);
		}

		/// <summary>Calls the named method of this component after time seconds.</summary>
		public void Invoke(string methodName, float time)
		{
			PlayerLoop.AddInvoke(this, methodName, time);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
