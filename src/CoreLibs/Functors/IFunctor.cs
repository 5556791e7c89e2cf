namespace CoreLibs.Functors
{
	/// <summary>
	/// An action to run later. Reset drops it, so a reset functor does nothing any more.
	/// </summary>
	public interface IFunctor : IReset
	{
		void Do();
	}
}
