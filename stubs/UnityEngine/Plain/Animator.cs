// Stand-in for Unity's Animator: it holds the parameters set on it and runs no state machine.
// A trigger set with SetTrigger reads as true through GetBool, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, bool> m_dicBools = new Dictionary<string, bool>();
		private readonly Dictionary<string, float> m_dicFloats = new Dictionary<string, float>();

		public void SetBool(string name, bool value)
		{
			m_dicBools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool value;
			return m_dicBools.TryGetValue(name, out value) && value;
		}

		public void SetFloat(string name, float value)
		{
			m_dicFloats[name] = value;
		}

		public float GetFloat(string name)
		{
			float value;
			return m_dicFloats.TryGetValue(name, out value) ? value : 0f;
		}

		public void SetTrigger(string name)
		{
			m_dicBools[name] = true;
		}
	}
}
