using UnityEngine;

/// <summary>
/// Each frame decides between gaze and controller input, teleport permission and menu or undo
/// button handling.
/// </summary>
public class MvGvrInputActivator_ControllerMode : MonoBehaviour
{
  public GameObject m_goGvrEventSystem;
  public MvGvrTeleport m_mvGvrTeleport;
  public GameObject m_mvGvrMenus;
  public MvGvrActionManager m_mvGvrActionManager;

  void Awake()
  {
    if (m_goGvrEventSystem == null)
    {
      Debug.LogError("m_goGvrEventSystem==null");
    }
    if (m_mvGvrActionManager == null)
    {
      Debug.LogError("m_mvGvrActionManager==null");
    }
    if (m_mvGvrTeleport == null)
    {
      Debug.LogError("m_mvGvrTeleport==null");
    }
    if (m_mvGvrMenus == null)
    {
      Debug.LogError("m_mvGvrMenus==null");
    }
    if (m_mvGvrMenus.GetComponent<IMvGvrMenus>() == null)
    {
      Debug.LogError("m_mvGvrMenus reuires IMvGvrMenus");
    }
  } // Awake()

  void OnEnable()
  {
    // always activate the menus in controller mode.
    // whether they are active or not in controller mode, depends on their own settings hide of show.
    m_mvGvrMenus.SetActive(true);
  } // OnEnable()

  void OnDisable()
  {
    // Disabling the activator also hides the menu tree so it gets no input outside controller
    // mode.
    m_mvGvrMenus.SetActive(false);
  }

  void Update()
  {
    IMvGvrMenus iMvGvrMenus = m_mvGvrMenus.GetComponent<IMvGvrMenus>(); // should include "MvGvrInGameMenus", "MvGvrMenusMenuTupleSelector"

    bool bControllerMode = MvButtonHub.Instance().GetButton_Action();

    bool bIsAnyMenuContentVisible = iMvGvrMenus.IsAnyMenuContentVisible();
    if (bIsAnyMenuContentVisible == true)
    {
      // An open menu forces controller mode so its items stay selectable.
      bControllerMode = true;
    }

    m_goGvrEventSystem.SetActive(bControllerMode);

    (MvGvrPlayer.Instance().GetActiveReticle() as GvrBasePointer).gameObject.SetActive(bControllerMode);

    // Teleporting is allowed only while the action button is held and no menu is open.
    bool bTeleportAllow = false; // "Gaze/Laser Teleport" Should be off by default
    if (bIsAnyMenuContentVisible == false)
    {
      bTeleportAllow = bControllerMode;
    }

    // Calls the teleport object only when its state must change.
    if ((m_mvGvrTeleport.IsTeleportAllowed() != bTeleportAllow))
    {
      if (!bTeleportAllow)
      {
        m_mvGvrTeleport.DisAllowTeleport();
      }
      else
      {
        m_mvGvrTeleport.AllowTeleport();
      }
    }

    if (bIsAnyMenuContentVisible == false)
    {
      if (MvButtonHub.Instance().GetButtonDown_Menu())
      {
        IMvGvrMenus iMvGrvMenus = m_mvGvrMenus.GetComponent<IMvGvrMenus>();
        iMvGrvMenus.GetMainMenu().ShowContent(1);
      } // Menu button down
      else if (MvButtonHub.Instance().GetButtonDown_Back())
      {
        MvGvrActionManager mvGvrActionManager = MvGvrActionManager.Instance();
        int nActionsCount = mvGvrActionManager.GetActionsCount();
        // More than one action is required so the first recorded action is never replayed by Back.
        if (nActionsCount > 1)
        {
          m_mvGvrActionManager.Rewind1x();
        }
      } // else back button down
    } // if nothing is selected in a menu.
    else
    {
      // do menu navigations only:

      if (MvButtonHub.Instance().GetButtonDown_Menu())
      {
        // While a menu is open the menu button closes all non-HUD menus instead of opening the
        // main one.
        iMvGvrMenus.CloseAllMenus();
      }
    }
  } // Update()


} // MvGvrInputActivator_ControllerMode
