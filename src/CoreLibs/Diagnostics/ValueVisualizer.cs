using System.Collections.Generic;
using UnityEngine;

namespace CoreLibs.Diagnostics
{
	/// <summary>
	/// Gizmos drawn on a plane one unit in front of the main camera, for watching values in the
	/// editor. Positions are in the camera's local frame (x right, y up, z = 1).
	/// </summary>
	public static class ValueVisualizer
	{
		public static void DrawDirectionGizmo(Vector3 vecScreenPos, Vector3 vecDirection)
		{
			Transform trCamera = Camera.main.transform;
			Vector3 vecFrom = trCamera.TransformPoint(vecScreenPos);
			Gizmos.DrawLine(vecFrom, vecFrom + vecDirection);
		}

		/// <summary>
		/// Plots component nIndexXYZ of the last nMaxSamples samples as a polyline 0.5 units wide,
		/// over a green baseline at fOffsetY.
		/// </summary>
		public static void DrawArrayVector3Gizmo(List<Vector3> arSamples, int nIndexXYZ, int nMaxSamples, float fHeightScale, float fOffsetY, Color color)
		{
			float fWidth = 0.5f;
			Transform trCamera = Camera.main.transform;
			Gizmos.color = Color.green;
			Gizmos.DrawLine(trCamera.TransformPoint(new Vector3(-fWidth * 0.5f, fOffsetY, 1f)), trCamera.TransformPoint(new Vector3(fWidth * 0.5f, fOffsetY, 1f)));

			Gizmos.color = color;
			int nFirst = Mathf.Max(0, arSamples.Count - nMaxSamples);
			int nCount = arSamples.Count - nFirst;
			Vector3 vecPrev = Vector3.zero;
			for (int i = 0; i < nCount; i++)
			{
				Vector3 vecPos = new Vector3(((float)i / nCount - 0.5f) * fWidth, fOffsetY + arSamples[nFirst + i][nIndexXYZ] * fHeightScale, 1f);
				vecPos = trCamera.TransformPoint(vecPos);
				if (i > 0)
				{
					Gizmos.DrawLine(vecPrev, vecPos);
				}
				vecPrev = vecPos;
			}
		}
	}
}
