using CoreLibs.Core;
using UnityEngine;

namespace CoreLibs.Core
{
    /// <summary>
    /// Move the transform of the main trigger to the local coordinates of the "other" gameobject. 
    /// </summary>
    public class Aligner : MonoBehaviour
    {
        #region Variables

        /// <summary> Temporary helper that stores the rotation, scale and position of the target's parent. </summary>
        static GameObject m_goTmp2;

        /// <summary> Pass to parameters AlignX, AlignY, AlignZ to ignore alignment in this axis. </summary>
        private const int ORIG = 1;

        /// <summary> Pass to parameters AlignX, AlignY, AlignZ to align gameobject's center with target's center. </summary>
        private const int CENTER = 2;

        /// <summary>
        /// SIZE is the only mode that rescales; every other mode only translates. An axis set to
        /// SIZE is also centred on the target afterwards, because CalcAlignDeltaPos treats SIZE the
        /// same as CENTER.
        /// </summary>
        private const int SIZE = 3;
        private const int HIGH_INSIDE = 4;
        private const int HIGH_OUTSIDE = 5;
        private const int LOW_INSIDE = 6;
        private const int LOW_OUTSIDE = 7;

        /// <summary> Pass to parameter AlignX to ignore alignment in X axis. </summary>
        public const int X_ORIG = Aligner.ORIG;

        /// <summary> Pass to parameter AlignX to align gameobject's X-center in target's X-center. </summary>
        public const int X_CENTER = Aligner.CENTER;

        /// <summary>
        /// X_SIZE shares its value with Y_SIZE and Z_SIZE. CalcAlignScaleFactor compares every axis
        /// against X_SIZE, so these three constants must keep the same value.
        /// </summary>
        public const int X_SIZE = SIZE;


        /// <summary>  Pass to parameter AlignX to align gameobject's right hand side to inside target's right hand side without scaling the gameobject. </summary>
        public const int X_HIGH_INSIDE = Aligner.HIGH_INSIDE;


        /// <summary> Pass to parameter AlignX to align gameobject's right hand side to outside target's right hand side without scaling the gameobject. </summary>
        public const int X_HIGH_OUTSIDE = Aligner.HIGH_OUTSIDE;

        /// <summary> Pass to parameter AlignX to align gameobject's left hand side to inside target's left hand side without scaling the gameobject. </summary>
        public const int X_LOW_INSIDE = Aligner.LOW_INSIDE;

        /// <summary> Pass to parameter AlignX to align gameobject's left hand side to outside target's left hand side without scaling the gameobject. </summary>
        public const int X_LOW_OUTSIDE = Aligner.LOW_OUTSIDE;

        /// <summary> Pass to parameter AlignY to ignore alignment in Y axis. </summary>
        public const int Y_ORIG = Aligner.ORIG;

        /// <summary> Pass to parameter AlignY to align gameobject's Y-center in target's Y-center. </summary>
        public const int Y_CENTER = Aligner.CENTER;

        public const int Y_SIZE = SIZE;

        /// <summary>  Pass to parameter AlignY to align gameobject's upper side to inside target's upper side without scaling the gameobject. </summary>
        public const int Y_HIGH_INSIDE = Aligner.HIGH_INSIDE;

        /// <summary> Pass to parameter AlignY to align gameobject's upper side to outside target's upper side without scaling the gameobject. </summary>
        public const int Y_HIGH_OUTSIDE = Aligner.HIGH_OUTSIDE;

        /// <summary> Pass to parameter AlignY to align gameobject's lower side to inside target's lower side without scaling the gameobject. </summary>
        public const int Y_LOW_INSIDE = Aligner.LOW_INSIDE;

        /// <summary> Pass to parameter AlignY to align gameobject's lower side to outside target's lower side without scaling the gameobject. </summary>
        public const int Y_LOW_OUTSIDE = Aligner.LOW_OUTSIDE;

        /// <summary> Pass to parameter AlignZ to ignore alignment in Z axis. </summary>
        public const int Z_ORIG = Aligner.ORIG;

        /// <summary> Pass to parameter AlignZ to align gameobject's Z-center in target's Z-center. </summary>
        public const int Z_CENTER = Aligner.CENTER;

        public const int Z_SIZE = SIZE;

        /// <summary>  Pass to parameter AlignZ to align gameobject's back side to inside target's back side without scaling the gameobject. </summary>
        public const int Z_HIGH_INSIDE = Aligner.HIGH_INSIDE;

