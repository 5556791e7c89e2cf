using System.Collections;
using System.Collections.Generic;
using CoreLibs.Core;

namespace CoreLibs.Memory
{
	/// <summary>
	/// The ILocalStreamFb over an MvString: OpenStream(IoMode_Write) writes JSON-like text into
	/// m_str through LocalStreamFbStringWriter, OpenStream(IoMode_Read) reads it back (or a
	/// server's JSON reply) through LocalStreamFbStringReader. The outermost chunk and the chunks
	/// of object array elements are nameless.
	/// </summary>
	public class LocalStreamFbString : ILocalStreamFb
	{
		private int                         m_nIoMode                   = ILocalStream.IoMode_Read;
		private LocalStreamFbStringWriter   m_localStreamFbStringWriter = null;
		private LocalStreamFbStringReader   m_localStreamFbStringReader = null;

		/// <summary>
		/// The two flags are the writer's: write the top level without { } and write with tabs and
		/// line breaks. The reader finds out by itself whether the top level has braces.
		/// </summary>
		public LocalStreamFbString(MvString mvString, string strStreamName, bool bWriteToplevelWithoutAccoladeBounds, bool bPrettyWriting)
		{
			m_localStreamFbStringWriter = new LocalStreamFbStringWriter(mvString, this, bWriteToplevelWithoutAccoladeBounds, bPrettyWriting);
			m_localStreamFbStringReader = new LocalStreamFbStringReader(mvString, this);
		}

		public static bool IsInsideArray(int nLevel, List<bool> arInsideArrayAtLevel)
		{
			return arInsideArrayAtLevel != null && nLevel >= 0 && nLevel < arInsideArrayAtLevel.Count && arInsideArrayAtLevel[nLevel];
		}

		/// <summary>
		/// The top level chunk (opened at level -1) has no name.
		/// </summary>
		public static bool IsNameless(int nLevel, bool bIsNameless)
		{
			return bIsNameless || nLevel == -1;
		}

		public bool OpenStream(int nIoMode)
		{
			m_nIoMode = nIoMode;
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				return m_localStreamFbStringWriter.OpenStreamForWrite();
			}
			return m_localStreamFbStringReader.OpenStreamForRead();
		}

		public int GetIoMode()
		{
			return m_nIoMode;
		}

