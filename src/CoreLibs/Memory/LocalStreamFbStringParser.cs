using System.Collections.Generic;
using CoreLibs.Core;

namespace CoreLibs.Memory
{
	/// <summary>
	/// Finds things in the text that LocalStreamFbStringReader reads: the end of spacings, of
	/// strings and of objects, and per nesting level a table of member name to the position of its
	/// opening quote. Positions ("Fp") are character indexes into the text taken at Init.
	/// </summary>
	public class LocalStreamFbStringParser
	{
		public  Dictionary<char, bool>          m_dicIntChars                           = null;
		public  Dictionary<char, bool>          m_dicFloatChars                         = null;
		public  Dictionary<char, bool>          m_dicBoolChars                          = null;
		private MvString                        m_mvString                              = null;
		private string                          m_strLoaded                             = string.Empty;
		private bool                            m_bIsReadToplevelWithoutAccoladeBounds  = false;
		/// <summary>
		/// One table per level: member name to the position of its opening quote.
		/// </summary>
		private List<Dictionary<string, int>>   m_arDicNameToFp                         = null;

		public LocalStreamFbStringParser(MvString mvString)
		{
			m_mvString      = mvString;
			m_dicIntChars   = BuildDicChars("0123456789-");
			m_dicFloatChars = BuildDicChars("0123456789-+.Ee");
			m_dicBoolChars  = BuildDicChars("truefalsTRUEFALS");
			m_arDicNameToFp = new List<Dictionary<string, int>>();
		}

		private static Dictionary<char, bool> BuildDicChars(string strChars)
		{
			Dictionary<char, bool> dic = new Dictionary<char, bool>();
			for (int n = 0; n < strChars.Length; n++)
			{
				dic[strChars[n]] = true;
			}
			return dic;
		}

		public void Reset()
		{
			m_mvString      = null;
			m_strLoaded     = string.Empty;
			m_arDicNameToFp = null;
		}

		/// <summary>
		/// Takes the text of the MvString and forgets the tables and the brace-less mode of an
		/// earlier read.
		/// </summary>
		public void Init()
		{
			m_strLoaded = m_mvString.m_str;
			m_bIsReadToplevelWithoutAccoladeBounds = false;
			m_arDicNameToFp = new List<Dictionary<string, int>>();
		}

		/// <summary>
		/// In this mode the members of level 0 run to the end of the text instead of to a '}'.
		/// </summary>
		public void SetIsReadToplevelWithoutAccoladeBounds(bool bIsReadToplevelWithoutAccoladeBounds)
		{
			m_bIsReadToplevelWithoutAccoladeBounds = bIsReadToplevelWithoutAccoladeBounds;
		}

