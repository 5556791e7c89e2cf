// Stand-in for Unity's UnityEngine.XR: XRSettings.enabled as a plain value, and InputTracking's
// node poses, which the host or a test sets (identity until then).
using System.Collections.Generic;

namespace UnityEngine.XR
{
	public enum XRNode
	{
		LeftEye = 0,
		RightEye = 1,
		CenterEye = 2,
		Head = 3,
		LeftHand = 4,
		RightHand = 5,
		GameController = 6,
		TrackingReference = 7,
		HardwareTracker = 8
	}

	public static class XRSettings
	{
		public static bool enabled { get; set; } = false;

		internal static void ResetDevice()
		{
			enabled = false;
		}
	}

	public static class InputTracking
	{
		private static readonly Dictionary<XRNode, Vector3> s_dicPositions = new Dictionary<XRNode, Vector3>();
		private static readonly Dictionary<XRNode, Quaternion> s_dicRotations = new Dictionary<XRNode, Quaternion>();

		public static Vector3 GetLocalPosition(XRNode node)
		{
			Vector3 vec;
			return s_dicPositions.TryGetValue(node, out vec) ? vec : Vector3.zero;
		}

		public static Quaternion GetLocalRotation(XRNode node)
		{
			Quaternion rot;
			return s_dicRotations.TryGetValue(node, out rot) ? rot : Quaternion.identity;
		}

		// Host/test side.
		public static void SetLocalPosition(XRNode node, Vector3 vecPosition)
		{
			s_dicPositions[node] = vecPosition;
		}

		public static void SetLocalRotation(XRNode node, Quaternion rotation)
		{
			s_dicRotations[node] = rotation;
		}

		internal static void ResetDevice()
		{
			s_dicPositions.Clear();
			s_dicRotations.Clear();
		}
	}
}
