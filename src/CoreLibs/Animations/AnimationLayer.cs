/*
 * Blends one body region's pose from several named animation skeletons onto the skeleton nodes of
 * a skinned model. The constructor collects the model's animated nodes in depth-first order,
 * filtered by a name-to-transform-type map, and each SkeletonEntry keeps a node list that pairs
 * with it by index. Play, sample and time calls drive single entries or all of them. Update wraps
 * BlendToModel in the Blender's PreBlend and AfterBlend calls; BlendToModel mixes every entry
 * weighted enough into the model, scaled by the blend factor. An optional IK sampler sets poses
 * and weights of the sampler_ skeletons from an IK handle, and a precision step moves that handle
 * until a chosen node reaches a target.
 */
namespace CoreLibs.Animations
{
    using System.Collections.Generic;
    using CoreLibs.Functors;
    using UnityEngine;

    /// <summary>
    /// Each layer takes care of the animations of a region of the body, lower body or arm.
    /// It manages zero or more AnimationSkeletons that are together responsible for the animation of that region.
    /// When there are more than 1 AnimationSkeleton active, they will be blended together.
    /// </summary>
    public class AnimationLayer
    {
        /// <summary>
        /// One clip shared by every layer, created on first request and used as the clip of the
        /// "Cache" skeleton during the precision step.
        /// </summary>
        private static MvAnimationClip s_mvAnimationClipCache;
        private ModelCache m_skeletonModelCache;
        /// <summary>
        /// Maps a node name to its TransformType bits; only nodes named here take part in blending,
        /// and the bits choose which channels are blended.
        /// </summary>
        private Dictionary<string, int> m_dicTransformTypes;
        /// <summary>
        /// The model's animated nodes in depth-first order from the skeleton root; index i here
        /// pairs with index i of each skeleton entry's node list in BlendToModel and the copy
        /// methods.
        /// </summary>
        private List<TransformNode> m_arTransformNodesSkeletonSkinnedModel;
        private GameObject m_goSkinnedModel;
        private GameObject m_goSkeletonSkinnedModelRoot;
        /// <summary>
        /// All skeleton entries of this layer keyed by skeleton name, such as "Cache" or
        /// "sampler_0"; entries are created on first request and stay until ClearSkeletons.
        /// </summary>
        private Dictionary<string, SkeletonEntry> m_dicSkeletonEntries;
        /// <summary>
        /// Rebuilt on each BlendToModel pass with the entries whose weight and the blend factor are
        /// large enough; it is only a per-pass working list.
        /// </summary>
        private List<SkeletonEntry> m_arActiveSkeletonEntries;
        private IIKSampler m_ikSampler;
        private bool m_bIkSamplerEnabled;
        private bool m_bIsEnabled;
        private Blender m_blender;
        private bool m_bAttachedTransformNodesSkeletonSkinnedModel;
        /// <summary>
        /// Only stored and returned here; this class never reads it.
        /// </summary>
        private float m_fTimeLastAnimationSeries;
        /// <summary>
        /// Layer object placed under the model's layers object and handed to every skeleton entry
        /// on initialisation.
        /// </summary>
        private GameObject m_goLayer;
        /// <summary>
        /// When set, Update runs the precision step with the stored handle, node, error and
        /// iteration count before sampling the IK grid.
        /// </summary>
        private bool m_bAutoPrecisionEnabled;
        private GameObject m_goIKPrecisionHandle;
        private GameObject m_goIKPrecisionNode;
        private float m_fMaxIKPrecisionErrorWorld;
        private string m_strLayerName = string.Empty;
        /// <summary>
        /// True when the last blend pass found an attached skeleton. With a zero blend factor and
        /// no attached skeleton the blend pass is skipped. Enable, Disable and ClearSkeletons set
        /// it to true so the next pass runs in full.
        /// </summary>
        private bool m_bPrevAnySkeletonAttached = true;
        /// <summary>
        /// Iteration cap of the precision step; 4 is the value restored by Reset and
        /// DisableAutoUpdateIKHandleFromPrecisionIKHandle.
        /// </summary>
        private int m_nMaxIKPrecisionNofIterations = 4;

