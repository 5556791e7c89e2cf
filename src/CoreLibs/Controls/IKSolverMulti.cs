using System;
using System.Collections.Generic;
using CoreLibs.Core;
using UnityEngine;

namespace CoreLibs.Controls {
	/// <summary>
	/// Steps several solvers in lockstep, one try each round, so no solver runs loops ahead of the
	/// slowest active one.
	/// </summary>
	public class IKSolverMulti : MonoBehaviour {
		public bool m_bAutoSolving = false;
		public List<IKSolver> m_arIKSolvers;
		private bool m_bInitialized = false;

		private Dictionary<string, IKSolver> m_dicNameToIKSolver = null; // maps an IkSolver's name back to it

		public void SetAutoSolving(bool bAutoSolving)
		{
			m_bAutoSolving = bAutoSolving;
		}

		private void Awake()
		{
			InitIfNeeded();
		}

		public void InitIfNeeded()
		{
			if (ListUtils.SafeCount(m_arIKSolvers) == 0) { // no ikSolvers
				return;
			}
			if (m_bInitialized) { // there were some ikSolvers, but they were retrieved and added before
				return;
			}
			InitFromInspector();
		}
		private void InitFromInspector()
		{
			// === make a dictionary
			if (m_dicNameToIKSolver == null) {
				m_dicNameToIKSolver = new Dictionary<string, IKSolver>();
			}
			foreach (var ikSolver in m_arIKSolvers) {
				// Duplicate names throw from Dictionary.Add here.
				m_dicNameToIKSolver.Add(ikSolver.GetName(), ikSolver);
				ikSolver.InitIfNeeded();
				ikSolver.SetAutoSolving(false); // this class controls the solving
				ikSolver.BlendByTau(0.35f, true); // default blending up or fade-out is a little too quick, set it smoother 
			}
			m_bInitialized = true;
		}

		public void AddIKSolver(IKSolver ikSolver)
		{
			InitIfNeeded(); // the inspector's solvers first, so they are not skipped below
			if (m_arIKSolvers == null) {
				m_arIKSolvers = new List<IKSolver>(); // utils cannot be used before Awake :-(
			}
			if (m_dicNameToIKSolver == null) {
				m_dicNameToIKSolver = new Dictionary<string, IKSolver>();
			}
			// A duplicate is logged, but the following Add still throws.
			if (m_dicNameToIKSolver.ContainsKey(ikSolver.GetName())) {
				Debug.LogError("An IKSolver with name: " + ikSolver.GetName() + " was already added before");
			}
			m_dicNameToIKSolver.Add(ikSolver.GetName(), ikSolver);
			m_arIKSolvers.Add(ikSolver);
			// Marks it initialized, so a later InitIfNeeded does not take the inspector's solvers,
			// or this one, a second time.
			m_bInitialized = true;
		}

		public IKSolver GetIKSolver(string strName)
		{
			return DicUtils.TryGet(m_dicNameToIKSolver, strName);
		}

		public void Reset()
		{
			ListUtils.ResetList(m_arIKSolvers);
			m_arIKSolvers = null;
			if (m_dicNameToIKSolver != null) {
				m_dicNameToIKSolver.Clear();
			}
			m_dicNameToIKSolver = null;
			m_bAutoSolving = false;
			m_bInitialized = false;
		}

		private void LateUpdate()
		{
			if (!m_bAutoSolving) {
				return;
			}
			Solve();
		}

		public void Solve()
		{
			if (ListUtils.SafeCount(m_arIKSolvers) == 0) {
				return;
			}
			foreach (IKSolver ikSolver in m_arIKSolvers) {
				if (ikSolver.enabled) { // iksSolver can decide not to be solved at all (ex: starting solving from 0 blend factor; ending solving at 0 blend factor) 
					ikSolver.PrepareSolve();
				}
				// Recorded for every solver, enabled or not, so the disable check after solving
				// can see a solver that stayed at zero blend.
				ikSolver.m_bWasBlendingAfterPrepareSolve = ikSolver.IsBlending();
				ikSolver.m_fBlendFactorAfterPrepareSolve = ikSolver.GetBlendFactor();
			}
			// Starts at Int32.MaxValue so every solver may step in the first round.
			int nSyncLoopsDone = Int32.MaxValue;
			IKSolver.SolveIterator solveIterator = null;
			int nTriesDoneSoFar = 0; // 0,...,field_max_tries counter!
			int nNofActiveSolvers = 0; // dynamically updated in the below loop
			do {
				nTriesDoneSoFar = 0;
				nNofActiveSolvers = 0;
				int nMinLoopsUndone = Int32.MaxValue;
				foreach (IKSolver ikSolver in m_arIKSolvers) {
					solveIterator = ikSolver.GetSolveIterator();
					// Only active solvers are counted as done, since the loop ends by comparing
					// against active solvers only.
					bool bWentDone = solveIterator.m_nTriesDone == solveIterator.m_nMaxTries;
					if (bWentDone && ikSolver.enabled) {
						nTriesDoneSoFar++;
					}
					if (ikSolver.enabled) {
						nNofActiveSolvers++;

						// a disabled solver never "goes done" --> skip it from nMinLoopsUndone's calculation too!
						// if the solver is still "not done" and is in its way to reach ones currently active "done-ones"
						// ,but slipped a little behind the m_nLoopsDone counting limit, let it reach!
						// but the "done ones shall stay where they are done for now!
						if (!bWentDone && solveIterator.m_nLoopsDone <= nSyncLoopsDone) {
							ikSolver.SolveStep(); // try solve one single step, for one
						}
						if (!bWentDone) {
							nMinLoopsUndone = Math.Min(nMinLoopsUndone, solveIterator.m_nLoopsDone);
						}
					}
				}
				// The next round only advances solvers whose loop count is at most the slowest
				// unfinished one.
				nSyncLoopsDone = nMinLoopsUndone;

				// until all went done
				// it is ok to "cut" extreme loops of this do-cycle, because nothing gets applied until all went done
			} while (nTriesDoneSoFar < nNofActiveSolvers);

			// === apply the solutions, advance cycle
			foreach (IKSolver ikSolver in m_arIKSolvers) {
				if (ikSolver.enabled) {
					ikSolver.AfterSolve();
				}
				// Disables a solver only after a whole cycle with no blending and a zero factor
				// before and after solving.
				if (!ikSolver.IsBlending()) {
					if (!ikSolver.m_bWasBlendingAfterPrepareSolve &&
						ikSolver.GetBlendFactor() == 0.0f && ikSolver.m_fBlendFactorAfterPrepareSolve == 0.0f) {
						ikSolver.enabled = false;
					}
				}
			}
		}
	}
}
