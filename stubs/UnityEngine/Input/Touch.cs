// Stand-in for Unity's Touch: one finger on the screen (pixels, origin bottom-left).
namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }
	}
}
