/*
 * Runs one animation layer of a skinned model. The layer holds named skeleton entries, each a
 * separate skeleton posed by a clip, and mixes their local transforms into the model's own
 * skeleton nodes. The constructor finds the model's skeleton root and records, in depth-first
 * order, every node whose name is a key of the transform-type dictionary. BlendToModel later walks
 * that list by index, so each entry's node list must follow the same order. Each Update runs in a
 * fixed order: an optional precision IK step moves the IK handle, the IK sampler writes frames and
 * weights into its "sampler_" skeletons, PreBlend advances the layer blend factor, BlendToModel
 * applies it, and AfterBlend ends the blend and runs the finished functor. All of these steps
 * share the entry dictionary and the blend fields.
 */
using System.Collections.Generic;
using UnityEngine;
using CoreLibs.Core;
using CoreLibs.Functors;

namespace CoreLibs.Animations
{
/// <summary>
/// A layer of animation for one skinned model, parented under that model's layers node.
/// </summary>
public class AnimationLayerBak
{
    /// <summary>
    /// If the skeleton root is not found, this logs and returns before the transform types, the
    /// node list or the layer GameObject are set.
    /// </summary>
    public AnimationLayerBak (string strLayerName, GameObject goSkinnedModel, ModelCache modelCache, Dictionary<string, int> dicTransformTypes)
    {
        m_fTimeLastAnimationSeries = 0f;
		m_dicSkeletonEntries = new Dictionary<string, SkeletonEntry>();

		m_goSkinnedModel = goSkinnedModel;
		GameObject goLayers = null;
		m_modelCache = modelCache;

		// Fills both the skeleton root and the layers node. The layer object is parented
		// under the layers node at the end, so the layers node must be found whenever the root is.
		SkinnedAnimation.GetSkeletonRootAndLayers (ref m_goSkeletonSkinnedModelRoot, ref goLayers, m_goSkinnedModel, m_modelCache.GetStrSkeletonRoot() );
		if (m_goSkeletonSkinnedModelRoot == null) 
		{
			Debug.LogError("Skeleton root not found");
			return;
		}
		m_dicTransformTypes = dicTransformTypes;

		// Collects the nodes whose names appear in dicTransformTypes, with no GameObject yet.
		// AttachTransformNodes then walks the same hierarchy in the same order and fills in the
		// GameObjects.
		BuildArTransformNodes (ref m_arTransformNodesSkeletonSkinnedModel, m_goSkeletonSkinnedModelRoot, m_dicTransformTypes);
		// The flag is false on every new instance, so the nodes are attached once per
		// construction.
		if (m_bAttachedTransformNodesSkeletonSkinnedModel == false) 
		{
			int nIndexTransformNodes = 0;
			AttachTransformNodes(ref m_arTransformNodesSkeletonSkinnedModel, m_goSkeletonSkinnedModelRoot, ref nIndexTransformNodes);
            m_bAttachedTransformNodesSkeletonSkinnedModel = true;
        }

		// The layer GameObject sits under the layers node with an identity local transform.
		// ObtainSkeletonEntry passes it to every skeleton entry.
		m_goLayer = new GameObject ();
		SetLayerName (strLayerName);
		m_goLayer.transform.parent = goLayers.transform;
		m_goLayer.transform.localPosition = Vector3.zero;
		m_goLayer.transform.localScale = Vector3.one;
		m_goLayer.transform.localRotation = Quaternion.identity;

    }

