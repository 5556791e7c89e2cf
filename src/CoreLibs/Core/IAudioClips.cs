using UnityEngine;

namespace CoreLibs.Core
{
	/// <summary>
	/// The game's audio clips by name, handed to Globals.Init; Globals.GetAudioClip asks it.
	/// </summary>
	public abstract class IAudioClips : MonoBehaviour
	{
		public abstract AudioClip GetAudioClip(string strTagsAndName);
	}
}
