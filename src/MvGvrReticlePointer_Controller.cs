using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Set on pointer enter and exit. CheckControllerButtons reads it to choose press or release, and
/// UpdateDiameters slows growth only in WaitSelect.
/// </summary>
public enum MvGvrReticleState {
    Idle,                       //point not inside of something
    WaitSelect,                 //when active GameObject has IMvGvrWaitSelect
    ButtonSelectable,           //when active GameObject has IMvGvrStrafeSelect and OnButtonFocus and needs trigger press          
    ButtonReleaseSelectable     //when active GameObject has IMvGvrStrafeSelect and holding down the trigger and wait to let go
}

/// <summary>
/// This script defines a cursor that appears at the far clip plane. The cursor changes
/// shape depending on whether it's over empty space, is pointed at a collider, or is pointed
/// at an interactive UI element.
/// </summary>
public class MvGvrReticlePointer_Controller : GvrBasePointer, IMvGvrReticle {
    /// <summary>
    /// Angles are in degrees and become diameters as 2 * tan(angle / 2). That diameter is per meter
    /// of distance and is scaled by ReticleDistanceInMeters for the shader.
    /// </summary>
    public const float RETICLE_MIN_INNER_ANGLE = 0.0f;
    public const float RETICLE_MIN_OUTER_ANGLE = 0.5f;
    public const float RETICLE_GROWTH_ANGLE = 1.5f;

    /// <summary>
    /// Hit distances are clamped to 0.4..30 m before sizing the ring, and 30 is also the raycast
    /// reach.
    /// </summary>
    public const float RETICLE_DISTANCE_MIN = 0.4f;
    public const float RETICLE_DISTANCE_MAX = 30.0f;
    public bool m_bUseController = false;

    /// <summary>
    /// A worldPosition of Vector3.zero marks this hit as used; TrySelect_internal ignores presses
    /// until hover or enter stores a fresh hit.
    /// </summary>
    RaycastResult m_lastRayCastResult = new RaycastResult();

    public MvGvrReticleState m_nMvGvrReticleState = MvGvrReticleState.Idle;
    public Vector3 m_vecReticlePos = Vector3.zero;

    public void SetMvGvrReticleState(MvGvrReticleState nMvGvrReticleState) {
        m_nMvGvrReticleState = nMvGvrReticleState;
    }

    public Vector3 GetReticlePos() {
        return m_vecReticlePos;
    }
    public void SetReticlePos(Vector3 vecReticlePos) {
        m_vecReticlePos = vecReticlePos;
    }

    /// The number of segments making up the reticle circles.
    public int reticleSegments = 20;

    /// How fast the reticle Invokes the trigger.
    public float reticleGrowthSpeed = 8.0f;

    /// How fast the reticle Invokes the trigger for the wait select mode
    public float reticleGrowthSpeedForWaitSelectMode = 1.0f;
    /// <summary>
    /// Rate actually used by UpdateDiameters; each SetPointerTarget variant picks one of the two
    /// public speeds.
    /// </summary>
    float m_fCurUsedReticleGrowthSpeed = 1.0f;

    /// To keep the reticle at a constant size relative to the eye, the reticle
    /// scales based on the distance from the camera when intersecting something.
    /// These values are for the inner circle.
    public float ReticleInnerAngle { get; private set; }

    /// An outer angle to resize the inner angle when intersecting another object.
    public float ReticleOuterAngle { get; private set; }

    /// How large should the reticle's outer circle be when intersecting an object.
    public float ReticleDistanceInMeters { get; private set; }

    /// How large should the reticle be normally, when not intersecting an object.
    public float ReticleInnerDiameter { get; private set; }

    /// How large should the reticle's outer gray circle be when not intersecting an object.
    public float ReticleOuterDiameter { get; private set; }

    /// What sorting order to use for the reticle's renderer.
    [Range(-32767, 32767)]
    public int reticleSortingOrder = Int16.MaxValue;

    public Vector3 m_vecPrevTargetPos = Vector3.zero;

    Vector3 m_vecForwardPrev = Vector3.zero;


    /// The maximum distance (world space) for raycasting to detect something
    public override float MaxPointerDistance {
        get {
            return RETICLE_DISTANCE_MAX;
        }
    }

