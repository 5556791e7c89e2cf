/*
 * Sets up a VR test scene when something outside this class calls HandStart. HandStart switches
 * the navigation objects off and on and forces landscape full screen. It turns XR on for every VR
 * type except None and ARMSLENGTHVR, then starts CoStartOneFrameLater. That coroutine derives a
 * virtual window height from the camera's field of view, halves the distance and the height, and
 * places the player. It also picks a furnished or bare world by platform, shows the skybox, and
 * sets controller, display quality and head height from the VR type.
 */
using UnityEngine;
using System.Collections;
using CoreLibs.Core;

public class GameTestGoogleVR : MonoBehaviour {

	public MvGvrEditorEmulator_real2	m_mvGvrEditorEmulator;
	public MvGvrPlayer			m_mvGvrPlayer;
	public MvGvrTeleportArea	m_initialArea;

	public GameObject			m_gazeOnlyMode;
	public GameObject			m_controlMode;

	public Material				m_matSkybox;

	public MvFeetToHead			m_mvFeetToHead;
	public MvGvrVrWorlds		m_mvGvrVrWorlds;

	/// <summary>
	/// 0.67 is the starting distance used to derive the window height. The 0.25 height is replaced
	/// by that derivation.
	/// </summary>
	private float	m_fEyeToScreenDistance = 0.67f;
	private float	m_fWindowHeight = 0.25f;
	/// <summary>
	/// Captured once in CoStartOneFrameLater. The GetDefault methods return half of these values.
	/// </summary>
	private float	m_fDefaultEyeToScreenDistance;
	private float	m_fDefaultWindowHeight;

	public Language m_language;

	//========================================================================================
	public MvFeetToHead GetMvFeetToHead()
	{
		return m_mvFeetToHead;
	}

	//========================================================================================
	public float GetEyeToScreenDistance()
	{
		return m_fEyeToScreenDistance;
	}

	//========================================================================================
	public void SetEyeToScreenDistance( float fEyeToScreenDistance )
	{
		m_fEyeToScreenDistance = fEyeToScreenDistance;
	}
	
	//========================================================================================
	public float GetDefaultEyeToScreenDistance()
	{
		return m_fDefaultEyeToScreenDistance * 0.5f;
	}

	//========================================================================================
	public float GetWindowHeight()
	{
		return m_fWindowHeight;
	}

	//========================================================================================
	public void SetWindowHeight( float fWindowHeight )
	{
		m_fWindowHeight = fWindowHeight;
	}
	
	//========================================================================================
	public float GetDefaultWindowHeight()
	{
		return m_fDefaultWindowHeight * 0.5f;
	}
	
	//========================================================================================
	void Awake()
	{
		// Missing references are only logged. Execution goes on, so the orientation is still set.
		if( m_mvGvrEditorEmulator == null )
		{
			Debug.LogError( "m_mvGvrEditorEmulator == null" );
		}
		if( m_mvGvrVrWorlds == null )
		{
			Debug.LogError( "m_mvGvrVrWorlds == null" );
		}
		if( m_mvGvrPlayer == null )
		{
			Debug.LogError( "m_mvGvrPlayer == null" );
		}
		if( m_initialArea == null )
		{
			Debug.LogError( "m_initialArea == null" );
		}
		if( m_matSkybox == null )
		{
			Debug.LogError( "m_matSkybox == null" );
		}
		if( m_mvFeetToHead == null )
		{
			Debug.LogError( "m_mvFeetToHead == null" );
		}

		Screen.orientation = ScreenOrientation.LandscapeLeft;
	}
	