        public AnimationLayer(string strLayerName, GameObject goSkinnedModel, ModelCache skeletonModelCache, Dictionary<string, int> dicTransformTypes)
        {
            m_fTimeLastAnimationSeries = 0;
            m_dicSkeletonEntries = new Dictionary<string, SkeletonEntry>();
            m_goSkinnedModel = goSkinnedModel;
            GameObject goLayers = null;
            m_skeletonModelCache = skeletonModelCache;
            m_blender = new Blender(strLayerName);

            // Finds the model's skeleton root, named by the model cache, and the object that holds
            // layer objects; both come back through the ref arguments.
            SkinnedAnimation.GetSkeletonRootAndLayers(ref m_goSkeletonSkinnedModelRoot, ref goLayers, m_goSkinnedModel, m_skeletonModelCache.GetStrSkeletonRoot());
            // Without a root the constructor stops here, so no node list is built and no layer
            // object is created.
            if (m_goSkeletonSkinnedModelRoot == null)
            {
                Debug.LogError("Skeleton root not found");
                return;
            }

            m_dicTransformTypes = dicTransformTypes;
            // The node list is rebuilt in place or created, holding only names and types; the
            // matching GameObjects are filled in by AttachTransformNodes next.
            BuildArTransformNodes(
                ref m_arTransformNodesSkeletonSkinnedModel,
                m_goSkeletonSkinnedModelRoot,
                m_dicTransformTypes);
            // On a new instance this flag is always false, so the attach step always runs here
            // once.
            if (!m_bAttachedTransformNodesSkeletonSkinnedModel)
            {
                // The running index walks the node list while the hierarchy is visited in the same
                // depth-first order as during building.
                int nIndexTransformNodes = 0;
                AttachTransformNodes(ref m_arTransformNodesSkeletonSkinnedModel, m_goSkeletonSkinnedModelRoot, ref nIndexTransformNodes);
                m_bAttachedTransformNodesSkeletonSkinnedModel = true;
            }

            // The layer object has to exist before SetLayerName, which names it with the layer
            // prefix.
            m_goLayer = new GameObject();
            SetLayerName(strLayerName);
            // Zeroing the local transform places the layer object exactly on the layers object.
            m_goLayer.transform.parent = goLayers.transform;
            m_goLayer.transform.localPosition = Vector3.zero;
            m_goLayer.transform.localScale = Vector3.one;
            m_goLayer.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Creates the shared cache clip lazily on first call; later calls and other layers get the
        /// same instance.
        /// </summary>
        public static MvAnimationClip GetMvAnimationClipCache()
        {
            if (s_mvAnimationClipCache == null)
            {
                s_mvAnimationClipCache = new MvAnimationClip("Cache", string.Empty, 1f, 1f, 1f, 2f, 1f, 0f, 0f, false, false, null, null, MvAnimationClipType.Legacy);
            }

            return s_mvAnimationClipCache;
        }

        public float GetTimeLastAnimationSeries()
        {
            return m_fTimeLastAnimationSeries;
        }

        public void SetTimeLastAnimationSeries(float fTimeLastAnimationSeries)
        {
            m_fTimeLastAnimationSeries = fTimeLastAnimationSeries;
        }

        /// <summary>
        /// Takes the layer back to a disabled state and releases its blender and IK sampler.
        /// ClearSkeletons runs before the dictionary and blender are dropped because it uses both;
        /// after Reset the entries dictionary, active list, blender and sampler are all null.
        /// </summary>
        public void Reset()
        {
            m_bIsEnabled = false;
            m_bPrevAnySkeletonAttached = true;
            m_bIkSamplerEnabled = false;
            ClearSkeletons();
            m_dicSkeletonEntries = null;
            m_arActiveSkeletonEntries = null;
            m_bAutoPrecisionEnabled = true;
            m_goIKPrecisionHandle = null;
            m_goIKPrecisionNode = null;
            m_fMaxIKPrecisionErrorWorld = 0f;
            m_nMaxIKPrecisionNofIterations = 4;
            CoreLibs.Core.Utils.Reset(m_blender);
            m_blender = null;
            CoreLibs.Core.Utils.Reset(m_ikSampler);
            m_ikSampler = null;

        }

        /// <summary>
        /// Stops any running blend, then resets and removes every skeleton entry through
        /// SkeletonEntry's helper, so later requests build new entries.
        /// </summary>
        public void ClearSkeletons()
        {
            m_blender.SetIsBlending(false);
            SkeletonEntry.ResetAndRemoveAllFromDictionaryStringToSkeletonEntry(m_dicSkeletonEntries);
            if (m_arActiveSkeletonEntries != null)
            {
                m_arActiveSkeletonEntries.Clear();
            }
            // Forces the next BlendToModel pass to run even at a zero blend factor.
            m_bPrevAnySkeletonAttached = true;
        }

        public string GetLayerName()
        {
            return m_strLayerName;
        }

        /// <summary>
        /// Renames the GameObject too, so the layer shows up as the layer prefix followed by the
        /// name.
        /// </summary>
        public void SetLayerName(string strLayerName)
        {
            m_strLayerName = strLayerName;
            m_goLayer.name = s_strLayerPrefix + strLayerName;
        }

        /// <summary>
        /// Calls Stop on every entry, attached or not, but keeps the entries and the layer's
        /// enabled state.
        /// </summary>
        public void StopLayer()
        {
            SkeletonEntry skeletonEntry = null;
            foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
            {
                skeletonEntry = kvp.Value;
                if (skeletonEntry != null)
                {
                    skeletonEntry.Stop();
                }
            }
        }

        public void Enable()
        {
            // A full blend pass is forced after enabling so the entries sync to the new state.
            m_bPrevAnySkeletonAttached = true;
            // The blend mode is left as it is, so a running BlendLayerByTau blend goes on.
            m_bIsEnabled = true;
        }

        /// <summary>
        /// Besides disabling, this ends tau-based blending and any running blend, so a later Enable
        /// starts from a still blender.
        /// </summary>
        public void Disable()
        {
            m_bPrevAnySkeletonAttached = true;
            m_blender.SetBlendTimeIsTau(false);
            m_bIsEnabled = false;
            m_blender.SetIsBlending(false);
        }

        public bool IsEnabled()
        {
            return m_bIsEnabled;
        }

        /// <summary>
        /// Per-frame step, done nothing while disabled. The precision step runs first because it
        /// moves the IK handle, and the sampler then derives grid poses and weights from that
        /// handle. Last, the Blender is wrapped around the pose mix. bBlockAutoPrecisionUpdate lets
        /// a caller skip only the precision step.
        /// </summary>
        public void Update(bool bBlockAutoPrecisionUpdate)
        {
            if (!IsEnabled())
            {
                return;
            }

            if (m_bIkSamplerEnabled)
            {
                if (m_bAutoPrecisionEnabled && !bBlockAutoPrecisionUpdate)
                {
                    UpdateIKHandleFromPrecisionIKHandle(m_goIKPrecisionHandle, m_goIKPrecisionNode, m_fMaxIKPrecisionErrorWorld, m_nMaxIKPrecisionNofIterations);
                }

                UpdateIKSampler();
            }

            m_blender.PreBlend();
            BlendToModel(m_blender.GetBlendFactor());
            m_blender.AfterBlend();
        }

        /// <summary>
        /// Re-blends with the current blend factor and no PreBlend or AfterBlend calls; the
        /// precision step calls the model's InstantUpdate after each move of the handle.
        /// </summary>
        public void InstantUpdate(bool bApplyAutoPrecisionUpdate)
        {
            if (!IsEnabled())
            {
                return;
            }

            if (m_bIkSamplerEnabled)
            {
                UpdateIKSampler();
            }

            BlendToModel(m_blender.GetBlendFactor());
        }

        //SkeletonEntry
        public void SetSkeletonTime(string strSkeleton, float fRelFrameTime)
        {
            SkeletonEntry skeletonEntry = null;
            if (!m_dicSkeletonEntries.TryGetValue(strSkeleton, out skeletonEntry))
            {
                Debug.LogError("skeleton: " + strSkeleton + " not found");
                return;
            }

            skeletonEntry.SetSkeletonRelFrameTime(fRelFrameTime);
            // An entry may exist without an attached animation, so one is obtained before the time
            // is set on it.
            if (!skeletonEntry.IsSkeletonAttached())
            {
                skeletonEntry.ObtainSkeletonAnimation();
            }

            skeletonEntry.GetSkeletonAnimation().SetCurAnimationTime((skeletonEntry.GetMvAnimationClip().m_fFrameRangeFirst + fRelFrameTime) * skeletonEntry.GetMvAnimationClip().m_fNativeFpsInv);
        }

        public void SetSkeletonNormalizedTime(string strSkeleton, float fNormalizedTime)
        {
            SkeletonEntry skeletonEntry = null;
            if (!m_dicSkeletonEntries.TryGetValue(strSkeleton, out skeletonEntry))
            {
                Debug.LogError("skeleton: " + strSkeleton + " not found");
                return;
            }

            if (!skeletonEntry.IsSkeletonAttached())
            {
                skeletonEntry.ObtainSkeletonAnimation();
            }

            // A normalised time maps linearly onto the clip's frame range. For example, with first
            // frame 10, last frame 30 and a value of 0.25, the frame becomes 10 + 0.25 × 20 = 15,
            // set in seconds through the clip's fps.
            skeletonEntry.GetSkeletonAnimation().SetCurAnimationTime((skeletonEntry.GetMvAnimationClip().m_fFrameRangeFirst + (fNormalizedTime * (skeletonEntry.GetMvAnimationClip().m_fFrameRangeLast - skeletonEntry.GetMvAnimationClip().m_fFrameRangeFirst))) * skeletonEntry.GetMvAnimationClip().m_fNativeFpsInv);
        }

        /// <summary>
        /// Stores the raw weight; BlendToModel divides it by the sum of all active weights, so only
        /// the ratios between skeletons count.
        /// </summary>
        public void SetSkeletonWeight(string strSkeleton, float fWeight)
        {
            SkeletonEntry skeletonEntry = null;
            if (!m_dicSkeletonEntries.TryGetValue(strSkeleton, out skeletonEntry))
            {
                Debug.LogError("skeleton: " + strSkeleton + " not found");
                return;
            }
            skeletonEntry.SetWeight(fWeight);
        }

        public void SetSkeletonSpeed(string strSkeleton, float fRelSpeed)
        {
            SkeletonEntry skeletonEntry = null;
            if (!m_dicSkeletonEntries.TryGetValue(strSkeleton, out skeletonEntry))
            {
                Debug.LogError("skeleton: " + strSkeleton + " not found");
                return;
            }
            skeletonEntry.SetRelSpeed(fRelSpeed);
        }

        /// <summary>
        /// Applies one relative speed to every entry, attached or not.
        /// </summary>
        public void SetLayerSpeed(float fRelSpeed)
        {
            foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.SetRelSpeed(fRelSpeed);
                }
            }
        }

