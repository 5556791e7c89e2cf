/// <summary>
/// A button-like target: focused while the pointer is on it and selected by the action button.
/// </summary>
public interface IMvGvrStrafeSelect
{
	void OnButtonFocus();
	void OnPointerExit();
	void OnSelect();
}
