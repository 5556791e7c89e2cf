// Stand-in for Unity's immediate-mode GUI pieces that src uses: GUILayout (draws nothing; Button
// returns false, as an unclicked button does), GUILayoutOption, GUIStyle with its `normal`
// GUIStyleState (textColor), and the legacy GUIText and GUILayer components.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
		{
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return false;
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption();
		}
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		private GUIStyleState m_normal = new GUIStyleState();

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			m_normal.textColor = other.m_normal.textColor;
		}

		public GUIStyleState normal
		{
			get { return m_normal; }
			set { m_normal = value; }
		}
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; } = "";
	}

	public sealed class GUILayer : Behaviour
	{
	}
}
