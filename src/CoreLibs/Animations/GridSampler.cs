using System;
using System.Collections.Generic;
using UnityEngine;
using CoreLibs.Core;    // for ListUtils

namespace CoreLibs.Animations
{
	//=============  Grid Sample  ===================
	// maintains the sample time, the position sample
	// and the session id of which session this sample
	// belongs to ( sessions are used to have samples used
	// consecutively for some meaningful time span that
	// will then invalidate any cache from the sampled data )
	public class GridSample : IReset
	{
		public float m_fTsample = 0.0f;
		public float m_fDirMatch;
		public Vector3 m_vecPos = Vector3.zero;
		/// <summary>
		/// A session id of -1 means no session is assigned; Reset returns to this value.
		/// </summary>
		public int m_nSessionId = -1;

		public GridSample( float fTsample, Vector3 vecPos, int nSessionId )
		{
			m_fTsample = fTsample;
			m_vecPos = vecPos;
			m_nSessionId = nSessionId;
		}
		public void Reset()
		{
			m_fTsample = 0.0f;
			m_vecPos = Vector3.zero;
			m_nSessionId = -1;
			m_fDirMatch = 0.0f;
		}
	}

	public class GridSampler : IReset
	{
		private List<GridSample> m_arGridSamples;
		private MvAnimationClip m_mvAnimationClip = null;
		private string m_strJointName = string.Empty;
		private string m_strSystemNode = string.Empty;

		public GridSampler( string strJointName, string strSystemNode, MvAnimationClip mvAnimationClip, SkeletonAnimation skeletonAnimation )
		{

			// If Init fails early, m_arGridSamples stays null and the query methods cannot be
			// used.
			Init( strJointName, strSystemNode, mvAnimationClip, skeletonAnimation );
		}
		//-----------------------  Reset  ----------------------------
		public void Reset()
		{
			// The samples are reset before the list is dropped, so other holders of the same
			// GridSample objects see them reset.
			ListUtils.ResetList( m_arGridSamples );
			m_arGridSamples = null;
			m_mvAnimationClip = null;
		}

		//-----------------------  Init  ----------------------------
		/// <summary>
		/// call once from animation class; samples the joint position relative to the system node over the animation grid
		/// </summary>
		/// <param name="strJointName">“traget root”: determines what of the character should be tracked over the animation (e.g. tail vs. body_root)</param>
		/// <param name="strSystemNode">“character root”: determines what all we compare the target root against (e.g. “device” as in directly at creature feed vs. body_root as in the body origin)</param>
		/// <param name="mvAnimationClip">clip holding the grid size and the frames to sample</param>
		/// <param name="skeletonAnimation">skeleton that is sampled</param>
		private void Init( string strJointName, string strSystemNode, MvAnimationClip mvAnimationClip, SkeletonAnimation skeletonAnimation )
		{
			Transform trSystemRoot = skeletonAnimation.gameObject.transform.Find( strSystemNode );
			if ( trSystemRoot == null )
			{
				Debug.LogError( "SystemRoot: " + strSystemNode + "not found" );
				return;
			}


			// init member vars
			m_strJointName = strJointName;          // e.g. "tail" or "rilla_body"
			m_strSystemNode = strSystemNode;          // e.g. "device_root/device"
			m_mvAnimationClip = mvAnimationClip;

			Transform trJoint = skeletonAnimation.gameObject.transform.Find( m_strJointName );
			if ( trJoint == null ) // safety test; means the spine hiararchy doesn't include an object with that name
			{
				Debug.LogError( "joint: " + m_strJointName + "  not found?!" );
				return;
			}

			//  sample this: rilla_root/rilla_body
			//  to this: device_root/device_feed
			//         device_root/device_feed / rilla_root/rilla_body
			//     >> difference: local position of rilla_body within device_feed base
			//     >>  (this gives you the exact position of rilla_body within device_feed)

			// Sampling of GridPositions in Local Space:
			// Relative Local Position ( Target / Base ) = ?


			// pre-sample certain key fixtures thru the animation (e.g. mouth start and end states) so when the
			// head of a frame time action is assigned, we can find the nearest sample
			// and from that sample instruct the frame time action with the delta it needs to travel

			var arGridSize = mvAnimationClip.m_arIKSampleGridSize; // list contains: num_X, num_Y, num_Z
			if ( arGridSize == null )
			{
				Debug.LogError( "arGridSize not specified" );
				return;
			}

			// Only the first three entries are read, as X, Y and Z counts; further entries are
			// ignored.
			if ( arGridSize.Count < 3 ) // always need 3D grid
			{
				Debug.LogError( "arGridSize.Count must equal 3" );
				return;
			}

			// Samples are added in z, y, x loop order, which matches the flat index
			// CalcGridIndexFromCoords builds, so list position equals grid index.
			m_arGridSamples = new List<GridSample>();
			int nX, nY, nZ;
			int nCoordIndex = 0;
			float fT = 0.0f;    // to be sampled

			var arIKSampleFrames = mvAnimationClip.m_arIKSampleFrames;

			GameObject goProbe = new GameObject( "goProbe" );

			int nSessionId = -1;

			// use the z, y, x order for the grid sampling performance sake!!!
			for ( nZ = 0; nZ < arGridSize[2]; nZ++ )
			{
				for ( nY = 0; nY < arGridSize[1]; nY++ )
				{
					for ( nX = 0; nX < arGridSize[0]; nX++ )
					{

						nCoordIndex = CalcGridIndexFromCoords( nX, nY, nZ, arGridSize );

						// m_arIKSampleFrames is read by flat grid index, so it needs at least
						// X*Y*Z entries in the same order.
						fT = arIKSampleFrames[nCoordIndex];

						skeletonAnimation.SampleSkeleton( mvAnimationClip, fT );

						// MapToNeutralPosition: this simulates the grandparent structure of the child
						// so we can make a relative position and rotation out of it
						goProbe.transform.parent = trJoint.parent;
						goProbe.transform.localPosition = trJoint.localPosition;
						goProbe.transform.localScale = trJoint.localScale;
						goProbe.transform.localRotation = trJoint.localRotation;
						// MapFromNeutralPosition: so we can get the relative transform within the system root
						goProbe.transform.parent = trSystemRoot;

						m_arGridSamples.Add( new GridSample( fT, goProbe.transform.localPosition, nSessionId ) );

						// The probe is detached each pass so the next sample starts from a fresh
						// parent.
						goProbe.transform.parent = null;
					}
				}
			}

			// cleanup
			UnityEngine.Object.Destroy( goProbe );
		}

