// Stand-in for Unity's Physics: ray casts against the enabled colliders on active GameObjects,
// nearest hit first.
namespace UnityEngine
{
	public class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
			float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			if (direction.magnitude == 0f)
			{
				return false;
			}
			Vector3 vecDir = direction.normalized;
			bool bHit = false;
			Collider[] arColliders = Object.FindObjectsOfType<Collider>();
			for (int i = 0; i < arColliders.Length; ++i)
			{
				Collider collider = arColliders[i];
				if (!collider.IsLive() || ((1 << collider.gameObject.layer) & layerMask) == 0)
				{
					continue;
				}
				RaycastHit hit;
				if (!collider.IntersectRay(origin, vecDir, out hit) || hit.distance > maxDistance)
				{
					continue;
				}
				if (!bHit || hit.distance < hitInfo.distance)
				{
					hitInfo = hit;
					bHit = true;
				}
			}
			return bHit;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo,
			float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}
	}
}
