// Stand-in for Unity's MonoBehaviour and its coroutines: StartCoroutine runs the routine up to its
// first yield at once; EngineHost resumes it after `yield return null` (next frame), WaitForSeconds,
// WaitForEndOfFrame, a yielded Coroutine, or a yielded IEnumerator (run nested;
// a CustomYieldInstruction such as WWW is one, waited on while keepWaiting).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bStarted = false;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			EngineHost.StartCoroutine(co);
			return co;
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this, null);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_bDone = false;
		internal object m_waitingOn = null;
		internal int m_nYieldFrame = 0;
		internal float m_fResumeTime = 0f;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
			m_stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_fSeconds;

		public WaitForSeconds(float seconds)
		{
			m_fSeconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}
}
