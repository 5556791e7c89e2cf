using System.Collections.Generic;
using UnityEngine;

namespace CoreLibs.Animations
{
  //==================================
  public interface IIKSampler: IReset
  {
    /// <summary>
    /// Samples the clip's IK grid on the skeleton and keeps the handle whose position is mapped to
    /// frames.
    /// </summary>
    void Init(string strJointName, string strSystemNode, MvAnimationClip mvAnimationClip, SkeletonAnimation skeletonAnimation, GameObject goIKHandle);
    MvAnimationClip GetMvAnimationClip();
    void SetIKHandle(GameObject goIKHandle);
    GameObject GetIKHandle();
    string GetJointName();
    /// <summary>
    /// One frame and weight per grid skeleton, GetMaxNofSkeletons of them, for the handle's
    /// position on goModel.
    /// </summary>
    List<TimeWeightTuple> UpdateArTimeWeightTuples(GameObject goModel);
    int GetMaxNofSkeletons();
  }
}
