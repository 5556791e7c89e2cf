using UnityEngine;
using CoreLibs.Core;    // for ITimeUsage

namespace CoreLibs.Animations
{
	public class FrameTimeActionUtils
	{
		public FrameTimeActionUtils()
		{
		}

		// e.g. 
		// FrameTimeActionUtils.FollowPosition( character, ball, (int)(FollowType.FT_X | FollowType.FT_Y) );
		// FrameTimeActionUtils.FollowPosition( character, ball, (int)(FollowType.FT_X) ); // only follow X!
		public static void FollowPosition( Transform trFollower, Transform trFollowed, int nTransformType/*FollowType*/ )
		{
			// When all three axis flags are set, the whole position is copied in one assignment;
			// with no flags set, the follower is written back unchanged.
			if ( Bits.HasAll( nTransformType, (int)FollowType.FT_X | (int)FollowType.FT_Y | (int)FollowType.FT_Z ) )
			{
				trFollower.position = trFollowed.position;
				return;
			}
			// Starts from the follower's own position, so any axis whose flag is not set keeps its
			// current value.
			Vector3 vecPos = trFollower.position;
			if ( Bits.HasAny( nTransformType, (int)FollowType.FT_X ) )
				vecPos.x = trFollowed.position.x;
			if ( Bits.HasAny( nTransformType, (int)FollowType.FT_Y ) )
				vecPos.y = trFollowed.position.y;
			if ( Bits.HasAny( nTransformType, (int)FollowType.FT_Z ) )
				vecPos.z = trFollowed.position.z;
			trFollower.position = vecPos;
		}

		// Rotate an object via Angle Axis  see: http://www.unifycommunity.com/wiki/index.php?title=FramerateIndependent
		public static void LocalRotateUpdateAngleAxis( Transform trObject, float fTurnAngle, Vector3 vecAxis, Quaternion quatInitial, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			// The time value scales the full turn, so 0 gives no rotation and 0.5 gives half of
			// fTurnAngle; a 90 degree turn at 0.5 yields 45 degrees.
			float fAngle = fTimeLoper * fTurnAngle;

			// The new rotation is applied on top of quatInitial, so callers must pass the same
			// starting rotation every frame instead of the current localRotation, or the turn
			// accumulates.
			trObject.localRotation = Quaternion.AngleAxis( fAngle, vecAxis ) * quatInitial;
		}

		// Scale an object over time
		public static void LocalScaleUpdate( Transform trObject, Vector3 vecStartScale, Vector3 vecEndScale, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();
			trObject.localScale = Vector3.Lerp( vecStartScale, vecEndScale, fTimeLoper );
		}

		// Rotate an object via Quaternion Lerp
		public static void LocalRotateUpdate( Transform trObject, Quaternion quatStart, Quaternion quatEnd, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			// Slerp keeps a constant angular rate between the two rotations, unlike a component
			// lerp of quaternions.
			trObject.localRotation = Quaternion.Slerp( quatStart, quatEnd, fTimeLoper );
		}

		//--------------  Move and Rotate objects over time ---------
		// Move and Rotate an object simultaneously over time
		public static void LocalMoveAndRotateUpdate( Transform trObject, Vector3 vecStartPos, Vector3 vecEndPos, Quaternion quatStart, Quaternion quatEnd, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			trObject.localPosition = Vector3.Lerp( vecStartPos, vecEndPos, fTimeLoper );
			trObject.localRotation = Quaternion.Slerp( quatStart, quatEnd, fTimeLoper );
		}

		//--------------  Move and Scale objects over time ---------
		// Move and Scale an object simultaneously over time
		public static void LocalMoveAndScaleUpdate( Transform trObject, Vector3 vecStartPos, Vector3 vecEndPos, Vector3 vecStartScale, Vector3 vecEndScale, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			trObject.localPosition = Vector3.Lerp( vecStartPos, vecEndPos, fTimeLoper );
			trObject.localScale = Vector3.Lerp( vecStartScale, vecEndScale, fTimeLoper );
		}

		//--------------  Move and Scale objects over time Smooth Step transition ---------
		// Move and Scale an object simultaneously over time using 'SmoothStep'; this means it has rate 0 at the start and the end
		public static void LocalMoveAndScaleSmoothUpdate( Transform trObject, Vector3 vecStartPos, Vector3 vecEndPos, Vector3 vecStartScale, Vector3 vecEndScale, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			// Mathf.SmoothStep() is to create a smooth transition;
			// can use a curve as well from user
			float fTLoperSmooth = Mathf.SmoothStep( 0.0f, 1.0f, fTimeLoper );
			trObject.localPosition = Vector3.Lerp( vecStartPos, vecEndPos, fTLoperSmooth );
			trObject.localScale = Vector3.Lerp( vecStartScale, vecEndScale, fTLoperSmooth );
		}

