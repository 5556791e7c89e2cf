using UnityEngine;

namespace CoreLibs.Core
{
	public static class TransformOps
	{
		/// <summary>
		/// Gives trTarget the parent and local position, rotation and scale of trSource, so both
		/// have the same world transform. A null trSource stands for the world frame.
		/// </summary>
		public static void CopyLocalPosRotScaleParent(Transform trTarget, Transform trSource)
		{
			if (trSource == null)
			{
				trTarget.parent = null;
				ConvertToUnityTransform(trTarget);
				return;
			}

			trTarget.parent = trSource.parent;
			trTarget.localPosition = trSource.localPosition;
			trTarget.localRotation = trSource.localRotation;
			trTarget.localScale = trSource.localScale;
		}

		/// <summary>
		/// Resets the local transform to identity; the parent stays.
		/// </summary>
		public static void ConvertToUnityTransform(this Transform tr)
		{
			tr.localPosition = Vector3.zero;
			tr.localRotation = Quaternion.identity;
			tr.localScale = Vector3.one;
		}
	}
}
