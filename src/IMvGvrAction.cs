/// <summary>
/// An undo entry of MvGvrActionManager; DoAction replays it.
/// </summary>
public interface IMvGvrAction
{
	void DoAction();
}
