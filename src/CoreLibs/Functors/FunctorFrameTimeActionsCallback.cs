using System;
using UnityEngine;
using CoreLibs.Core;

namespace CoreLibs.Functors
{
	/// <summary>
	/// A timed action: once done, it runs its per-frame action every frame (from the ObjectsOwner
	/// that holds it) while GetTimeLoper goes from 0 to 1 over the time, then runs the finished
	/// functor.
	/// </summary>
	public class FunctorFrameTimeActionsCallback : IFunctor, ITimeUsage
	{
		private IFunctor m_ftrFinished = null;
		private float m_fTimeSecs = 0f;
		private string m_strName = string.Empty;
		private Action m_actionPerFrame = null;

		private bool m_bRunning = false;
		private float m_fTimeStart = 0f;
		private float m_fTimeLoper = 0f;

		public FunctorFrameTimeActionsCallback()
		{
		}

		public void Init(IFunctor ftrFinished, float fTimeSecs, string strName, Action actionPerFrame)
		{
			m_ftrFinished = ftrFinished;
			m_fTimeSecs = fTimeSecs;
			m_strName = strName;
			m_actionPerFrame = actionPerFrame;
			m_bRunning = false;
			m_fTimeLoper = 0f;
		}

		/// <summary>
		/// Starts the action; the per-frame action runs at once with the loper at 0.
		/// </summary>
		public void Do()
		{
			m_bRunning = true;
			m_fTimeStart = Time.time;
			m_fTimeLoper = 0f;
			if (m_actionPerFrame != null)
			{
				m_actionPerFrame();
			}
		}

		/// <summary>
		/// One frame of the running action; the last frame runs with the loper at 1 and then runs
		/// the finished functor.
		/// </summary>
		public void UpdateFrame()
		{
			if (!m_bRunning)
			{
				return;
			}

			m_fTimeLoper = m_fTimeSecs > 0f ? FloatOps.ClipToRange((Time.time - m_fTimeStart) / m_fTimeSecs, 0f, 1f) : 1f;
			if (m_actionPerFrame != null)
			{
				m_actionPerFrame();
			}

			if (m_fTimeLoper >= 1f)
			{
				m_bRunning = false;
				FunctorUtils.DoFunctor(m_ftrFinished);
			}
		}

		public float GetTimeLoper()
		{
			return m_fTimeLoper;
		}

		/// <summary>
		/// Stops the action; neither the per-frame action nor the finished functor runs again.
		/// </summary>
		public void Reset()
		{
			m_bRunning = false;
			m_ftrFinished = null;
			m_actionPerFrame = null;
		}
	}
}
