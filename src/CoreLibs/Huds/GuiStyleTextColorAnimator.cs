using System.Collections.Generic;
using UnityEngine;

using CoreLibs.Core;

namespace CoreLibs.Huds
{
	/// <summary>
	/// Flashes the text colour of a copy of a GUIStyle along colour keyframes. Keyframe i's time is
	/// the time to blend from its colour to the next keyframe's colour (the last one blends back to
	/// the first); one flash runs through all keyframes, and a started flash repeats nNofFlashes
	/// times, then holds the last keyframe's colour. Each flash is started for a state number, so a
	/// caller can flash again only when its state changes.
	/// </summary>
	public class GuiStyleTextColorAnimator
	{
		private GUIStyle m_guiStyleCur;
		private int m_nNofFlashes;
		private float m_fTblendIn;
		private bool m_bBlendIn;
		private List<TimeColorTuple> m_arTimeColorTuples;

		private int m_nCurStateFlashing = -1;
		private bool m_bFlashing = false;
		private float m_fTimeStart = 0f;
		private Color m_colorStart;

		/// <summary>
		/// With bBlendIn, a flash first blends from the colour shown to the first keyframe's
		/// colour in fTblendIn seconds; otherwise it starts at the first keyframe's colour.
		/// </summary>
		public GuiStyleTextColorAnimator(GUIStyle guiStyleTemplate, int nNofFlashes, float fTblendIn, bool bBlendIn, params TimeColorTuple[] arTimeColorTuples)
		{
			m_nNofFlashes = nNofFlashes;
			m_fTblendIn = fTblendIn;
			m_bBlendIn = bBlendIn;
			m_arTimeColorTuples = new List<TimeColorTuple>(arTimeColorTuples);
			SetGuiStyleTemplate(guiStyleTemplate);
		}

		/// <summary>
		/// The live keyframes: changes to the list take effect in the next Update.
		/// </summary>
		public List<TimeColorTuple> GetTimeColorTuples()
		{
			return m_arTimeColorTuples;
		}

		public void Update()
		{
			if (!m_bFlashing)
			{
				return;
			}

			float fTime = Time.time - m_fTimeStart;
			if (m_bBlendIn)
			{
				if (fTime < m_fTblendIn)
				{
					m_guiStyleCur.normal.textColor = Color.Lerp(m_colorStart, m_arTimeColorTuples[0].m_color, fTime / m_fTblendIn);
					return;
				}
				fTime -= m_fTblendIn;
			}

			float fTimeFlash = 0f;
			for (int i = 0; i < m_arTimeColorTuples.Count; i++)
			{
				fTimeFlash += m_arTimeColorTuples[i].m_fTime;
			}

			if (fTimeFlash <= 0f || fTime >= fTimeFlash * m_nNofFlashes)
			{
				m_bFlashing = false;
				m_guiStyleCur.normal.textColor = m_arTimeColorTuples[m_arTimeColorTuples.Count - 1].m_color;
				return;
			}

			fTime = fTime % fTimeFlash;
			for (int i = 0; i < m_arTimeColorTuples.Count; i++)
			{
				TimeColorTuple timeColorTuple = m_arTimeColorTuples[i];
				if (fTime < timeColorTuple.m_fTime)
				{
					Color colorNext = m_arTimeColorTuples[(i + 1) % m_arTimeColorTuples.Count].m_color;
					m_guiStyleCur.normal.textColor = Color.Lerp(timeColorTuple.m_color, colorNext, fTime / timeColorTuple.m_fTime);
					return;
				}
				fTime -= timeColorTuple.m_fTime;
			}
		}

		public GUIStyle GetCurGuiStyle()
		{
			return m_guiStyleCur;
		}

		/// <summary>
		/// The style is copied; the colour shown so far is kept.
		/// </summary>
		public void SetGuiStyleTemplate(GUIStyle guiStyleTemplate)
		{
			GUIStyle guiStylePrev = m_guiStyleCur;
			m_guiStyleCur = new GUIStyle(guiStyleTemplate);
			if (guiStylePrev != null)
			{
				m_guiStyleCur.normal.textColor = guiStylePrev.normal.textColor;
			}
		}

		/// <summary>
		/// The state of the last flash started, or -1 before the first.
		/// </summary>
		public int GetCurStateFlashing()
		{
			return m_nCurStateFlashing;
		}

		public void StartFlashingOnNewStateOrPrevFinished(int nState)
		{
			if (nState != m_nCurStateFlashing || !m_bFlashing)
			{
				StartFlashing(nState);
			}
		}

		public void StartFlashingOnNewState(int nState)
		{
			if (nState != m_nCurStateFlashing)
			{
				StartFlashing(nState);
			}
		}

		public void StartFlashing(int nState)
		{
			m_nCurStateFlashing = nState;
			m_bFlashing = true;
			m_fTimeStart = Time.time;
			m_colorStart = m_guiStyleCur.normal.textColor;
		}
	}
}