        /// <summary> Pass to parameter AlignZ to align gameobject's back side to outside target's back side without scaling the gameobject. </summary>
        public const int Z_HIGH_OUTSIDE = Aligner.HIGH_OUTSIDE;

        /// <summary> Pass to parameter AlignZ to align gameobject's front side to inside target's front side without scaling the gameobject. </summary>
        public const int Z_LOW_INSIDE = Aligner.LOW_INSIDE;

        /// <summary> Pass to parameter AlignZ to align gameobject's front side to outside target's front side without scaling the gameobject. </summary>
        public const int Z_LOW_OUTSIDE = Aligner.LOW_OUTSIDE;

        #endregion

        #region Static functions
        /// <summary>
        /// Copies the target's local rotation and position onto trObject, and optionally resets its
        /// scale, as if trObject were a sibling of the target. Afterwards trObject is put back
        /// under its own parent, so the copied values end up expressed in world terms.
        /// </summary>
        public static void InitAlign(Transform trTarget, Transform trObject, bool bUnityScale = true, bool bRotation = true,
            bool bPosition = true)
        {
            // Remember the object's parent so the object can be returned to it at the end.
            Transform trParentObject = trObject.parent;
            // Reparenting under the target's parent makes the local values below match the
            // target's frame. Assigning Transform.parent keeps the world pose, so only the
            // explicit local writes change the object.
            trObject.parent = trTarget.parent;

            if (bRotation)
                trObject.localRotation = trTarget.localRotation;

            if (bUnityScale)
                trObject.localScale = Vector3.one;

            if (bPosition)
                trObject.localPosition = trTarget.localPosition;

            // Setting parent keeps the world pose, so the pose just built survives the move back.
            // Its local values are recomputed relative to the original parent.
            trObject.parent = trParentObject;

            return;
        }

        //------------------------------------------