		/// <summary>
		/// Returns the index of the first character of str, from nStart on, that is in dicChars, or
		/// -1.
		/// </summary>
		public static int MvIndexOfAny(string str, Dictionary<char, bool> dicChars, int nStart)
		{
			for (int n = nStart; n < str.Length; n++)
			{
				if (dicChars.ContainsKey(str[n]))
				{
					return n;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the index of the first character from nFp on that is not a space, tab or line
		/// break (the length of the text if there is none).
		/// </summary>
		public int SkipSpacings(int nFp)
		{
			while (nFp < m_strLoaded.Length && IsSpacing(m_strLoaded[nFp]))
			{
				nFp++;
			}
			return nFp;
		}

		private static bool IsSpacing(char c)
		{
			return c == ' ' || c == '\t' || c == '\r' || c == '\n';
		}

		/// <summary>
		/// Returns the index of the '"' that ends the string whose first character is at
		/// nFpAfterOpeningQuote, or -1. A character after a '\' is escaped (JSON), so \" does not
		/// end the string.
		/// </summary>
		public int FindEndDoubleQuoteOfString(int nFpAfterOpeningQuote)
		{
			for (int n = nFpAfterOpeningQuote; n < m_strLoaded.Length; n++)
			{
				if (m_strLoaded[n] == '\\')
				{
					n++;
				}
				else if (m_strLoaded[n] == '"')
				{
					return n;
				}
			}
			return -1;
		}

		/// <summary>
		/// Builds the table of level nLevel from the members that start at nFp (just after the '{'),
		/// replacing any earlier table of that level.
		/// </summary>
		public bool BuildDic(int nLevel, int nFp)
		{
			Dictionary<string, int> dicNameToFp = NewDicNameToFp(nLevel);
			bool bToEndOfText = m_bIsReadToplevelWithoutAccoladeBounds && nLevel == 0;
			int nFpFirst = SkipSpacings(nFp);
			// A brace-less top level that is a bare value or array has no members.
			if (bToEndOfText && (nFpFirst >= m_strLoaded.Length || m_strLoaded[nFpFirst] != '"'))
			{
				return true;
			}
			return ParseMembers(nFp, dicNameToFp, bToEndOfText) != -1;
		}

		private Dictionary<string, int> NewDicNameToFp(int nLevel)
		{
			while (m_arDicNameToFp.Count <= nLevel)
			{
				m_arDicNameToFp.Add(null);
			}
			m_arDicNameToFp[nLevel] = new Dictionary<string, int>();
			return m_arDicNameToFp[nLevel];
		}

		public void ClearArDicNameToFp()
		{
			m_arDicNameToFp.Clear();
		}

		/// <summary>
		/// Returns the position of the opening quote of member strName of the object last opened at
		/// level nLevel, or -1.
		/// </summary>
		public int QueryFilePos(int nLevel, string strName)
		{
			if (nLevel < 0 || nLevel >= m_arDicNameToFp.Count || null == m_arDicNameToFp[nLevel])
			{
				return -1;
			}
			int nFp = -1;
			if (m_arDicNameToFp[nLevel].TryGetValue(strName, out nFp))
			{
				return nFp;
			}
			return -1;
		}

		/// <summary>
		/// Returns the index just after the '}' that closes the object whose '{' is at nFp, or -1
		/// if it is not an object. With bBuildDic its members are registered as level nLevel.
		/// </summary>
		public int ParseObject(int nFp, bool bBuildDic, int nLevel)
		{
			nFp = SkipSpacings(nFp);
			if (nFp >= m_strLoaded.Length || m_strLoaded[nFp] != '{')
			{
				return -1;
			}
			Dictionary<string, int> dicNameToFp = bBuildDic ? NewDicNameToFp(nLevel) : null;
			int nFpEnd = ParseMembers(nFp + 1, dicNameToFp, false);
			if (nFpEnd == -1)
			{
				return -1;
			}
			return nFpEnd + 1;
		}

		/// <summary>
		/// Walks "name":value pairs from nFp on, registering each name in dicNameToFp when it is
		/// not null. Returns the index of the closing '}' (or the length of the text when
		/// bToEndOfText), or -1 when the text is not as expected.
		/// </summary>
		private int ParseMembers(int nFp, Dictionary<string, int> dicNameToFp, bool bToEndOfText)
		{
			while (true)
			{
				nFp = SkipSpacings(nFp);
				if (nFp >= m_strLoaded.Length)
				{
					return bToEndOfText ? nFp : -1;
				}
				char c = m_strLoaded[nFp];
				if (c == '}')
				{
					return nFp;
				}
				if (c == ',')
				{
					nFp++;
					continue;
				}
				if (c != '"')
				{
					return -1;
				}
				int nEndDoubleQuote = FindEndDoubleQuoteOfString(nFp + 1);
				if (nEndDoubleQuote == -1)
				{
					return -1;
				}
				if (null != dicNameToFp)
				{
					dicNameToFp[m_strLoaded.Substring(nFp + 1, nEndDoubleQuote - nFp - 1)] = nFp;
				}
				nFp = SkipSpacings(nEndDoubleQuote + 1);
				if (nFp >= m_strLoaded.Length || m_strLoaded[nFp] != ':')
				{
					return -1;
				}
				nFp = SkipValue(nFp + 1);
				if (nFp == -1)
				{
					return -1;
				}
			}
		}

		/// <summary>
		/// Returns the index just after the value that starts at nFp (a string, an object, an array
		/// or a bare token such as a number, true or null), or -1.
		/// </summary>
		private int SkipValue(int nFp)
		{
			nFp = SkipSpacings(nFp);
			if (nFp >= m_strLoaded.Length)
			{
				return -1;
			}
			char c = m_strLoaded[nFp];
			if (c == '"')
			{
				int nEndDoubleQuote = FindEndDoubleQuoteOfString(nFp + 1);
				return nEndDoubleQuote == -1 ? -1 : nEndDoubleQuote + 1;
			}
			if (c == '{' || c == '[')
			{
				// Counts brackets of both kinds, stepping over strings.
				int nDepth = 0;
				while (nFp < m_strLoaded.Length)
				{
					c = m_strLoaded[nFp];
					if (c == '"')
					{
						nFp = FindEndDoubleQuoteOfString(nFp + 1);
						if (nFp == -1)
						{
							return -1;
						}
					}
					else if (c == '{' || c == '[')
					{
						nDepth++;
					}
					else if (c == '}' || c == ']')
					{
						nDepth--;
						if (nDepth == 0)
						{
							return nFp + 1;
						}
					}
					nFp++;
				}
				return -1;
			}
			while (nFp < m_strLoaded.Length && c != ',' && c != '}' && c != ']' && false == IsSpacing(c))
			{
				nFp++;
				if (nFp < m_strLoaded.Length)
				{
					c = m_strLoaded[nFp];
				}
			}
			return nFp;
		}
	}
}
