using UnityEngine;
using UnityEngine.UI;


using CoreLibs.Core;

namespace CoreLibs.Controls {
	// Used to limit the transform of a game object to the position where the mouse cursor hit the collider
	// of some object.
	// This raycast works via screen coordinates, so tests whether the hit position on 
	// the collider matches the screen coordinates.
	public class MouseDownScreenCastHitFollower : MonoBehaviour {

		// needs to have a collider
		public GameObject m_goHitObject;
		/// <summary>
		/// The maximum ray length used for the hit test.
		/// </summary>
		public float m_fDistance = 1000.0f;

		// Use this for initialization
		void Awake() {
			// A missing target disables the component, so Update never runs.
			if( m_goHitObject == null ) {
				Debug.LogWarning( "m_goHitObject is not set (in inspector)!" );
				enabled = false;
				return;
			}
		}

		// Update is called once per frame
		void Update() {
			TryUpdatePosIfLMBisHeldDown();
		}

		Vector3 vecTmp;

		void TryUpdatePosIfLMBisHeldDown() {
			if( !Input.GetMouseButton( 0 ) ) {
				return;
			}

			// Checked again in case the reference is cleared while the component runs.
			if( m_goHitObject == null ) {
				string sErr = "m_goHitObject is not set (in inspector)!";
				Debug.LogError( sErr );
				Globals.Instance().LogOnline( sErr );
				return;
			}

			// Only the collider on the target object counts. Misses leave the position unchanged.
			if( ControlUtils.GetRayCastHitFromMousePos( out RaycastHit hit, m_fDistance, m_goHitObject.GetComponent<Collider>() ) ) {

				transform.position = hit.point;

			}

		}

	}

}
