// Stand-in for Unity's Camera: a perspective camera over the whole screen (Screen.width x
// Screen.height pixels, origin bottom-left) looking along its transform's forward (+Z local).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum StereoTargetEyeMask
	{
		None = 0,
		Left = 1,
		Right = 2,
		Both = 3
	}

	public class Camera : Behaviour
	{
		private float m_fAspect = 0f;
		private bool m_bAspectSet = false;

		// Vertical field of view in degrees.
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;

		// Screen.width / Screen.height, until set; ResetAspect goes back to that.
		public float aspect
		{
			get { return m_bAspectSet ? m_fAspect : (float)Screen.width / (float)Screen.height; }
			set
			{
				m_fAspect = value;
				m_bAspectSet = true;
			}
		}

		public void ResetAspect()
		{
			m_bAspectSet = false;
		}

		// The first enabled camera on an active GameObject tagged "MainCamera", or null.
		public static Camera main
		{
			get
			{
				Camera[] arCameras = Object.FindObjectsOfType<Camera>();
				for (int i = 0; i < arCameras.Length; ++i)
				{
					if (arCameras[i].isActiveAndEnabled && arCameras[i].CompareTag("MainCamera"))
					{
						return arCameras[i];
					}
				}
				return null;
			}
		}

		// Every enabled camera on an active GameObject.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> listCameras = new List<Camera>();
				Camera[] arCameras = Object.FindObjectsOfType<Camera>();
				for (int i = 0; i < arCameras.Length; ++i)
				{
					if (arCameras[i].isActiveAndEnabled)
					{
						listCameras.Add(arCameras[i]);
					}
				}
				return listCameras.ToArray();
			}
		}

		// A ray from the near plane through the screen point (pixels; z is ignored), direction
		// normalized, in world space.
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float fTanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float fX = (2f * pos.x / Screen.width - 1f) * fTanHalf * aspect;
			float fY = (2f * pos.y / Screen.height - 1f) * fTanHalf;
			Vector3 vecLocal = new Vector3(fX, fY, 1f);
			Quaternion rot = transform.rotation;
			Vector3 vecOrigin = transform.position + rot * (vecLocal * nearClipPlane);
			Vector3 vecDir = (rot * vecLocal).normalized;
			return new Ray(vecOrigin, vecDir);
		}
	}
}