	//========================================================================================
	private IEnumerator CoStartOneFrameLater()
	{
		yield return new WaitForEndOfFrame();

		// With a 60° camera and distance 0.67, tan 30° ≈ 0.577 gives a height of about 0.774.
		// Halving both, to 0.335 and 0.387, keeps their ratio, so the recomputed field of view is
		// 60° again.
		m_fWindowHeight = 2.0f * m_fEyeToScreenDistance * Mathf.Tan( Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad );
		m_fDefaultEyeToScreenDistance = m_fEyeToScreenDistance;
		m_fDefaultWindowHeight = m_fWindowHeight;
		SetEyeToScreenDistance( GetDefaultEyeToScreenDistance() );
		SetWindowHeight( GetDefaultWindowHeight() );
		UpdateFovFromViewDistAndWindowHeight();

		// The head height is 1.55 for None, GOOGLEVR and ARMSLENGTHVR, and 0 for every other VR
		// type, because the second constant adds nothing.
		const float c_fDashHeadHeight = 1.55f;
		const float c_fMovingwallsHeadHeight = 0.0f;

		// POSITION
		Vector3 vecInitialPosition = m_mvGvrPlayer.GetInitialPosition();
		m_mvGvrPlayer.transform.position = vecInitialPosition;

		// FURNITURE
		MvPlatform.PlatformType platformType = MvPlatform.GetPlatformType();
		// Android and iOS get the world without furniture. PC, WebGL and any other platform get
		// the furnished one.
		switch( platformType )
		{
		case MvPlatform.PlatformType.ANDROID:
		case MvPlatform.PlatformType.IOS:
			SetFurnitureVisibility( 0 );
			break;
		case MvPlatform.PlatformType.PC:
		case MvPlatform.PlatformType.WEBGL:
		default:
			SetFurnitureVisibility( 1 );
			break;
		}

		// The position is read again because SetFurnitureVisibility passes the player transform to
		// GoToWorld before the teleport.
		vecInitialPosition = m_mvGvrPlayer.gameObject.transform.position;
		m_initialArea.DoTeleportInstantly( vecInitialPosition );

		//== Skybox
		ShowSkybox();

		//== VR Type determines Controller type at first
		switch( MvPlatform.Instance().GetVRType() )
		{
		// None and ARMSLENGTHVR use the mouse and VIVE uses the Vive controller. OCULUS, GOOGLEVR
		// and any other type get no controller type and a gamepad preference.
		case MvPlatform.VRType.None:
		case MvPlatform.VRType.ARMSLENGTHVR:
			{
				MvPlatform.Instance().SetControllerType( MvPlatform.ControllerType.Mouse );
				MvPreferredControllerPreference.Instance().PreferMouse();
			}
			break;
		case MvPlatform.VRType.OCULUS:
			{
				MvPlatform.Instance().SetControllerType( MvPlatform.ControllerType.None );
				MvPreferredControllerPreference.Instance().PreferGamePad();
			}
			break;
		case MvPlatform.VRType.VIVE:
			{
				MvPlatform.Instance().SetControllerType( MvPlatform.ControllerType.Vive );
				MvPreferredControllerPreference.Instance().PreferVive();
			}
			break;
		default:
			{
				MvPlatform.Instance().SetControllerType( MvPlatform.ControllerType.None );
				MvPreferredControllerPreference.Instance().PreferGamePad();
			}
			break;
		}

		
		//== Quality of display
		switch( MvPlatform.Instance().GetVRType() )
		{
		// Needs an MvDisplayQualityControl on this GameObject.
		case MvPlatform.VRType.GOOGLEVR:
			{
				GetComponent<MvDisplayQualityControl>().SetLowDisplayQuality();
			}
			break;
		default:
			{
				GetComponent<MvDisplayQualityControl>().SetMediumDisplayQuality();
			}
			break;
		}
		switch( MvPlatform.Instance().GetVRType() )
		{
		case MvPlatform.VRType.None:
		case MvPlatform.VRType.GOOGLEVR:
		case MvPlatform.VRType.ARMSLENGTHVR:
			m_mvFeetToHead.SetFeetToHeadHeight( c_fDashHeadHeight + c_fMovingwallsHeadHeight);
			break;
		default:
			m_mvFeetToHead.SetFeetToHeadHeight( c_fMovingwallsHeadHeight );
			break;
		}
	}

	//========================================================================================
	public void DeactivateNavModeDependencies()
	{
		SetNavModeDependenciesActive( false );
	}
	
	//========================================================================================
	public void ActivateNavModeDependencies()
	{
		SetNavModeDependenciesActive( true );
	}

	//========================================================================================
	private void SetNavModeDependenciesActive( bool bActive )
	{
		m_mvGvrEditorEmulator.gameObject.SetActive( bActive );
		m_mvGvrPlayer.gameObject.SetActive( bActive );
	}

