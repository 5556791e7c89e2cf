// Stand-in for Unity's Light, ReflectionProbe and RenderSettings: src uses the components only as
// components (their gameObject) and RenderSettings only for the skybox material.
namespace UnityEngine
{
	public class Light : Behaviour
	{
	}

	public class ReflectionProbe : Behaviour
	{
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
	}
}
