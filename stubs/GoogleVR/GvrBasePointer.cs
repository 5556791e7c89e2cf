// Stand-in for Google VR's GvrBasePointer: the abstract pointer a reticle derives from. Start
// registers the pointer with the input module, which raycasts from PointerTransform every frame
// and calls OnPointerEnter/OnPointerHover/OnPointerExit.
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class GvrBasePointer : MonoBehaviour
{
	/// <summary>How far the input module raycasts from PointerTransform.</summary>
	public abstract float MaxPointerDistance { get; }

	/// <summary>The transform the ray starts at, pointing along its forward.</summary>
	public virtual Transform PointerTransform
	{
		get { return transform; }
	}

	public abstract void OnPointerEnter(RaycastResult raycastResult, bool isInteractive);

	public abstract void OnPointerHover(RaycastResult raycastResult, bool isInteractive);

	public abstract void OnPointerExit(GameObject previousObject);

	public abstract void OnPointerClickDown();

	public abstract void OnPointerClickUp();

	public abstract void GetPointerRadius(out float enterRadius, out float exitRadius);

	protected virtual void Start()
	{
		GvrPointerInputModule.OnPointerCreated(this);
	}
}
