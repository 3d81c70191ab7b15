// Stand-in for UnityEngine.YieldInstruction, WaitForSeconds and Coroutine (Unity 4 engine); not the real engine.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float _seconds) { m_seconds = _seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		readonly IEnumerator m_routine;
		internal bool m_done;
		object m_wait;
		double m_resumeTime;
		int m_stepFrame;

		internal Coroutine(MonoBehaviour _owner, IEnumerator _routine)
		{
			m_owner = _owner;
			m_routine = _routine;
		}

		// A step resumes at the earliest in the next frame, once what it yielded is over.
		internal bool Ready()
		{
			if (Time.frameCount <= m_stepFrame) return false;
			switch (m_wait)
			{
				case WaitForSeconds _: return Time.s_time + 1e-6 >= m_resumeTime;
				case WWW www: return www.isDone;
				case Coroutine co: return co.m_done;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		internal void Step()
		{
			m_stepFrame = Time.frameCount;
			try
			{
				if (!m_routine.MoveNext())
				{
					Finish();
					return;
				}
			}
			catch (Exception e) when (!Host.ThrowExceptions)
			{
				Debug.LogError(e);
				Finish();
				return;
			}
			catch
			{
				m_done = true;
				throw;
			}
			m_wait = m_routine.Current;
			if (m_wait is WaitForSeconds ws) m_resumeTime = Time.s_time + ws.m_seconds;
			else if (m_wait is IEnumerator nested) m_wait = m_owner.StartCoroutine(nested);
		}

		// Like Unity, a coroutine waiting on this one goes on at once, in the same frame.
		void Finish()
		{
			m_done = true;
			foreach (Coroutine co in Host.s_coroutines.ToArray())
				if (ReferenceEquals(co.m_wait, this) && !co.m_done && co.m_owner.gameObject.Live) co.Step();
		}
	}
}
