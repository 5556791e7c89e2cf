// Stand-in for Unity's BoxCollider: a box (center, size in local space) oriented, scaled and
// placed by its transform (position, rotation, lossyScale).
using System;

namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

		internal override bool IntersectRay(Vector3 vecOrigin, Vector3 vecDir, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Transform tr = transform;
			Vector3 vecScale = tr.lossyScale;
			if (vecScale.x == 0f || vecScale.y == 0f || vecScale.z == 0f)
			{
				return false;
			}
			Quaternion rotInv = Quaternion.Inverse(tr.rotation);

			// Box local space: world = position + rotation * (scale * local). The ray parameter is
			// the same in both spaces, so t is the world distance along the normalized vecDir.
			float[] arOrigin = ToLocal(rotInv * (vecOrigin - tr.position), vecScale);
			float[] arDir = ToLocal(rotInv * vecDir, vecScale);
			Vector3 vecCenter = center;
			Vector3 vecSize = size;
			float[] arMin = new float[] { vecCenter.x - Math.Abs(vecSize.x) * 0.5f, vecCenter.y - Math.Abs(vecSize.y) * 0.5f, vecCenter.z - Math.Abs(vecSize.z) * 0.5f };
			float[] arMax = new float[] { vecCenter.x + Math.Abs(vecSize.x) * 0.5f, vecCenter.y + Math.Abs(vecSize.y) * 0.5f, vecCenter.z + Math.Abs(vecSize.z) * 0.5f };

			float tEnter = float.NegativeInfinity;
			float tExit = float.PositiveInfinity;
			int nEnterAxis = -1;
			float fEnterSign = 0f;
			for (int i = 0; i < 3; ++i)
			{
				if (arDir[i] == 0f)
				{
					if (arOrigin[i] < arMin[i] || arOrigin[i] > arMax[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (arMin[i] - arOrigin[i]) / arDir[i];
				float t2 = (arMax[i] - arOrigin[i]) / arDir[i];
				// Entering through the min face gives the outward normal -axis, through max +axis.
				float fSign = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					fSign = 1f;
				}
				if (t1 > tEnter)
				{
					tEnter = t1;
					nEnterAxis = i;
					fEnterSign = fSign;
				}
				if (t2 < tExit)
				{
					tExit = t2;
				}
			}
			if (nEnterAxis < 0 || tEnter > tExit || tEnter < 0f)
			{
				return false;
			}

			Vector3 vecPoint = vecOrigin + vecDir * tEnter;
			// Normal: the local face normal through the inverse transpose (divide by scale), then rotate.
			float[] arNormal = new float[3];
			arNormal[nEnterAxis] = fEnterSign;
			Vector3 vecNormal = tr.rotation * new Vector3(arNormal[0] / vecScale.x, arNormal[1] / vecScale.y, arNormal[2] / vecScale.z);
			hit = new RaycastHit(vecPoint, vecNormal.normalized, tEnter, this);
			return true;
		}

		internal override Bounds GetWorldBounds()
		{
			Transform tr = transform;
			Vector3 vecScale = tr.lossyScale;
			Quaternion rot = tr.rotation;
			Vector3 vecCenter = center;
			Vector3 vecSize = size;
			Vector3 vecWorldCenter = tr.position + rot * new Vector3(vecCenter.x * vecScale.x, vecCenter.y * vecScale.y, vecCenter.z * vecScale.z);
			Vector3 ax = rot * new Vector3(vecSize.x * vecScale.x * 0.5f, 0f, 0f);
			Vector3 ay = rot * new Vector3(0f, vecSize.y * vecScale.y * 0.5f, 0f);
			Vector3 az = rot * new Vector3(0f, 0f, vecSize.z * vecScale.z * 0.5f);
			Vector3 vecExtents = new Vector3(
				Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
				Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(vecWorldCenter, vecExtents * 2f);
		}

		private static float[] ToLocal(Vector3 vec, Vector3 vecScale)
		{
			return new float[] { vec.x / vecScale.x, vec.y / vecScale.y, vec.z / vecScale.z };
		}
	}
}
