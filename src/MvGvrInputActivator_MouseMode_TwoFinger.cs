/*
 * Handles mouse pointing where selection comes from a second button pressed while the first is
 * held. While Mouse0 is held or just pressed, a ray from the cursor tracks the collider beneath.
 * Enter, hover and exit calls go to wait-select, strafe-select and EventTrigger components, and
 * the active reticle moves with the hit. A Mouse1 press during that hold calls TrySelect on the
 * stored target and skips casting for that frame. m_lastRayCastResult is the shared target, with a
 * zero point meaning none. LateUpdate allows teleporting only while Mouse0 is held and no menu is
 * shown, and maps Back to rewinding and Menu to closing menus.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using CoreLibs.Controls;

[ExecuteInEditMode]
public class MvGvrInputActivator_MouseMode_TwoFinger : MonoBehaviour
{
	public GameObject m_goGvrEventSystem;
	public GameObject m_goEventSystem_Mouse;
	public MvGvrTeleport m_mvGvrTeleport;
	public GameObject m_mvGvrMenus;//has IMvGvrMenus
	public MvGvrActionManager m_mvGvrActionManager;

	public Vector3 m_vecPrevTargetPos=Vector3.zero;
	/// <summary>
	/// Shared target for the callbacks and TrySelect. A Vector3.zero point stands for no target,
	/// including a hit exactly at the world origin.
	/// </summary>
	RaycastHit m_lastRayCastResult;
	GameObject m_goLatestEntered=null;
	bool m_bDoubleClickPrevFrame;
	bool m_bPrevFrameMenuContentVisible;
	Vector3 m_vecForwardPrev=Vector3.zero;

	Vector3 m_prevMouseCursorPos = Vector3.zero;

	Vector3 m_prevMouse0UpMousePos=Vector3.zero;
	float m_fPrevMouse0UpTime=-10000;
	float m_fTmaxDoubleClickInterval=0.5f;
	float m_fmaxDoubleClickScreenPosDiff=20;

	/// <summary>
	/// Notifies each component found on the new object, with null event data for the EventTrigger.
	/// It then moves the reticle and stores the hit as the target.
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
	/// When both components exist only the wait-select is cancelled. A null object is skipped.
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

	/// <summary>
	/// Reads only the stored m_lastRayCastResult, not the parameter, and never retries with a
	/// downward ray. Callers pass the stored result anyway.
	/// </summary>
	public void TrySelect(RaycastHit raycastResult,bool isInteractive)
	{
		if (m_lastRayCastResult.point== Vector3.zero)//nothing targeted
			return;

		IMvGvrWaitSelect imvGvrWaitSelect=m_lastRayCastResult.collider.GetComponent<IMvGvrWaitSelect>();
		IMvGvrStrafeSelect imvGvrStrafeSelect=m_lastRayCastResult.collider.GetComponent<IMvGvrStrafeSelect>();

		// A wait-select not yet enabled returns before the exit and clear below, so the target
		// stays and a later Mouse1 press can try again.
		if (imvGvrWaitSelect!=null){
			if (!imvGvrWaitSelect.IsWaitSelectEnabled()){//using return is not good when there was error on the RayCast!
				return;//not yet enaled for select, so just return, without Rewind1x!
			}
			MvGvrPlayer.Instance().GetActiveReticle().SetReticlePos(m_lastRayCastResult.point);
			imvGvrWaitSelect.OnSelect(m_lastRayCastResult.point);
		}
		if (imvGvrStrafeSelect!=null){
			MvGvrPlayer.Instance().GetActiveReticle().SetReticlePos(m_lastRayCastResult.point);
			imvGvrStrafeSelect.OnSelect();
		}

		// Cleared after the attempt, so one Mouse1 press selects at most once until the ray is
		// cast again; the target is left first, so it is entered afresh if Mouse0 is still held.
		OnPointerExit(m_lastRayCastResult.collider.gameObject);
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
	/// Selection comes from the Mouse1 check inside RayCastAtCursorEtc.
	/// </summary>
	public void Update ()
	{
		RayCastAtCursorEtc();

		// Store the previous position of the mouse cursor.
		m_prevMouseCursorPos = Input.mousePosition;
	}
	void UpdateTrySelectOnDoubleClick()
	{
		bool bDoubleClickNow=false;

		bool bKeyUp=Input.GetKeyUp(KeyCode.Mouse0);
		bDoubleClickNow=bKeyUp && Time.time-m_fPrevMouse0UpTime<m_fTmaxDoubleClickInterval && (Input.mousePosition-m_prevMouse0UpMousePos).sqrMagnitude<m_fmaxDoubleClickScreenPosDiff*m_fmaxDoubleClickScreenPosDiff;

		if (bDoubleClickNow)
		{
			TrySelect(m_lastRayCastResult,true);
		}else{
			if (bKeyUp){
				m_fPrevMouse0UpTime=Time.time;
				m_prevMouse0UpMousePos=Input.mousePosition;
			}
		}
	}

	/// <summary>
	/// The Mouse1 check comes first, so on that frame the target from the previous frame is
	/// selected and no new ray is cast.
	/// </summary>
	void RayCastAtCursorEtc()
	{
		//For two finger mode, use special case
		if (Input.GetKey(KeyCode.Mouse0) ||
			Input.GetKeyDown(KeyCode.Mouse0))
		{
			if (Input.GetKeyDown(KeyCode.Mouse1))
			{//RayDown (TrySelect) on TwoFingerDown
				TrySelect(m_lastRayCastResult,true);
				return;
			}
		}

		// Unlike a release-frame check, a Mouse0 release already counts as idle, so the target is
		// exited and cleared on that very frame.
		if (!Input.GetKey(KeyCode.Mouse0) &&
			!Input.GetKeyDown(KeyCode.Mouse0))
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
				// Leaves the old collider and clears the target; OnPointerEnter stores the new
				// one.
				OnPointerExit(m_lastRayCastResult.collider.gameObject);	
				m_lastRayCastResult.point = Vector3.zero;
				OnPointerEnter(hitWithForward,true);
			}
		}
	}

	/// <summary>
	/// Missing references are logged only; no fade component is needed here because disallowing
	/// goes straight to the teleport component.
	/// </summary>
	void Awake ()
	{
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
	/// Hands input to the mouse event system, hides the reticle's object while still moving it, and
	/// starts with no target.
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
	/// Only the menus are switched off.
	/// </summary>
	void OnDisable()
	{
		m_mvGvrMenus.SetActive(false);
	}
	public void LockAndHideCursor()
	{
	}	
	

	/// <summary>
	/// Teleport is allowed only while Mouse0 is held and no menu content is visible. The teleport
	/// component is changed only when its state differs.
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
				m_mvGvrTeleport.DisAllowTeleport();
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
				// A rewind needs more than one recorded action, counted through the
				// MvGvrActionManager singleton.
				if (iElemCount>1)
				{
					m_mvGvrActionManager.Rewind1x();
				}
			}
		}else{//when cursor ~ menu cursor is visible, no need to move.
			// With menu content visible, Menu closes every menu and Back is ignored.
			if (MvButtonHub.Instance().GetButtonDown_Menu())
			{
				imvGvrMenus.CloseAllMenus();
			}
		}
	}
} 
