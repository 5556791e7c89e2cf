using UnityEngine;

/// <summary>
/// The reticle of the TestGoogleVR scene: the controller reticle plus a "this is your cursor" hint
/// object that SetShowThisIsYourCursorInfo shows or hides.
/// </summary>
public class MvGvrReticlePointer : MvGvrReticlePointer_Controller
{
	public GameObject m_goThisIsYourCursorInfo;

	public void SetShowThisIsYourCursorInfo( bool bShow )
	{
		if( m_goThisIsYourCursorInfo != null )
		{
			m_goThisIsYourCursorInfo.SetActive( bShow );
		}
	}
}