        //mvAnimation
        public void PlaySkeleton(string strSkeleton, MvAnimationClip mvAnimationClip, float fRelSpeed = 1f, float fFrameSpaceDuration = -1f, FrameEvents frameEvents = null, CoreLibs.Functors.IFunctor ftrFinished = null)
        {
            // Playing enables the layer so the skeleton is blended on the next Update; the entry
            // is created on first use of the name.
            Enable();
            SkeletonAnimation skeletonAnimation = ObtainSkeletonAnimation(strSkeleton, mvAnimationClip);
            // A looped clip with the default duration of -1 never finishes; SkeletonAnimation
            // calls the finished callback right away for it.
            skeletonAnimation.PlaySkeleton(mvAnimationClip, fRelSpeed, fFrameSpaceDuration, frameEvents, ftrFinished);
        }

        /// <summary>
        /// Poses a skeleton at a frame of the clip; the default frame of -1 is passed on to
        /// SkeletonAnimation unchanged. A null animation is logged and the call ends.
        /// </summary>
        public void SampleSkeleton(string strSkeleton, MvAnimationClip mvAnimationClip, float fFrame = -1)
        {
            CoreLibs.Core.Globals.Log("AnimationLayer SampleSkeleton Enter: " + m_strLayerName);
            Enable();
            CoreLibs.Core.Globals.Log("AnimationLayer SampleSkeleton 1");
            CoreLibs.Core.Globals.Log("Obtain skeleton:" + strSkeleton);
            SkeletonAnimation skeletonAnimation = ObtainSkeletonAnimation(strSkeleton, mvAnimationClip);
            if (skeletonAnimation == null)
            {
                Debug.LogError("SkeletonAnimation==null");
                CoreLibs.Core.Globals.LogError("SkeletonAnimation==null");
                return;
            }
            skeletonAnimation.SampleSkeleton(mvAnimationClip, fFrame);
            CoreLibs.Core.Globals.Log("AnimationLayer SampleSkeleton Leave");
        }

        /// <summary>
        /// Samples every attached skeleton with its own clip at the same frame; entries without an
        /// attached animation are skipped.
        /// </summary>
        public void SampleLayer(float fRelStartFrame, float fFrame)
        {
            foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
            {
                if (kvp.Value != null && kvp.Value.IsSkeletonAttached())
                {
                    kvp.Value.GetSkeletonAnimation().SampleSkeleton(kvp.Value.GetMvAnimationClip(), fFrame);

                }
            }
        }

