using CoreLibs.Core;
using UnityEngine;

namespace CoreLibs.Animations 
{
    public class AnimationUtils 
    {
        /// <summary>
        /// Play is called before the state is set up, so speed, wrap mode and start time override
        /// whatever Play left on the state. Throws if the clip has no state, as the indexer result
        /// is used without a null check.
        /// </summary>
        public static void PlayAnimation(string strFbxAnimationClip, Animation anAnimation, float fEffectiveRelSpeed = 1.0f, 
                                         WrapMode wrapMode = WrapMode.Default, AnimationCullingType animationCullingType = AnimationCullingType.BasedOnRenderers, 
                                         float fTime = 0.0f) 
        {
            anAnimation.Play(strFbxAnimationClip);
            anAnimation.cullingType = animationCullingType;
            AnimationState animationState = anAnimation[strFbxAnimationClip];
            animationState.speed = fEffectiveRelSpeed;
            animationState.wrapMode = wrapMode;
            animationState.enabled = true;
            animationState.time = fTime;
        }

        /// For not yet known reasons Animation.Sample() does not work as expected. It does not update the content of
        /// the animation properly (funny motions). However, by enabling the animation state for that animation temporarily,
        /// the problem is gone and there is no problem otherwise. This is to do something with the weights of the animation.
        /// Weight is 1 by default. I suppose when we sample, there are no weights at all, hence the errorneous motion.
        public static void SampleState(string strFbxAnimationClip, Animation anAnimation, float fSampleTime) 
        {
            Globals.Log("AnimationUtils.SampleState Enter");

            // A missing state is logged but Sample still runs, so the other states are sampled
            // anyway.
            AnimationState aState = anAnimation[strFbxAnimationClip];
            if(aState == null) 
            {
                Debug.LogError("animationState==null for " + strFbxAnimationClip);
                Globals.LogError("animationState==null for " + strFbxAnimationClip);
            } else {
                aState.enabled = true;
                aState.weight = 1;
                aState.time = fSampleTime;
            }

            anAnimation.Sample();

            if(aState != null) 
            {
                // Disabled again so the sampled clip does not keep playing or weigh on later
                // blending.
                aState.enabled = false;
            }

            Globals.Log("AnimationUtils.SampleState Leave");
        }
        
        /// <summary>
        /// Returns 0 for a missing clip; an empty clip name counts as "no clip" and is not logged.
        /// </summary>
        public static float GetCurAnimationTime(Animation anAnimation, string strFbxAnimationClip) 
        {
            AnimationState aState = anAnimation[strFbxAnimationClip];
            if(aState == null) 
            {
                if(strFbxAnimationClip != string.Empty) 
                {
                    Debug.LogError("animation does not exist");
                }
                return 0;
            }

            return aState.time;
        }
        
        /// <summary>
        /// Does nothing for a missing clip; an empty name is not logged.
        /// </summary>
        public static void SetCurAnimationTime(Animation anAnimation, string strFbxAnimationClip, float fTime) {
            AnimationState aState = anAnimation[strFbxAnimationClip];
            if(aState == null) 
            {
                if(strFbxAnimationClip != string.Empty) 
                {
                    Debug.LogError("animation does not exist");
                }
                return;
            }

            aState.time = fTime;
        }
        
        /// <summary>
        /// Any exception from the lookup is logged instead of passed on, so a wrong clip name only
        /// costs the speed change.
        /// </summary>
        public static void SetCurAnimationSpeed(Animation anAnimation, string strFbxAnimationClip, float fEffectiveRelSpeed) 
        {
            try 
            {
                AnimationState aState = anAnimation[strFbxAnimationClip];
                if(aState != null) 
                {
                    aState.speed = fEffectiveRelSpeed;
                }
            } catch(System.Exception e) 
            {
                Debug.LogError("animation " + strFbxAnimationClip + " not found. " + e.Message);
            }
        }
    }
}