	/// <summary>
	/// Builds the static "Cache" clip on first use; all layers share it. The precision IK step uses
	/// it as a scratch skeleton that holds the model pose while the handle is being moved.
	/// </summary>
	public static MvAnimationClip GetMvAnimationClipCache()
	{
		if (s_mvAnimationClipCache == null) 
		{
			s_mvAnimationClipCache = new MvAnimationClip ("Cache", string.Empty, 1f, 1f, 1f, 2f, 1f, 0f, 0f, false, false, null, null, MvAnimationClipType.Legacy);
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
	/// Returns the layer to its initial values. The entry dictionary ends as null, and of the
	/// methods here only DiscardSkeletons checks for null before iterating it.
	/// </summary>
	public void Reset()
	{
		m_fStartBlendTime = 0f;
		m_fEndBlendTime = 0f;
		m_fBlendTime = 0f;
		m_fStartBlendFactor = 0f;
		m_fTargetBlendFactor = 1f;
		m_fBlendFactor = 0f;
		m_bIsBlending = true;
		m_bIsEnabled = false;
		m_bPrevAnySkeletonAttached = true;
        m_bBlendTimeIsTau = false;
        m_bIncremental = false;
		m_bIkSamplerEnabled = false;
		// Entries are reset and removed while the dictionary still exists, before the field is
		// nulled.
		ClearSkeletons ();
		m_dicSkeletonEntries = null;
		m_arActiveSkeletonEntries = null;
		m_bAutoPrecisionEnabled = true;
		m_goIKPrecisionHandle = null;
		m_goIKPrecisionNode = null;
		m_fMaxIKPrecisionErrorWorld = 0f;
		m_nMaxIKPrecisionNofIterations = 4;
		Utils.Reset(m_ikSampler);
		m_ikSampler = null;
    }

  	/// <summary>
  	/// Unlike DiscardSkeletons, this removes the entries from the dictionary, so their names must
  	/// be obtained again before they can be played.
  	/// </summary>
  	public void ClearSkeletons()
	{
		m_bIsBlending = false;
		SkeletonEntry.ResetAndRemoveAllFromDictionaryStringToSkeletonEntry (m_dicSkeletonEntries);
		if (m_arActiveSkeletonEntries != null) 
		{
			m_arActiveSkeletonEntries.Clear ();
		}
		// Forces the next BlendToModel to run a full pass even at blend factor 0. That pass
		// recomputes the flag from the entries that are really attached.
		m_bPrevAnySkeletonAttached = true;
	}

    public string GetLayerName()
    {
        return m_strLayerName;
    }

    /// <summary>
    /// The GameObject name is the prefix plus the layer name, for example "layer_" + "Upper" gives
    /// "layer_Upper".
    /// </summary>
    public void SetLayerName(string strLayerName)
    {
        m_strLayerName = strLayerName;
        m_goLayer.name = s_strLayerPrefix+strLayerName;
    }

  	/// <summary>
  	/// Stops every non-null entry. The enabled flag and the blend state are left unchanged.
  	/// </summary>
  	public void StopLayer()
    {
        foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
        {
            SkeletonEntry skeletonEntry = kvp.Value;
            if (skeletonEntry == null)
                continue;
            skeletonEntry.Stop();
        }
    }

	public void Enable()
	{
		// Makes the next BlendToModel run even if no skeleton was attached on the last pass.
		m_bPrevAnySkeletonAttached = true;
        // The blend mode is left as it is, so a running BlendLayerByTau blend goes on.
        m_bIsEnabled = true;
	}

	/// <summary>
	/// Also ends tau mode and any running blend. Update and InstantUpdate return at once while the
	/// layer is disabled, so the model nodes keep the values they last received.
	/// </summary>
	public void Disable()
	{
		m_bPrevAnySkeletonAttached = true;
        m_bBlendTimeIsTau = false;
        m_bIsEnabled = false;
		m_bIsBlending = false;
	}

	public bool IsEnabled()
	{
		return m_bIsEnabled;
	}

	/// <summary>
	/// The order matters. The handle is corrected before the sampler reads it, the sampler weights
	/// are set before BlendToModel reads them, and the blend factor is advanced before it is
	/// applied. The finished functor runs only after the pose is written. bBlockAutoPrecisionUpdate
	/// skips only the precision step.
	/// </summary>
	public void Update(bool bBlockAutoPrecisionUpdate)
	{
		if (IsEnabled () == false) 
		{
			return;
		}
		if (m_bIkSamplerEnabled == true) 
		{
			if( (m_bAutoPrecisionEnabled == true) && (bBlockAutoPrecisionUpdate == false) )
			{
				UpdateIKHandleFromPrecisionIKHandle(m_goIKPrecisionHandle, m_goIKPrecisionNode, m_fMaxIKPrecisionErrorWorld, m_nMaxIKPrecisionNofIterations);
			}
			UpdateIKSampler();
		}
        PreBlend();
        BlendToModel(m_fBlendFactor);
        AfterBlend();
	}

    /// <summary>
    /// In non-incremental mode the factor is an absolute weight, found by linear interpolation. In
    /// incremental mode it is the share of the remaining gap to close this frame, because
    /// BlendToModel mixes into the already blended model each frame.
    /// </summary>
    private void PreBlend()
    {

        bool bComplete = false;
        if (m_bIsBlending == true)
        {
            float fTimeNow = Time.time;
            // A zero-length blend (start ≈ end) counts as complete on its first frame. In tau mode
            // the end time is infinite, so only a blend of zero length completes.
            bComplete = FloatOps.IsNear(m_fStartBlendTime, m_fEndBlendTime, 0.001f) || (fTimeNow >= m_fEndBlendTime);
            if (m_bIncremental == true)
            {

                // Tau mode. The factor is the frame time divided by the time constant m_fBlendTime
                // / Blender.m_fTauMultiplier, so the model nears the target exponentially.
                // Example: a time constant of 0.2 s and a 0.02 s frame give 0.1.
                if (m_bBlendTimeIsTau == true)
                {
                    if (m_fTargetBlendFactor != 1f)
                    {
                        Debug.LogError("tau blending always has target blendfactor of 1");
                    }
                    float fTimeConstantHalfLife = m_fBlendTime / Blender.m_fTauMultiplier;
                    m_fBlendFactor = (fTimeNow - m_fPrevBlendTime) / (fTimeConstantHalfLife / m_fTargetBlendFactor);
                }
                else if (FloatOps.IsNear(m_fEndBlendTime, m_fPrevBlendTime, 0.001f) == false)
                {
                    if (FloatOps.IsNear(m_fTargetBlendFactor, 0f, 0.001f) == false)
                    {
                        // The frame time is divided by the time still left, with the blend time
                        // stretched by 1/target. Example: blend time 1, target 1, start 0,
                        // previous frame 0.5, now 0.6 gives 0.1 / (1 − 0.5) = 0.2. That closes 20%
                        // of the remaining gap, which keeps the motion linear overall.
                        m_fBlendFactor = (fTimeNow - m_fPrevBlendTime) / ((m_fBlendTime / m_fTargetBlendFactor) - (m_fPrevBlendTime - m_fStartBlendTime));
                    }
                }
            }
            else
            {
                if (bComplete == true)
                {
                    // On completion the exact target is used, so overshoot from frame timing is
                    // clipped.
                    m_fBlendFactor = m_fTargetBlendFactor;
                }
                else
                {
                    // Example: start 0, target 1, blend time 0.5, 0.25 s elapsed gives 0.5.
                    m_fBlendFactor = m_fStartBlendFactor + (m_fTargetBlendFactor - m_fStartBlendFactor) * (fTimeNow - m_fStartBlendTime) / m_fBlendTime;
                }

            }
            if (bComplete == true)
            {
                m_bIsBlending = false;
            }
            // The incremental formulas need the previous frame's time. It is updated only while a
            // blend runs.
            m_fPrevBlendTime = fTimeNow;
        }

    }

    
	/// <summary>
	/// In incremental mode a zero-length blend applies its factor for one frame only and is then
	/// zeroed. When any blend ends, an incremental factor is zeroed so the model is no longer
	/// pulled, while a non-incremental factor stays at the target. The finished functor is then run
	/// through FunctorUtils.DoAndNull.
	/// </summary>
	private void AfterBlend()
	{
        if(m_bIncremental == true)
        {
            if (m_fEndBlendTime == m_fStartBlendTime)
            {
                m_fBlendFactor = 0f;
            }
        }
        if (m_bIsBlending == false)
        {
            if (m_bIncremental == true)
            {
                m_fBlendFactor = 0f;
            }
            FunctorUtils.DoAndNull(ref m_ftrFinished);
        }

    }

	/// <summary>
	/// Applies the current blend factor once, without advancing the blend or running the finished
	/// functor.
	/// </summary>
	public void InstantUpdate(bool bApplyAutoPrecisionUpdate)
	{
		if (IsEnabled () == false) 
		{
			return;
		}
		if (m_bIkSamplerEnabled == true) 
		{
			if (bApplyAutoPrecisionUpdate == true) 
			{

			}
			UpdateIKSampler ();
		}
		BlendToModel (m_fBlendFactor);
	}

	/// <summary>
	/// The skeleton must already exist, for example from PlaySkeleton. If it is missing, this logs
	/// and returns.
	/// </summary>
	public void SetSkeletonTime(string strSkeleton, float fRelFrameTime)
	{
		SkeletonEntry skeletonEntry = null;

		if (m_dicSkeletonEntries.TryGetValue(strSkeleton, out skeletonEntry) == false)
		{
			Debug.LogError("skeleton: "+strSkeleton+ " not found");
			return;
		}
		skeletonEntry.SetSkeletonRelFrameTime(fRelFrameTime);
		if (skeletonEntry.IsSkeletonAttached() == false)
		{
			skeletonEntry.ObtainSkeletonAnimation();
		}
		// The relative frame is an offset from the clip's first frame. Example: first frame 10 and
		// rel time 5 give frame 15, set in seconds through the clip's fps.
		skeletonEntry.GetSkeletonAnimation().SetCurAnimationTime((skeletonEntry.GetMvAnimationClip().m_fFrameRangeFirst+fRelFrameTime)*skeletonEntry.GetMvAnimationClip().m_fNativeFpsInv);
	}
	
	public void SetSkeletonNormalizedTime(string strSkeleton, float fNormalizedTime)
	{
		SkeletonEntry skeletonEntry = null;
		
		if (m_dicSkeletonEntries.TryGetValue(strSkeleton, out skeletonEntry) == false)
		{
			Debug.LogError("skeleton: "+strSkeleton+ " not found");
			return;
		}
		if (skeletonEntry.IsSkeletonAttached() == false)
		{
			skeletonEntry.ObtainSkeletonAnimation();
		}
		// Maps 0..1 onto the clip's frame range. Example: range 10..30 with 0.5 gives frame 20, set
		// in seconds through the clip's fps.
		skeletonEntry.GetSkeletonAnimation().SetCurAnimationTime((skeletonEntry.GetMvAnimationClip().m_fFrameRangeFirst+fNormalizedTime*(skeletonEntry.GetMvAnimationClip().m_fFrameRangeLast-skeletonEntry.GetMvAnimationClip().m_fFrameRangeFirst))*skeletonEntry.GetMvAnimationClip().m_fNativeFpsInv);
	}
	
	/// <summary>
	/// The weight is relative. BlendToModel divides by the sum over the active entries, so only the
	/// ratios between them matter.
	/// </summary>
	public void SetSkeletonWeight(string strSkeleton, float fWeight)
    {
        SkeletonEntry skeletonEntry = null;

		if (m_dicSkeletonEntries.TryGetValue(strSkeleton, out skeletonEntry) == false)
		{
			Debug.LogError("skeleton: "+strSkeleton+ " not found");
			return;
		}
		skeletonEntry.SetWeight (fWeight);
    }

	public void SetSkeletonSpeed(string strSkeleton, float fRelSpeed)
	{

		SkeletonEntry skeletonEntry = null;
		
		if (m_dicSkeletonEntries.TryGetValue(strSkeleton, out skeletonEntry) == false)
		{
			Debug.LogError("skeleton: "+strSkeleton+ " not found");
			return;
		}
		skeletonEntry.SetRelSpeed(fRelSpeed);

	}
	
	/// <summary>
	/// Applies to every entry in the dictionary, the IK sampler skeletons included.
	/// </summary>
	public void SetLayerSpeed(float fRelSpeed)
	{
		foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
		{
			if (kvp.Value!=null)
			{
				kvp.Value.SetRelSpeed(fRelSpeed);
			}
		}
	}
	
   /// <summary>
   /// Creates the entry and its skeleton animation for this name if they are missing. Enabling does
   /// not change the blend factor, and at factor 0 BlendToModel leaves the model pose unchanged.
   /// </summary>
   public void PlaySkeleton(string strSkeleton, MvAnimationClip mvAnimationClip, float fRelSpeed = 1f, float fFrameSpaceDuration = -1f, FrameEvents frameEvents = null, IFunctor ftrFinished = null)
    {

		Enable ();

		SkeletonAnimation skeletonAnimation = ObtainSkeletonAnimation (strSkeleton, mvAnimationClip);
        // A looping clip with no set duration never finishes; SkeletonAnimation calls the callback
        // right away for it.
		skeletonAnimation.PlaySkeleton (mvAnimationClip, fRelSpeed, fFrameSpaceDuration, frameEvents, ftrFinished);

	}

  	public void SampleSkeleton(string strSkeleton, MvAnimationClip mvAnimationClip, float fFrame = -1f)
    {
        
		Enable ();
		
		SkeletonAnimation skeletonAnimation = ObtainSkeletonAnimation (strSkeleton, mvAnimationClip);
		skeletonAnimation.SampleSkeleton (mvAnimationClip, fFrame);
    }

	/// <summary>
	/// Only entries with an attached skeleton are sampled, each in its own clip.
	/// </summary>
	public void SampleLayer (float fRelStartFrame, float fFrame)
	{
        foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
        {
            if( (kvp.Value != null) && (kvp.Value.IsSkeletonAttached() == true ) )
			{
				kvp.Value.GetSkeletonAnimation().SampleSkeleton(kvp.Value.GetMvAnimationClip(),fFrame);
			}
		}
	}

	/// <summary>
	/// Each attached entry restarts its own clip and is then set to its first frame plus
	/// fRelStartFrame, in seconds. Example: first frame 10, fRelStartFrame 0 and 30 fps give 10/30
	/// ≈ 0.333 s.
	/// </summary>
	public void PlayLayer (float fRelStartFrame = 0f, float fRelSpeed = 1f)
	{
		foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
		{
			if( (kvp.Value!=null) && (kvp.Value.IsSkeletonAttached()==true) )
			{
				kvp.Value.GetSkeletonAnimation().PlaySkeleton(kvp.Value.GetMvAnimationClip(),fRelSpeed);
				kvp.Value.GetSkeletonAnimation().SetCurAnimationTime((kvp.Value.GetMvAnimationClip().m_fFrameRangeFirst+fRelStartFrame)*kvp.Value.GetMvAnimationClip().m_fNativeFpsInv);
			}
		}
	}
	
	/// <summary>
	/// The offset is relative to each clip's first frame, so entries whose clips start at different
	/// frames get different absolute times.
	/// </summary>
	public void SetLayerTime(float fRelStartFrame)
	{
		foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
		{
			if( (kvp.Value!=null) && (kvp.Value.IsSkeletonAttached()==true) )
			{
				kvp.Value.GetSkeletonAnimation().SetCurAnimationTime((kvp.Value.GetMvAnimationClip().m_fFrameRangeFirst+fRelStartFrame)*kvp.Value.GetMvAnimationClip().m_fNativeFpsInv);
			}
		}
	}

	public void SetLayerNormalizedTime(float fNormalizedTime)
	{
		MvAnimationClip mvAnimationClip = null;
		foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries)
		{
			if( (kvp.Value!=null) && (kvp.Value.IsSkeletonAttached()==true) )
			{
				mvAnimationClip = kvp.Value.GetMvAnimationClip();
				kvp.Value.GetSkeletonAnimation().SetCurAnimationTime((mvAnimationClip.m_fFrameRangeFirst+fNormalizedTime*(mvAnimationClip.m_fFrameRangeLast-mvAnimationClip.m_fFrameRangeFirst))*mvAnimationClip.m_fNativeFpsInv);
			}
		}
	}

	/// <summary>
	/// Entries stay in the dictionary and only their attached skeletons are discarded.
	/// ObtainSkeletonEntry can reuse them later.
	/// </summary>
	public void DiscardSkeletons()
	{
		if (m_dicSkeletonEntries != null) 
		{
			foreach (KeyValuePair<string, SkeletonEntry> kvp in m_dicSkeletonEntries) 
			{
				if ((kvp.Value != null) && (kvp.Value.IsSkeletonAttached() == true)) 
				{
					kvp.Value.DiscardSkeleton ();
				}
			}
		}
		if (m_arActiveSkeletonEntries != null) 
		{
			m_arActiveSkeletonEntries.Clear();
		}
	}

	public void ResetIKSampler()
	{
		Utils.Reset(m_ikSampler);
	}
		
	/// <summary>
	/// Turns off the auto precision update, so EnableAutoUpdateIKHandleFromPrecisionIKHandle must
	/// be called after this to use it. The sampler is rebuilt when forced, when it has no clip, or
	/// when the clip name or joint differ. A rebuild clears every skeleton on this layer, not just
	/// the sampler's.
	/// </summary>
	public void StartIKSampler(string strJointName, string strSystemNode, MvAnimationClip mvAnimationClip, GameObject goIKHandle, bool bForceReset)
	{
		Enable ();
		DisableAutoUpdateIKHandleFromPrecisionIKHandle();
		m_bIkSamplerEnabled = true;
        if (m_ikSampler == null)
        {
            m_ikSampler = new IKSampler();
        }

        MvAnimationClip mvAnimationClipPrevIKSampler = m_ikSampler.GetMvAnimationClip();
		
		// Clips are compared by name, not by reference.
		if ((bForceReset == true) || (mvAnimationClipPrevIKSampler == null ) || (mvAnimationClipPrevIKSampler.m_strName != mvAnimationClip.m_strName) || (strJointName != m_ikSampler.GetJointName()) )
		{
			Utils.Reset(m_ikSampler);
			ClearSkeletons();
			SkeletonAnimation skeletonAnimation = ObtainSkeletonAnimation(s_strIKGridSamplerPrefix+"0", mvAnimationClip);
			m_ikSampler.Init(strJointName, strSystemNode, mvAnimationClip, skeletonAnimation, goIKHandle);
		}
		else
		{
			m_ikSampler.SetIKHandle(goIKHandle);
		}
		// Makes sure every sampler skeleton exists. Example: a maximum of 4 gives "sampler_0" to
		// "sampler_3". The final UpdateIKSampler sets their weights before the next blend.
		for (int nS=0; nS<m_ikSampler.GetMaxNofSkeletons(); nS++)
		{
			ObtainSkeletonAnimation(s_strIKGridSamplerPrefix+nS.ToString(), mvAnimationClip);
		}
		UpdateIKSampler ();
	}
	
	public void StopIKSampler()
	{
		// Switches the sampler off and zeroes its skeletons' weights, so later skeletons on this
		// layer are not blended with grid poses.
		DisableIKSampler(false);
		DiscardSkeletons();
		Disable();
		DisableAutoUpdateIKHandleFromPrecisionIKHandle();
	}

	/// <summary>
	/// With bFreezeWeights true, the sampler skeletons keep their last weights. With false, each is
	/// set to 0, which gives it no share in BlendToModel's normalized mix.
	/// </summary>
	public void DisableIKSampler(bool bFreezeWeights)
	{
		m_bIkSamplerEnabled = false;
		if (m_ikSampler == null) 
		{
			return;
		}
		SkeletonEntry skeletonEntry = null;
		MvAnimationClip mvAnimationClip = m_ikSampler.GetMvAnimationClip ();
		if (bFreezeWeights == false) 
		{
			for (int nS = 0; nS < m_ikSampler.GetMaxNofSkeletons (); nS++) 
			{
				skeletonEntry = ObtainSkeletonEntry (s_strIKGridSamplerPrefix + nS.ToString (), mvAnimationClip);
				skeletonEntry.SetWeight (0f);
			}
		}
	}

	/// <summary>
	/// Resumes the existing sampler without rebuilding it and refreshes its weights at once.
	/// </summary>
	public void EnableIKSampler()
	{
		m_bIkSamplerEnabled = true;
		UpdateIKSampler ();
	}

	/// <summary>
	/// The sampler returns one (frame, weight) tuple per skeleton, computed from the model. The
	/// list must have at least GetMaxNofSkeletons items.
	/// </summary>
	public void UpdateIKSampler()
	{
		if (m_ikSampler == null) 
		{
			return;
		}
		if (m_bIkSamplerEnabled == false) 
		{
			Debug.LogWarning("Code becomes clearer when checking m_bIkSamplerEnabled before calling. Improve that.");
			return;
		}

		MvAnimationClip mvAnimationClip = m_ikSampler.GetMvAnimationClip ();
		SkeletonEntry skeletonEntry = ObtainSkeletonEntry (s_strIKGridSamplerPrefix + "0", m_ikSampler.GetMvAnimationClip ());
		SkeletonAnimation skeletonAnimation = skeletonEntry.ObtainSkeletonAnimation ();
		List<TimeWeightTuple> arTimeWeightTuples = m_ikSampler.UpdateArTimeWeightTuples (m_goSkinnedModel);
		// Tuple 0 is always sampled. Later skeletons are sampled only when their weight is above
		// 0, but every weight is written, so unused skeletons get 0.
		skeletonAnimation.SampleSkeleton (mvAnimationClip,arTimeWeightTuples[0].m_fFrame);
		skeletonEntry.SetWeight (arTimeWeightTuples[0].m_fWeight);
		for (int nS = 1; nS < m_ikSampler.GetMaxNofSkeletons (); nS++) 
		{
			skeletonEntry = ObtainSkeletonEntry (s_strIKGridSamplerPrefix + nS.ToString (), mvAnimationClip);
			if (arTimeWeightTuples[nS].m_fWeight > 0f) 
			{
				skeletonAnimation = skeletonEntry.ObtainSkeletonAnimation ();
				skeletonAnimation.SampleSkeleton (mvAnimationClip,arTimeWeightTuples[nS].m_fFrame);
			}
			skeletonEntry.SetWeight (arTimeWeightTuples[nS].m_fWeight);
		}
	}
	
	/// <summary>
	/// Moves the IK handle until the precision node reaches the precision handle. The model pose
	/// is stored in "Cache" first and copied back at the end, so only the handle position is the
	/// lasting result.
	/// </summary>
	public void UpdateIKHandleFromPrecisionIKHandle (GameObject goPrecisionHandle, GameObject goPrecisionNode, float fMaxErrorWorld, int nMaxNofIterations)
	{
		if (m_bIkSamplerEnabled == false) 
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
		// Caps the loop's work at 100 iterations, each of which re-poses the model.
		if (nMaxNofIterations > 100)
		{
			Debug.LogError("nMaxNofIterations >100");
			return;
		}

		GameObject goIKHandle = m_ikSampler.GetIKHandle ();
		if (goIKHandle == null) 
		{
			return;
		}
		SkinnedAnimation skinnedAnimationSelf = m_goSkinnedModel.GetComponent<SkinnedAnimation> ();
		if (skinnedAnimationSelf == null) 
		{
			Debug.LogError("skinnedAnimationSelf == null");
			return;
		}
		// The model pose is copied into the "Cache" skeleton while its weight is 0, so that
		// skeleton adds nothing to the blends run during the search.
		MvAnimationClip mvAnimationClip = GetMvAnimationClipCache ();
		ObtainSkeletonEntry ("Cache", AnimationLayer.GetMvAnimationClipCache());
		SetSkeletonWeight ("Cache", 0f);
		CopyModelToSkeleton ("Cache", mvAnimationClip);
		SetSkeletonWeight ("Cache", 0f);
		// The handle starts at the precision handle's local position under the same parent.
		goIKHandle.transform.parent = goPrecisionHandle.transform.parent; 
		goIKHandle.transform.localPosition = goPrecisionHandle.transform.localPosition;
		// The factor is forced to 1 so each re-pose applies the sampler pose fully. The saved
		// value is restored at the end.
		float fBlendBackup = m_fBlendFactor;
		m_fBlendFactor = 1f;
		skinnedAnimationSelf.InstantUpdate (false);
		Transform trans = goPrecisionNode.transform;
		// The first step moves the handle by the whole error between the precision handle and the
		// precision node.
		Vector3 v3Diff = goPrecisionHandle.transform.position - trans.position;
		goIKHandle.transform.position = goIKHandle.transform.position + v3Diff;
		skinnedAnimationSelf.InstantUpdate(false);
		
		float fV3IterateFactor = 0.8f;
		// Each later step is the error times a damping factor that starts at 0.8 and shrinks by
		// 0.8 per pass: 0.8, then 0.64, then 0.512. The stop test uses the damped step, so a raw
		// error of 0.012 at factor 0.8 gives 0.0096 and stops at a limit of 0.01.
		for (int nI=0;nI<nMaxNofIterations;nI++)
		{
			v3Diff = (goPrecisionHandle.transform.position - trans.position)*fV3IterateFactor;

			if (v3Diff.magnitude < fMaxErrorWorld)
			{
				break;
			}
			goIKHandle.transform.position = goIKHandle.transform.position + v3Diff;
			skinnedAnimationSelf.InstantUpdate(false);
			fV3IterateFactor*=0.8f;
		}	
		// Writes the saved pose back to the model, so only the handle position changes.
		CopySkeletonToModel ("Cache", mvAnimationClip);
		m_fBlendFactor = fBlendBackup;

	}
	
	
	/// <summary>
	/// Stores the targets that Update uses each frame while the sampler is enabled and the caller
	/// does not block the step. The checks match the ones in UpdateIKHandleFromPrecisionIKHandle.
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
	
	public void DisableAutoUpdateIKHandleFromPrecisionIKHandle()
	{
		m_bAutoPrecisionEnabled = false;
		m_goIKPrecisionHandle = null;
		m_goIKPrecisionNode = null;
		m_fMaxIKPrecisionErrorWorld = 0f;
		m_nMaxIKPrecisionNofIterations = 4;
	}

	/// <summary>
	/// Creates and adds the entry when the name is new. InitIfNeeded runs on every call and
	/// receives the model, the layer object, the skeleton root and the transform types.
	/// </summary>
	private SkeletonEntry ObtainSkeletonEntry(string strSkeleton, MvAnimationClip mvAnimationClip)
	{
		SkeletonEntry skeletonEntry = null;
		
		if (m_dicSkeletonEntries.TryGetValue(strSkeleton, out skeletonEntry) == false)
		{
			skeletonEntry = new SkeletonEntry();
			m_dicSkeletonEntries.Add(strSkeleton, skeletonEntry);
		}
		skeletonEntry.InitIfNeeded(m_modelCache, m_goSkinnedModel, m_goLayer, strSkeleton, mvAnimationClip, m_goSkeletonSkinnedModelRoot, m_dicTransformTypes);
		return skeletonEntry;
	}

	private SkeletonAnimation ObtainSkeletonAnimation(string strSkeleton, MvAnimationClip mvAnimationClip)
	{
		SkeletonEntry skeletonEntry = ObtainSkeletonEntry (strSkeleton, mvAnimationClip);
		return skeletonEntry.ObtainSkeletonAnimation();
	}

	/// <summary>
	/// A blend time of 0 sets the factor at once, and the next PreBlend sees start ≈ end and marks
	/// the blend complete.
	/// </summary>
	public void SetBlendFactor(float fBlendFactor, bool bIncrementalBlend, CoreLibs.Functors.IFunctor ftrFinished)
	{
		BlendLayer(0f, fBlendFactor, bIncrementalBlend, ftrFinished);
	}

    /// <summary>
    /// An incremental blend to target 1 with no end time. It keeps pulling the model toward the
    /// skeleton mix until another blend call or Disable, and it has no finished functor.
    /// </summary>
    public void BlendLayerByTau(float fTau)
    {
        BlendLayerInternal(fTau, 1f, true, true, null);
    }

    public void BlendLayer(float fBlendTime, float fBlendFactor, bool bIncremental, CoreLibs.Functors.IFunctor ftrFinished)
    {
        BlendLayerInternal(fBlendTime, fBlendFactor, false, bIncremental, ftrFinished);
    }

    /// <summary>
    /// The previous functor is passed to Utils.Reset and replaced, without going through DoAndNull.
    /// </summary>
    private void BlendLayerInternal(float fBlendTime, float fBlendFactor, bool bBlendTimeIsTau, bool bIncremental, CoreLibs.Functors.IFunctor ftrFinished)
    {
        Enable();
        m_bBlendTimeIsTau = bBlendTimeIsTau;
        m_bIncremental = bIncremental;
        Utils.Reset(m_ftrFinished);
        m_ftrFinished = ftrFinished;
        m_fStartBlendTime = Time.time;
        m_fEndBlendTime = (bBlendTimeIsTau == true) ? float.PositiveInfinity : (m_fStartBlendTime + fBlendTime);
        m_fBlendTime = fBlendTime;
        m_fTargetBlendFactor = fBlendFactor;
        if (fBlendTime == 0f)
        {
            m_fBlendFactor = fBlendFactor;
        }
        // A non-incremental blend starts from the current factor. Example: current 0.3, target 1,
        // time 0.7, and halfway through PreBlend gives 0.3 + 0.7 × 0.5 = 0.65.
        m_fStartBlendFactor = m_fBlendFactor;
        m_fPrevBlendTime = m_fStartBlendTime;
        m_bIsBlending = true;
    }
    
    /// <summary>
    /// Sets the same fields as BlendLayerInternal in non-tau form, but leaves m_bBlendTimeIsTau as
    /// it is.
    /// </summary>
    public void BlendLayer_obs(float fBlendTime, float fBlendFactor, bool bIncremental, CoreLibs.Functors.IFunctor ftrFinished)
	{
		Enable ();
        m_bIncremental = bIncremental;
        Utils.Reset(m_ftrFinished);
        m_ftrFinished = ftrFinished;
        m_fStartBlendTime = Time.time;
		m_fEndBlendTime = m_fStartBlendTime + fBlendTime;
		m_fBlendTime = fBlendTime;
		m_fTargetBlendFactor = fBlendFactor;
		if (fBlendTime == 0f) 
		{
			m_fBlendFactor = fBlendFactor;
		}       
       	m_fStartBlendFactor = m_fBlendFactor;
		m_fPrevBlendTime = m_fStartBlendTime;
		m_bIsBlending = true;	

    }
		
	/// <summary>
	/// Each node value becomes model × (1 − f) plus the sum of skeleton × normalized weight × f.
	/// Example: f 0.5, weights 1 and 3 (normalized 0.25 and 0.75, scaled to 0.125 and 0.375), model
	/// x 2, skeleton x 4 and 8: 1 + 0.5 + 3 = 4.5.
	/// </summary>
	private void BlendToModel(float fBlendFactor)
	{
		// The pass is skipped only when the factor is 0 and the last pass found no attached
		// skeleton. Enable, Disable and ClearSkeletons set the flag, so one pass always follows
		// them.
		if ((fBlendFactor == 0f) && (m_bPrevAnySkeletonAttached == false)) 
		{
			return;
		}
		
		SkeletonEntry se = null;
		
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
			se = kvp.Value;
			bIsActive = se.IsWeightsAndBlendfactorLargeEnoughForBlending(fBlendFactor);
			// Sync is called with the entry's active state before its skeleton's transforms are
			// read, and the attached flag for the next call is gathered at the same time.
			se.Sync(bIsActive);
			m_bPrevAnySkeletonAttached = m_bPrevAnySkeletonAttached || se.IsSkeletonAttached();
			if (bIsActive == true) 
			{
				fWeight = se.GetWeight();
				m_arActiveSkeletonEntries.Add(se);
				fWeightSum += fWeight;
			}
		}
		int nActiveSkeletonsAmount = m_arActiveSkeletonEntries.Count;
		if (nActiveSkeletonsAmount == 0) 
		{
			return;
		}				
		if (fWeightSum == 0f) 
		{
			Debug.LogError("should be impossible (see above)");
			return;
		}
		int nS=0;
		for (nS=0;nS<nActiveSkeletonsAmount;nS++) 
		{
			se = m_arActiveSkeletonEntries[nS];
			// The weights are normalized to sum to 1 and then scaled by the blend factor.
			se.m_fNormalizedWeight = se.GetWeight()/fWeightSum;
		}		
		for (nS=0;nS<nActiveSkeletonsAmount;nS++) 
		{
			se = m_arActiveSkeletonEntries[nS];
			se.m_fNormalizedWeight *= fBlendFactor;
		}
		int nIndexTransformNodesSkeltonSkinnedModelMax = m_arTransformNodesSkeletonSkinnedModel.Count;		
		TransformNode transformNodeSkeleton = null;
		TransformNode transformNodeSkeletonSkinnedModel = null;
		int nTransformNodeSkeletonType = 0;
		Vector3 v3 = Vector3.zero;
		Vector4 v4 = Vector4.zero;
		Vector4 tmpv4 = Vector4.zero;
		Quaternion q = Quaternion.identity;
		int nS3 = 0;
		for (int nI=0;nI<nIndexTransformNodesSkeltonSkinnedModelMax;nI++) 
		{	
			transformNodeSkeletonSkinnedModel = m_arTransformNodesSkeletonSkinnedModel[nI];
			nTransformNodeSkeletonType = transformNodeSkeletonSkinnedModel.m_transformType;
			// With all three position bits set, the whole vector is blended. Otherwise each axis
			// whose bit is set is blended on its own, and the other axes keep the model's value.
			if (Bits.HasAll(nTransformNodeSkeletonType, TransformType.CCTT_B000_000_111)) //localPosition
			{
				transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition = transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition*(1f-fBlendFactor); 
				for (nS3=0;nS3<nActiveSkeletonsAmount;nS3++) 
				{
					se = m_arActiveSkeletonEntries[nS3];
					// The same index nI is used in the model's node list and in each entry's list,
					// so all the lists must have the same order and length.
					transformNodeSkeleton = se.GetArTransformNodesSkeleton()[nI];
					transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition =
					transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition
					+transformNodeSkeleton.m_goSkeletonNode.transform.localPosition*se.m_fNormalizedWeight;
				}
			}
			else
			{
				v3 = transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition;
				if (Bits.HasAll(nTransformNodeSkeletonType, TransformType.CCTT_B000_000_001)) //localPosition.x
				{
					v3.x *= (1f-fBlendFactor);
					for (nS3=0;nS3<nActiveSkeletonsAmount;nS3++) 
					{
						se = m_arActiveSkeletonEntries[nS3];
						transformNodeSkeleton = se.GetArTransformNodesSkeleton()[nI];
						v3.x += transformNodeSkeleton.m_goSkeletonNode.transform.localPosition.x*se.m_fNormalizedWeight; 
					}			
				}
				if (Bits.HasAll(nTransformNodeSkeletonType, TransformType.CCTT_B000_000_010)) //localPosition.y
				{
					v3.y *= (1f-fBlendFactor);
					for (nS3=0;nS3<nActiveSkeletonsAmount;nS3++) 
					{
						se = m_arActiveSkeletonEntries[nS3];
						transformNodeSkeleton = se.GetArTransformNodesSkeleton()[nI];
						v3.y+=transformNodeSkeleton.m_goSkeletonNode.transform.localPosition.y*se.m_fNormalizedWeight; 
					}
				}
				if (Bits.HasAll(nTransformNodeSkeletonType, TransformType.CCTT_B000_000_100)) //localPosition.z
				{
					v3.z *= (1f-fBlendFactor);
					for (nS3=0;nS3<nActiveSkeletonsAmount;nS3++) 
					{
						se = m_arActiveSkeletonEntries[nS3];
						transformNodeSkeleton = se.GetArTransformNodesSkeleton()[nI];
						v3.z+=transformNodeSkeleton.m_goSkeletonNode.transform.localPosition.z*se.m_fNormalizedWeight; 
					}
				}
				transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition = v3;
			}
			// Any rotation bit blends the whole quaternion as a weighted sum of its components.
			if (Bits.HasAny(nTransformNodeSkeletonType, TransformType.CCTT_B000_111_000)) //localRotation
			{
				v4.Set(
					transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation.x,
					transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation.y,
					transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation.z,
					transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation.w
					);
				v4 *= (1f - fBlendFactor);	
				for (nS3=0;nS3<nActiveSkeletonsAmount;nS3++) 
				{
					se = m_arActiveSkeletonEntries[nS3];
					transformNodeSkeleton = se.GetArTransformNodesSkeleton()[nI];
					tmpv4.Set(
						transformNodeSkeleton.m_goSkeletonNode.transform.localRotation.x,
						transformNodeSkeleton.m_goSkeletonNode.transform.localRotation.y,
						transformNodeSkeleton.m_goSkeletonNode.transform.localRotation.z,
						transformNodeSkeleton.m_goSkeletonNode.transform.localRotation.w
						);
                    v4 += tmpv4*se.m_fNormalizedWeight;
				}
				// The weighted sum is generally not unit length, so it is normalized before being
				// turned back into a rotation.
				v4.Normalize();
				q.x = v4.x;
				q.y = v4.y;
				q.z = v4.z;
				q.w = v4.w;
				transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation = q;
			}
			// Any scale bit blends all three scale axes.
			if (Bits.HasAny(nTransformNodeSkeletonType, TransformType.CCTT_B111_000_000)) //localScale
			{
				v3 = transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localScale;
				v3 *= (1f-fBlendFactor);
				for (nS3=0;nS3<nActiveSkeletonsAmount;nS3++) 
				{
					se = m_arActiveSkeletonEntries[nS3];
					transformNodeSkeleton = se.GetArTransformNodesSkeleton()[nI];
                    v3 += transformNodeSkeleton.m_goSkeletonNode.transform.localScale * se.m_fNormalizedWeight;
				}
				transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localScale = v3;
			}
		}
	}
	
