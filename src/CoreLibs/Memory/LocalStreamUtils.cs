using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace CoreLibs.Memory
{
	/// <summary>
	/// The work shared by LocalStreamString and LocalStreamPlayerPrefs on their buffer of entries
	/// (int, float or string; a bool is stored as the int 0 or 1). A chunk is the string entry
	/// "&lt;name&gt;", its contents, then "&lt;\name&gt;". An array is a chunk holding the count and
	/// then the elements. Writing appends at the end; reading takes the entry at nFp and moves on.
	/// </summary>
	public static class LocalStreamUtils
	{
		private delegate void DelRw<T>(ref T value);

		public static bool NiffializeArStrings(ref List<string> ar, string strBareChunkName, ILocalStream localStream)
		{
			return NiffializeAr<string>(ref ar, strBareChunkName, localStream, localStream.rwString);
		}

		public static bool NiffializeArInts(ref List<int> ar, string strBareChunkName, ILocalStream localStream)
		{
			return NiffializeAr<int>(ref ar, strBareChunkName, localStream, localStream.rwInt);
		}

		public static bool NiffializeArFloats(ref List<float> ar, string strBareChunkName, ILocalStream localStream)
		{
			return NiffializeAr<float>(ref ar, strBareChunkName, localStream, localStream.rwFloat);
		}

		public static bool NiffializeArBools(ref List<bool> ar, string strBareChunkName, ILocalStream localStream)
		{
			return NiffializeAr<bool>(ref ar, strBareChunkName, localStream, localStream.rwBool);
		}

		private static bool NiffializeAr<T>(ref List<T> ar, string strBareChunkName, ILocalStream localStream, DelRw<T> rw)
		{
			if (!localStream.StartChunk(strBareChunkName))
			{
				return false;
			}
			int nCount = (null == ar) ? 0 : ar.Count;
			localStream.rwInt(ref nCount);
			if (localStream.GetIoMode() == ILocalStream.IoMode_Read)
			{
				ar = new List<T>();
				for (int n = 0; n < nCount; n++)
				{
					T value = default(T);
					rw(ref value);
					ar.Add(value);
				}
			}
			else
			{
				for (int n = 0; n < nCount; n++)
				{
					T value = ar[n];
					rw(ref value);
				}
			}
			localStream.EndChunk(strBareChunkName);
			return true;
		}

		/// <summary>
		/// Each element's own "bool Niffialize(ILocalStream)" is called with arThis ({localStream}).
		/// </summary>
		public static bool NiffializeArObjects<T>(ref List<T> ar, string strBareChunkName, object[] arThis, ILocalStream localStream) where T : class, new()
		{
			return NiffializeArObjectsOfType<T>(ref ar, strBareChunkName, typeof(T), arThis, localStream);
		}

		/// <summary>
		/// As NiffializeArObjects, but the elements read are of protoType's own type.
		/// </summary>
		public static bool NiffializeArObjectsWithProtoType<T>(ref List<T> ar, string strBareChunkName, T protoType, object[] arThis, ILocalStream localStream) where T : class, new()
		{
			return NiffializeArObjectsOfType<T>(ref ar, strBareChunkName, protoType.GetType(), arThis, localStream);
		}

		private static bool NiffializeArObjectsOfType<T>(ref List<T> ar, string strBareChunkName, System.Type type, object[] arThis, ILocalStream localStream) where T : class, new()
		{
			if (!localStream.StartChunk(strBareChunkName))
			{
				return false;
			}
			int nCount = (null == ar) ? 0 : ar.Count;
			localStream.rwInt(ref nCount);
			bool bIsRead = (localStream.GetIoMode() == ILocalStream.IoMode_Read);
			if (bIsRead)
			{
				ar = new List<T>();
			}
			for (int n = 0; n < nCount; n++)
			{
				T obj = bIsRead ? (T)System.Activator.CreateInstance(type) : ar[n];
				MethodInfo methodInfo = obj.GetType().GetMethod("Niffialize", new System.Type[] { typeof(ILocalStream) });
				methodInfo.Invoke(obj, arThis);
				if (bIsRead)
				{
					ar.Add(obj);
				}
			}
			localStream.EndChunk(strBareChunkName);
			return true;
		}

		public static void rwInt(ref int nInt, ref List<object> arData, ref int nFp, ref bool bIsOpened, int nIoMode)
		{
			object obj = nInt;
			if (rwEntry(ref obj, typeof(int), ref arData, ref nFp, ref bIsOpened, nIoMode))
			{
				nInt = (int)obj;
			}
		}

		public static void rwFloat(ref float fFloat, ref List<object> arData, ref int nFp, ref bool bIsOpened, int nIoMode)
		{
			object obj = fFloat;
			if (rwEntry(ref obj, typeof(float), ref arData, ref nFp, ref bIsOpened, nIoMode))
			{
				fFloat = (float)obj;
			}
		}

		public static void rwBool(ref bool bBool, ref List<object> arData, ref int nFp, ref bool bIsOpened, int nIoMode)
		{
			object obj = bBool ? 1 : 0;
			if (rwEntry(ref obj, typeof(int), ref arData, ref nFp, ref bIsOpened, nIoMode))
			{
				bBool = ((int)obj != 0);
			}
		}

		public static void rwString(ref string str, ref List<object> arData, ref int nFp, ref bool bIsOpened, int nIoMode)
		{
			object obj = str;
			if (rwEntry(ref obj, typeof(string), ref arData, ref nFp, ref bIsOpened, nIoMode))
			{
				str = (string)obj;
			}
		}

		/// <summary>
		/// Writing appends obj. Reading sets obj to the entry at nFp if it is of the given type
		/// (and returns false, leaving the value, if not).
		/// </summary>
		private static bool rwEntry(ref object obj, System.Type type, ref List<object> arData, ref int nFp, ref bool bIsOpened, int nIoMode)
		{
			if (!bIsOpened)
			{
				Debug.LogError("stream is not open");
				return false;
			}
			if (nIoMode == ILocalStream.IoMode_Write)
			{
				arData.Add(obj);
				nFp++;
				return true;
			}
			if (nFp >= arData.Count || arData[nFp].GetType() != type)
			{
				Debug.LogError("entry of type " + type + " missing at " + nFp);
				return false;
			}
			obj = arData[nFp];
			nFp++;
			return true;
		}

		/// <summary>
		/// Reading a chunk that is not at nFp returns false (logged unless bAllowMissingChunks), and
		/// the caller skips its contents.
		/// </summary>
		public static bool StartChunk(string strBareChunkName, ref int nFp, ref List<object> arData, ref bool bIsOpened, ref int nIoMode, ref List<string> arChunkStack, ref bool bAllowMissingChunks)
		{
			string strChunk = ILocalStream.m_strChunkStartPrefix + strBareChunkName + ILocalStream.m_strChunkStartPostfix;
			if (nIoMode == ILocalStream.IoMode_Write)
			{
				arData.Add(strChunk);
				nFp++;
				arChunkStack.Add(strBareChunkName);
				return true;
			}
			if (nFp >= arData.Count || (arData[nFp] as string) != strChunk)
			{
				if (!bAllowMissingChunks)
				{
					Debug.LogError("chunk missing: " + strBareChunkName);
				}
				return false;
			}
			nFp++;
			arChunkStack.Add(strBareChunkName);
			return true;
		}

		/// <summary>
		/// Ending the outermost chunk closes the stream.
		/// </summary>
		public static void EndChunk(string strBareChunkName, ref int nFp, ref List<object> arData, ref bool bIsOpened, ref int nIoMode, ref List<string> arChunkStack, ref bool bAllowMissingChunks)
		{
			string strChunk = ILocalStream.m_strChunkEndPrefix + strBareChunkName + ILocalStream.m_strChunkEndPostfix;
			if (nIoMode == ILocalStream.IoMode_Write)
			{
				arData.Add(strChunk);
				nFp++;
			}
			else if (nFp < arData.Count && (arData[nFp] as string) == strChunk)
			{
				nFp++;
			}
			else
			{
				Debug.LogError("chunk end missing: " + strBareChunkName);
			}
			if (arChunkStack.Count > 0)
			{
				arChunkStack.RemoveAt(arChunkStack.Count - 1);
			}
			if (arChunkStack.Count == 0)
			{
				bIsOpened = false;
			}
		}

		/// <summary>
		/// True when every chunk start in arData has its end.
		/// </summary>
		public static bool IsStreamIntegrityOk(ref List<object> arData)
		{
			int nDepth = 0;
			for (int n = 0; n < arData.Count; n++)
			{
				string str = arData[n] as string;
				if (null == str || !str.EndsWith(ILocalStream.m_strChunkEndPostfix))
				{
					continue;
				}
				if (str.StartsWith(ILocalStream.m_strChunkEndPrefix))
				{
					nDepth--;
					if (nDepth < 0)
					{
						return false;
					}
				}
				else if (str.StartsWith(ILocalStream.m_strChunkStartPrefix))
				{
					nDepth++;
				}
			}
			return nDepth == 0;
		}
	}
}
