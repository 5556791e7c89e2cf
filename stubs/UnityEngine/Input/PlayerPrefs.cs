// Stand-in for Unity's PlayerPrefs: int, float and string values by key, kept in memory for the
// life of the process (Save does nothing more). A key holds one type; reading it as another type
// gives the default, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> s_dicValues = new Dictionary<string, object>();

		public static bool HasKey(string key)
		{
			return s_dicValues.ContainsKey(key);
		}

		public static void SetInt(string key, int value) { s_dicValues[key] = value; }
		public static void SetFloat(string key, float value) { s_dicValues[key] = value; }
		public static void SetString(string key, string value) { s_dicValues[key] = value; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			object o;
			return s_dicValues.TryGetValue(key, out o) && o is int ? (int)o : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object o;
			return s_dicValues.TryGetValue(key, out o) && o is float ? (float)o : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object o;
			return s_dicValues.TryGetValue(key, out o) && o is string ? (string)o : defaultValue;
		}

		public static void DeleteKey(string key)
		{
			s_dicValues.Remove(key);
		}

		public static void DeleteAll()
		{
			s_dicValues.Clear();
		}

		public static void Save()
		{
		}
	}
}