    /// Called when the pointer is facing a valid GameObject. This can be a 3D
    /// or UI element.
    ///
    /// @param raycastResultResult The raycast hit the reticle is pointing at.
    /// @param isInteractive True if the GameObject is interactive (has event handlers).
    public override void OnPointerEnter(RaycastResult raycastResultResult, bool isInteractive) {
        // Kept so CheckControllerButtons can look up this object's components on later hover
        // frames.
        m_goLatestEntered = raycastResultResult.gameObject;
        IMvGvrWaitSelect mvGvrWaitSelect = m_goLatestEntered.GetComponent<IMvGvrWaitSelect>();
        IMvGvrStrafeSelect mvGvrStrafeSelect = m_goLatestEntered.GetComponent<IMvGvrStrafeSelect>();
        if (mvGvrWaitSelect != null) {
            // A disabled wait-select target returns here and leaves the state, the reticle
            // position and the stored hit unchanged.
            if (mvGvrWaitSelect.IsWaitSelectEnabled() == false) {
                return;
            }

            SetMvGvrReticleState(MvGvrReticleState.ButtonReleaseSelectable);
            mvGvrWaitSelect.OnGainWaitFocus();
        }

        // Checked after the wait-select branch, so an object with both components ends in
        // ButtonSelectable.
        if (mvGvrStrafeSelect != null) {
            SetMvGvrReticleState(MvGvrReticleState.ButtonSelectable);
            mvGvrStrafeSelect.OnButtonFocus();
        }

        SetPointerTarget(raycastResultResult.worldPosition, isInteractive);
        m_vecReticlePos = raycastResultResult.worldPosition;
        m_lastRayCastResult = raycastResultResult;
    }

    /// Called every frame the user is still pointing at a valid GameObject. This
    /// can be a 3D or UI element.
    ///
    /// @param raycastResultResult The raycast hit the reticle is pointing at.
    /// @param isInteractive True if the GameObject is interactive (has event handlers).
    public override void OnPointerHover(RaycastResult raycastResultResult, bool isInteractive) {
        SetPointerTarget(raycastResultResult.worldPosition, isInteractive);
        // Buttons are polled only from hover, so a press counts only while the pointer is over
        // something.
        CheckControllerButtons();
        m_vecReticlePos = raycastResultResult.worldPosition;
        m_lastRayCastResult = raycastResultResult;
    }

    /// Called when the pointer no longer faces an object previously intercepted with a
    /// raycast. Allows for custom behavior when page elements are no longer being
    /// gazed upon, such as removing the GvrClickButton component from an object.
    ///
    /// @param previousObject The GameObject that was being pointed at.
    public override void OnPointerExit(GameObject previousObject) {
        // Reset to the far distance and the minimum angles so the ring shrinks back to the resting
        // dot.
        ReticleDistanceInMeters = RETICLE_DISTANCE_MAX;
        ReticleInnerAngle = RETICLE_MIN_INNER_ANGLE;
        ReticleOuterAngle = RETICLE_MIN_OUTER_ANGLE;

        if (previousObject != null) {
            IMvGvrWaitSelect mvGvrWaitSelect = previousObject.GetComponent<IMvGvrWaitSelect>();
            IMvGvrStrafeSelect mvGvrStrafeSelect = previousObject.GetComponent<IMvGvrStrafeSelect>();
            // Only one callback runs: wait-select wins when an object has both components.
            if (mvGvrWaitSelect != null) {
                mvGvrWaitSelect.OnWaitSelectCancelled();
            }
            else if (mvGvrStrafeSelect != null) {
                mvGvrStrafeSelect.OnPointerExit();
            }
        }

        SetMvGvrReticleState(MvGvrReticleState.Idle);
    }

    /// Called when a click is initiated, generally corresponding to a pointer down event. In
    /// Cardboard mode, down and up events are triggered at the same time when the user physically
    /// presses the button (listen for OnPointerClickDown() and OnPointerClickUp() being
    /// called back-to-back). In that sense, OnPointerClickDown() and OnPointerClickUp() can be
    /// thought of as a click action, vs. just an input event for the DOWN or UP part. In
    /// Daydream mode, the clicking and hovering events are independent, and the user is able to
    /// hover or unhover without clicking or unclicking. Recentering events and app-respondable
    /// events for Daydream are taken care of elsewhere, so we only handle click events here.
    public override void OnPointerClickDown() {
        Debug.Log("PointerClickDown");
    }

