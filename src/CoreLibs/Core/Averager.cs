using System;
using System.Collections.Generic;
using UnityEngine;

namespace CoreLibs.Core
{
    /// <summary>
    /// This class tracks the [damped] uniform averaging of the last n = m_nSamples samples and calculates their weighted average. </summary>
    public class AveragerFloat
    {
        /// <summary>
        /// This is both the window length and the source of the damping. It must be at least 1,
        /// because 1/n appears in the constructor.
        /// </summary>
        int m_nofSamples;

        List<float> m_arSamples;

        /// <summary>
        /// The damped sum, normalised by m_fCombinedWeight, gives m_fAverage.
        /// </summary>
        float m_fAverage;
        float m_fCumulative;
        float m_fCombinedWeight;

        /// <summary> Each sample has a weight (strength in the averaging).
        /// The weight of each sample is reduced by this factor every time step.
        /// For full uniform averaging this factor must be set to 1. </summary>
        float m_fDampFactor = 0.99f;

        bool m_bTrackHistory;

        public AveragerFloat(int nofSamples, bool bTrackHistory = false)
        {
            m_bTrackHistory = bTrackHistory;

            m_nofSamples = nofSamples;

            m_arSamples = new List<float>();
            m_fAverage = 0.0f;
            m_fCumulative = 0.0f;
            // The damping is derived from the window length. For example, n = 4 gives 0.75. With n
            // = 1 the damping is 0, so each update returns the latest sample.
            m_fDampFactor = 1.0f - 1.0f / m_nofSamples;
            // This is the sum of all damped weights, 1 / (1 - damping) = n, since the damped sum
            // runs over the whole history. For example, n = 4 gives 1 / 0.25 = 4. Dividing by this
            // sum makes a constant input average to itself once the history matches it.
            m_fCombinedWeight = 1.0f / (1.0f - m_fDampFactor);
        }

        public float UpdateAverage(float fSample)
        {
            if (m_bTrackHistory)
            {
                // On the first sample, the history is seeded with n copies and the average is
                // pinned to that sample, so it does not start from 0.
                if (m_arSamples.Count == 0)
                {
                    while (m_arSamples.Count < m_nofSamples)
                    {
                        m_arSamples.Add(fSample);
                    }

                    EnforceValue(fSample);
                    return m_fAverage;
                }
                else
                {
                    m_arSamples.Add(fSample);
                    if (m_arSamples.Count > m_nofSamples)
                    {
                        // The oldest entry is dropped, so the list keeps at most n samples. The
                        // list is only a record; the average comes from the damped sum.
                        m_arSamples.RemoveAt(0);
                    }
                }
            }

            // Damping happens before the new sample is added, so the newest sample has weight 1
            // and older ones decay by the damping factor per step.
            m_fCumulative *= m_fDampFactor;
            m_fCumulative += fSample;
            m_fAverage = m_fCumulative / m_fCombinedWeight;

            return m_fAverage;
        }

        //------------------------

        public float GetAverage()
        {
            return m_fAverage;
        }

        //------------------------

        public void EnforceValue(float fSample)
        {
            if (m_bTrackHistory)
            {
                while (m_arSamples.Count < m_nofSamples)
                {
                    m_arSamples.Add(fSample);
                }
            }

            m_fAverage = fSample;
            // Scaling by the combined weight makes the next division return fSample exactly.
            m_fCumulative = fSample * m_fCombinedWeight;
        }

        /// <summary>
        /// Returns the live list, not a copy. Changes made by the caller affect later history.
        /// </summary>
        public List<float> GetArSamples()
        {
            return m_arSamples;
        }
    }

    /// <summary>
    /// This class tracks the [damped] uniform averaging of the last n = m_nSamples samples and calculates their weighted average. </summary>
    public class AveragerVector3
    {
        int m_nofSamples;

        System.Collections.Generic.List<Vector3> m_arSamples;

        Vector3
            m_vecAverage = Vector3.zero,
            m_vecCumulative = Vector3.zero;

        float m_fCombinedWeight;

        /// <summary> Each sample has a weight (strength in the averaging).
        /// The weight of each sample is reduced by this factor every time step.
        /// For full uniform averaging this factor must be set to 1. </summary>
        float m_fDampFactor = 0.99f;

        bool m_bTrackHistory;

        /// <summary>
        /// The same scheme as AveragerFloat, applied per component. nofSamples must be at least 1.
        /// </summary>
        public AveragerVector3(int nofSamples, bool bTrackHistory = false)
        {
            m_bTrackHistory = bTrackHistory;
            m_nofSamples = nofSamples;

            m_arSamples = new System.Collections.Generic.List<Vector3>();
            m_vecAverage = Vector3.zero;
            m_vecCumulative = Vector3.zero;

            // The damping is shared by all three components. For example, n = 10 gives 0.9.
            m_fDampFactor = 1.0f - 1.0f / m_nofSamples;
            m_fCombinedWeight = 1.0f / (1.0f - m_fDampFactor);
        }

        /// <summary> Damped averaging of the last n = m_nofSamples samples. </summary>
        public Vector3 UpdateAverage(Vector3 vecSample)
        {
            if (m_bTrackHistory)
            {
                // The first sample seeds the history and pins the average, so the result does not
                // start at zero.
                if (m_arSamples.Count == 0)
                {
                    while (m_arSamples.Count < m_nofSamples)
                    {
                        m_arSamples.Add(vecSample);
                    }

                    EnforceValue(vecSample);
                    return m_vecAverage;
                }
                else
                {
                    m_arSamples.Add(vecSample);
                    if (m_arSamples.Count > m_nofSamples)
                    {
                        m_arSamples.RemoveAt(0);
                    }
                }
            }

            // Each component decays and then takes the new sample at weight 1, as in the float
            // version.
            m_vecCumulative *= m_fDampFactor;
            m_vecCumulative += vecSample;
            m_vecAverage = m_vecCumulative / m_fCombinedWeight;

            return m_vecAverage;
        }

        //------------------------

        public Vector3 GetAverage()
        {
            return m_vecAverage;
        }

        //------------------------

        public void EnforceValue(Vector3 vecSample)
        {
            if (m_bTrackHistory)
            {
                while (m_arSamples.Count < m_nofSamples)
                {
                    m_arSamples.Add(vecSample);
                }
            }

            m_vecAverage = vecSample;
            // Multiplying by the combined weight means the next division returns vecSample
            // unchanged.
            m_vecCumulative = vecSample * m_fCombinedWeight;
        }

        /// <summary>
        /// The returned list is the internal one.
        /// </summary>
        public System.Collections.Generic.List<Vector3> GetArSamples()
        {
            return m_arSamples;
        }
    }
}
