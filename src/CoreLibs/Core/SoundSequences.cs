using System.Collections.Generic;
using UnityEngine;
using CoreLibs.Functors;

namespace CoreLibs.Core
{
	/// <summary>
	/// Plays sounds and sound sequences side by side: each call goes to an idle SoundSequence child
	/// (a new one is made when all are busy), each with its own AudioSource.
	/// </summary>
	public class SoundSequences : MonoBehaviour
	{
		private List<SoundSequence> m_listSoundSequences = new List<SoundSequence>();

		public void PlaySound(string strSound, float fDelaySecs, IFunctor ftrAtStart, IFunctor ftrAtEnd, float fVolume, bool bLooping)
		{
			PlaySoundSequence(new SoundSequenceSpec(strSound, fDelaySecs, ftrAtStart, ftrAtEnd, fVolume, bLooping));
		}

		public void PlaySoundSequence(params SoundSequenceSpec[] arSoundSequenceSpecs)
		{
			SoundSequence soundSequence = null;
			for (int i = 0; i < m_listSoundSequences.Count; i++)
			{
				if (m_listSoundSequences[i].IsIdle())
				{
					soundSequence = m_listSoundSequences[i];
					break;
				}
			}

			if (soundSequence == null)
			{
				GameObject goSoundSequence = new GameObject("SoundSequence" + m_listSoundSequences.Count);
				goSoundSequence.transform.parent = transform;
				soundSequence = goSoundSequence.AddComponent<SoundSequence>();
				m_listSoundSequences.Add(soundSequence);
			}

			soundSequence.AddSoundsAr(arSoundSequenceSpecs);
		}
	}
}
