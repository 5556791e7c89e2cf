using UnityEngine;

public class GeometryUtils
{
	#region Geometry utilities

	/// <summary>
	/// Rough cosine thresholds; they equal the angle test only when the two vectors are unit
	/// length.
	/// </summary>
	public const float m_fCos89dot9Degrees = 0.00175f;
	public const float m_fCos89Degrees = 0.0175f;
	public const float m_fEpsilon = 0.00001f;

	public enum IntersectionResult
	{
		None,
		NoIntersection,
		IntersectsEveryWhere,
		Intersects,
	}

	#region Line / plane intersection

	/// <summary>
	/// The result T is measured in units of vecLineVelocity, so the hit point is vecLinePoint + T *
	/// vecLineVelocity. Example: a point at y = 5, velocity (0,-1,0), and the plane y = 0 give T =
	/// 5.
	/// </summary>
	public static IntersectionResult CalcLinePlaneIntersectionT(out float fIntersectionT, Vector3 vecLinePoint, Vector3 vecLineVelocity, Vector3 vecPlanePoint, Vector3 vecPlaneNormal)
	{
		fIntersectionT = 0.0f;

		float fCosAngle = Vector3.Dot(vecLineVelocity, vecPlaneNormal);
		// A nearly parallel line either lies in the plane or never meets it; this check also keeps
		// the division below from blowing up.
		if (Mathf.Abs(fCosAngle) < m_fCos89dot9Degrees)
		{
			// These are (anti) parallel, check whether therefore the line point is in the plane
			float fInPlaneResult = CalcPointInPlane(vecLinePoint, vecPlanePoint, vecPlaneNormal);
			if (Mathf.Abs(fInPlaneResult) < m_fEpsilon)
			{
				// Intersection line in plane
				return IntersectionResult.IntersectsEveryWhere;
			}
			else
			{
				// Line above or below the plane, no intersection
				return IntersectionResult.NoIntersection;
			}
		}

		fIntersectionT = -(Vector3.Dot(vecPlaneNormal, vecLinePoint) + -Vector3.Dot(vecPlaneNormal, vecPlanePoint)) / (fCosAngle);
		return IntersectionResult.Intersects;
	}

	public static float CalcPointInPlane(Vector3 vecPoint, Vector3 vecPlanePoint, Vector3 vecPlaneNormal)
	{
		// Signed distance along the normal, which equals the true distance only when the normal
		// has unit length.
		return Vector3.Dot(vecPlaneNormal, vecPoint - vecPlanePoint);
	}

	#endregion // Line / plane intersection

	#endregion // Geometry utilities

} // End of class Geometry utilities