        /// <summary>
        /// Restarts every attached skeleton with its current clip and speed, then places it at its
        /// clip's first frame plus the relative start frame.
        /// </summary>
        public void PlayLayer(float fRelStartFrame = 0f, float fRelSpeed = 1f)
        {
            foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
            {
                if (kvp.Value != null && kvp.Value.IsSkeletonAttached())
                {
                    kvp.Value.GetSkeletonAnimation().PlaySkeleton(kvp.Value.GetMvAnimationClip(), fRelSpeed);
                    kvp.Value.GetSkeletonAnimation().SetCurAnimationTime((kvp.Value.GetMvAnimationClip().m_fFrameRangeFirst + fRelStartFrame) * kvp.Value.GetMvAnimationClip().m_fNativeFpsInv);

                }
            }
        }

        /// <summary>
        /// Same frame-to-seconds mapping as SetSkeletonTime, applied to every attached skeleton,
        /// without storing the relative time on the entries.
        /// </summary>
        public void SetLayerTime(float fRelStartFrame)
        {
            foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
            {
                if (kvp.Value != null && kvp.Value.IsSkeletonAttached())
                {
                    kvp.Value.GetSkeletonAnimation().SetCurAnimationTime((kvp.Value.GetMvAnimationClip().m_fFrameRangeFirst + fRelStartFrame) * kvp.Value.GetMvAnimationClip().m_fNativeFpsInv);

                }
            }
        }

        /// <summary>
        /// Maps a 0 to 1 value onto each attached skeleton's own frame range, so clips of different
        /// length reach the same fraction of their range.
        /// </summary>
        public void SetLayerNormalizedTime(float fNormalizedTime)
        {
            foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
            {
                if (kvp.Value != null && kvp.Value.IsSkeletonAttached())
                {
                    kvp.Value.GetSkeletonAnimation().SetCurAnimationTime((kvp.Value.GetMvAnimationClip().m_fFrameRangeFirst + (fNormalizedTime * (kvp.Value.GetMvAnimationClip().m_fFrameRangeLast - kvp.Value.GetMvAnimationClip().m_fFrameRangeFirst))) * kvp.Value.GetMvAnimationClip().m_fNativeFpsInv);
                }
            }
        }

        /// <summary>
        /// Discards the attached animation of each entry but keeps the entries themselves in the
        /// dictionary.
        /// </summary>
        public void DiscardSkeletons()
        {
            if (m_dicSkeletonEntries != null)
            {
                foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
                {
                    if (kvp.Value != null && kvp.Value.IsSkeletonAttached())
                    {
                        kvp.Value.DiscardSkeleton();
                    }
                }
            }
            if (m_arActiveSkeletonEntries != null)
            {
                m_arActiveSkeletonEntries.Clear();
            }
        }

        /// <summary>
        /// Resets the sampler's state but keeps the sampler object and its enabled flag.
        /// </summary>
        public void ResetIKSampler()
        {
            CoreLibs.Core.Utils.Reset(m_ikSampler);
        }


        /// <summary>
        /// Layer objects are named with this prefix followed by the layer name.
        /// </summary>
        public static string s_strLayerPrefix = "layer_";
        /// <summary>
        /// IK grid skeletons are named with this prefix and their index, from sampler_0 up to one
        /// below the sampler's maximum count.
        /// </summary>
        public static string s_strIKGridSamplerPrefix = "sampler_";

        #region Public IK-sampler

        /// <summary>
        /// Enables the layer and IK sampling and stops the automatic precision step. The sampler is
        /// rebuilt when forced, when it has no clip yet, or when the clip name or joint name
        /// changed; a rebuild clears every skeleton on the layer, not only grid ones, and binds
        /// sampler_0's animation to the sampler. Otherwise only the IK handle is replaced.
        /// </summary>
        public void StartIKSampler(string strJointName,
            string strSystemNode,
            MvAnimationClip mvAnimationClip,
            GameObject goIKHandle,
            bool bForceReset)
        {
            Enable();
            DisableAutoUpdateIKHandleFromPrecisionIKHandle();
            m_bIkSamplerEnabled = true;
            if (m_ikSampler == null)
            {
                m_ikSampler = new IKSampler();
            }
            MvAnimationClip mvAnimationClipPrevIKSampler = m_ikSampler.GetMvAnimationClip();
            if (bForceReset ||
                mvAnimationClipPrevIKSampler == null ||
                mvAnimationClipPrevIKSampler.m_strName != mvAnimationClip.m_strName ||
                strJointName != m_ikSampler.GetJointName())
            {
                CoreLibs.Core.Utils.Reset(m_ikSampler);
                ClearSkeletons();
                SkeletonAnimation skeletonAnimation = ObtainSkeletonAnimation(s_strIKGridSamplerPrefix + "0", mvAnimationClip);
                m_ikSampler.Init(strJointName, strSystemNode, mvAnimationClip, skeletonAnimation, goIKHandle);
            }
            else
            {
                m_ikSampler.SetIKHandle(goIKHandle);
            }

            // Makes sure all grid skeletons exist before the first sampling pass, which reads them
            // by index.
            for (int ipos = 0; ipos < m_ikSampler.GetMaxNofSkeletons(); ipos++)
            {
                ObtainSkeletonAnimation(s_strIKGridSamplerPrefix + ipos, mvAnimationClip);
            }
            // Samples right away so the grid poses and weights match the handle before the next
            // blend.
            UpdateIKSampler();
        }

        public void StopIKSampler()
        {
            // The sampler is switched off and its skeletons' weights drop to zero, so a later
            // skeleton on this layer is neither joined by resampled grid poses nor by old ones.
            DisableIKSampler(false);
            // Discarding comes after zeroing the weights, and disabling the layer then ends any
            // running blend.
            DiscardSkeletons();
            Disable();
            DisableAutoUpdateIKHandleFromPrecisionIKHandle();
        }

