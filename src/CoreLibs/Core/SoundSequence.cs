using System.Collections.Generic;
using UnityEngine;
using CoreLibs.Functors;

namespace CoreLibs.Core
{
	/// <summary>
	/// Plays queued sounds one after another on this object's AudioSource. Each entry waits its
	/// delay, takes its clip from Globals.GetAudioClip, plays it at its volume and looping, runs its
	/// start functor, and after the clip's length runs its end functor and goes to the next.
	/// </summary>
	public class SoundSequence : MonoBehaviour
	{
		private AudioSource m_audioSource = null;
		private List<SoundSequenceSpec> m_listQueue = new List<SoundSequenceSpec>();
		private SoundSequenceSpec m_specCur = null;
		private SoundSequenceSpecMeta m_metaCur = new SoundSequenceSpecMeta();

		/// <summary>
		/// Replaces the sound playing (its end functor does not run); the queued ones follow it.
		/// </summary>
		public void SpeakNow(string strSound, float fDelaySecs, IFunctor ftrAtStart, IFunctor ftrAtEnd, float fVolume, bool bLooping)
		{
			if (m_specCur != null && m_metaCur.GetAudioSource() != null)
			{
				m_metaCur.GetAudioSource().Stop();
			}
			m_specCur = null;
			m_listQueue.Insert(0, new SoundSequenceSpec(strSound, fDelaySecs, ftrAtStart, ftrAtEnd, fVolume, bLooping));
			Advance();
		}

		/// <summary>
		/// Queues the sound after the current ones.
		/// </summary>
		public void PostSpeak(string strSound, float fDelaySecs, IFunctor ftrAtStart, IFunctor ftrAtEnd, float fVolume, bool bLooping)
		{
			m_listQueue.Add(new SoundSequenceSpec(strSound, fDelaySecs, ftrAtStart, ftrAtEnd, fVolume, bLooping));
			Advance();
		}

		public void AddSoundsAr(SoundSequenceSpec[] arSoundSequenceSpecs)
		{
			m_listQueue.AddRange(arSoundSequenceSpecs);
			Advance();
		}

		/// <summary>
		/// Nothing queued or playing (a looping sound keeps its sequence busy).
		/// </summary>
		public bool IsIdle()
		{
			return m_specCur == null && m_listQueue.Count == 0 && (m_audioSource == null || !m_audioSource.isPlaying);
		}

		private void Update()
		{
			Advance();
		}

		private void Advance()
		{
			while (true)
			{
				if (m_specCur == null)
				{
					if (m_listQueue.Count == 0)
					{
						return;
					}
					m_specCur = m_listQueue[0];
					m_listQueue.RemoveAt(0);
					m_metaCur.Reset();
					m_metaCur.SetTimeSetAsCur(Time.time);
				}

				if (m_metaCur.GetAudioSource() == null)
				{
					if (Time.time - m_metaCur.GetTimeSetAsCur() < m_specCur.m_fDelaySecs)
					{
						return;
					}
					Play(m_specCur);
					m_metaCur.SetTimeSetAsCur(Time.time);
				}

				AudioClip audioClip = m_metaCur.GetAudioClip();
				float fLength = audioClip != null ? audioClip.length : 0f;
				if (Time.time - m_metaCur.GetTimeSetAsCur() < fLength)
				{
					return;
				}

				// Cleared before the end functor runs, so the functor may queue or speak anew.
				SoundSequenceSpec specDone = m_specCur;
				m_specCur = null;
				FunctorUtils.DoFunctor(specDone.m_ftrAtEnd);
			}
		}

		private void Play(SoundSequenceSpec spec)
		{
			if (m_audioSource == null)
			{
				m_audioSource = GetComponent<AudioSource>();
				if (m_audioSource == null)
				{
					m_audioSource = gameObject.AddComponent<AudioSource>();
				}
			}

			AudioClip audioClip = Globals.GetAudioClip(spec.m_strSound);
			if (audioClip == null)
			{
				Debug.LogWarning("No audio clip: " + spec.m_strSound);
			}

			m_audioSource.clip = audioClip;
			m_audioSource.volume = spec.m_fVolume;
			m_audioSource.loop = spec.m_bLooping;
			if (audioClip != null)
			{
				m_audioSource.Play();
			}

			m_metaCur.SetAudioClip(audioClip);
			m_metaCur.SetAudioSource(m_audioSource);
			FunctorUtils.DoFunctor(spec.m_ftrAtStart);
		}
	}
}
