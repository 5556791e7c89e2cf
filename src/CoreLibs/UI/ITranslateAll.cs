using UnityEngine;

namespace CoreLibs.UI
{
	/// <summary>
	/// Inspector type for a component that translates its texts into the current language again;
	/// a MonoBehaviour rather than an interface, so a scene field can reference it.
	/// </summary>
	public abstract class ITranslateAll : MonoBehaviour
	{
		public abstract void TranslateTextsNow();
	}
}
