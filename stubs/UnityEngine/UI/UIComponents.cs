// Stand-in for Unity's UnityEngine.UI components that src uses: Text (text, color) and Scrollbar
// (value, clamped to 0..1, whose setter raises onValueChanged with the new value only when the
// value changes, as Unity's does).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color m_color = new Color(1f, 1f, 1f, 1f);

		public virtual Color color
		{
			get { return m_color; }
			set { m_color = value; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		private string m_strText = "";

		public virtual string text
		{
			get { return m_strText; }
			set { m_strText = value ?? ""; }
		}
	}

	public class Selectable : UIBehaviour
	{
	}

	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		private float m_fValue;
		private ScrollEvent m_onValueChanged = new ScrollEvent();

		public float value
		{
			get { return m_fValue; }
			set { Set(value); }
		}

		public ScrollEvent onValueChanged
		{
			get { return m_onValueChanged; }
			set { m_onValueChanged = value; }
		}

		private void Set(float input)
		{
			float fCurrentValue = m_fValue;
			m_fValue = Math.Clamp(input, 0f, 1f);
			if (fCurrentValue == m_fValue)
				return;
			m_onValueChanged.Invoke(m_fValue);
		}
	}
}