    /// Called when a click is terminated, generally corresponding to a pointer up event.
    public override void OnPointerClickUp() {
        Debug.Log("PointerClickUp");
    }

    /// Called every frame to allow pointer-specific logic along with
    /// retrieving the pointer's enter and exit radii. On desktop, these radii are
    /// always 0, since the reticle interacts with objects exactly where it is
    /// pointing, unlike in VR, where the pointer may have a 'hovering' radius.
    ///
    /// @param enterRadius The pointer's radius for enter events.
    /// @param exitRadius The pointer's radius for exit events.
    public override void GetPointerRadius(out float enterRadius, out float exitRadius) {
        // With the minimum inner angle at 0, both radii come out as 0, so enter and exit follow
        // the exact ray.
        float min_inner_angle = RETICLE_MIN_INNER_ANGLE;

        // Ensure inner size is always at least 2x eye-to-pointer distance, to
        // keep it from rendering as an ellipse.
        enterRadius = 2.0f * Mathf.Tan(min_inner_angle);
        exitRadius = enterRadius;
    }

    /// Update the reticle diameters based on the distance and angles
    public void UpdateDiameters() {

        // Clamp the distance of the reticle
        ReticleDistanceInMeters =
              Mathf.Clamp(ReticleDistanceInMeters, RETICLE_DISTANCE_MIN, RETICLE_DISTANCE_MAX);

        // Clamp the angles of the reticle
        if (ReticleInnerAngle < RETICLE_MIN_INNER_ANGLE) {
            ReticleInnerAngle = RETICLE_MIN_INNER_ANGLE;
        }
        if (ReticleOuterAngle < RETICLE_MIN_OUTER_ANGLE) {
            ReticleOuterAngle = RETICLE_MIN_OUTER_ANGLE;
        }

        // Determine the inner and outer angles using on the distances
        float inner_half_angle_radians = Mathf.Deg2Rad * ReticleInnerAngle * 0.5f;
        float outer_half_angle_radians = Mathf.Deg2Rad * ReticleOuterAngle * 0.5f;
        float new_reticle_diameter = 2.0f * Mathf.Tan(inner_half_angle_radians);
        float new_reticle_outer_diameter = 2.0f * Mathf.Tan(outer_half_angle_radians);

        // half angle, in radians, of the reference growth angle
        const float K_REFERENCE_TO_ACTUAL_HALF_ANGLE_RATIO = 0.01308997f;
        // Diameter of a 1.5-degree ring at 1 m: 2 * tan(0.01309) is about 0.0262, the same as the
        // interactive inner diameter.
        float fSpeedMultiplier = Mathf.Tan(K_REFERENCE_TO_ACTUAL_HALF_ANGLE_RATIO) * 2.0f;

        // Remaining gap of the inner diameter, measured in units of that reference. The 0.001
        // floor keeps the division below finite; a gap of half the reference gives 0.5 and doubles
        // the step.
        float SpeedRatio = Mathf.Abs(ReticleInnerDiameter - new_reticle_diameter) / fSpeedMultiplier;
        if (SpeedRatio < 0.001f) {
            SpeedRatio = 0.001f;
        }

        // Outside WaitSelect the ratio is 1, so each frame closes a fixed share of the gap, about
        // 0.13 at 60 fps and speed 8. Mathf.Lerp clamps the factor to 1, so a long frame snaps
        // straight to the target.
        if (m_nMvGvrReticleState != MvGvrReticleState.WaitSelect) {
            SpeedRatio = 1.0f; //time.deltaTime * growth_speed / 1.0f, do normal grow.
        }
        // Linearly interpolate the visible reticle prevTargetObjectDiameter...
        ReticleInnerDiameter = Mathf.Lerp(ReticleInnerDiameter, new_reticle_diameter,
            Time.deltaTime * m_fCurUsedReticleGrowthSpeed / SpeedRatio);
        ReticleOuterDiameter = Mathf.Lerp(ReticleOuterDiameter, new_reticle_outer_diameter,
            Time.deltaTime * m_fCurUsedReticleGrowthSpeed / SpeedRatio);

        // Multiplying by the distance keeps the ring the same apparent size: 0.0262 at 10 m
        // becomes 0.262.
        MaterialComp.SetFloat("_InnerDiameter",
              ReticleInnerDiameter * ReticleDistanceInMeters);
        MaterialComp.SetFloat("_OuterDiameter",
              ReticleOuterDiameter * ReticleDistanceInMeters);
        MaterialComp.SetFloat("_DistanceInMeters",
              ReticleDistanceInMeters);
    }

