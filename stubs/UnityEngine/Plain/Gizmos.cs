// Stand-in for Unity's Gizmos: the colour is held, the Draw* calls draw nothing.
namespace UnityEngine
{
	public sealed class Gizmos
	{
		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}
	}
}
