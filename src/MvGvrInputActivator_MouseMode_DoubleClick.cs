/*
 * Handles mouse pointing and double-click selection for the Gvr player. On each frame where the
 * left mouse button is held, pressed or released, a ray from the cursor follows the collider
 * underneath. Enter, hover and exit calls go to its wait-select, strafe-select and EventTrigger
 * components, and the active reticle moves to the hit. Two releases close in time and screen
 * position send the stored target to TrySelect, which retries once with a straight-down ray when
 * the hit has nothing selectable. LateUpdate allows teleporting only while the button is held with
 * no menu shown, and maps Back to rewinding and Menu to closing menus.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using CoreLibs.Controls;

[ExecuteInEditMode]
public class MvGvrInputActivator_MouseMode_DoubleClick : MonoBehaviour
{
	public GameObject m_goGvrEventSystem;
	public GameObject m_goEventSystem_Mouse;
	public MvGvrTeleport m_mvGvrTeleport;
	public GameObject m_mvGvrMenus;//has IMvGvrMenus
	public MvGvrActionManager m_mvGvrActionManager;

	public Vector3 m_vecPrevTargetPos=Vector3.zero;
	/// <summary>
	/// Target shared by the pointer callbacks, TrySelect and the double-click check. A Vector3.zero
	/// point means nothing is targeted, so a hit exactly at the world origin counts as none.
	/// </summary>
	RaycastHit m_lastRayCastResult;
	GameObject m_goLatestEntered=null;
	public IMvGvrFadeDisallowTeleport m_imvGvrFadeDisallowTeleport;
	bool m_bDoubleClickPrevFrame;
	bool m_bPrevFrameMenuContentVisible;
	Vector3 m_vecForwardPrev=Vector3.zero;

	float m_fMaxRayCastDistance=100;

	Vector3 m_prevMouseCursorPos = Vector3.zero;

	Vector3 m_prevMouse0UpMousePos=Vector3.zero;
	/// <summary>
	/// Time of the last release that did not complete a double click. The far-past start stops the
	/// very first release from qualifying.
	/// </summary>
	float m_fPrevMouse0UpTime=-10000;
	float m_fTmaxDoubleClickInterval=0.5f;
	/// <summary>
	/// The limit is 50 pixels, so the squared offset between the two releases must stay below 2500.
	/// </summary>
	float m_fmaxDoubleClickScreenPosDiff=50;

	/// <summary>
	/// Each component on the newly hit object is notified; the EventTrigger receives null event
	/// data. The reticle is then moved and the hit is stored as the target.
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
	/// Wait-select takes precedence: an object with both components only gets
	/// OnWaitSelectCancelled. A null object does nothing.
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
	/// Works on the hit passed in, yet gates on m_lastRayCastResult having a point and a collider.
	/// A disabled wait-select returns early without clearing the target. When the hit has no
	/// selectable component, a single retry uses a downward ray.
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
				// Example: camera at (0,10,0), hit at (10,0,0). The spot above the hit is
				// (10,0.01,0), and 90% along gives (9,1.009,0), where a ray of up to 100 units
				// starts downward.
				Vector3 down=raycastResult.point;
				down.y+=0.01f;
				Vector3 camPos=Vector3.Lerp(Camera.main.transform.position,down,0.9f);//shoot ray from a bit above the slope
				if (Physics.Raycast(camPos,Vector3.down, out hitDown,m_fMaxRayCastDistance)) 
				{
					// The stored point must be non-zero for the nested call's guard to pass. False
					// stops any further retry.
					m_lastRayCastResult.point=hitDown.point;
					TrySelect_internal(hitDown,isInteractive,false);//bRetryWithRayDown==false
				}
			}
		}
		// The target is cleared, so a later idle frame sends this object no exit, and the next ray
		// counts as a new enter.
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
	/// Casting first means that at the second release m_lastRayCastResult holds the object under
	/// the cursor at that moment.
	/// </summary>
	public void Update ()
	{
		RayCastAtCursorEtc();

		UpdateTrySelectOnDoubleClick();

		// Store the previous position of the mouse cursor.
		m_prevMouseCursorPos = Input.mousePosition;
	}
	void UpdateTrySelectOnDoubleClick()
	{
		bool bDoubleClickNow=false;

		// Example: a release at t=1.0 at (200,200), then another at t=1.3 at (230,240). The time
		// passes, but the squared offset 900+1600=2500 is not below 2500, so there is no double
		// click and the second release becomes the stored one.
		bool bKeyUp=Input.GetKeyUp(KeyCode.Mouse0);
		// Measured between two releases. After a successful double click the stored release time
		// is reset, so a third quick release needs a new pair.
		bDoubleClickNow=bKeyUp && Time.time-m_fPrevMouse0UpTime<m_fTmaxDoubleClickInterval && (Input.mousePosition-m_prevMouse0UpMousePos).sqrMagnitude<m_fmaxDoubleClickScreenPosDiff*m_fmaxDoubleClickScreenPosDiff;

		if (bDoubleClickNow)
		{
			TrySelect(m_lastRayCastResult,true);
			m_fPrevMouse0UpTime=-10000;
		}else{
			// Every release that is not a double click becomes the first half of the next pair.
			if (bKeyUp){
				m_fPrevMouse0UpTime=Time.time;
				m_prevMouse0UpMousePos=Input.mousePosition;
			}
		}
	}

	/// <summary>
	/// The release frame still casts, so the second click's target is current. Frames with no
	/// button activity exit and clear the target.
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
			m_bDoubleClickPrevFrame=false;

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
				// The old target is exited and cleared; OnPointerEnter stores the new hit.
				OnPointerExit(m_lastRayCastResult.collider.gameObject);	
				m_lastRayCastResult.point = Vector3.zero;
				OnPointerEnter(hitWithForward,true);
			}
		}
	}

	/// <summary>
	/// Each missing reference is only logged, not fatal.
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
	/// Mouse input takes over from the Gvr event system and the reticle object is hidden, though
	/// its position is still set. A cleared target keeps TrySelect idle until something is entered
	/// again.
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
	/// Only the menus are deactivated here.
	/// </summary>
	void OnDisable()
	{
		m_mvGvrMenus.SetActive(false);
	}
	public void LockAndHideCursor()
	{
	}	
	

	/// <summary>
	/// Teleport is allowed just while Mouse0 is held with no menu content visible. The teleport
	/// component is only updated on a change, and disallowing goes through the fade component.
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
				// At least two recorded actions are needed before a rewind, counted through the
				// MvGvrActionManager singleton.
				if (iElemCount>1)
				{
					m_mvGvrActionManager.Rewind1x();
				}
			}
		}else{//when cursor ~ menu cursor is visible, no need to move.
			// While menus show, Menu closes them all and Back is left unhandled.
			if (MvButtonHub.Instance().GetButtonDown_Menu())
			{
				imvGvrMenus.CloseAllMenus();
			}
		}
	}
} 