    /// The material for the cursor, defining its texture and colors.
    public Material MaterialComp {
        private get; set;
    }

    /// <summary>
    /// The diameters start at 0, so the ring grows in from nothing over the first frames.
    /// </summary>
    void Awake() {
        // Sets the starting properties for the reticle
        ReticleInnerAngle = RETICLE_MIN_INNER_ANGLE;
        ReticleOuterAngle = RETICLE_MIN_OUTER_ANGLE;

        SetMvGvrReticleState(MvGvrReticleState.Idle);
    }

    protected override void Start() {
        base.Start();

        // Unity runs Start before the first Update, so MaterialComp is set before UpdateDiameters
        // uses it.
        Renderer rendererComponent = GetComponent<Renderer>();
        // Int16.MaxValue, the top of the allowed range, draws the reticle over other renderers in
        // its sorting layer.
        rendererComponent.sortingOrder = reticleSortingOrder;
        // Reading .material gives this renderer its own material instance, so the SetFloat calls
        // affect only this reticle.
        MaterialComp = rendererComponent.material;

        CreateReticleVertices();
    }

    void Update() {
        UpdateDiameters();
    }

    GameObject m_goLatestEntered = null;
    void CheckControllerButtons() {
        IMvGvrWaitSelect mvGvrWaitSelect = m_goLatestEntered != null ? m_goLatestEntered.GetComponent<IMvGvrWaitSelect>() : null;
        IMvGvrStrafeSelect mvGvrStrafeSelect = m_goLatestEntered != null ? m_goLatestEntered.GetComponent<IMvGvrStrafeSelect>() : null;
        bool bPressButton = false;
        switch (m_nMvGvrReticleState) {
            // ButtonSelectable fires on the press; every other state, Idle included, waits for the
            // release.
            case MvGvrReticleState.ButtonReleaseSelectable:
                bPressButton = MvButtonHub.Instance().GetButtonUp_Action();
                break;

            case MvGvrReticleState.ButtonSelectable:
                bPressButton = MvButtonHub.Instance().GetButtonDown_Action();
                break;

            default:
                bPressButton = MvButtonHub.Instance().GetButtonUp_Action();
                break;
        }

        if (bPressButton) {
            // Selects against the last stored hit, not against a new raycast.
            TrySelect(m_lastRayCastResult, true);
        }
    }

    public void TrySelect(RaycastResult raycastResult, bool isInteractive) {
        TrySelect_internal(raycastResult, isInteractive, true);
    }

    public void TrySelect_internal(RaycastResult raycastResult, bool isInteractive, bool bRetryWithRayDown) {
        // A zeroed position means this hit was already consumed by the reset at the end.
        if (m_lastRayCastResult.worldPosition == Vector3.zero) {
            return;
        }

        IMvGvrWaitSelect mvGvrWaitSelect = raycastResult.gameObject.GetComponent<IMvGvrWaitSelect>();
        IMvGvrStrafeSelect mvGvrStrafeSelect = raycastResult.gameObject.GetComponent<IMvGvrStrafeSelect>();
        // A disabled wait-select target returns before the reset, so the stored hit stays usable.
        if (mvGvrWaitSelect != null) {
            if (mvGvrWaitSelect.IsWaitSelectEnabled() == false) {
                return;
            }

            MvGvrPlayer.Instance().GetActiveReticle().SetReticlePos(raycastResult.worldPosition);
            mvGvrWaitSelect.OnSelect(raycastResult.worldPosition);
        }

        // Both handlers run when an object carries both components.
        if (mvGvrStrafeSelect != null) {
            MvGvrPlayer.Instance().GetActiveReticle().SetReticlePos(raycastResult.worldPosition);
            mvGvrStrafeSelect.OnSelect();
        }

        // When neither handler is present, cast straight down from near the hit and try whatever
        // lies underneath.
        if (mvGvrWaitSelect == null && mvGvrStrafeSelect == null && bRetryWithRayDown) {
            RaycastHit hitInfoRet;
            Vector3 vecWorldPosition = raycastResult.worldPosition;
            // Raised 1 cm so the downward ray starts above the surface that was hit rather than on
            // it.
            vecWorldPosition.y += 0.01f;
            // The start point sits 90% of the way from the camera to the hit, on the viewer's side
            // of it.
            Vector3 vecStart = Vector3.Lerp(Camera.main.transform.position, vecWorldPosition, 0.9f);

            if (Physics.Raycast(vecStart, Vector3.down, out hitInfoRet)) {
                raycastResult.worldPosition = hitInfoRet.point;
                raycastResult.worldNormal = hitInfoRet.normal;
                raycastResult.gameObject = hitInfoRet.collider.gameObject;
                // The retry passes false, so the downward fallback runs at most once per press.
                TrySelect_internal(raycastResult, isInteractive, false);
            }
        }
        // Consumes the hit so one press selects only once.
        m_lastRayCastResult.worldPosition = Vector3.zero;
    }