        /// <summary>
        /// Stops sampling. With bFreezeWeights false the grid weights drop to zero so the grid no
        /// longer takes part in blending; with true they keep their last values and the last grid
        /// pose keeps being blended.
        /// </summary>
        public void DisableIKSampler(bool bFreezeWeights)
        {
            m_bIkSamplerEnabled = false;
            if (m_ikSampler == null)
            {
                return;
            }

            SkeletonEntry skeletonEntry = null;
            MvAnimationClip mvAnimationClip = m_ikSampler.GetMvAnimationClip();
            if (!bFreezeWeights)
            {
                for (int ipos = 0; ipos < m_ikSampler.GetMaxNofSkeletons(); ipos++)
                {
                    // Fetching by name creates the entry should it be missing, so zeroing is done
                    // for every index up to the sampler's maximum.
                    skeletonEntry = ObtainSkeletonEntry(s_strIKGridSamplerPrefix + ipos, mvAnimationClip);
                    skeletonEntry.SetWeight(0f);
                }
            }
        }

        public void EnableIKSampler()
        {
            m_bIkSamplerEnabled = true;
            UpdateIKSampler();
        }

        /// <summary>
        /// Asks the sampler for one frame and weight per grid skeleton from the model's current
        /// state, then poses and weights the grid entries. The tuple list is read by index up to
        /// the sampler's maximum count, so it needs that many items.
        /// </summary>
        public void UpdateIKSampler()
        {
            if (m_ikSampler == null)
            {
                return;
            }
            if (!m_bIkSamplerEnabled)
            {
                Debug.LogWarning("Code becomes clearer when checking m_bIkSamplerEnabled before calling. Improve that.");
                return;
            }

            MvAnimationClip mvAnimationClip = m_ikSampler.GetMvAnimationClip();
            SkeletonEntry skeletonEntry = ObtainSkeletonEntry(s_strIKGridSamplerPrefix + "0", m_ikSampler.GetMvAnimationClip());
            SkeletonAnimation skeletonAnimation = skeletonEntry.ObtainSkeletonAnimation();
            List<TimeWeightTuple> arTimeWeightTuples = m_ikSampler.UpdateArTimeWeightTuples(m_goSkinnedModel);

            // The first grid skeleton is always attached and sampled, even at zero weight.
            skeletonAnimation.SampleSkeleton(mvAnimationClip, arTimeWeightTuples[0].m_fFrame); //set properly pose
            skeletonEntry.SetWeight(arTimeWeightTuples[0].m_fWeight); //set weight to derive orientation
            for (int ipos = 1; ipos < m_ikSampler.GetMaxNofSkeletons(); ipos++)
            {
                skeletonEntry = ObtainSkeletonEntry(s_strIKGridSamplerPrefix + ipos, mvAnimationClip);

                // Later grid skeletons are sampled only when they will contribute, which saves
                // posing unused ones; their weight is still set, so a zero clears an old value.
                if (arTimeWeightTuples[ipos].m_fWeight > 0f)
                {
                    skeletonAnimation = skeletonEntry.ObtainSkeletonAnimation();
                    skeletonAnimation.SampleSkeleton(mvAnimationClip, arTimeWeightTuples[ipos].m_fFrame); //set properly pose
                }
                skeletonEntry.SetWeight(arTimeWeightTuples[ipos].m_fWeight); //set weight to derive orientation
            }
        }

        /// <summary>
        /// Moves the IK handle so a chosen node lands on the precision handle. The model's pose is
        /// saved into the "Cache" skeleton, the handle is placed from the precision handle, and the
        /// world gap is added to it. Damped corrections then follow until the gap falls below
        /// fMaxErrorWorld or the iteration cap is reached. The saved pose and the blend factor are
        /// restored at the end.
        /// </summary>
        public void UpdateIKHandleFromPrecisionIKHandle(GameObject goPrecisionHandle, GameObject goPrecisionNode, float fMaxErrorWorld, int nMaxNofIterations)
        {
            if (!m_bIkSamplerEnabled)
            {
                Debug.LogWarning("Code becomes clearer when checking m_bIkSamplerEnabled before calling. Improve that.");
                return;
            }
            if (goPrecisionHandle == null)
            {
                Debug.LogError("goPrecisionHandle == null");
                return;
            }
            if (goPrecisionNode == null)
            {
                Debug.LogError("goPrecisionNode == null");
                return;
            }

            // More than 100 iterations is refused; each iteration costs a full model update.
            if (nMaxNofIterations > 100)
            {
                Debug.LogError("nMaxNofIterations >100");
                return;
            }

            GameObject goIKHandle = m_ikSampler.GetIKHandle();
            if (goIKHandle == null)
            {
                return;
            }
            SkinnedAnimation skinnedAnimationSelf = m_goSkinnedModel.GetComponent<SkinnedAnimation>();
            if (skinnedAnimationSelf == null)
            {
                Debug.LogError("skinnedAnimationSelf == null");
                return;
            }
            MvAnimationClip mvAnimationClip = GetMvAnimationClipCache();

            // The cache entry's weight is zero before and after the copy, so the saved pose never
            // joins the blend.
            SkeletonEntry skeletonEntry = ObtainSkeletonEntry("Cache", GetMvAnimationClipCache());
            SetSkeletonWeight("Cache", 0f);
            CopyModelToSkeleton("Cache", mvAnimationClip);
            SetSkeletonWeight("Cache", 0f);

            //copy the precisionHandlePosition to ik handle
            goIKHandle.transform.parent = goPrecisionHandle.transform.parent;//attach to precision handle (root)
            goIKHandle.transform.localPosition = goPrecisionHandle.transform.localPosition;//take over local pose

            //update IK precision
            float fBlendFactor = m_blender.GetBlendFactor();
            // With the blend factor forced to 1 this layer fully drives the model, so the measured
            // node position reflects only this layer's IK pose.
            m_blender.ForceBlendFactor(1f);//block blend
            skinnedAnimationSelf.InstantUpdate(/*bPreUpdate*/false); //needed because just CopyModelToClip

            //eval diff between goEffector to actual handle and apply this diff to IK handle
            Vector3 v3DeltaWorld = goPrecisionHandle.transform.position - goPrecisionNode.transform.position; //diff in world space is same per definition
            goIKHandle.transform.position = goIKHandle.transform.position + v3DeltaWorld; //just "shift" the ik handle to get precision

            skinnedAnimationSelf.InstantUpdate(/*bPreUpdate*/false); //needed because just shifted

            // Damping that shrinks each pass: steps use 0.8, 0.64, 0.512 of the remaining gap.
            // With a 10 cm gap the first step is 8 cm. The break test uses the damped gap, so it
            // triggers a little before the raw gap reaches the limit.
            float fVerySpecialOptimizationHack = 0.8f * 1f;
            for (int ipos = 0; ipos < nMaxNofIterations; ipos++)
            {
                v3DeltaWorld = (goPrecisionHandle.transform.position - goPrecisionNode.transform.position) * fVerySpecialOptimizationHack; //diff in world space is the same per definition, very expensive clamp
                if (v3DeltaWorld.magnitude < fMaxErrorWorld)
                {
                    break;
                }
                goIKHandle.transform.position = goIKHandle.transform.position + v3DeltaWorld; //just "shift" the ik handle to get precision
                skinnedAnimationSelf.InstantUpdate(/*bPreUpdate*/false);
                fVerySpecialOptimizationHack *= 0.8f;
            }

            //revert layer-blend
            CopySkeletonToModel("Cache", mvAnimationClip);

            m_blender.ForceBlendFactor(fBlendFactor);
        }

