namespace CoreLibs.Core
{
	public static class Utils
	{
		/// <summary>
		/// Resets anything that implements IReset; null and other objects are left alone.
		/// </summary>
		public static void Reset(object obj)
		{
			IReset iReset = obj as IReset;
			if (iReset != null)
			{
				iReset.Reset();
			}
		}
	}
}
