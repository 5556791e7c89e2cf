/*
 * Handles mouse pointing and single-tap selection for the Gvr player. On each frame where the left
 * mouse button is held, pressed or released, a ray from the cursor tracks the collider underneath.
 * Enter, hover and exit calls go to its wait-select, strafe-select and EventTrigger components,
 * and the active reticle moves to the hit point. A quick tap, meaning a press and release close in
 * time and screen position, passes the stored target to TrySelect, which retries once with a
 * downward ray when the hit has nothing selectable. LateUpdate gates teleporting on the held
 * button and open menus, and maps the Back and Menu buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using CoreLibs.Controls;

[ExecuteInEditMode]
public class MvGvrInputActivator_MouseMode : MonoBehaviour
{
	public GameObject m_goGvrEventSystem;
	public GameObject m_goEventSystem_Mouse;
	public MvGvrTeleport m_mvGvrTeleport;
	public GameObject m_mvGvrMenus;//has IMvGvrMenus
	public MvGvrActionManager m_mvGvrActionManager;

	public Vector3 m_vecPrevTargetPos=Vector3.zero;
	/// <summary>
	/// Current target shared by the pointer callbacks, TrySelect and the tap check. A point of
	/// Vector3.zero marks "nothing targeted", so a hit landing exactly at the world origin reads
	/// the same way.
	/// </summary>
	RaycastHit m_lastRayCastResult;
	GameObject m_goLatestEntered=null;
	public IMvGvrFadeDisallowTeleport m_imvGvrFadeDisallowTeleport;
	bool m_bSingleTapPrevFrame;
	bool m_bPrevFrameMenuContentVisible;
	Vector3 m_vecForwardPrev=Vector3.zero;

	float m_fMaxRayCastDistance=100;

	Vector3 m_prevMouseCursorPos = Vector3.zero;

	Vector3 m_PrevMouse0DownMousePos=Vector3.zero;
	/// <summary>
	/// Starts far in the past, so a release before any recorded press can never fall inside the 0.5
	/// second tap window.
	/// </summary>
	float m_fPrevMouse0DownTime=-10000;
	float m_fTmaxSingleTapInterval=0.5f;
	/// <summary>
	/// Compared in squared form: a tap may drift less than 20 pixels, so the squared offset must
	/// stay under 400.
	/// </summary>
	float m_fmaxSingleTapScreenPosDiff=20;

	/// <summary>
	/// Runs when the ray reaches a new collider. Every component the object has is notified, and
	/// the EventTrigger gets null event data. The reticle then moves to the hit and the hit becomes
	/// the stored target.
	/// </summary>
	public void OnPointerEnter(
		RaycastHit raycastResult,bool isInteractive)
	{
		m_goLatestEntered = raycastResult.collider.gameObject;
		IMvGvrWaitSelect imvGvrWaitSelect=m_goLatestEntered.GetComponent<IMvGvrWaitSelect>();
		IMvGvrStrafeSelect imvGvrStrafeSelect=m_goLatestEntered.GetComponent<IMvGvrStrafeSelect>();
		EventTrigger eventTrigger=m_goLatestEntered.GetComponent<EventTrigger>();


		if (imvGvrWaitSelect!=null){
			imvGvrWaitSelect.OnGainWaitFocus();
		}
		if (imvGvrStrafeSelect!=null){
			imvGvrStrafeSelect.OnButtonFocus();
		}
		if (eventTrigger!=null){
			eventTrigger.OnPointerEnter(null);
		}
		MvGvrPlayer.Instance().GetActiveReticle().SetReticlePos(raycastResult.point);
		m_lastRayCastResult=raycastResult;
	}
	public void OnPointerHover(
		RaycastHit raycastResult,bool isInteractive)
	{
		MvGvrPlayer.Instance().GetActiveReticle().SetReticlePos(raycastResult.point);
		m_lastRayCastResult=raycastResult;
	}

	/// <summary>
	/// Only one component hears that the pointer left: when an object has both, the wait-select
	/// cancel wins. A null object is ignored.
	/// </summary>
	public void OnPointerExit(GameObject previousObject)
	{
		if (previousObject!=null)
		{
			IMvGvrWaitSelect imvGvrWaitSelect=previousObject.GetComponent<IMvGvrWaitSelect>();
			IMvGvrStrafeSelect imvGvrStrafeSelect=previousObject.GetComponent<IMvGvrStrafeSelect>();
			if (imvGvrWaitSelect!=null){
				imvGvrWaitSelect.OnWaitSelectCancelled();
			}else if (imvGvrStrafeSelect!=null){
				imvGvrStrafeSelect.OnPointerExit();
			}
		}
	}

	public void TrySelect(RaycastHit raycastResult,bool isInteractive)
	{
		TrySelect_internal(raycastResult,isInteractive,true);
	}
	/// <summary>
	/// Selects the object in raycastResult, but only while m_lastRayCastResult still holds a target
	/// with a collider. A wait-select that is not yet enabled ends the call at once and leaves the
	/// target stored. When the hit has neither selectable component, one more attempt is made with
	/// a downward ray.
	/// </summary>
	public void TrySelect_internal(RaycastHit raycastResult,bool isInteractive,bool bRetryWithRayDown)
	{
		if (m_lastRayCastResult.point== Vector3.zero)//nothing targeted
			return;

		if (m_lastRayCastResult.collider==null)
			return;
		IMvGvrWaitSelect imvGvrWaitSelect=raycastResult.collider.GetComponent<IMvGvrWaitSelect>();
		IMvGvrStrafeSelect imvGvrStrafeSelect=raycastResult.collider.GetComponent<IMvGvrStrafeSelect>();

		if (imvGvrWaitSelect!=null){
			if (!imvGvrWaitSelect.IsWaitSelectEnabled()){//using return is not good when there was error on the RayCast!
				return;//not yet enaled for select, so just return, without Rewind1x!
			}
			MvGvrPlayer.Instance().GetActiveReticle().SetReticlePos(raycastResult.point);
			imvGvrWaitSelect.OnSelect(raycastResult.point);
		}
		if (imvGvrStrafeSelect!=null){
			MvGvrPlayer.Instance().GetActiveReticle().SetReticlePos(raycastResult.point);
			imvGvrStrafeSelect.OnSelect();
		}


		if (imvGvrWaitSelect==null  && imvGvrStrafeSelect==null)
		{
			if (bRetryWithRayDown){
				//Ray射しなおし
				RaycastHit hitDown;
				// Retry start is 90% of the way from the camera to a spot 0.01 above the hit.
				// Example: camera at (0,10,0) and hit at (10,0,0) give the spot (10,0.01,0) and
				// the start (9,1.009,0), from which a ray of up to 100 units goes straight down.
				Vector3 down=raycastResult.point;
				down.y+=0.01f;
				Vector3 camPos=Vector3.Lerp(Camera.main.transform.position,down,0.9f);//shoot ray from a bit above the slope
				if (Physics.Raycast(camPos,Vector3.down, out hitDown,m_fMaxRayCastDistance)) 
				{
					// Storing the new point keeps the nested call's guard from seeing an empty
					// target; passing false limits retrying to one level.
					m_lastRayCastResult.point=hitDown.point;
					TrySelect_internal(hitDown,isInteractive,false);//bRetryWithRayDown==false
				}
			}
		}
		// With the target cleared here, the next idle frame sends no OnPointerExit for it, and the
		// next hit counts as a fresh enter.
		m_lastRayCastResult.point=Vector3.zero;//nothing targeted
	}

	public void Start ()
	{
		if (MvGvrPlayer.Instance().GetActiveReticle()==null)
		{
			Debug.LogError("Even in MouseMode, the reticle is still used for Get/Set ReticlePos, to communicate with Teleport");
		}
	}
	/// <summary>
	/// The raycast runs before the tap check, so on the release frame m_lastRayCastResult already
	/// holds what lies under the cursor at release.
	/// </summary>
	public void Update ()
	{
		RayCastAtCursorEtc();

		UpdateTrySelectOnSingleTap();

		// Store the previous position of the mouse cursor.
		m_prevMouseCursorPos = Input.mousePosition;
	}
	void UpdateTrySelectOnSingleTap()
	{
		bool bSingleTapNow=false;

		bool bKeyUp=Input.GetKeyUp(KeyCode.Mouse0);
		// Example: pressed at t=3.0 at (100,100), released at t=3.3 at (110,105). 0.3 is under 0.5
		// and the squared offset 125 is under 400, so this is a tap. A press and release in one
		// frame is checked against the older press, because the new press is only stored
		// afterwards.
		bSingleTapNow=bKeyUp && Time.time-m_fPrevMouse0DownTime<m_fTmaxSingleTapInterval && (Input.mousePosition-m_PrevMouse0DownMousePos).sqrMagnitude<m_fmaxSingleTapScreenPosDiff*m_fmaxSingleTapScreenPosDiff;

		if (bSingleTapNow)
		{
			TrySelect(m_lastRayCastResult,true);
		}else{
			bool bKeyDown=Input.GetKeyDown(KeyCode.Mouse0);
			if (bKeyDown){
				m_fPrevMouse0DownTime=Time.time;
				m_PrevMouse0DownMousePos=Input.mousePosition;
			}
		}
	}

	/// <summary>
	/// A release this frame still counts as active, so the ray is cast on the release frame too. On
	/// idle frames any stored target is exited and cleared.
	/// </summary>
	void RayCastAtCursorEtc()
	{
		if (!Input.GetKey(KeyCode.Mouse0) &&
			!Input.GetKeyDown(KeyCode.Mouse0) &&
			!Input.GetKeyUp(KeyCode.Mouse0))
		{
			if (m_lastRayCastResult.point!=Vector3.zero) {
				OnPointerExit(m_lastRayCastResult.collider.gameObject);
				m_lastRayCastResult.point = Vector3.zero;
			}
			m_bSingleTapPrevFrame=false;

			return;
		}
		RaycastHit hitWithForward;
		if (ControlUtils.GetRayCastHitFromMousePos(out hitWithForward,100.0f,null))
		{
			if (m_lastRayCastResult.point == Vector3.zero)
			{
				OnPointerEnter(hitWithForward,true);
				m_lastRayCastResult=hitWithForward;
			}else if (hitWithForward.collider == m_lastRayCastResult.collider)
			{
				OnPointerHover(hitWithForward,true);
				m_lastRayCastResult=hitWithForward;
			}else{
				// Moving to another collider exits the old one and clears the target;
				// OnPointerEnter then stores the new hit itself.
				OnPointerExit(m_lastRayCastResult.collider.gameObject);	
				m_lastRayCastResult.point = Vector3.zero;
				OnPointerEnter(hitWithForward,true);
			}
		}
	}

	/// <summary>
	/// Only logs each missing inspector reference; the component keeps running.
	/// </summary>
	void Awake ()
	{
		if (m_imvGvrFadeDisallowTeleport==null)
		{
			Debug.LogError("m_imvGvrFadeDisallowTeleport==null");
		}
		if (m_goGvrEventSystem==null)
			Debug.LogError("m_goGvrEventSystem==null");
		if (m_goEventSystem_Mouse==null)
			Debug.LogError("m_goEventSystem_Mouse==null");
		if (m_mvGvrActionManager==null)
			Debug.LogError("m_mvGvrActionManager==null");

		if (m_mvGvrTeleport==null)
			Debug.LogError("m_mvGvrTeleport==null");
		if (m_mvGvrMenus==null)
			Debug.LogError("m_mvGvrMenus==null");
		if (m_mvGvrMenus.GetComponent<IMvGvrMenus>()==null)
			Debug.LogError("m_mvGvrMenus reuires IMvGvrMenus");


	}
	/// <summary>
	/// Switches input to the mouse event system and hides the reticle's object, which the pointer
	/// callbacks still move. Clearing the target means TrySelect returns until a new hit is
	/// entered.
	/// </summary>
	void OnEnable()
	{
		m_mvGvrMenus.SetActive(true);
		m_goGvrEventSystem.SetActive(false);
		m_goEventSystem_Mouse.SetActive(true);

		(MvGvrPlayer.Instance().GetActiveReticle() as GvrBasePointer).gameObject.SetActive(false);
		m_lastRayCastResult.point = Vector3.zero;
	}
	/// <summary>
	/// Only the menus are turned off; the event systems and the reticle stay as OnEnable left them.
	/// </summary>
	void OnDisable()
	{
		m_mvGvrMenus.SetActive(false);
	}
	public void LockAndHideCursor()
	{
	}	
	

	/// <summary>
	/// Teleport is allowed only while Mouse0 is held and no menu content shows. The teleport
	/// component is told only when its state differs, and disallowing goes through the fade
	/// component.
	/// </summary>
	void LateUpdate()
	{
		IMvGvrMenus imvGvrMenus=m_mvGvrMenus.GetComponent<IMvGvrMenus>();
		bool bThisFrameMenuContentVisible=imvGvrMenus.IsAnyMenuContentVisible();
		m_bPrevFrameMenuContentVisible=bThisFrameMenuContentVisible;

		bool bTeleportAllowed = false;
		if (!bThisFrameMenuContentVisible && Input.GetKey(KeyCode.Mouse0))
		{
			bTeleportAllowed = true;
		}

		if (m_mvGvrTeleport.IsTeleportAllowed() != bTeleportAllowed)
		{
			if (!bTeleportAllowed)
			{
				m_imvGvrFadeDisallowTeleport.FadeDisallowTeleport();
			}else{
				m_mvGvrTeleport.AllowTeleport();
			}	
		}

		if (!bThisFrameMenuContentVisible)
		{
			if (MvButtonHub.Instance().GetButtonDown_Back())
			{
				MvGvrActionManager mvGvrActionManager=MvGvrActionManager.Instance();
				int iElemCount=mvGvrActionManager.GetActionsCount();
				// Rewinds only when more than one action is recorded. The count is read from the
				// MvGvrActionManager singleton.
				if (iElemCount>1)
				{
					m_mvGvrActionManager.Rewind1x();
				}
			}
		}else{//when cursor ~ menu cursor is visible, no need to move.
			// With menu content showing, Back is not handled and the Menu button closes all menus.
			if (MvButtonHub.Instance().GetButtonDown_Menu())
			{
				imvGvrMenus.CloseAllMenus();
			}
		}
	}
}
