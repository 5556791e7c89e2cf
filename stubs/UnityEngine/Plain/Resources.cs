// Stand-in for Unity's Resources.Load and TextAsset. There are no asset files: tests register what
// Resources.Load(path) returns with Resources.SetAsset(path, asset) (not Unity API); an unknown
// path loads null, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly string m_strText;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_strText = text ?? "";
		}

		public string text
		{
			get { return m_strText; }
		}
	}

	public sealed class Resources
	{
		private static readonly Dictionary<string, Object> s_dicAssets = new Dictionary<string, Object>();

		// Test-side: what Load(path) returns from now on (null removes the entry).
		public static void SetAsset(string path, Object asset)
		{
			if (asset == null)
				s_dicAssets.Remove(path);
			else
				s_dicAssets[path] = asset;
		}

		public static Object Load(string path)
		{
			Object asset;
			return s_dicAssets.TryGetValue(path, out asset) ? asset : null;
		}
	}
}