	/// <summary>
	/// Copies position, scale and rotation of every node as they are, ignoring the transform-type
	/// masks. Sync(true) is called on the entry before its transforms are read.
	/// </summary>
	public void CopySkeletonToModel(string strSkeleton, MvAnimationClip mvAnimationClip)
	{
		SkeletonEntry se = ObtainSkeletonEntry (strSkeleton, mvAnimationClip);
		se.Sync (true);
		int nIndexTransformNodesSkeltonSkinnedModelMax = m_arTransformNodesSkeletonSkinnedModel.Count;		
		TransformNode transformNodeSkeleton=null;
		TransformNode transformNodeSkeletonSkinnedModel = null;
		for (int nIndexTransformNodes=0;nIndexTransformNodes<nIndexTransformNodesSkeltonSkinnedModelMax;nIndexTransformNodes++) 
		{	
			transformNodeSkeletonSkinnedModel = m_arTransformNodesSkeletonSkinnedModel[nIndexTransformNodes];
			transformNodeSkeleton = se.GetArTransformNodesSkeleton()[nIndexTransformNodes];			
			transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition = transformNodeSkeleton.m_goSkeletonNode.transform.localPosition;
			transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localScale = transformNodeSkeleton.m_goSkeletonNode.transform.localScale;
			transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation = transformNodeSkeleton.m_goSkeletonNode.transform.localRotation;
		}
	}
	
