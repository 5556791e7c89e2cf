// Stand-in for Unity's Bounds: an axis-aligned box given by center and extents (half the size).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
		public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }

		private void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		// Grows the bounds to include point.
		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Min(min, point), Max(max, point));
		}

		// Grows the bounds to include bounds.
		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.center - bounds.extents);
			Encapsulate(bounds.center + bounds.extents);
		}

		// True when point is inside or on the surface of the box.
		public bool Contains(Vector3 point)
		{
			Vector3 vMin = min;
			Vector3 vMax = max;
			return point.x >= vMin.x && point.x <= vMax.x
				&& point.y >= vMin.y && point.y <= vMax.y
				&& point.z >= vMin.z && point.z <= vMax.z;
		}

		private static Vector3 Min(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		}

		private static Vector3 Max(Vector3 a, Vector3 b)
		{
			return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
		}
	}
}
