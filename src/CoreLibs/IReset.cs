namespace CoreLibs
{
	/// <summary>
	/// Puts an object back into its unused state, so it can be reused or dropped safely.
	/// </summary>
	public interface IReset
	{
		void Reset();
	}
}
