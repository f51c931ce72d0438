// Stand-in for Unity's UnityEngine.Events: the host engine is not on this machine; only what the game calls.
// An event keeps its listeners in the order added; Invoke calls each of them in that order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> listeners = new List<Delegate>();

		public void RemoveAllListeners() { listeners.Clear(); }
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { listeners.Add(call); }

		/// <summary>Listeners added while it runs are called from the next Invoke on.</summary>
		public void Invoke()
		{
			foreach (Delegate call in listeners.ToArray()) ((UnityAction)call)();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

		/// <summary>Listeners added while it runs are called from the next Invoke on.</summary>
		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in listeners.ToArray()) ((UnityAction<T0>)call)(arg0);
		}
	}
}
