// Stand-in for Unity's Coroutine and WaitForSeconds: the host engine is not on this machine; only
// what the game calls. PlayerLoop resumes coroutines once a frame, after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal bool m_done;
		// Nested enumerators (yield return anotherEnumerator) run on top of the one that yielded them.
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		object m_wait;
		int m_waitFrame;
		double m_waitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
			m_stack.Push(routine);
		}

		// A yield resumes on a later frame, once what it waits for is over.
		internal bool Ready
		{
			get
			{
				if (PlayerLoop.s_frame <= m_waitFrame)
					return false;
				if (m_wait is WaitForSeconds)
					return PlayerLoop.s_time + 1e-9 >= m_waitUntil;
				WWW www = m_wait as WWW;
				if (www != null)
					return www.isDone;
				Coroutine other = m_wait as Coroutine;
				if (other != null)
					return other.m_done;
				return true;
			}
		}

		// Runs the routine up to its next yield (or its end).
		internal void Advance()
		{
			while (m_stack.Count > 0 && !m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					m_done = true;
					return;
				}
				if (m_done)
					return;
				if (!more)
				{
					m_stack.Pop();
					continue;
				}
				object yielded = top.Current;
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null)
				{
					m_stack.Push(nested);
					continue;
				}
				m_wait = yielded;
				m_waitFrame = PlayerLoop.s_frame;
				WaitForSeconds seconds = yielded as WaitForSeconds;
				if (seconds != null)
					m_waitUntil = PlayerLoop.s_time + seconds.m_seconds;
				return;
			}
			m_done = true;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}
}
