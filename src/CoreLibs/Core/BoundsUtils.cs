/*
 * Helpers for Unity Bounds. They move an axis-aligned box between a Transform's local space and
 * world space by transforming its eight corners, list those corners, and measure sizes with signs
 * removed. They also merge the boxes of all colliders under an object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace CoreLibs.Core
{
    public class BoundsUtils
    {
        public BoundsUtils()
        {
        }
        
        
        // Transform the Bounds from "one transforms local space" to "world space".
        // The eight corner points are calculated from the local bounds & get transformed; the result encapsulates the minimum & maximum of these transformed points.
        public static Bounds TransformBounds(Transform trSrc, Bounds bounds)
        {
            var center = trSrc.TransformPoint(bounds.center);
            var corners = GetCorners(bounds, true);
            // Starts as a zero-size box at the mapped centre and grows to hold each mapped corner.
            // The result stays axis-aligned, so rotation enlarges it: a unit cube turned 45
            // degrees about Y becomes about 1.414 wide in X and Z.
            Bounds bounds2 = new Bounds(center, Vector3.zero);
            foreach (Vector3 corner in corners) {
                bounds2.Encapsulate(trSrc.TransformPoint(corner));
            }

            return bounds2;
        }
        
        
        // Same as TransformBounds but the other way round
        public static Bounds InverseTransformBounds(Transform trSrc, Bounds bounds)
        {
            var center = trSrc.InverseTransformPoint(bounds.center);
            var corners = GetCorners(bounds, true);
            // Inverse mapping, so the transform's scale divides the size: under a scale of 2, a
            // world box 4 wide comes out 2 wide.
            Bounds bounds2 = new Bounds(center, Vector3.zero);
            foreach (Vector3 corner in corners) {
                bounds2.Encapsulate(trSrc.InverseTransformPoint(corner));
            }

            return bounds2;
        }
        
        
		public static List<Vector3> GetCorners(Bounds bounds, bool includePosition = true)
		{
			var list = new List<Vector3>();
		
			// x, y and z each take -1 and +1, giving 8 corners with z changing fastest. Each
			// corner is the centre plus the signs times half the size. Example: centre (1,0,0) and
			// size (2,2,2) give x of 0 or 2 and y, z of -1 or 1. With includePosition false the
			// corners surround the origin.
			for (var x = -1; x <= 1; x += 2) {
				for (var y = -1; y <= 1; y += 2) {
					for (var z = -1; z <= 1; z += 2) {
						list.Add((includePosition ? bounds.center : Vector3.zero)
							+ Vector3.Scale(new Vector3(x, y, z), bounds.size) * .5f);
					}
				}
			}
		
			return list;
		}
		
		
		public static float GetBoundsVolume(Bounds bounds)
		{
			Vector3 vBoundsSize = bounds.size;
            float fVol = vBoundsSize.x * vBoundsSize.y * vBoundsSize.z;
            // Abs keeps the result non-negative when an odd number of size components are
            // negative.
            fVol = Mathf.Abs(fVol);
            return fVol;
		}
		
		
		public static float GetBoundsSurfaceXZ(Bounds bounds)
		{
			Vector3 vBoundsSize = bounds.size;
            // Area of the footprint on the XZ plane; the height is ignored.
            float fSurfXZ = vBoundsSize.x * vBoundsSize.z;
            fSurfXZ = Mathf.Abs(fSurfXZ);
            return fSurfXZ;
		}
		
		
		public static Vector3 GetBoundsAbsSize(Bounds bounds)
		{
			Vector3 vBoundsSize = bounds.size;
            vBoundsSize.x = Mathf.Abs(vBoundsSize.x);
            vBoundsSize.y = Mathf.Abs(vBoundsSize.y);
            vBoundsSize.z = Mathf.Abs(vBoundsSize.z);
            return vBoundsSize;
		}
		
		
		
		public static Bounds GetColliderBounds(GameObject go)
		{
			Collider[] arColliders = go.GetComponentsInChildren<Collider>();
			// The seed is a zero-size box at the object's position, so the pivot always lies
			// inside the result. An object without colliders gets a zero-size box there.
			// Collider.bounds is in world space, matching this seed.
			Bounds bounds = new Bounds(go.transform.position, Vector3.zero);
			for (int i = 0; i < arColliders.Length; ++i)
			{
				bounds.Encapsulate(arColliders[i].bounds);
			}
			return bounds;
		}

    } // class BoundsUtils
} // namespace CoreLibs.Core
