using UnityEngine;


using CoreLibs.Core;

namespace CoreLibs.Controls {
	/// <summary>
	/// Rotates and tilts the camera around a map point, rejecting any step that breaks the angle
	/// limits or drops too low. Call Init before use.
	/// </summary>
	public class MapRotator {
		private Vector3 m_vecRelFixedPointGrabWorkArea = Vector3.zero;

		private Vector3 m_vecFixedPointGrabWorkAreaPx = Vector3.zero;

		private Vector3 m_vecMapPosRotateDragStart = Vector3.zero;
		

		public class RotateType {
			public const int None = 0;
			public const int RotateAroundMousePos = 0b_0001;
			public const int RotateAroundFixedPos = 0b_0010;
		}

		private Camera m_camera;
		private Camera m_uiCamera;

		private Collider m_colMap;

		private float m_fCastRayDistance = 200.0f;

		Vector3 m_vecPrevMousePosition = Vector3.zero;
		float m_fRotationSpeed = 1.5f;

		GameObject m_goTmpHelper1;

		/// <summary>
		/// These store cosines, so a smaller minimum angle gives a larger cosine bound.
		/// </summary>
		float m_fCosMinAngleWithVertical;
		float m_fCosMinAngleWithHorizontal;


		public void Init( Camera camera, Camera uiCamera, Collider colMap,
			Vector3 vecRelFixedPointGrabWorkArea, Rect rcWorkAreaPix, float fCastRayDistance,
			Vector3 vecCamRangeMin, Vector3 vecCamRangeMax,
			float fMinAngleWithVerticalDeg, float fMinAngleWithHorizontalDeg,
			float fRotationSpeed
		) {
			m_camera = camera;
			m_colMap = colMap;
			m_uiCamera = uiCamera;
			m_fRotationSpeed = fRotationSpeed;
			// The range is only logged. Out-of-range values are still used.
			if( !fMinAngleWithVerticalDeg.IsInRange( 0.0f, 90.0f ) ) {
				Debug.LogError( "angle out of valid range" );
			}
			if( !fMinAngleWithHorizontalDeg.IsInRange( 0.0f, 90.0f ) ) {
				Debug.LogError( "angle out of valid range" );
			}

			m_fCosMinAngleWithVertical = Mathf.Cos( Mathf.Deg2Rad * fMinAngleWithVerticalDeg );
			m_fCosMinAngleWithHorizontal = Mathf.Cos( Mathf.Deg2Rad * fMinAngleWithHorizontalDeg );

			m_fCastRayDistance = fCastRayDistance;

			m_vecRelFixedPointGrabWorkArea = vecRelFixedPointGrabWorkArea;

			float fFixedPointGrabWorkAreaPixX = vecRelFixedPointGrabWorkArea.x * rcWorkAreaPix.width + rcWorkAreaPix.xMin;
			float fFixedPointGrabWorkAreaPixY = vecRelFixedPointGrabWorkArea.y * rcWorkAreaPix.height + rcWorkAreaPix.yMin;
			m_vecFixedPointGrabWorkAreaPx = new Vector3( fFixedPointGrabWorkAreaPixX, fFixedPointGrabWorkAreaPixY, 0.0f );

			// A single helper pivot object is reused across Init calls. It is created only once.
			if( m_goTmpHelper1 == null ) {
				m_goTmpHelper1 = new GameObject();
			}
		}

		public bool TryStartRotating( out Vector3 vecMapPosRotateDragStart, int nRotateType ) {
			bool bStartRotate = false;

			Vector3 vecTestScreenPos = Bits.HasAll( nRotateType, RotateType.RotateAroundFixedPos ) ? m_vecFixedPointGrabWorkAreaPx : Input.mousePosition;

			bool bHitsUi = false;
			if( m_uiCamera ) {
				// The UI test always uses the mouse position, even when rotating around the fixed
				// point.
				Ray rayUi = m_uiCamera.ScreenPointToRay( Input.mousePosition );
				if( Physics.Raycast( rayUi, out RaycastHit hitUi, m_fCastRayDistance ) && hitUi.collider != null ) {
					bHitsUi = true;
				}
			}

			vecMapPosRotateDragStart = Vector3.zero;
			if( !bHitsUi ) {
				bStartRotate = CameraUtils.GetScreenPointToRayHitColliderPos( out vecMapPosRotateDragStart, m_colMap, m_camera, vecTestScreenPos, m_fCastRayDistance );
			}
			if( bStartRotate ) {
				m_vecMapPosRotateDragStart = vecMapPosRotateDragStart;
				m_vecPrevMousePosition = Input.mousePosition;
			}
			return bStartRotate;
		}