        /// <summary> Scale (if nAlignX = SIZE, nAlignY=SIZE or nAlignZ=SIZE) and translate (if nAlignX!=SIZE, nAlignY!=SIZE or nAlignZ!=SIZE) the collider's transform in order to fit tightly the target bounds if there exists an intersection
        /// between the collider's bounds and the target's bounds.
        /// The search is performed in world space. </summary>	
        /// <param name="nAlignX">Pass one of the following parameters: 
        /// Aligner.X_HIGH_INSIDE : align object's right vertical side to inside target's right vertical side, without scaling the gameobject.
        /// Aligner.X_HIGH_OUTSIDE: align object's right vertical side to outside target's right vertical side, without scaling the gameobject.
        /// Aligner.X_LOW_INSIDE : align object's left vertical side to inside target's left vertical side, without scaling the gameobject.
        /// Aligner.X_LOW_OUTSIDE : align object's left vertical side to outside target's left vertical side, without scaling the gameobject.
        /// Aligner.X_CENTER : align object's X-center in target's X-center.
        /// Aligner.X_SIZE: scale gameobject so that gameobject's X-size = target's X-size.
        /// Aligner.X_ORIG : ignore alignment in X axis.
        /// </param>
        /// <param name="nAlignY">Pass one of the following parameters: 
        /// Aligner.Y_HIGH_INSIDE : align object's upper side to inside target's upper side, without scaling the gameobject.
        /// Aligner.Y_HIGH_OUTSIDE: align object's upper side to outside target's upper side, without scaling the gameobject.
        /// Aligner.Y_LOW_INSIDE : align object's lower side to inside target's lower side, without scaling the gameobject.
        /// Aligner.Y_LOW_OUTSIDE : align object's lower side to outside target's lower side, without scaling the gameobject.
        /// Aligner.Y_CENTER : align object's Y-center in target's Y-center.
        /// Aligner.Y_SIZE: scale gameobject so that gameobject's Y-size = target's Y-size.
        /// Aligner.Y_ORIG : ignore alignment in Y axis.
        /// </param>
        /// <param name="nAlignZ">Pass one of the following parameters: 
        /// Aligner.Z_HIGH_INSIDE : align object's back side to inside target's back side, without scaling the gameobject.
        /// Aligner.Z_HIGH_OUTSIDE: align object's back side to outside target's back side, without scaling the gameobject.
        /// Aligner.Z_LOW_INSIDE : align object's front side to inside target's front side, without scaling the gameobject.
        /// Aligner.Z_LOW_OUTSIDE : align object's front side to outside target's front side, without scaling the gameobject.
        /// Aligner.Z_CENTER : align object's Z-center in target's Z-center.
        /// Aligner.Z_SIZE: scale gameobject so that gameobject's Z-size = target's Z-size.
        /// Aligner.Z_ORIG : ignore alignment in Z axis.
        /// </param>
        /// <param name="colObject"> The collider of the gameobject we want to align </param>
        /// <param name="targetBoundsWorldSpace"> The target bounds that dictates the alignment </param>
        public static void Align(int nAlignX, int nAlignY, int nAlignZ, Collider colObject,
            Bounds targetBoundsWorldSpace)
        {
            // A null collider would throw on the first property access, so report it and leave
            // everything untouched.
            if (colObject == null)
            {
                string strAssert = "sadflkjsafdjkl";
                Debug.LogError(strAssert);
                Globals.Instance().LogOnline(strAssert);
                return;
            }

            // The previous enabled state is restored at the end. A disabled collider can report
            // empty bounds, which the size check below would reject.
            bool bWasActive = colObject.enabled;
            colObject.enabled = true;

            // These world-space bounds are read before any scaling. They are refreshed after
            // scaling, so the position pass works on the scaled extents.
            var colObjectBounds = colObject.bounds;
            Vector3 vecColMin = colObjectBounds.min;
            Vector3 vecColMax = colObjectBounds.max;

            // Zero-size bounds would make the SIZE ratio divide by zero and give meaningless
            // edges, so stop early, with the caller's enabled state restored.
            if (colObjectBounds.size.sqrMagnitude == 0)
            {
                colObject.enabled = bWasActive;
                string strAssert =
                    "Empty collider. To get a non-empty collider.bounds, make sure that the gameobject is active.";
                Debug.LogError(strAssert);
                Globals.Instance().LogOnline(strAssert);
                return;
            }


            // A zero-size target gives a zero SIZE ratio and no usable edges, so stop early. This
            // path also restores the caller's enabled state.
            if (targetBoundsWorldSpace.size.sqrMagnitude == 0)
            {
                colObject.enabled = bWasActive;
                string strAssert =
                    "Empty bounds. To get a non-empty collider.bounds, make sure that the gameobject is active.";
                Debug.LogError(strAssert);
                Globals.Instance().LogOnline(strAssert);
                return;
            }

            Vector3 vecTargetMin = targetBoundsWorldSpace.min;
            Vector3 vecTargetMax = targetBoundsWorldSpace.max;

            // calc col scale


            Vector3 vecColSclAlign = Vector3.one;

            //------------
            vecColSclAlign.x = CalcAlignScaleFactor(nAlignX, vecColMin.x, vecColMax.x, vecTargetMin.x,
                vecTargetMax.x);

            // ------Y------

            vecColSclAlign.y = CalcAlignScaleFactor(nAlignY, vecColMin.y, vecColMax.y, vecTargetMin.y,
                vecTargetMax.y);

            // ------Z------

            vecColSclAlign.z = CalcAlignScaleFactor(nAlignZ, vecColMin.z, vecColMax.z, vecTargetMin.z,
                vecTargetMax.z);



            // perform scale if needed
            if (vecColSclAlign != Vector3.one)
            {
                // One uniform factor is applied, taken from the first axis that asked for SIZE in
                // X, Y, Z order, so proportions are kept. For example, X_SIZE with collider width
                // 2 and target width 6 gives factor 3, and all three axes grow threefold. Any SIZE
                // request on a later axis is then satisfied only if the proportions allow it.
                float fScaleFactor = (vecColSclAlign.x != 1.0f) ? vecColSclAlign.x :
                    (vecColSclAlign.y != 1.0f) ? vecColSclAlign.y :
                    (vecColSclAlign.z != 1.0f) ? vecColSclAlign.z : 1.0f;

                // A SIZE axis whose widths already match yields 1, which means no change.
                if (fScaleFactor != 1.0f)
                {
                    // STEP 1: SCALE COL
                    colObject.transform.localScale = colObject.transform.localScale * fScaleFactor;
                    // The bounds must be re-read after scaling. Scaling about the pivot moves both
                    // edges, and the delta positions below depend on the new extents.
                    colObjectBounds = colObject.bounds;
                    vecColMin = colObjectBounds.min;
                    vecColMax = colObjectBounds.max;
                }
            }


            // calc delta position
            Vector3 vecPosAlign = Vector3.zero;

            // ------X------

            vecPosAlign.x = CalcAlignDeltaPos(nAlignX, vecColMin.x, vecColMax.x, vecTargetMin.x,
                vecTargetMax.x);

            // ------Y------

            vecPosAlign.y = CalcAlignDeltaPos(nAlignY, vecColMin.y, vecColMax.y, vecTargetMin.y,
                vecTargetMax.y);

            // ------Z------

            vecPosAlign.z = CalcAlignDeltaPos(nAlignZ, vecColMin.z, vecColMax.z, vecTargetMin.z,
                vecTargetMax.z);

            // Only the world position is moved. Rotation and scale are not touched by this step.
            if (vecPosAlign != Vector3.zero)
            {
                colObject.transform.position = colObject.transform.position + vecPosAlign;
            }

            // Restore the caller's enabled state, which was forced on only so the bounds could be
            // read.
            colObject.enabled = bWasActive;
        }