	//========================================================================================
	void Start () 
	{

	}

	//========================================================================================
	public void HandStart()
	{
		//== Activate or deactivate dependencies
		DeactivateNavModeDependencies();
		// Switching the objects off and straight back on makes their active components run
		// OnDisable and then OnEnable.
		ActivateNavModeDependencies();

		Camera.main.transform.rotation = Quaternion.identity;

		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Screen.fullScreen = true;

		UnityEngine.XR.XRSettings.enabled = ((MvPlatform.Instance().GetVRType() != MvPlatform.VRType.None) && (MvPlatform.Instance().GetVRType() != MvPlatform.VRType.ARMSLENGTHVR));

		// When XR is off, ResetAspect makes the camera aspect follow the screen again.
		if( ! UnityEngine.XR.XRSettings.enabled ) 
		{
			Camera.main.ResetAspect();
		}

		StartCoroutine( CoStartOneFrameLater() );
	}

	//========================================================================================
	public void QuitGame() 
	{
		Application.Quit();
	}

	//========================================================================================
	public void GetMvIntFurnitureVisibility( MvInt mvIntFurnitureVisibility )
	{
		// Reports 1 when no world switching is in use. Otherwise the world at the player's
		// position decides.
		if( m_mvGvrVrWorlds == null || ! m_mvGvrVrWorlds.IsUsed() )
		{
			mvIntFurnitureVisibility.m_nInt = 1;
			return;
		}

		//== Based on position
		MvGvrVrWorld vrWorldCurrentPlayerPosition = m_mvGvrVrWorlds.GetWorldFromPos( m_mvGvrPlayer.transform.position );
		mvIntFurnitureVisibility.m_nInt = vrWorldCurrentPlayerPosition.IsHavingFurniture() ? 1 : 0;
		return;
	}

	
	//========================================================================================
	public void SetFurnitureVisibility( int nBoolVisible  )
	{
		// Does nothing without world switching. Otherwise it moves the player, every teleport area
		// and the common non-static objects into the chosen world.
		if( m_mvGvrVrWorlds == null || ! m_mvGvrVrWorlds.IsUsed() )
		{
			return;
		}

		MvGvrVrWorld vrWorldNew;
		if( nBoolVisible != 0 )
		{
			vrWorldNew = m_mvGvrVrWorlds.GetWorldWithFurniture();
		}
		else
		{
			vrWorldNew = m_mvGvrVrWorlds.GetWorldWithoutFurniture();
		}

		m_mvGvrVrWorlds.GoToWorld( vrWorldNew, m_mvGvrPlayer.transform );
		m_mvGvrVrWorlds.GoToWorld( vrWorldNew, MvGvrTeleport.Instance().GetTeleportAreas() );
		m_mvGvrVrWorlds.GoToWorld( vrWorldNew, MvGvrTeleport.Instance().GetCommonNonStatics() );
	}

	
	//========================================================================================
	public void GetMvIntSkyboxVisibility( MvInt mvIntSkyboxVisibility )
	{
		Material skyboxMat =  RenderSettings.skybox;
		// Visibility is read back from RenderSettings.skybox, so a skybox set by other code also
		// counts as visible.
		mvIntSkyboxVisibility.m_nInt = skyboxMat == null ? 0: 1;
	}

	
	//========================================================================================
	public void SetSkyBoxVisibility( int nBool )
	{
		if( nBool != 0  )
		{
			ShowSkybox();
		}
		else
		{
			HideSkybox();
		}
	}

	
	//========================================================================================
	private void ShowSkybox()
	{
		RenderSettings.skybox = m_matSkybox;
	}

	
	//========================================================================================
	private void HideSkybox()
	{
		RenderSettings.skybox = null;
	}

	//========================================================================================
	public void UpdateFovFromViewDistAndWindowHeight()
	{
		// Inverts the height formula: fov = 2·atan((h/2)/d). For h 0.387 and d 0.335, atan(0.577)
		// = 30°, which gives 60°.
		float fAngle = 2.0f * Mathf.Atan2( GetWindowHeight() * 0.5f, GetEyeToScreenDistance() ) * Mathf.Rad2Deg;
		Camera.main.fieldOfView = fAngle;
	}
}