		public void ContinueRotating() {
			Vector3 vecMouseDelta = Input.mousePosition - m_vecPrevMousePosition;

			Quaternion rotOrg = m_camera.transform.rotation; // if we rotate too much, go back
			Vector3 posOrg = m_camera.transform.position; // if we rotate too much, go back


			float degXZero = 20100.0f;
			// The step is scaled by screen height, so the same fraction of the screen rotates the
			// same amount at any resolution. Time.deltaTime also makes it depend on frame rate.
			float degX = -degXZero * Time.deltaTime * vecMouseDelta.y / Screen.height;
			CameraUtils.RotateCameraAroundLocalAxisAtWorldPivot(
				m_camera.transform,
				m_vecMapPosRotateDragStart,
				Vector3.right,
				degX,
				m_goTmpHelper1,
				true
			);

			float degYZero = 20010.0f;
			float degY = degYZero * Time.deltaTime * vecMouseDelta.x / Screen.height;
			CameraUtils.RotateCameraAroundLocalAxisAtWorldPivot(
				m_camera.transform,
				m_vecMapPosRotateDragStart,
				Vector3.up,
				degY,
				m_goTmpHelper1,
				false
			);


			// now test if we didn't turn too far
			{
				float fDotCamUpWorldUp = Vector3.Dot( m_camera.transform.up, Vector3.up );
				float fDotCamFwdWorldDown = Vector3.Dot( m_camera.transform.forward, Vector3.up );

				// The camera must stay upright and look downward. Its tilt must stay between the
				// two minimum angles, and it must stay at least 1 unit above the origin plane.
				// Otherwise both axis steps are undone together.
				if( fDotCamUpWorldUp <= 0.0f || fDotCamUpWorldUp > m_fCosMinAngleWithHorizontal
					|| fDotCamFwdWorldDown >= 0.0f || fDotCamFwdWorldDown < -m_fCosMinAngleWithVertical
					|| m_camera.transform.position.y < 1.0f /*don't let the player go too low*/
					) {

					m_camera.transform.rotation = rotOrg; // if we rotate too much, go back
					m_camera.transform.position = posOrg; // if we rotate too much, go back
				}
			}

			// Updated even when the step is rejected, so a rejected mouse motion is not applied
			// again next frame.
			m_vecPrevMousePosition = Input.mousePosition;
		}

		

		/// <summary>
		/// The pivot is the map point under the fixed grab pixel. Without a hit, nothing rotates.
		/// </summary>
		public void RotateCamera( bool bLeft ) {

			Vector3 vecRotOrg = Vector3.zero;
			if( !CameraUtils.GetScreenPointToRayHitColliderPos( out vecRotOrg, m_colMap, m_camera, m_vecFixedPointGrabWorkAreaPx, m_fCastRayDistance ) ) {
				return;
			}

			// y rotation in world coordinates makes x co-ordinate weird, so we use helper game object transform trick

			Transform parent = m_camera.transform.parent;

			// The helper sits under the same parent as the camera and is placed at the pivot's
			// world position. Restoring the camera's parent afterwards keeps it in the hierarchy.
			m_goTmpHelper1.transform.ConvertToUnityTransform(); // reset
			m_goTmpHelper1.transform.parent = parent;
			m_goTmpHelper1.transform.position = vecRotOrg;

			m_camera.transform.parent = m_goTmpHelper1.transform;

			float fSign = bLeft ? 1.0f : -1.0f;
			float deg = fSign * m_fRotationSpeed * Time.deltaTime;
			// The degree amount is passed as is, with no Deg2Rad conversion.
			m_goTmpHelper1.transform.RotateAround( Vector3.up, deg );

			m_camera.transform.parent = parent;
		}

		public void TiltCamera( bool bForward ) {
			Vector3 vecRotOrg = Vector3.zero;
			if( !CameraUtils.GetScreenPointToRayHitColliderPos( out vecRotOrg, m_colMap, m_camera, m_vecFixedPointGrabWorkAreaPx, m_fCastRayDistance ) ) {
				return;
			}

			Quaternion rotOrg = m_camera.transform.rotation; // if we rotate too much, go back
			Vector3 posOrg = m_camera.transform.position; // if we rotate too much, go back

			// x rotation in world coordinates makes y co-ordinate weird, so we use helper game object transform trick

			Transform parent = m_camera.transform.parent;

			m_goTmpHelper1.transform.ConvertToUnityTransform(); // reset
			m_goTmpHelper1.transform.parent = parent;
			m_goTmpHelper1.transform.position = vecRotOrg;

			m_camera.transform.parent = m_goTmpHelper1.transform;

			float fSign = bForward ? 1.0f : -1.0f;
			float deg = fSign * m_fRotationSpeed * Time.deltaTime;
			// Uses the camera's right axis, so the tilt rotation changes pitch without adding yaw.
			Vector3 vecX = m_camera.transform.TransformDirection( Vector3.right );
			m_goTmpHelper1.transform.RotateAround( vecX, deg );

			m_camera.transform.parent = parent;

			{
				float fDotCamUpWorldUp = Vector3.Dot( m_camera.transform.up, Vector3.up );
				float fDotCamFwdWorldDown = Vector3.Dot( m_camera.transform.forward, Vector3.up );

				// The same limits as mouse rotation. A rejected tilt restores both pose and
				// position.
				if( fDotCamUpWorldUp <= 0.0f || fDotCamUpWorldUp > m_fCosMinAngleWithHorizontal
					|| fDotCamFwdWorldDown >= 0.0f || fDotCamFwdWorldDown < -m_fCosMinAngleWithVertical
					|| m_camera.transform.position.y < 1.0f /*don't let the player go too low*/
					) {

					m_camera.transform.rotation = rotOrg; // if we rotate too much, go back
					m_camera.transform.position = posOrg; // if we rotate too much, go back
				}
			}

		}


	}
}