    /// Sets the target position for intersecting with a scene object.
    private bool SetPointerTarget(Vector3 target, bool interactive) {

        // Early out if the pointer transform is null (this is generally only on startup).
        if (PointerTransform == null) {
            Debug.LogWarning("Cannot operate on a null pointer transform");
            return false;
        }

        // Targets set through this method always use the normal growth speed.
        m_fCurUsedReticleGrowthSpeed = reticleGrowthSpeed;

        // The following code will calculate the following:
        //   ReticleDistanceInMeters
        //   ReticleInnerAngle
        //   ReticleOuterAngle

        // First, update the distance by taking what you hit in world space, and transforming that into local space, then read the computed z-component.
        Vector3 targetLocalPosition = PointerTransform.InverseTransformPoint(target);
        // Only the depth along the pointer's forward axis counts, clamped to 0.4..30 m, so a hit
        // 50 m away is sized as if at 30 m.
        ReticleDistanceInMeters =
              Mathf.Clamp(targetLocalPosition.z, RETICLE_DISTANCE_MIN, RETICLE_DISTANCE_MAX);
        if (interactive) {
            // Grow the cursor when interacting with a UI element.
            ReticleInnerAngle = RETICLE_MIN_INNER_ANGLE + RETICLE_GROWTH_ANGLE;
            ReticleOuterAngle = RETICLE_MIN_OUTER_ANGLE + RETICLE_GROWTH_ANGLE;
        }
        else {
            // Show the 'gaze' dot when staring into the distance.
            ReticleInnerAngle = RETICLE_MIN_INNER_ANGLE;
            ReticleOuterAngle = RETICLE_MIN_OUTER_ANGLE;
        }

        return true;
    }

    /// Sets the target position for intersecting with a scene object.
    private bool SetPointerTargetForStrafing(Vector3 target) {
        // Early out if the pointer transform is null (this is generally only on startup).
        if (PointerTransform == null) {
            Debug.LogWarning("Cannot operate on a null pointer transform");
            return false;
        }

        m_fCurUsedReticleGrowthSpeed = reticleGrowthSpeed;

        // The following code will calculate the following:
        //   ReticleDistanceInMeters
        //   ReticleInnerAngle
        //   ReticleOuterAngle

        // First, update the distance by taking what you hit in world space, and transforming that into local space, then read the computed z-component.
        Vector3 targetLocalPosition = PointerTransform.InverseTransformPoint(target);
        ReticleDistanceInMeters = Mathf.Clamp(targetLocalPosition.z, RETICLE_DISTANCE_MIN, RETICLE_DISTANCE_MAX);

        // Force the point to normal state, no matter what, that is, the inner circle should be removed, and the outer circle should be normal size
        ReticleInnerAngle = RETICLE_MIN_INNER_ANGLE;
        ReticleOuterAngle = RETICLE_MIN_OUTER_ANGLE;

        float inner_half_angle_radians = Mathf.Deg2Rad * ReticleInnerAngle * 0.5f;
        ReticleInnerDiameter = 2.0f * Mathf.Tan(inner_half_angle_radians);

        float outer_half_angle_radians = Mathf.Deg2Rad * ReticleOuterAngle * 0.5f;

        return true;
    }

