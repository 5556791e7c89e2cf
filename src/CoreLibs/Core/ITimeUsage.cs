namespace CoreLibs.Core
{
	/// <summary>
	/// A timed action's progress: GetTimeLoper goes from 0 at its start to 1 at its end.
	/// </summary>
	public interface ITimeUsage
	{
		float GetTimeLoper();
	}
}
