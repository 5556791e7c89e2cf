using UnityEngine;

/// <summary>
/// The reticle of the active input mode (a GvrBasePointer). The activators set its position at
/// the selected point; teleport reads it back.
/// </summary>
public interface IMvGvrReticle
{
	void SetReticlePos( Vector3 vecReticlePos );
	Vector3 GetReticlePos();
}