        //------------------------------------------

        /// <summary> Scale (if nAlignX = SIZE, nAlignY=SIZE or nAlignZ=SIZE) and translate (if nAlignX!=SIZE, nAlignY!=SIZE or nAlignZ!=SIZE) the collider's transform in order to fit tightly the target bounds if there exists an intersection
        /// between the collider's bounds and the target's bounds.
        /// The search is performed in the local space of the collider target (colTarget). </summary>	
        /// <param name="nAlignX">Pass one of the following parameters: 
        /// Aligner.X_HIGH_INSIDE : align object's right vertical side to inside target's right vertical side, without scaling the gameobject.
        /// Aligner.X_HIGH_OUTSIDE: align object's right vertical side to outside target's right vertical side, without scaling the gameobject.
        /// Aligner.X_LOW_INSIDE : align object's left vertical side to inside target's left vertical side, without scaling the gameobject.
        /// Aligner.X_LOW_OUTSIDE : align object's left vertical side to outside target's left vertical side, without scaling the gameobject.
        /// Aligner.X_CENTER : align object's X-center in target's X-center.
        /// Aligner.X_SIZE: scale gameobject so that gameobject's X-size = target's X-size.
        /// Aligner.X_ORIG : ignore alignment in X axis.
        /// </param>
        /// <param name="nAlignY">Pass one of the following parameters: 
        /// Aligner.Y_HIGH_INSIDE : align object's upper side to inside target's upper side, without scaling the gameobject.
        /// Aligner.Y_HIGH_OUTSIDE: align object's upper side to outside target's upper side, without scaling the gameobject.
        /// Aligner.Y_LOW_INSIDE : align object's lower side to inside target's lower side, without scaling the gameobject.
        /// Aligner.Y_LOW_OUTSIDE : align object's lower side to outside target's lower side, without scaling the gameobject.
        /// Aligner.Y_CENTER : align object's Y-center in target's Y-center.
        /// Aligner.Y_SIZE: scale gameobject so that gameobject's Y-size = target's Y-size.
        /// Aligner.Y_ORIG : ignore alignment in Y axis.
        /// </param>
        /// <param name="nAlignZ">Pass one of the following parameters: 
        /// Aligner.Z_HIGH_INSIDE : align object's back side to inside target's back side, without scaling the gameobject.
        /// Aligner.Z_HIGH_OUTSIDE: align object's back side to outside target's back side, without scaling the gameobject.
        /// Aligner.Z_LOW_INSIDE : align object's front side to inside target's front side, without scaling the gameobject.
        /// Aligner.Z_LOW_OUTSIDE : align object's front side to outside target's front side, without scaling the gameobject.
        /// Aligner.Z_CENTER : align object's Z-center in target's Z-center.
        /// Aligner.Z_SIZE: scale gameobject so that gameobject's Z-size = target's Z-size.
        /// Aligner.Z_ORIG : ignore alignment in Z axis.
        /// </param>
        /// <param name="colObject"> The collider of the gameobject we want to align </param>
        /// <param name="colTarget"> The target collider whose bounds dictate the alignment </param>
        /// <param name="vecRelOffset"> After alignment the gameobject is moved by this offset relative to the original. 
        /// Suppose vecRelOffset.z = 0.5 and colObject extends from FrontWorldSpace to BackWorldSpace. 
        /// Then after alignment colObject's local space will extends in [FrontWorldSpace + 0.5*(BackWorldSpace-FrontWorldSpace), FrontWorldSpace + 1.5*(BackWorldSpace-FrontWorldSpace)].
        /// vecRelOffset takes normalized values where 1.0 is mapped to colTarget's bounds.
        /// </param>
        public static void LocalAlignToCollider(int nAlignX, int nAlignY, int nAlignZ, Collider colObject,
            Collider colTarget, Vector3 vecRelOffset)
        {
            // Both colliders are dereferenced below, so a null in either one aborts before any
            // transform is changed.
            if (colObject == null)
            {
                string strAssert = "2625353456";
                Debug.LogError(strAssert);
                Globals.Instance().LogOnline(strAssert);
                return;
            }

            if (colTarget == null)
            {
                string strAssert = "23513241566";
                Debug.LogError(strAssert);
                Globals.Instance().LogOnline(strAssert);
                return;
            }

            // Both colliders are forced on while their bounds are read. Their original states are
            // restored at the end.
            bool bWasActiveObject = colObject.enabled;
            bool bWasActiveTarget = colTarget.enabled;
            colObject.enabled = true;
            colTarget.enabled = true;


            // The original parents are remembered so both objects can be reattached after the
            // temporary reparenting.
            Transform trParentObject = colObject.transform.parent;
            Transform trParentTarget = colTarget.transform.parent;

            // This helper is created once per session and reused by every call. It holds the
            // object and the target while they are aligned.
            if (m_goTmp == null)
            {
                // create game object "TmpAlignerHelper1" that will temporarily serve as parent for the target. (See below.)
                m_goTmp = new GameObject("TmpAlignerHelper1");
                // GameObject.active is the old Unity activation flag. The helper has to stay in
                // the scene while it parents the colliders.
                m_goTmp.active = true;
            }

            Transform trTmp = m_goTmp.transform;

            // The second helper is only a snapshot of the target parent's transform, used to
            // restore the first helper afterwards.
            if (m_goTmp2 == null)
            {
                // create game object "TmpAlignerHelper2" that will store the original transform of the target's parent.
                m_goTmp2 = new GameObject("TmpAlignerHelper2");
                m_goTmp2.active = true;
            }

            Transform trTmp2 =
                m_goTmp2.transform; // this will store the rotation scale and position of the collider target.


            // STEP 1/4:  ---  m_goTmp.transform    =  (trParentTarget.rotation, trParentTarget.scale, trParentTarget.position)  ------  

            TransformOps.CopyLocalPosRotScaleParent(trTmp, trParentTarget); // make Tmp's (rot, scale, pos) equal to target's parent
            // The second helper gets the same copy before the first helper is modified, so the
            // original values survive the next steps.
            TransformOps.CopyLocalPosRotScaleParent(trTmp2, trParentTarget);


            // STEP 2/4: set parent of target collider so that parent is equal to parent's target parent.
            colObject.transform.parent = trTmp;
            // Object and target now share one parent whose frame matches the target's original
            // parent. That puts both in the same coordinate frame before alignment.
            colTarget.transform.parent = trTmp;
            // Moving the helper to the root and normalising it, as its comment says, is meant to
            // remove the parent scale and rotation. After that, the world-space Align below works
            // along the axes of the target's original parent.
            trTmp.parent = trTmp.root; // this will keep the same transform M2W (world frame to model frame) but it will now disolve any scale and parenting of trTmp.
            // Step 2 must finish before Align runs. If it did not, the bounds would be measured in
            // the parent's rotated or scaled frame.
            TransformOps.ConvertToUnityTransform(trTmp);


            // STEP 3/4: 
            // Now we can perform the alignment in world space
            Align(nAlignX, nAlignY, nAlignZ, colObject, colTarget.bounds);


            // STEP 4/4: 
            // take into account the offset. Add to colObject's position vecOffsetCamTmp relative to col's target bounds
            Vector3 vecOffsetCamTmp = new Vector3(colTarget.bounds.size.x * vecRelOffset.x, colTarget.bounds.size.y * vecRelOffset.y,
                colTarget.bounds.size.z * vecRelOffset.z);

            // The offset is in units of the target's bounds size. For example, a target depth of 4
            // and vecRelOffset.z = 0.5 moves the object 2 along local Z. The offset is added in
            // the helper's local frame, which here has no parent scale.
            colObject.transform.localPosition = colObject.transform.localPosition + vecOffsetCamTmp;

            // STEP FINAL: restore transform, col and col's target to their previous state
            TransformOps.CopyLocalPosRotScaleParent(trTmp, trTmp2); // restore the helper to the target parent's original transform
            // The helper is restored first. Then both objects return to their original parents,
            // and because reparenting keeps the world pose, the alignment survives in world space.
            colObject.transform.parent = trParentObject;
            colTarget.transform.parent = trParentTarget;


            // Restore the enabled flags that were forced on so the bounds could be read.
            colObject.enabled = bWasActiveObject;
            colTarget.enabled = bWasActiveTarget;
        }