        /// <summary>
        /// Checks and stores the precision settings with the same rules as the direct call; Update
        /// then runs the precision step each frame while the IK sampler is enabled.
        /// </summary>
        public void EnableAutoUpdateIKHandleFromPrecisionIKHandle(GameObject goPrecisionHandle, GameObject goPrecisionNode, float fMaxErrorWorld, int nMaxNofIterations)
        {
            if (goPrecisionHandle == null)
            {
                Debug.LogError("goPrecisionHandle == null");
                return;
            }
            if (goPrecisionNode == null)
            {
                Debug.LogError("goPrecisionNode == null");
                return;
            }

            if (nMaxNofIterations > 100)
            {
                Debug.LogError("nMaxNofIterations >100");
                return;
            }

            m_goIKPrecisionHandle = goPrecisionHandle;
            m_goIKPrecisionNode = goPrecisionNode;
            m_fMaxIKPrecisionErrorWorld = fMaxErrorWorld;
            m_nMaxIKPrecisionNofIterations = nMaxNofIterations;
            m_bAutoPrecisionEnabled = true;
        }

        /// <summary>
        /// Turns the automatic step off and clears its stored handle, node and error, with the
        /// iteration cap back at 4.
        /// </summary>
        public void DisableAutoUpdateIKHandleFromPrecisionIKHandle()
        {
            m_bAutoPrecisionEnabled = false;
            m_goIKPrecisionHandle = null;
            m_goIKPrecisionNode = null;
            m_fMaxIKPrecisionErrorWorld = 0f;
            m_nMaxIKPrecisionNofIterations = 4;
        }
        #endregion

        /// <summary>
        /// Returns the entry for a name, creating and registering it on first request. InitIfNeeded
        /// is called on every request, new or existing, with this layer's cache, model, layer
        /// object, root and type map.
        /// </summary>
        private SkeletonEntry ObtainSkeletonEntry(string strSkeleton, MvAnimationClip mvAnimationClip)
        {
            SkeletonEntry skeletonEntry = null;

            bool bCreated = !m_dicSkeletonEntries.TryGetValue(strSkeleton, out skeletonEntry);
            if (bCreated)
            {
                skeletonEntry = new SkeletonEntry();
                m_dicSkeletonEntries.Add(strSkeleton, skeletonEntry);
            }

            skeletonEntry.InitIfNeeded(m_skeletonModelCache,
                m_goSkinnedModel,
                m_goLayer,
                strSkeleton,
                mvAnimationClip,
                m_goSkeletonSkinnedModelRoot,
                m_dicTransformTypes);

            return skeletonEntry;
        }

        /// <summary>
        /// Creates the entry when needed, then has it supply its animation, attaching one when
        /// needed.
        /// </summary>
        private SkeletonAnimation ObtainSkeletonAnimation(string strSkeleton, MvAnimationClip mvAnimationClip)
        {
            SkeletonEntry skeletonEntry = ObtainSkeletonEntry(strSkeleton, mvAnimationClip);

            return skeletonEntry.ObtainSkeletonAnimation();
        }

        /// <summary>
        /// A blend with zero duration, so the factor is reached at once or at the next blender
        /// step.
        /// </summary>
        public void SetBlendFactor(float fBlendFactor, bool bIncrementalBlend, CoreLibs.Functors.IFunctor ftrFinished)
        {
            BlendLayer(0f, fBlendFactor, bIncrementalBlend, ftrFinished);
        }

        /// <summary>
        /// Enables the layer first, so the blend shows up in the next Update.
        /// </summary>
        public void BlendLayerByTau(float fTau)
        {
            Enable();
            m_blender.BlendByTau(fTau);
        }

        public void BlendLayer(float fBlendTime, float fBlendFactor, bool bIncremental, CoreLibs.Functors.IFunctor ftrFinished)
        {
            Enable();
            m_blender.Blend(fBlendTime, fBlendFactor, bIncremental, false, ftrFinished);
        }

        //PRIVATE

