// Stand-in for Unity's Collider: the base of the colliders that Physics.Raycast tests.
// A collider takes part only while it is enabled and its GameObject is active in the hierarchy.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// World axis-aligned box around the collider; empty (zero centre and size) while the collider
		// is disabled or its GameObject is inactive.
		public Bounds bounds
		{
			get
			{
				if (!IsLive())
				{
					return new Bounds(Vector3.zero, Vector3.zero);
				}
				return GetWorldBounds();
			}
		}

		// Casts the ray against this collider only, ignoring all others and the layer.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!IsLive())
			{
				return false;
			}
			Vector3 vecDir = ray.direction;
			if (vecDir.magnitude == 0f)
			{
				return false;
			}
			vecDir = vecDir.normalized;
			RaycastHit hit;
			if (!IntersectRay(ray.origin, vecDir, out hit) || hit.distance > maxDistance)
			{
				return false;
			}
			hitInfo = hit;
			return true;
		}

		internal bool IsLive()
		{
			return enabled && gameObject != null && gameObject.activeInHierarchy;
		}

		// Overridden by the shapes. vecDir is normalized; a hit reports its distance along it.
		// A ray starting inside the shape does not hit it (as in Unity).
		internal virtual bool IntersectRay(Vector3 vecOrigin, Vector3 vecDir, out RaycastHit hit)
		{
			hit = new RaycastHit();
			return false;
		}

		internal virtual Bounds GetWorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}
	}
}
