using UnityEngine;
using System.Collections.Generic;
using CoreLibs.Functors;
using CoreLibs.Core;

namespace CoreLibs.Animations
{
	/// <summary>
	/// One skeleton clip within an animation layer; its skeleton model is borrowed from a
	/// ModelCache only while weight and layer blend factor make it needed, and handed back after a
	/// timeout.
	/// </summary>
	public class SkeletonEntry : IReset
	{
		public static string g_strSkelPrefix = "Skel_";
		/// <summary>
		/// Seconds an attached skeleton may stay unused before Sync returns it to the cache.
		/// </summary>
		private const float g_fTimeOut = 5.0f;

		private string m_strSkeletonName = string.Empty;
		private float m_fWeight = 1.0f;
		private float m_fRelSpeed = 1.0f;

		private float m_fFrameTime;
		private FrameEvents m_frameEvents = null;
		private MvAnimationClip m_mvAnimationClip;

		private ModelCache m_skeletonModelCache = null;

		private GameObject m_goSkeleton = null;
		private GameObject m_goLayer = null;
		private SkeletonAnimation m_skeletonAnimation = null;
		private List<TransformNode> m_arTransformNodesSkeleton = null;
		/// <summary>
		/// PositiveInfinity while no skeleton is attached, so the timeout test in Sync can never
		/// pass.
		/// </summary>
		private float m_fPrevTimeValidated = float.PositiveInfinity;

		public float m_fNormalizedWeight = 0;


		public void InitIfNeeded(ModelCache skeletonModelCache, GameObject goSkinnedModel, GameObject goLayer, string strSkeletonName, MvAnimationClip mvAnimationClip, GameObject goSkeletonSkinnedModelRoot, Dictionary<string, int> dicTransformTypes)
		{
			// Already initialized: re-init only when the skeleton name or clip name differs, so an
			// attached skeleton survives repeated calls with the same clip.
			if (m_skeletonModelCache != null) //if already initialized, see if anything needs changing
			{
				if (m_strSkeletonName == strSkeletonName && m_mvAnimationClip != null && m_mvAnimationClip.m_strName == mvAnimationClip.m_strName)
					return;
			}
				Init(skeletonModelCache, goSkinnedModel, goLayer, strSkeletonName, mvAnimationClip, goSkeletonSkinnedModelRoot, dicTransformTypes);
		}
		public void Init(ModelCache skeletonModelCache, GameObject goSkinnedModel, GameObject goLayer, string strSkeletonName, MvAnimationClip mvAnimationClip, GameObject goSkeletonSkinnedModelRoot, Dictionary<string, int> dicTransformTypes)
		{
			// Reset drops the cache, skeleton and transform node list, so the node list is always
			// rebuilt below.
			Reset();
			m_strSkeletonName = strSkeletonName;
			m_skeletonModelCache = skeletonModelCache;
			m_goLayer = goLayer;
			
			Utils.Reset(m_mvAnimationClip);
			// A private copy, so later changes to the caller's clip do not reach this entry.
			m_mvAnimationClip = new MvAnimationClip();
			m_mvAnimationClip.CopyFrom(mvAnimationClip);

			if (m_arTransformNodesSkeleton == null)
				AnimationLayer.BuildArTransformNodes(ref m_arTransformNodesSkeleton, goSkeletonSkinnedModelRoot, dicTransformTypes);
			
		}

		public MvAnimationClip GetMvAnimationClip()
		{
			return m_mvAnimationClip;
		}


		public void SetWeight(float fWeight)
		{
			m_fWeight = fWeight;

			// A positive weight attaches a skeleton at once; zero or negative weight leaves
			// detachment to Sync.
			if (m_fWeight > 0 && !IsSkeletonAttached())//skeletonAnimation needed
				ObtainSkeletonAnimation();
		}