        private void BlendToModel(float fBlendFactor)
        {
            // With no blend and no skeleton attached on the last pass the model is left untouched.
            if (fBlendFactor == 0f && !m_bPrevAnySkeletonAttached)
            {
                return;
            }

            SkeletonEntry skeletonEntry = null;

            if (m_arActiveSkeletonEntries == null)
            {
                m_arActiveSkeletonEntries = new List<SkeletonEntry>();
            }
            else
            {
                m_arActiveSkeletonEntries.Clear();
            }
            bool bIsActive = false;
            m_bPrevAnySkeletonAttached = false;
            float fWeight = 0f;
            float fWeightSum = 0f;

            foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
            {
                skeletonEntry = kvp.Value;

                // Every entry is synced with whether it takes part, so entries drop or get their
                // animation before the mix.
                bIsActive = skeletonEntry.IsWeightsAndBlendfactorLargeEnoughForBlending(fBlendFactor);
                skeletonEntry.Sync(bIsActive);

                m_bPrevAnySkeletonAttached = m_bPrevAnySkeletonAttached || skeletonEntry.IsSkeletonAttached();

                if (bIsActive)
                {
                    fWeight = skeletonEntry.GetWeight();
                    m_arActiveSkeletonEntries.Add(skeletonEntry);
                    fWeightSum += fWeight;
                }
            }

            int nCount = m_arActiveSkeletonEntries.Count;
            // With no active entry the model keeps its current pose.
            if (nCount == 0)
            {
                return;
            }

            if (fWeightSum == 0f)
            {
                Debug.LogError("should be impossible (see above)");
                return;
            }
            int i = 0;
            for (i = 0; i < nCount; i++)
            {
                skeletonEntry = m_arActiveSkeletonEntries[i];
                skeletonEntry.m_fNormalizedWeight = skeletonEntry.GetWeight() / fWeightSum;
            }
            for (i = 0; i < nCount; i++)
            {
                skeletonEntry = m_arActiveSkeletonEntries[i];
                skeletonEntry.m_fNormalizedWeight *= fBlendFactor;
            }

            // Nodes pair by index: model node i mixes with node i of each active skeleton, so each
            // skeleton's list must follow the model's order and length.
            int nAmountTransformNodesModel = m_arTransformNodesSkeletonSkinnedModel.Count;

            TransformNode nodeEntrySkeleton = null;
            TransformNode nodeEntrySkeletonSkinnedModel = null;
            int transformType;
            Vector3 v3Result = Vector3.zero;
            Vector4 v4Result = Vector4.zero;
            Vector4 v4NodeEntry = Vector4.zero;
            Quaternion q4Result = Quaternion.identity;

            int j = 0;
            for (i = 0; i < nAmountTransformNodesModel; i++)
            {
                nodeEntrySkeletonSkinnedModel = m_arTransformNodesSkeletonSkinnedModel[i];
                transformType = nodeEntrySkeletonSkinnedModel.m_transformType;

                // A node with all three position bits is blended as a whole vector; otherwise each
                // axis with its bit is blended alone and the other axes keep the model's value.
                if (CoreLibs.Core.Bits.HasAll(transformType, TransformType.TRANSFORMTYPE_POSITION_XYZ))
                {
                    //position
                    nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition *= (1f - fBlendFactor);
                    for (j = 0; j < nCount; j++)
                    {
                        skeletonEntry = m_arActiveSkeletonEntries[j];
                        nodeEntrySkeleton = skeletonEntry.GetArTransformNodesSkeleton()[i];
                        nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition += (nodeEntrySkeleton.m_goSkeletonNode.transform.localPosition * skeletonEntry.m_fNormalizedWeight);
                    }
                }
                else
                {
                    v3Result = nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition;
                    if (CoreLibs.Core.Bits.HasAll(transformType, TransformType.TRANSFORMTYPE_POSITION_X))
                    {
                        v3Result.x *= (1f - fBlendFactor);
                        for (j = 0; j < nCount; j++)
                        {
                            skeletonEntry = m_arActiveSkeletonEntries[j];
                            nodeEntrySkeleton = skeletonEntry.GetArTransformNodesSkeleton()[i];
                            v3Result.x += (nodeEntrySkeleton.m_goSkeletonNode.transform.localPosition.x * skeletonEntry.m_fNormalizedWeight);
                        }
                    }
                    if (CoreLibs.Core.Bits.HasAll(transformType, TransformType.TRANSFORMTYPE_POSITION_Y))
                    {
                        v3Result.y *= (1f - fBlendFactor);
                        for (j = 0; j < nCount; j++)
                        {
                            skeletonEntry = m_arActiveSkeletonEntries[j];
                            nodeEntrySkeleton = skeletonEntry.GetArTransformNodesSkeleton()[i];
                            v3Result.y += (nodeEntrySkeleton.m_goSkeletonNode.transform.localPosition.y * skeletonEntry.m_fNormalizedWeight);
                        }
                    }
                    if (CoreLibs.Core.Bits.HasAll(transformType, TransformType.TRANSFORMTYPE_POSITION_Z))
                    {
                        v3Result.z *= (1f - fBlendFactor);
                        for (j = 0; j < nCount; j++)
                        {
                            skeletonEntry = m_arActiveSkeletonEntries[j];
                            nodeEntrySkeleton = skeletonEntry.GetArTransformNodesSkeleton()[i];
                            v3Result.z += (nodeEntrySkeleton.m_goSkeletonNode.transform.localPosition.z * skeletonEntry.m_fNormalizedWeight);
                        }
                    }

                    nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition = v3Result;
                }

                // Any single rotation bit blends the whole rotation. The four quaternion
                // components are mixed linearly and then normalised, which keeps a unit rotation
                // between the blended poses.
                if (CoreLibs.Core.Bits.HasAny(transformType,
                    TransformType.TRANSFORMTYPE_ROTATION_X | TransformType.TRANSFORMTYPE_ROTATION_Y | TransformType.TRANSFORMTYPE_ROTATION_Z))
                {
                    //quaternions
                    v4Result.Set(
                        nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation.x,
                        nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation.y,
                        nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation.z,
                        nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation.w);
                    v4Result *= (1f - fBlendFactor);
                    for (j = 0; j < nCount; j++)
                    {
                        skeletonEntry = m_arActiveSkeletonEntries[j];
                        nodeEntrySkeleton = skeletonEntry.GetArTransformNodesSkeleton()[i];
                        v4NodeEntry.Set(
                            nodeEntrySkeleton.m_goSkeletonNode.transform.localRotation.x,
                            nodeEntrySkeleton.m_goSkeletonNode.transform.localRotation.y,
                            nodeEntrySkeleton.m_goSkeletonNode.transform.localRotation.z,
                            nodeEntrySkeleton.m_goSkeletonNode.transform.localRotation.w);
                        v4Result += (v4NodeEntry * skeletonEntry.m_fNormalizedWeight);
                    }

                    //normalize quaternion
                    v4Result.Normalize();
                    q4Result.x = v4Result.x;
                    q4Result.y = v4Result.y;
                    q4Result.z = v4Result.z;
                    q4Result.w = v4Result.w; //assumption: orientation
                    nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation = q4Result;
                }

                // Any single scale bit blends all three scale components.
                if (CoreLibs.Core.Bits.HasAny(transformType,
                        TransformType.TRANSFORMTYPE_SCALE_X | TransformType.TRANSFORMTYPE_SCALE_Y | TransformType.TRANSFORMTYPE_SCALE_Z))
                {
                    //scaling
                    v3Result = nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localScale;
                    v3Result *= (1f - fBlendFactor);
                    for (j = 0; j < nCount; j++)
                    {
                        skeletonEntry = m_arActiveSkeletonEntries[j];
                        nodeEntrySkeleton = skeletonEntry.GetArTransformNodesSkeleton()[i];
                        v3Result += (nodeEntrySkeleton.m_goSkeletonNode.transform.localScale * skeletonEntry.m_fNormalizedWeight);
                    }
                    nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localScale = v3Result;
                }
            }
        }

