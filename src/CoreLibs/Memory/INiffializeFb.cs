namespace CoreLibs.Memory
{
	/// <summary>
	/// A record that reads and writes itself through an ILocalStreamFb. The same method does both;
	/// the stream's io mode decides which.
	/// </summary>
	public interface INiffializeFb
	{
		bool Niffialize(ILocalStreamFb localStream);
	}
}