		public string GetJointName()
		{
			return m_strJointName;
		}

		public string GetStrSystemNode()
		{
			return m_strSystemNode;
		}
		// query closest sampled frame; nice candidate for pipelining as well!!!
		public void SampleGrid( ref List<GridSample> arTmpGridSamples, ref bool bMultiX, Vector3 vecQ )
		{
			int nXclosest = 0;
			int nYclosest = 0;
			int nZclosest = 0;

			// The nearest sample by straight distance is the anchor; the neighbour search below
			// works only along its three grid axes.
			FindClosestSamplePosition( ref nXclosest, ref nYclosest, ref nZclosest, vecQ );

			List<int> arGridSize = m_mvAnimationClip.m_arIKSampleGridSize;
			GridSample gSample = m_arGridSamples[CalcGridIndexFromCoords( nXclosest, nYclosest, nZclosest, arGridSize )];
			Vector3 vecO = gSample.m_vecPos;


			// Cleared, not reset: the list holds this sampler's own samples, which keep their values.
			if ( arTmpGridSamples == null )
				arTmpGridSamples = new List<GridSample>();
			else
				arTmpGridSamples.Clear();

			// obtain the most suitable frame within max 3 attempts for each coordinate axis
			int nX, nY, nZ;
			// Direction from the nearest sample towards the query; neighbours are accepted only if
			// they lie on the same side.
			Vector3 vecAtmp = vecQ - vecO;
			Vector3 vecQOnorm = Vector3.Normalize( vecAtmp );

			// candidates to consider
			int nZmax = Math.Min( nZclosest + 2, arGridSize[2] );
			int nYmax = Math.Min( nYclosest + 2, arGridSize[1] );
			int nXmax = Math.Min( nXclosest + 2, arGridSize[0] );

			nZ = Math.Max( 0, nZclosest - 1 );
			for ( ; nZ < nZmax; nZ++ )
			{
				if ( nZ == nZclosest ) // skip original
					continue;

				if ( ConsiderGridSample( nXclosest, nYclosest, nZ, arGridSize, vecO, vecQOnorm ) != -1 )
					break;  // stop considering more intermediate results for that axis
			}

			nY = Math.Max( 0, nYclosest - 1 );
			for ( ; nY < nYmax; nY++ )
			{
				if ( nY == nYclosest ) // skip original
					continue;

				if ( ConsiderGridSample( nXclosest, nY, nZclosest, arGridSize, vecO, vecQOnorm ) != -1 )
					break;  // stop considering more intermediate results for that axis
			}

			nX = Math.Max( 0, nXclosest - 1 );
			for ( ; nX < nXmax; nX++ )
			{
				if ( nX == nXclosest ) // skip original
					continue;

				if ( ConsiderGridSample( nX, nYclosest, nZclosest, arGridSize, vecO, vecQOnorm ) != -1 )
					break;  // stop considering more intermediate results for that axis
			}

			// If a loop ran to its limit with no accepted neighbour, that axis collapses to the
			// closest index, giving a single-cell span.
			int nZend = ( nZ == nZmax ) ? nZclosest : nZ;
			int nYend = ( nY == nYmax ) ? nYclosest : nY;
			int nXend = ( nX == nXmax ) ? nXclosest : nX;

			int nXwalkBegin = Math.Min( nXend, nXclosest );
			int nXwalkEnd = Math.Max( nXend, nXclosest );

			int nYwalkBegin = Math.Min( nYend, nYclosest );
			int nYwalkEnd = Math.Max( nYend, nYclosest );

			int nZwalkBegin = Math.Min( nZend, nZclosest );
			int nZwalkEnd = Math.Max( nZend, nZclosest );



			// Collects the box spanned between the closest sample and the chosen neighbour on each
			// axis: from 1 up to 8 samples.
			for ( nZ = nZwalkBegin; nZ <= nZwalkEnd; nZ++ )
			{
				for ( nY = nYwalkBegin; nY <= nYwalkEnd; nY++ )
				{
					for ( nX = nXwalkBegin; nX <= nXwalkEnd; nX++ )
					{
						arTmpGridSamples.Add( m_arGridSamples[CalcGridIndexFromCoords( nX, nY, nZ, arGridSize )] );
					}
				}
			}

			// True when the box spans two X columns.
			bMultiX = ( nXwalkEnd - nXwalkBegin ) >= 1;
		}

