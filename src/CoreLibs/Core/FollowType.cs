namespace CoreLibs.Core
{
	/// <summary>
	/// Axis flags, combined with | (FrameTimeActionUtils.FollowPosition).
	/// </summary>
	public enum FollowType
	{
		FT_X = 1,
		FT_Y = 2,
		FT_Z = 4
	}
}
