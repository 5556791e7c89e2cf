// Stand-in for Unity's Mesh and MeshFilter. A mesh holds vertices, uv, normals and triangles; like
// Unity, the getters and setters copy the arrays and an unset array reads as empty.
// RecalculateBounds computes `bounds` from the vertices. MeshFilter.mesh and sharedMesh are the
// same slot (Unity would hand out a per-filter copy from `mesh`).
namespace UnityEngine
{
	public class Mesh : Object
	{
		private Vector3[] m_arVertices = new Vector3[0];
		private Vector2[] m_arUv = new Vector2[0];
		private Vector3[] m_arNormals = new Vector3[0];
		private int[] m_arTriangles = new int[0];

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_arVertices.Clone(); }
			set { m_arVertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_arUv.Clone(); }
			set { m_arUv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_arNormals.Clone(); }
			set { m_arNormals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_arTriangles.Clone(); }
			set { m_arTriangles = value == null ? new int[0] : (int[])value.Clone(); }
		}

		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (m_arVertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 vecMin = m_arVertices[0];
			Vector3 vecMax = m_arVertices[0];
			for (int i = 1; i < m_arVertices.Length; i++)
			{
				Vector3 v = m_arVertices[i];
				vecMin = new Vector3(System.Math.Min(vecMin.x, v.x), System.Math.Min(vecMin.y, v.y), System.Math.Min(vecMin.z, v.z));
				vecMax = new Vector3(System.Math.Max(vecMax.x, v.x), System.Math.Max(vecMax.y, v.y), System.Math.Max(vecMax.z, v.z));
			}
			bounds = new Bounds((vecMin + vecMax) * 0.5f, vecMax - vecMin);
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get { return sharedMesh; }
			set { sharedMesh = value; }
		}
	}
}
