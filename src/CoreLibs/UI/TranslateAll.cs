using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CoreLibs.Core;

namespace CoreLibs.UI
{
	/// <summary>
	/// Translates every UI Text under this object (inactive ones too) into the current language. The
	/// first time a Text is seen its text is kept as its label, so a later switch translates from the
	/// label again rather than from the previous translation.
	/// </summary>
	public class TranslateAll : ITranslateAll
	{
		private Dictionary<Text, string> m_dicTextToLabel = new Dictionary<Text, string>();

		public override void TranslateTextsNow()
		{
			Text[] arTexts = GetComponentsInChildren<Text>(true);
			for (int i = 0; i < arTexts.Length; ++i)
			{
				string strLabel;
				if (!m_dicTextToLabel.TryGetValue(arTexts[i], out strLabel))
				{
					strLabel = arTexts[i].text;
					m_dicTextToLabel[arTexts[i]] = strLabel;
				}
				arTexts[i].text = Language.Translate(strLabel, false);
			}
		}
	}
}
