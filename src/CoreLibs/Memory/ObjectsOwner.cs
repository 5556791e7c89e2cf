using System.Collections.Generic;
using CoreLibs.Core;
using CoreLibs.Functors;

namespace CoreLibs.Memory
{
	/// <summary>
	/// Holds the functors of one job. With AUTOMATIC_UPDATES its timed functors are updated every
	/// frame through the UpdateHandlerHub; Reset stops everything it holds.
	/// </summary>
	public class ObjectsOwner : IReset
	{
		public enum OwnerFlags
		{
			AUTOMATIC_UPDATES = 1
		}

		private List<IFunctor> m_listVolatiles = new List<IFunctor>();
		private bool m_bAutomaticUpdates = false;

		public ObjectsOwner()
		{
		}

		public void Init(OwnerFlags ownerFlags)
		{
			m_bAutomaticUpdates = (ownerFlags & OwnerFlags.AUTOMATIC_UPDATES) != 0;
			if (m_bAutomaticUpdates)
			{
				UpdateHandlerHub.AddUpdateHandler(UpdateVolatiles);
			}
		}

		/// <summary>
		/// Keeps the functor until Reset; it is not run here.
		/// </summary>
		public void AddVolatile(IFunctor ftr)
		{
			m_listVolatiles.Add(ftr);
		}

		private void UpdateVolatiles()
		{
			// A functor may reset or refill this owner while it runs, so the loop works on a copy.
			IFunctor[] arVolatiles = m_listVolatiles.ToArray();
			for (int i = 0; i < arVolatiles.Length; i++)
			{
				FunctorFrameTimeActionsCallback ftrTimed = arVolatiles[i] as FunctorFrameTimeActionsCallback;
				if (ftrTimed != null)
				{
					ftrTimed.UpdateFrame();
				}
			}
		}

		public void Reset()
		{
			if (m_bAutomaticUpdates)
			{
				UpdateHandlerHub.RemoveUpdateHandler(UpdateVolatiles);
				m_bAutomaticUpdates = false;
			}

			IFunctor[] arVolatiles = m_listVolatiles.ToArray();
			m_listVolatiles.Clear();
			for (int i = 0; i < arVolatiles.Length; i++)
			{
				Utils.Reset(arVolatiles[i]);
			}
		}
	}
}
