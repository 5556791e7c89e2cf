namespace CoreLibs.Functors
{
	public static class FunctorUtils
	{
		public static void DoFunctor(IFunctor ftr)
		{
			if (ftr != null)
			{
				ftr.Do();
			}
		}

		/// <summary>
		/// The field is cleared before the functor runs, so a functor that stores a new one in the
		/// same field keeps it.
		/// </summary>
		public static void DoAndNull(ref IFunctor ftr)
		{
			IFunctor ftrToDo = ftr;
			ftr = null;
			DoFunctor(ftrToDo);
		}
	}
}