        /// <summary>
        /// Overwrites the model's nodes with the named skeleton's local position, scale and
        /// rotation, index by index, with no weighting. Syncing as active first makes sure the
        /// skeleton is attached.
        /// </summary>
        public void CopySkeletonToModel(string strSkeleton, MvAnimationClip mvAnimationClip)
        {
            SkeletonEntry skeletonEntry = ObtainSkeletonEntry(strSkeleton, mvAnimationClip);
            skeletonEntry.Sync(true); //apply pose

            int nAmountTransformNodesModel = m_arTransformNodesSkeletonSkinnedModel.Count;
            TransformNode nodeEntrySkeleton = null;
            TransformNode nodeEntrySkeletonSkinnedModel = null;

            int i = 0;
            for (i = 0; i < nAmountTransformNodesModel; i++)
            {
                nodeEntrySkeletonSkinnedModel = m_arTransformNodesSkeletonSkinnedModel[i];
                nodeEntrySkeleton = skeletonEntry.GetArTransformNodesSkeleton()[i];

                nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition = nodeEntrySkeleton.m_goSkeletonNode.transform.localPosition;
                nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localScale = nodeEntrySkeleton.m_goSkeletonNode.transform.localScale;
                nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation = nodeEntrySkeleton.m_goSkeletonNode.transform.localRotation;
            }
        }

        /// <summary>
        /// The reverse copy: stores the model's current local pose into the named skeleton's nodes,
        /// which the precision step uses to save the pose.
        /// </summary>
        public void CopyModelToSkeleton(string strSkeleton, MvAnimationClip mvAnimationClip)
        {
            SkeletonEntry skeletonEntry = ObtainSkeletonEntry(strSkeleton, mvAnimationClip);
            skeletonEntry.Sync(true); //apply pose

            int nAmountTransformNodesModel = m_arTransformNodesSkeletonSkinnedModel.Count;
            TransformNode nodeEntrySkeleton = null;
            TransformNode nodeEntrySkeletonSkinnedModel = null;

            int i = 0;
            for (i = 0; i < nAmountTransformNodesModel; i++)
            {
                nodeEntrySkeletonSkinnedModel = m_arTransformNodesSkeletonSkinnedModel[i];
                nodeEntrySkeleton = skeletonEntry.GetArTransformNodesSkeleton()[i];

                nodeEntrySkeleton.m_goSkeletonNode.transform.localPosition = nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition;
                nodeEntrySkeleton.m_goSkeletonNode.transform.localScale = nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localScale;
                nodeEntrySkeleton.m_goSkeletonNode.transform.localRotation = nodeEntrySkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation;
            }
        }

        /// <summary>
        /// Walks the hierarchy depth-first and fills each list entry's GameObject when the node
        /// name matches the next expected name. The index only moves on a match, and the walk stops
        /// early once every entry is filled.
        /// </summary>
        public static void AttachTransformNodes(ref List<TransformNode> arTransformNodes, GameObject goNode, ref int nIndexTransformNodes)
        {
            if (nIndexTransformNodes >= arTransformNodes.Count)
            {
                return;
            }
            if (goNode.name == arTransformNodes[nIndexTransformNodes].m_strNodeName)
            {
                arTransformNodes[nIndexTransformNodes].m_goSkeletonNode = goNode;
                nIndexTransformNodes++;
            }

            Transform t = goNode.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                AttachTransformNodes(ref arTransformNodes, t.GetChild(i).gameObject, ref nIndexTransformNodes);
            }
        }

        /// <summary>
        /// Clears and refills an existing list, or creates one when null, so callers may pass
        /// either.
        /// </summary>
        public static void BuildArTransformNodes(ref List<TransformNode> arTransformNodes, GameObject goSkeletonSkinnedModelRoot, Dictionary<string, int> dicTransformTypes)
        {
            if (arTransformNodes != null)
            {
                arTransformNodes.Clear();
            }
            else
            {
                arTransformNodes = new List<TransformNode>();
            }

            BuildTransformNodes(ref arTransformNodes, goSkeletonSkinnedModelRoot, dicTransformTypes);
        }

        /// <summary>
        /// Adds a node only when its name is a key in the type map, parent before children, with
        /// its GameObject left null for AttachTransformNodes to set.
        /// </summary>
        private static void BuildTransformNodes(ref List<TransformNode> arTransformNodes, GameObject goNode, Dictionary<string, int> dicTransformTypes)
        {
            int typeValue;
            if (dicTransformTypes.TryGetValue(goNode.name, out typeValue))
            {
                arTransformNodes.Add(new TransformNode(goNode.name, typeValue, null));
            }

            Transform t = goNode.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                BuildTransformNodes(ref arTransformNodes, t.GetChild(i).gameObject, dicTransformTypes);
            }
        }
    }

}
