using System.Text;

namespace CoreLibs.Encryption
{
	/// <summary>
	/// The encoding of the relay protocol: each character of the printable ASCII set without '"', '\'
	/// and '~' is shifted through that set by an amount that grows with its position; any other
	/// character is written as '~' and its four hex digits. The result never holds '"' or '\', and the
	/// same input always gives the same result, so the relays can decode it and a salt can be compared.
	/// </summary>
	public static class IncrementalCrypter
	{
		private const char c_chEscape = '~';
		private static string s_strChars = null;

		private static string QueryChars()
		{
			if (s_strChars == null)
			{
				StringBuilder sb = new StringBuilder();
				for (char ch = ' '; ch < '~'; ch++)
				{
					if (ch != '"' && ch != '\\')
					{
						sb.Append(ch);
					}
				}
				s_strChars = sb.ToString();
			}
			return s_strChars;
		}

		public static string IncrementalStringEncodeFlash(string strIn)
		{
			string strChars = QueryChars();
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < strIn.Length; i++)
			{
				int nIndex = strChars.IndexOf(strIn[i]);
				if (nIndex < 0)
				{
					sb.Append(c_chEscape);
					sb.Append(((int)strIn[i]).ToString("x4"));
				}
				else
				{
					sb.Append(strChars[(nIndex + i + 1) % strChars.Length]);
				}
			}
			return sb.ToString();
		}
	}
}
