// Stand-in for Unity's AnimationCurve and AnimationClip.SetCurve, so tests can give a legacy clip
// curves that Animation.Sample applies: each enabled state poses the transforms its clip's curves
// name ("localPosition.x/y/z", at the state's time). Curves are linear between their two keys and
// hold the end values outside them. SetCurve is an extension method here (an instance method in
// Unity); the call form is the same.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class AnimationCurve
	{
		private float m_fTimeStart;
		private float m_fValueStart;
		private float m_fTimeEnd;
		private float m_fValueEnd;

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			AnimationCurve curve = new AnimationCurve();
			curve.m_fTimeStart = timeStart;
			curve.m_fValueStart = valueStart;
			curve.m_fTimeEnd = timeEnd;
			curve.m_fValueEnd = valueEnd;
			return curve;
		}

		public float Evaluate(float time)
		{
			if (time <= m_fTimeStart || m_fTimeEnd <= m_fTimeStart)
				return m_fValueStart;
			if (time >= m_fTimeEnd)
				return m_fValueEnd;
			return m_fValueStart + (m_fValueEnd - m_fValueStart) * (time - m_fTimeStart) / (m_fTimeEnd - m_fTimeStart);
		}
	}

	public static class AnimationClipCurves
	{
		private class Binding
		{
			public string m_strPath;
			public string m_strProperty;
			public AnimationCurve m_curve;
		}

		private static readonly ConditionalWeakTable<AnimationClip, List<Binding>> s_tableCurves = new ConditionalWeakTable<AnimationClip, List<Binding>>();

		public static void SetCurve(this AnimationClip clip, string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			s_tableCurves.GetOrCreateValue(clip).Add(new Binding { m_strPath = relativePath, m_strProperty = propertyName, m_curve = curve });
		}

		// Called by Animation.Sample.
		internal static void Sample(Animation animation, List<AnimationState> listStates)
		{
			foreach (AnimationState state in listStates)
			{
				List<Binding> listBindings;
				if (!state.enabled || state.clip == null || !s_tableCurves.TryGetValue(state.clip, out listBindings))
					continue;
				foreach (Binding binding in listBindings)
				{
					Transform tr = binding.m_strPath == "" ? animation.transform : animation.transform.Find(binding.m_strPath);
					if (tr == null)
						continue;
					Vector3 v3 = tr.localPosition;
					float fValue = binding.m_curve.Evaluate(state.time);
					if (binding.m_strProperty == "localPosition.x")
						v3.x = fValue;
					else if (binding.m_strProperty == "localPosition.y")
						v3.y = fValue;
					else if (binding.m_strProperty == "localPosition.z")
						v3.z = fValue;
					tr.localPosition = v3;
				}
			}
		}
	}
}