        //------------------------------------------

        /// <summary> Calculate the required scaling that alignes the collider of the gameobject we want to align to the targetBounds interface </summary>
        /// <param name="nAlign"> Determines the scaling alignment. </param>
        /// <param name="fColMin"> The minimum extent of the collider of the gameobject </param>
        /// <param name="fColMax"> The maximum extent of the collider of the gameobject</param>
        /// <param name="fTargetBoundMin"> The minimum extent of the bounds of the <c>targetBounds</c></param>
        /// <param name="fTargetBoundMax"> The maximum extent of the bounds of the <c>targetBounds</c></param>
        /// <returns> A scaling transformation to be applied on the gameobject </returns>
        private static float CalcAlignScaleFactor(int nAlign, float fColMin, float fColMax, float fTargetBoundMin,
            float fTargetBoundMax)
        {
            // Every axis other than a SIZE axis returns 1, meaning no scaling. The comparison uses
            // X_SIZE, which equals SIZE for all three axes.
            if (nAlign != Aligner.X_SIZE)
                return 1;

            // Inverted target extents would give a negative factor, so return 1 instead.
            if (fTargetBoundMax < fTargetBoundMin)
            {
                string strAssert = "fTargetBoundMax<fTargetBoundMin";
                Debug.LogError(strAssert);
                Globals.Instance().LogOnline(strAssert);
                return 1;
            }

            // This also guards the division below: a zero-width collider axis would divide by
            // zero.
            if (fColMax <= fColMin)
            {
                string strAssert = "fColMax<=fColMin";
                Debug.LogError(strAssert);
                Globals.Instance().LogOnline(strAssert);
                return 1;
            }

            // This is the ratio of target width to collider width. For example, a target spanning
            // from 1 to 7 and a collider spanning from 0 to 2 gives 6 / 2 = 3.
            return (fTargetBoundMax - fTargetBoundMin) / (fColMax - fColMin);
        }


