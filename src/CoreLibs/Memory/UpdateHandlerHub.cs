using UnityEngine;

namespace CoreLibs.Memory
{
	public delegate void DelUpdateHandler();

	/// <summary>
	/// The Update twin of FixedUpdateHandlerHub: the first instance to wake (or to be initialised
	/// by Globals) becomes the static hub and calls the registered handlers every Update.
	/// </summary>
	public class UpdateHandlerHub : MonoBehaviour
	{
		private event DelUpdateHandler m_updateHandlers;
		private void Awake()
		{
			InitIfNeeded();
		}

		public void InitIfNeeded()
		{
			if (s_instance != null)
			{
				return;
			}
			s_instance = this;
		}

		private void Update()
		{
			if (m_updateHandlers != null)
			{
				m_updateHandlers();
			}
		}

		/// <summary>
		/// A hub must have been initialised first, or s_instance is still null here.
		/// </summary>
		public static void AddUpdateHandler(DelUpdateHandler evt)
		{
			s_instance.m_updateHandlers -= evt;
			s_instance.m_updateHandlers += evt;
		}

		public static void RemoveUpdateHandler(DelUpdateHandler evt)
		{
			s_instance.m_updateHandlers -= evt;
		}

		private static UpdateHandlerHub s_instance = null;
	}
}
