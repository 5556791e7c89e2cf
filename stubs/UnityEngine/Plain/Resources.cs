// Stand-in for Unity's Resources.Load and TextAsset. The project's Resources folder is
// Assets/Resources under the current directory: Load(path) gives a TextAsset with the text of the
// file <path>.<any extension> there, and null where there is none, as an unknown path does in Unity.
using System.IO;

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
		public static Object Load(string path)
		{
			string strDir = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(strDir))
				return null;
			foreach (string strFile in Directory.GetFiles(strDir))
				if (Path.GetFileNameWithoutExtension(strFile) == Path.GetFileName(path))
					return new TextAsset(File.ReadAllText(strFile));
			return null;
		}
	}
}
