// Stand-in for Unity's Cursor: only `visible` (true at start), which nothing draws.
namespace UnityEngine
{
	public class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
