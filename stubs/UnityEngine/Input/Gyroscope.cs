// Stand-in for Unity's Gyroscope (Input.gyro). The readings have public setters so the host or a
// test can play the device; Input.ResetDevice puts them back to the defaults.
namespace UnityEngine
{
	public class Gyroscope
	{
		internal Gyroscope()
		{
			Reset();
		}

		public bool enabled { get; set; }
		public float updateInterval { get; set; }
		public Quaternion attitude { get; set; }
		public Vector3 gravity { get; set; }
		public Vector3 rotationRate { get; set; }
		public Vector3 rotationRateUnbiased { get; set; }
		public Vector3 userAcceleration { get; set; }

		internal void Reset()
		{
			enabled = false;
			updateInterval = 1f / 60f;
			attitude = Quaternion.identity;
			gravity = Vector3.zero;
			rotationRate = Vector3.zero;
			rotationRateUnbiased = Vector3.zero;
			userAcceleration = Vector3.zero;
		}
	}
}
