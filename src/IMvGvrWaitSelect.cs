using UnityEngine;

/// <summary>
/// A target the pointer focuses and selects at a point, e.g. a door or a teleport area.
/// </summary>
public interface IMvGvrWaitSelect
{
	bool IsWaitSelectEnabled();
	void OnGainWaitFocus();
	void OnWaitSelectCancelled();
	void OnSelect( Vector3 vecWorldPosSelectedAt );
}
