/// <summary>
/// The in-game menu tree as the input activators see it.
/// </summary>
public interface IMvGvrMenus
{
	bool IsAnyMenuContentVisible();
	void CloseAllMenus();
	MvGvrInGameMenu GetMainMenu();
}
