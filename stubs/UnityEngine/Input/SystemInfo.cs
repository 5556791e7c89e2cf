// Stand-in for Unity's SystemInfo: what the device supports. Read-only in Unity; settable here so
// the host or a test can play a device (both false by default, like a desktop).
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static bool supportsGyroscope { get; set; } = false;
		public static bool supportsAccelerometer { get; set; } = false;

		internal static void ResetDevice()
		{
			supportsGyroscope = false;
			supportsAccelerometer = false;
		}
	}
}
