namespace CoreLibs.Flash
{
	public static class FlashUtils
	{
		/// <summary>
		/// e.g. (7, 2) gives "07"; a number longer than nWidth is kept whole.
		/// </summary>
		public static string GetZeroPrePaddedStringFromInt(int nValue, int nWidth)
		{
			return nValue.ToString().PadLeft(nWidth, '0');
		}
	}
}