	/// <summary>
	/// The reverse of CopySkeletonToModel. The precision IK step uses it to save the model pose.
	/// </summary>
	public void CopyModelToSkeleton(string strSkeleton, MvAnimationClip mvAnimationClip)
	{
		SkeletonEntry se = ObtainSkeletonEntry (strSkeleton, mvAnimationClip);
		se.Sync (true);
		int nIndexTransformNodesSkeltonSkinnedModelMax = m_arTransformNodesSkeletonSkinnedModel.Count;	
		TransformNode transformNodeSkeleton=null;
		TransformNode transformNodeSkeletonSkinnedModel = null;
		for (int nIndexTransformNodes=0;nIndexTransformNodes<nIndexTransformNodesSkeltonSkinnedModelMax;nIndexTransformNodes++) 
		{	
			transformNodeSkeletonSkinnedModel = m_arTransformNodesSkeletonSkinnedModel[nIndexTransformNodes];
			transformNodeSkeleton = se.GetArTransformNodesSkeleton()[nIndexTransformNodes];			
			transformNodeSkeleton.m_goSkeletonNode.transform.localPosition = transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localPosition;
			transformNodeSkeleton.m_goSkeletonNode.transform.localScale = transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localScale;
			transformNodeSkeleton.m_goSkeletonNode.transform.localRotation = transformNodeSkeletonSkinnedModel.m_goSkeletonNode.transform.localRotation;
		}
	}
		
