// Stand-in for the Post-processing stack v1's PostProcessingProfile: the asset holding the effect
// settings; src only assigns it.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingProfile : ScriptableObject
	{
	}
}
