using System.Collections;
using System.Collections.Generic;

namespace CoreLibs.Memory
{
	/// <summary>
	/// A stream of named values, chunks and arrays. OpenStream takes ILocalStream.IoMode_Read or
	/// IoMode_Write; every rw method and array method returns the value read, or the value given
	/// when writing.
	/// </summary>
	public interface ILocalStreamFb
	{
		bool OpenStream(int nIoMode);
		int GetIoMode();
		bool StartChunk(string strName);
		void EndChunk();
		/// <summary>
		/// Does its work before its first yield, so the result can be read at once.
		/// </summary>
		IEnumerator CloseStream();
		int rwInt(int nInt, string strName);
		float rwFloat(float fFloat, string strName);
		bool rwBool(bool bBool, string strName);
		string rwString(string str, string strName);
		List<int> NiffializeArInts(List<int> ar, string strName);
		List<float> NiffializeArFloats(List<float> ar, string strName);
		List<string> NiffializeArStrings(List<string> ar, string strName);
		List<bool> NiffializeArBools(List<bool> ar, string strName);
		List<T> NiffializeArObjects<T>(List<T> ar, string strName) where T : class, INiffializeFb, new();
		bool NiffializeArObjectsInSitu<T>(List<T> ar, string strName) where T : class, INiffializeFb, new();
	}

	/// <summary>
	/// The io modes as GetIoMode returns them.
	/// </summary>
	public class ILocalStreamFbConsts
	{
		public class eMode
		{
			public const int Reader = ILocalStream.IoMode_Read;
		}
	}

	public class Enm_LocalstreamFb
	{
		public const int FbIO_SavingOn = ILocalStream.IoMode_Write;
	}
}