	/// <summary>
	/// Walks the hierarchy depth first, parent before children, the same order BuildTransformNodes
	/// uses. A GameObject matches only the next expected name, and the walk stops once every node
	/// is filled. If names repeat, the first one met in that order is used.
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

		Transform trans = goNode.transform;
		GameObject goChild = null;
		for (int nC=0; nC<trans.childCount; nC++) 
		{
			goChild = trans.GetChild(nC).gameObject;
			AttachTransformNodes(ref arTransformNodes, goChild, ref nIndexTransformNodes);
		}								
	}
			
	/// <summary>
	/// Reuses the list if there is one, so a rebuild replaces its contents.
	/// </summary>
	public static void BuildArTransformNodes(ref List<TransformNode> arTransformNodes, GameObject goSkeletonSkinnedModelRoot, Dictionary<string, int> dicTransformTypes)
	{
		if (arTransformNodes != null) {
			arTransformNodes.Clear ();
		} else {
			arTransformNodes = new List<TransformNode> ();
		}
		BuildTransformNodes(ref arTransformNodes, goSkeletonSkinnedModelRoot, dicTransformTypes);
	}
	
	/// <summary>
	/// A node whose name is not in the dictionary is skipped, but its children are still visited.
	/// </summary>
	private static void BuildTransformNodes(ref List<TransformNode> arTransformNodes, GameObject goNode, Dictionary<string, int> dicTransformTypes)
	{
		int nTransformType = 0;
		if (dicTransformTypes.TryGetValue (goNode.name, out nTransformType))
		{ 
			arTransformNodes.Add (new TransformNode (goNode.name, nTransformType, null));
		}

		Transform trans = goNode.transform;
		GameObject goChild = null;
		for (int nC=0; nC<trans.childCount; nC++) 
		{
			goChild = trans.GetChild(nC).gameObject;
			BuildTransformNodes(ref arTransformNodes, goChild, dicTransformTypes);
		}								
	}

