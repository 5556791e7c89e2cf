using UnityEngine;

/// <summary>
/// A floor or marker the player teleports onto. Selectable while teleport is allowed; selecting it
/// teleports to the point the active reticle was set to.
/// </summary>
public class MvGvrTeleportArea : MonoBehaviour, IMvGvrTeleportItem, IMvGvrWaitSelect
{
	public GameObject GetGameObject()
	{
		return gameObject;
	}

	public bool IsWaitSelectEnabled()
	{
		return MvGvrTeleport.Instance().IsTeleportAllowed();
	}

	public void OnGainWaitFocus()
	{
	}

	public void OnWaitSelectCancelled()
	{
	}

	public void OnSelect( Vector3 vecWorldPosSelectedAt )
	{
		// Even in MouseMode, the activators hand the point over through the reticle.
		MvGvrTeleport.Instance().TeleportTo( MvGvrPlayer.Instance().GetActiveReticle().GetReticlePos(), this );
	}

	public void DoTeleportInstantly( Vector3 vecTeleportTo )
	{
		MvGvrTeleport.Instance().TeleportTo( vecTeleportTo, this );
	}
}
