using UnityEngine;

namespace CoreLibs.Core
{
	/// <summary>
	/// Watches one pending operation: Begin starts the clock, End stops it. When End does not come
	/// within the time, the message is reported through Globals' logger (and logged online once
	/// InitOnline has been called).
	/// </summary>
	public class TimeOutDetection : MonoBehaviour
	{
		private bool m_bDetecting = false;
		private float m_fTimeOut = 0f;
		private string m_strMessage = string.Empty;
		private bool m_bOnline = false;

		public void InitOnline()
		{
			m_bOnline = true;
		}

		public void Begin(float fTimeoutSecs, string strMessage)
		{
			m_fTimeOut = Time.time + fTimeoutSecs;
			m_strMessage = strMessage;
			m_bDetecting = true;
		}

		public void End()
		{
			m_bDetecting = false;
		}

		private void Update()
		{
			if (!m_bDetecting || Time.time < m_fTimeOut)
			{
				return;
			}

			m_bDetecting = false;
			Globals.LogError(m_strMessage);
			if (m_bOnline)
			{
				Globals.Instance().LogOnline(m_strMessage);
			}
		}
	}
}
