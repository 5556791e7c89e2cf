// Stand-in for the Post-processing stack v1's PostProcessingBehaviour: the component on a camera
// that renders with its profile while enabled. Nothing is rendered here.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingBehaviour : MonoBehaviour
	{
		public PostProcessingProfile profile;
	}
}