        /// <summary> Calculate the delta position so that collider min value aligns to target collider (fTargetBoundMin or fTargetBoundMax) </summary>
        private static float CalcAlignDeltaPos(int nAlign, float fColMin, float fColMax, float fTargetBoundMin,
            float fTargetBoundMax)
        {
            // Unknown modes fall through to the default case and produce 0, so that axis is left
            // where it is.
            float fDelta = 0.0f;

            switch (nAlign)
            {
                case Aligner.HIGH_INSIDE:
                {
                    // The object's high edge meets the target's high edge from inside. For
                    // example, with target max 10, a collider spanning 4 to 6 moves by +4 to span
                    // 8 to 10.
                    fDelta = fTargetBoundMax - fColMax;
                    break;
                }
                case Aligner.HIGH_OUTSIDE:
                {
                    // The object's low edge is placed on the target's high edge, so the object
                    // sits just beyond the target on the high side.
                    fDelta = fTargetBoundMax - fColMin;
                    break;
                }

                //------------

                case Aligner.LOW_INSIDE:
                {
                    // The low edges coincide, so the object extends inward from the target's low
                    // side.
                    fDelta = fTargetBoundMin - fColMin;
                    break;
                }
                case Aligner.LOW_OUTSIDE:
                {
                    // The object's high edge is placed on the target's low edge, so the object
                    // sits just outside the target on the low side.
                    fDelta = fTargetBoundMin - fColMax;
                    break;
                }
                case Aligner.CENTER:
                case Aligner.SIZE:
                {
                    // The difference of midpoints. For example, a target spanning 0 to 10 and a
                    // collider spanning 2 to 4 gives 5 - 3 = +2.
                    fDelta = 0.5f * (fTargetBoundMax + fTargetBoundMin) - 0.5f * (fColMax + fColMin);
                    break;
                }
                case Aligner.ORIG:
                {
                    fDelta = 0.0f;
                    break;
                }

                default:
                    break;
            }

            return fDelta;
        }
        #endregion

        #region Variables

        /// <summary> Temporary helper that serves as parent for the collider and its target during alignment. </summary>
        private static GameObject m_goTmp = null;

        #endregion
    }
}