		private int ConsiderGridSample( int nX, int nY, int nZ, List<int> arGridSize, Vector3 vecO, Vector3 vecQOnorm )
		{
			int nSampleIndex = CalcGridIndexFromCoords( nX, nY, nZ, arGridSize );
			float fDot = 0.0f;

			fDot = Vector3.Dot( Vector3.Normalize( m_arGridSamples[nSampleIndex].m_vecPos - vecO ), vecQOnorm );
			// A positive dot means the neighbour lies within 90 degrees of the direction to the
			// query.
			if ( fDot > 0.0f )
			{
				return nSampleIndex;
			}
			return -1;
		}

		private void FindClosestSamplePosition( ref int nXclosest, ref int nYclosest, ref int nZclosest, Vector3 vecQ )
		{
			float fClosest = float.MaxValue;
			float fSampleDist = 0.0f;
			int nSampleIndex = 0;

			List<int> arGridSize = m_mvAnimationClip.m_arIKSampleGridSize;

			// loop sampled positions to find closest position to query position vecQ
			// obtain:  nXclosest, nYclosest, nZclosest
			{
				int nX, nY, nZ;
				// use the z, y, x order for the grid sampling performance sake!!!
				for ( nZ = 0; nZ < arGridSize[2]; nZ++ )
				{
					for ( nY = 0; nY < arGridSize[1]; nY++ )
					{
						for ( nX = 0; nX < arGridSize[0]; nX++ )
						{
							nSampleIndex = CalcGridIndexFromCoords( nX, nY, nZ, arGridSize );

							fSampleDist = ( m_arGridSamples[nSampleIndex].m_vecPos - vecQ ).sqrMagnitude;
							// Strict less-than keeps the first sample in z, y, x order when
							// distances tie.
							if ( fSampleDist < fClosest )
							{
								fClosest = fSampleDist;
								nXclosest = nX;
								nYclosest = nY;
								nZclosest = nZ;
							}
						}
					}
				}
			}
		}

		private int CalcGridIndexFromCoords( int nX, int nY, int nZ, List<int> arGridSize )
		{
			// X varies fastest: in a 4 x 3 x 2 grid, (1, 2, 1) maps to 1*12 + 2*4 + 1 = 21.
			return nZ * arGridSize[1] * arGridSize[0] + nY * arGridSize[0] + nX;
		}
	}
}
