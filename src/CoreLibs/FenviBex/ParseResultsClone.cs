/*
 * Holds one user/session result (error code and message, timestamps, object id, username, session
 * token, email) and moves it through an ILocalStreamFb inside a chunk named "pr". Init and Reset
 * put the fields into two different starting states. Niffialize uses one call sequence for both
 * directions: each rw call's result is assigned back to its field, so the same method can fill the
 * stream or fill the fields.
 */
using UnityEngine;
using CoreLibs;
using CoreLibs.Memory;


namespace CoreLibs.FenviBex {
	public class ParseResultsClone : INiffializeFb {

		const string  m_strChunk = "pr";

		public int m_nErrorCode;
		public string m_strUsername = string.Empty;
		public string m_strUserObjectId = string.Empty;
		public string m_strCreatedAt = string.Empty;
		public string m_strUpdatedAt = string.Empty;
		public string m_strSessionToken = string.Empty;
		public string m_strEmail = string.Empty;
		public string m_strError = string.Empty;
		
		
		public ParseResultsClone(){
		}

		public void Init() {
			m_strUsername = string.Empty;
			m_strUserObjectId = string.Empty;
			m_strCreatedAt = string.Empty;
			m_strUpdatedAt = string.Empty;
			m_strSessionToken = string.Empty;
			m_strEmail = string.Empty;
			// Init starts from a failure state, code 125 with this message, unlike the zero state
			// Reset gives.
			m_strError = "invalid email address";
			m_nErrorCode = 125;
		}

		public void Reset() {
			m_strUsername = string.Empty;
			m_strUserObjectId = string.Empty;
			m_strCreatedAt = string.Empty;
			m_strUpdatedAt = string.Empty;
			m_strSessionToken = string.Empty;
			m_strEmail = string.Empty;
			m_strError = string.Empty;
			m_nErrorCode = 0;
		}

		public bool Niffialize( ILocalStreamFb localStream ) {
			// Returning before any rw call leaves every field as it was when the chunk cannot be
			// started.
			if( !localStream.StartChunk( m_strChunk ) )
				return false;
			
			// Keys are fixed strings, so another reader or writer of this chunk has to use the
			// same key names.
			m_nErrorCode = localStream.rwInt( m_nErrorCode, "code" );
			m_strError = localStream.rwString( m_strError, "error" );
			m_strCreatedAt = localStream.rwString( m_strCreatedAt, "createdAt" );
			m_strUserObjectId = localStream.rwString( m_strUserObjectId, "objectId" );
			m_strUpdatedAt = localStream.rwString( m_strUpdatedAt, "updatedAt" );
			m_strUsername = localStream.rwString( m_strUsername, "username" );
			m_strSessionToken = localStream.rwString( m_strSessionToken, "sessionToken" );
			m_strEmail = localStream.rwString( m_strEmail, "email" );
			
			localStream.EndChunk();
			
			return true;
		}

	}
}
