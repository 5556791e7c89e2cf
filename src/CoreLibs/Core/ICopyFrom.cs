namespace CoreLibs.Core
{
	/// <summary>
	/// Copies the contents of another object of the same type into this one (ListUtils.DeepCopy).
	/// </summary>
	public interface ICopyFrom
	{
		void CopyFrom(ICopyFrom other);
	}
}