		public float GetWeight()
		{
			return m_fWeight;
		}
		public void SetRelSpeed(float fRelSpeed)
		{
			m_fRelSpeed = fRelSpeed;

			if (IsSkeletonAttached())//skeletonAnimation present - update it
				m_skeletonAnimation.SetSkeletonRelSpeed(m_fRelSpeed);
		}

		public SkeletonAnimation GetSkeletonAnimation()
		{
			return m_skeletonAnimation;
		}

		public void SetSkeletonRelFrameTime(float fRelFrameTime)
		{
			// The time is relative to the first frame of the clip's frame range, e.g. range start
			// 10 plus 2.5 gives frame 12.5, kept in seconds through the clip's fps.
			SetSkeletonFrameTime((GetMvAnimationClip().m_fFrameRangeFirst + fRelFrameTime) * GetMvAnimationClip().m_fNativeFpsInv);
		}

		private void SetSkeletonFrameTime(float fFrameTime)
		{
			m_fFrameTime = fFrameTime;
			// With no skeleton attached the time is only stored, and ObtainSkeletonAnimation
			// applies it on the next attach.
			if (IsSkeletonAttached())//skeletonAnimation present - update it
				m_skeletonAnimation.SetCurAnimationTime(m_fFrameTime);
		}

		public void Stop()
		{
			if (m_skeletonAnimation != null)
				m_skeletonAnimation.Stop();
		}

		public List<TransformNode> GetArTransformNodesSkeleton()
		{
			return m_arTransformNodesSkeleton;
		}


		public bool IsSkeletonAttached()
		{
			return m_goSkeleton != null;
		}

		public bool IsWeightsAndBlendfactorLargeEnoughForBlending(float fLayerBlendFactor)
		{
			// Both weight and layer blend factor must be positive and more than 0.001 from zero;
			// otherwise the skeleton counts as unused.
			return m_fWeight > 0 && !FloatOps.IsNear(m_fWeight, 0, 0.001f) && fLayerBlendFactor > 0 && !FloatOps.IsNear(fLayerBlendFactor, 0, 0.001f);
		}
	
		/// <summary>
		/// Call every update; in use it keeps the skeleton attached and refreshes the timestamp,
		/// unused for more than g_fTimeOut seconds it returns the skeleton to the cache.
		/// </summary>
		public void Sync(bool bIsWeightsAndBlendfactorLargeEnoughForBlending)
		{
			if(bIsWeightsAndBlendfactorLargeEnoughForBlending)
			{
				m_fPrevTimeValidated = Time.time;
				ObtainSkeletonAnimation();
			}
			else
				if (m_mvAnimationClip.m_strFbxAnimationClip != string.Empty && IsSkeletonAttached() && Time.time - m_fPrevTimeValidated > g_fTimeOut)//not currently in use/necessary
				{
					// A skeleton that is still playing is kept and its timeout restarts.
					if (m_skeletonAnimation.IsPlaying())//not currently in use/necessary, but will not be discared, because the user is in charge of this
						m_fPrevTimeValidated = Time.time;
					else
						DiscardSkeleton();
				}
		}