		public bool StartChunk(string strName)
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				return m_localStreamFbStringWriter.StartChunkWrite(strName);
			}
			return m_localStreamFbStringReader.StartChunkRead(strName);
		}

		public void EndChunk()
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				m_localStreamFbStringWriter.EndChunkWrite();
				return;
			}
			m_localStreamFbStringReader.EndChunkRead();
		}

		public IEnumerator CloseStream()
		{
			CloseStreamNow();
			yield break;
		}

		private void CloseStreamNow()
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				m_localStreamFbStringWriter.CloseStreamWrite();
				return;
			}
			m_localStreamFbStringReader.CloseStreamRead();
		}

		public int rwInt(int nInt, string strName)
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				return m_localStreamFbStringWriter.rwIntWrite(nInt, strName);
			}
			return m_localStreamFbStringReader.rwIntRead(nInt, strName);
		}

		public float rwFloat(float fFloat, string strName)
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				return m_localStreamFbStringWriter.rwFloatWrite(fFloat, strName);
			}
			return m_localStreamFbStringReader.rwFloatRead(fFloat, strName);
		}

		public bool rwBool(bool bBool, string strName)
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				return m_localStreamFbStringWriter.rwBoolWrite(bBool, strName);
			}
			return m_localStreamFbStringReader.rwBoolRead(bBool, strName);
		}

		public string rwString(string str, string strName)
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				return m_localStreamFbStringWriter.rwStringWrite(str, strName);
			}
			return m_localStreamFbStringReader.rwStringRead(str, strName);
		}

		public List<int> NiffializeArInts(List<int> ar, string strName)
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				return m_localStreamFbStringWriter.NiffializeArIntsWrite(ar, strName);
			}
			return m_localStreamFbStringReader.NiffializeArIntsRead(ar, strName);
		}

		public List<float> NiffializeArFloats(List<float> ar, string strName)
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				return m_localStreamFbStringWriter.NiffializeArFloatsWrite(ar, strName);
			}
			return m_localStreamFbStringReader.NiffializeArFloatsRead(ar, strName);
		}

		public List<string> NiffializeArStrings(List<string> ar, string strName)
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				return m_localStreamFbStringWriter.NiffializeArStringsWrite(ar, strName);
			}
			return m_localStreamFbStringReader.NiffializeArStringsRead(ar, strName);
		}

		public List<bool> NiffializeArBools(List<bool> ar, string strName)
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				return m_localStreamFbStringWriter.NiffializeArBoolsWrite(ar, strName);
			}
			return m_localStreamFbStringReader.NiffializeArBoolsRead(ar, strName);
		}

		/// <summary>
		/// Returns a new list in both modes (when writing, a copy of ar), so a caller may copy the
		/// result into ar.
		/// </summary>
		public List<T> NiffializeArObjects<T>(List<T> ar, string strName) where T : class, INiffializeFb, new()
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				m_localStreamFbStringWriter.NiffializeArObjectsWrite<T>(ar, strName);
				return ListUtils.ShallowCopy(ar);
			}
			return m_localStreamFbStringReader.NiffializeArObjectsRead<T>(strName);
		}

		/// <summary>
		/// When reading, ar is cleared and filled with the elements read.
		/// </summary>
		public bool NiffializeArObjectsInSitu<T>(List<T> ar, string strName) where T : class, INiffializeFb, new()
		{
			if (m_nIoMode == ILocalStream.IoMode_Write)
			{
				m_localStreamFbStringWriter.NiffializeArObjectsWrite<T>(ar, strName);
				return true;
			}
			return m_localStreamFbStringReader.NiffializeArObjectsReadInSitu<T>(ar, strName);
		}

		/// <summary>
		/// Overwrites mvString with the record, compact, its own chunk being the top level.
		/// </summary>
		public static void StoreToStreamString<T>(MvString mvString, T niffObject) where T : class, INiffializeFb, new()
		{
			LocalStreamFbString localStream = new LocalStreamFbString(mvString, "MyStream", false, false);
			localStream.OpenStream(ILocalStream.IoMode_Write);
			niffObject.Niffialize(localStream);
			localStream.CloseStreamNow();
		}

		/// <summary>
		/// Fills niffObject from the text in mvString (a record or a server's JSON document).
		/// </summary>
		public static bool LoadFromStreamString<T>(MvString mvString, T niffObject) where T : class, INiffializeFb, new()
		{
			LocalStreamFbString localStream = new LocalStreamFbString(mvString, "MyStream", false, false);
			localStream.OpenStream(ILocalStream.IoMode_Read);
			bool bSucc = niffObject.Niffialize(localStream);
			localStream.CloseStreamNow();
			return bSucc;
		}

		/// <summary>
		/// Fills arObjects from a bare top level array of records: [{...},{...}].
		/// </summary>
		public static bool LoadArObjectsFromStreamString<T>(MvString mvString, List<T> arObjects) where T : class, INiffializeFb, new()
		{
			LocalStreamFbString localStream = new LocalStreamFbString(mvString, "MyStream", false, false);
			localStream.OpenStream(ILocalStream.IoMode_Read);
			bool bSucc = localStream.NiffializeArObjectsInSitu<T>(arObjects, string.Empty);
			localStream.CloseStreamNow();
			return bSucc;
		}

		/// <summary>
		/// Overwrites mvString with a bare array: ["a","b"].
		/// </summary>
		public static void StoreArStringsToStreamString(MvString mvString, List<string> arStrings)
		{
			LocalStreamFbString localStream = new LocalStreamFbString(mvString, "MyStream", false, false);
			localStream.OpenStream(ILocalStream.IoMode_Write);
			localStream.NiffializeArStrings(arStrings, string.Empty);
			localStream.CloseStreamNow();
		}

		/// <summary>
		/// Reads a bare array of strings; returns arStrings when the text holds none.
		/// </summary>
		public static List<string> LoadArStringsFromStreamString(MvString mvString, List<string> arStrings)
		{
			LocalStreamFbString localStream = new LocalStreamFbString(mvString, "MyStream", false, false);
			localStream.OpenStream(ILocalStream.IoMode_Read);
			List<string> arLoaded = localStream.NiffializeArStrings(arStrings, string.Empty);
			localStream.CloseStreamNow();
			return arLoaded;
		}
	}
}