		//--------------  Move objects over time ---------
		// Move an object linearly
		public static void LocalMoveUpdate( Transform trObject, Vector3 vecStartPos, Vector3 vecEndPos, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			trObject.localPosition = Vector3.Lerp( vecStartPos, vecEndPos, fTimeLoper );
		}

		/// <summary>
		/// Same as LocalMoveUpdate but writes world position, so start and end must be given in
		/// world space.
		/// </summary>
		public static void MoveUpdate( Transform trObject, Vector3 vecStartPos, Vector3 vecEndPos, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			trObject.position = Vector3.Lerp( vecStartPos, vecEndPos, fTimeLoper );
		}

		//  Move an object linearly using 'SmoothStep'; this means it has rate 0 at the start and the end
		public static void LocalMoveSmoothUpdate( Transform trObject, Vector3 vecStartPos, Vector3 vecEndPos, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			trObject.localPosition = Vector3.Lerp( vecStartPos, vecEndPos, Mathf.SmoothStep( 0.0f, 1.0f, fTimeLoper ) );
		}

		public static void MoveSmoothUpdate( Transform trObject, Vector3 vecStartPos, Vector3 vecEndPos, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			trObject.position = Vector3.Lerp( vecStartPos, vecEndPos, Mathf.SmoothStep( 0.0f, 1.0f, fTimeLoper ) );
		}

		//  movement with creates a pow of 2 of a movement over time
		// square the movement from start to end;
		public static void LocalMovePow2Update( Transform trSelectionMarker, Vector3 vecStartPos, Vector3 vecEndPos, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			// Squaring the time eases in: t = 0.5 covers only a quarter of the distance, and t = 1
			// still ends exactly at the end position.
			fTimeLoper *= fTimeLoper;

			trSelectionMarker.localPosition = Vector3.Lerp( vecStartPos, vecEndPos, fTimeLoper );
		}

		public static void MovePow2Update( Transform trSelectionMarker, Vector3 vecStartPos, Vector3 vecEndPos, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			fTimeLoper *= fTimeLoper;

			trSelectionMarker.position = Vector3.Lerp( vecStartPos, vecEndPos, fTimeLoper );
		}

		//--------------  Change colors of objects over time ---------
		// Change the color of a sprite over time
		public static void SpriteColorUpdate( SpriteRenderer aSpriteRenderer, Color srcColor, Color tgtColor, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			// Every channel including alpha is overwritten below, so the white start value never
			// shows through.
			Color curClr = Color.white;
			curClr.r = Mathf.Lerp( srcColor.r, tgtColor.r, fTimeLoper );
			curClr.g = Mathf.Lerp( srcColor.g, tgtColor.g, fTimeLoper );
			curClr.b = Mathf.Lerp( srcColor.b, tgtColor.b, fTimeLoper );
			curClr.a = Mathf.Lerp( srcColor.a, tgtColor.a, fTimeLoper );

			aSpriteRenderer.color = curClr;
		}

		// Change the color of a mesh over time
		public static void ColorUpdate( Material myMaterial, Color srcColor, Color tgtColor, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			Color curClr = Color.white;
			curClr.r = Mathf.Lerp( srcColor.r, tgtColor.r, fTimeLoper );
			curClr.g = Mathf.Lerp( srcColor.g, tgtColor.g, fTimeLoper );
			curClr.b = Mathf.Lerp( srcColor.b, tgtColor.b, fTimeLoper );
			curClr.a = Mathf.Lerp( srcColor.a, tgtColor.a, fTimeLoper );

			myMaterial.color = curClr;
		}

		//============== Fade over time ================
		// Change the alpha (opacity) of the selection marker
		public static void AlphaUpdate( GameObject goSelectionMarker, float fAlphaStart, float fAlphaStop, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			float fAlpaha = Mathf.Lerp( fAlphaStart, fAlphaStop, fTimeLoper );

			// Reading Renderer.material gives the renderer its own material instance, so the fade
			// touches only this object; rgb is kept and only alpha changes.
			Color trmat_Color = goSelectionMarker.GetComponent<Renderer>().material.color;

			trmat_Color.a = fAlpaha;
			goSelectionMarker.GetComponent<Renderer>().material.color = trmat_Color;
		}

		//============== Orientation Over Time ================
		public static void SmoothAngleUpdate( ref float fAngle, float fStartAngle, float fTargetAngle, ITimeUsage iTimeUsage )
		{
			float fTimeLoper = iTimeUsage.GetTimeLoper();

			// LerpAngle takes the shortest way round, so going from 350 to 10 degrees passes
			// through 0 rather than back through 180.
			fAngle = Mathf.LerpAngle( fStartAngle, fTargetAngle, fTimeLoper );
		}
	}
}