    public static string s_strLayerPrefix = "layer_";
    /// <summary>
    /// Sampler skeletons are named this prefix plus their index, "sampler_0" upward.
    /// </summary>
    public static string s_strIKGridSamplerPrefix = "sampler_";


	private string m_strLayerName = string.Empty;
	private static MvAnimationClip s_mvAnimationClipCache = null;
	private ModelCache m_modelCache;
	private Dictionary<string, int> m_dicTransformTypes;
	private List<TransformNode> m_arTransformNodesSkeletonSkinnedModel = null;
	private GameObject m_goSkinnedModel = null;
	private GameObject m_goSkeletonSkinnedModelRoot = null;
    /// <summary>
    /// Keyed by skeleton name. The IK sampler and the precision IK step add their own names to it.
    /// </summary>
    private Dictionary<string, SkeletonEntry> m_dicSkeletonEntries = null;
	/// <summary>
	/// Rebuilt by each BlendToModel pass from the entries that pass the weight check.
	/// </summary>
	private List<SkeletonEntry> m_arActiveSkeletonEntries = null;
	private IIKSampler m_ikSampler = null;
	private bool m_bIkSamplerEnabled = false;
	private float m_fStartBlendTime = 0f;
	private float m_fEndBlendTime = 0f;
	private float m_fBlendTime = 0f;
	private float m_fTargetBlendFactor = 1f;
	private float m_fStartBlendFactor = 0f;
	/// <summary>
	/// An absolute layer weight in non-incremental mode, and the share of the remaining gap per
	/// frame in incremental mode.
	/// </summary>
	private float m_fBlendFactor = 0f;
	private bool m_bIsBlending = true;
	private bool m_bIsEnabled = false;
    private bool m_bBlendTimeIsTau = false;
    private bool m_bIncremental = false;
    /// <summary>
    /// True when the last BlendToModel pass found an attached skeleton, or when a state change asks
    /// for one more pass.
    /// </summary>
    private bool m_bPrevAnySkeletonAttached = true;
	private bool m_bAttachedTransformNodesSkeletonSkinnedModel = false;
    private IFunctor m_ftrFinished = null;
    /// <summary>
    /// The time of the last PreBlend while blending. The incremental and tau modes need it.
    /// </summary>
    private float m_fPrevBlendTime = 0f;
	private float m_fTimeLastAnimationSeries = 0f;
    private GameObject m_goLayer = null;
	private bool m_bAutoPrecisionEnabled = false;
    private GameObject m_goIKPrecisionHandle = null;
    private GameObject m_goIKPrecisionNode = null;
	private float m_fMaxIKPrecisionErrorWorld = 0f;
	private int m_nMaxIKPrecisionNofIterations = 4;
}

} // namespace CoreLibs.Animations