		/// <summary>
		/// Takes a model from the cache on first need, puts it under the layer with an identity
		/// local transform, and binds the transform nodes to its joints. Returns null, with the model
		/// handed back, when the skeleton root or SkeletonAnimation component is missing.
		/// </summary>
		public SkeletonAnimation ObtainSkeletonAnimation()
		{
			if (m_goSkeleton == null)//nothing present - obtain a model from the cache
			{
				m_goSkeleton = m_skeletonModelCache.ObtainModelFromCache();
				m_goSkeleton.transform.parent = m_goLayer.transform;
				m_goSkeleton.name = g_strSkelPrefix + m_strSkeletonName;
				m_goSkeleton.transform.localPosition = Vector3.zero;//set to zero - copy afterwards - update later via skeleton transform
				m_goSkeleton.transform.localScale = Vector3.one;//set to one - copy afterwards - update later via skeleton transform
				m_goSkeleton.transform.localRotation = Quaternion.identity;//set to identity - copy afterwards - update later via skeleton transform

				string strSkeletonRoot = m_skeletonModelCache.GetStrSkeletonRoot();
				
				Transform tr = m_goSkeleton.transform.Find(strSkeletonRoot);                        
				if(tr == null) { Debug.LogError("SkeletonRoot: " + strSkeletonRoot + "not found"); m_skeletonModelCache.AddModelToCache(m_goSkeleton); m_goSkeleton = null; return null;}
                
				GameObject goSkeletonRoot = tr.gameObject;
                
				int nCoutn = 0;
                
				// Joins the transform nodes to the joints of this model;
				// DetachTransformNodesSkeleton clears them again when the model goes back.
				AnimationLayer.AttachTransformNodes(ref m_arTransformNodesSkeleton, goSkeletonRoot, ref nCoutn);
                
				m_skeletonAnimation = m_goSkeleton.GetComponent<SkeletonAnimation>();
				if (m_skeletonAnimation == null)
				{
					Debug.LogError("Make sure that the skeleton prefab has a SkeletonAnimation Component attached to it");
					DetachTransformNodesSkeleton();
					m_skeletonModelCache.AddModelToCache(m_goSkeleton);
					m_goSkeleton = null;
					return null;
				}

				m_skeletonAnimation.Init(m_mvAnimationClip, m_fRelSpeed, m_fFrameTime, m_frameEvents);
				// Starts the timeout count from the moment of attaching.
				m_fPrevTimeValidated = Time.time;
			}

			return m_skeletonAnimation;
		}


		public void DiscardSkeleton()
		{
			if(m_goSkeleton != null)
			{
				// Saves the current time first, so a later re-attach resumes where this one
				// stopped.
				m_fFrameTime = m_skeletonAnimation.GetCurAnimationTime(m_mvAnimationClip.m_strFbxAnimationClip);
				if (m_skeletonModelCache != null)
				{
					m_skeletonModelCache.AddModelToCache(m_goSkeleton);
					m_goSkeleton = null;
					m_skeletonAnimation = null;

					DetachTransformNodesSkeleton();

					// Back to the no-skeleton value, which stops further timeout checks.
					m_fPrevTimeValidated = float.PositiveInfinity;
				}
			}
		}
		

		private void DetachTransformNodesSkeleton()
		{
			for (int n = 0; n < m_arTransformNodesSkeleton.Count; n++)
			{
				m_arTransformNodesSkeleton[n].m_goSkeletonNode = null;
			}
		}


		public void Reset()
		{
			// An attached skeleton goes back to its cache, so it does not stay playing under the
			// layer.
			DiscardSkeleton();
			m_strSkeletonName = string.Empty;
			m_fWeight = 1.0f;
			m_fRelSpeed = 1.0f;

			m_frameEvents = null;

			m_goSkeleton = null;
			m_skeletonModelCache = null;
			m_skeletonAnimation = null;

			Utils.Reset(m_mvAnimationClip);
			m_mvAnimationClip = null;

			ListUtils.ResetList(m_arTransformNodesSkeleton);
			m_arTransformNodesSkeleton = null;

			m_fPrevTimeValidated = float.PositiveInfinity;
		}


		/// <summary>
		/// Resets every entry and empties the dictionary; null entries are skipped and a null
		/// dictionary is ignored.
		/// </summary>
		public static void ResetAndRemoveAllFromDictionaryStringToSkeletonEntry(Dictionary<string, SkeletonEntry> dicSkeletonEntries)
		{
			if (dicSkeletonEntries == null)
				return;

			foreach (var pr in dicSkeletonEntries)
			{
				SkeletonEntry skeletonEntry = pr.Value;
				if (skeletonEntry != null)
					Utils.Reset(skeletonEntry);
			}

			dicSkeletonEntries.Clear();
		}
	}

}
