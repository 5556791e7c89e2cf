using System;
using System.Globalization;

namespace CoreLibs.Core
{
	public static class DateTimeUtils
	{
		/// <summary>
		/// The local time now as "yyyy/MM/dd HH:mm:ss", the form MvDateTime reads.
		/// </summary>
		public static string QueryTimeStamp()
		{
			return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}
}