    /// Sets the target position for intersecting with a scene object.
    private bool SetPointerTargetForWaitSelect(Vector3 target, bool interactive) {
        const float K_OUTER_SCALE = 0.7f;

        // Early out if the pointer transform is null (this is generally only on startup).
        if (PointerTransform == null) {
            Debug.LogWarning("Cannot operate on a null pointer transform");
            return false;
        }

        // Speed of the hit point in m/s since the previous call; m_vecPrevTargetPos is updated at
        // the end.
        float fMoveAwaySpeed = (target - m_vecPrevTargetPos).magnitude / Time.deltaTime;

        // The following code will calculate the following:
        //   ReticleDistanceInMeters
        //   ReticleInnerAngle
        //   ReticleOuterAngle

        // First, update the distance by taking what you hit in world space, and transforming that into local space, then read the computed z-component.
        Vector3 targetLocalPosition = PointerTransform.InverseTransformPoint(target);
        ReticleDistanceInMeters = Mathf.Clamp(targetLocalPosition.z, RETICLE_DISTANCE_MIN, RETICLE_DISTANCE_MAX);
        // The threshold scales with distance: at 10 m the hit must move at least 7 m/s to take the
        // else branch.
        float fEdgeSpacing = ReticleDistanceInMeters * K_OUTER_SCALE;

        if (interactive) {
            m_fCurUsedReticleGrowthSpeed = reticleGrowthSpeedForWaitSelectMode;

            Debug.Log(fMoveAwaySpeed.ToString());
            if (fMoveAwaySpeed < fEdgeSpacing) {
                ReticleInnerAngle = RETICLE_MIN_INNER_ANGLE;
            }
            else {
                const float K_REFERENCE_INNER_ANGLE_FOR_MAX_SPEED = 1.5f;
                float fReferenceInnerDiameter = 2.0f * Mathf.Tan(Mathf.Deg2Rad * K_REFERENCE_INNER_ANGLE_FOR_MAX_SPEED * 0.5f);
                ReticleInnerDiameter = fReferenceInnerDiameter;
            }

            // Grow the cursor when interacting with a UI element.
            ReticleOuterDiameter = 2.0f;

            float outer_half_angle_radians = Mathf.Deg2Rad * ReticleOuterAngle * 0.5f;
            ReticleOuterDiameter = 2.0f * Mathf.Tan(outer_half_angle_radians);

            ReticleOuterAngle = 2.0f;
        }
        else {
            m_fCurUsedReticleGrowthSpeed = reticleGrowthSpeed;

            // Show the 'gaze' dot when staring into the distance.
            ReticleInnerAngle = RETICLE_MIN_INNER_ANGLE;
            ReticleOuterAngle = RETICLE_MIN_OUTER_ANGLE;
        }

        m_vecPrevTargetPos = target;

        return true;
    }

    /// Create a circular mesh to display the reticle
    private void CreateReticleVertices() {
        Mesh mesh = new Mesh();
        gameObject.AddComponent<MeshFilter>();
        GetComponent<MeshFilter>().mesh = mesh;

        // One vertex pair per step, and the last step repeats angle 360 to close the ring, so 20
        // segments give 42 vertices.
        int vertex_count = (reticleSegments + 1) * 2;

        // Generate new vertices
        Vector3[] vertices = new Vector3[vertex_count];

        // Outer ring
        int thisVertex = 0;
        for (int vert = 0; vert <= reticleSegments; ++vert) {
            float angle = vert / (float)reticleSegments * 360 * Mathf.Deg2Rad;
            float x = Mathf.Sin(angle);
            float y = Mathf.Cos(angle);
            vertices[thisVertex++] = new Vector3(x, y, 0);
            // Both vertices of a pair share x and y; z of 0 or 1 tells them apart.
            vertices[thisVertex++] = new Vector3(x, y, 1);
        }

        // Generate the mesh faces
        int num_indices = (reticleSegments + 1) * 3 * 2;
        int[] indices = new int[num_indices];

        int cur_index = 0;
        int i = 0;
        for (int face = 0; face < reticleSegments; ++face) {
            // Two tris per quad.
            indices[i++] = cur_index + 1;
            indices[i++] = cur_index;
            indices[i++] = cur_index + 2;
            indices[i++] = cur_index + 1;
            indices[i++] = cur_index + 2;
            indices[i++] = cur_index + 3;

            // Bump to next quad
            cur_index += 2;
        }
        mesh.vertices = vertices;
        mesh.triangles = indices;
        mesh.RecalculateBounds();
    }
}
