/*
 * Sends small form posts and plain downloads to server-side scripts and returns each outcome
 * through the m_str fields of MvString arguments, because the coroutines return no value. Each
 * coroutine first asks m_mongoCore whether local database mode is on. If it is, the coroutine
 * hands the work to m_phpUtilsPlayerPrefs or logs that the call is unsupported. Online, names and
 * paths are run through IncrementalCrypter and then URL-escaped, put into a WWWForm, and sent by
 * TryWWWForm, which retries. Callers must start these with StartCoroutine and read the MvString
 * fields only after the coroutine has finished.
 */
using CoreLibs.Core;
using CoreLibs.Encryption;
using System.Collections;
using UnityEngine;

namespace CoreLibs.FenviBex
{
public class PhpUtils : MonoBehaviour
{
	/// <summary>
	/// Does the work in local database mode. Each coroutine dereferences m_mongoCore before
	/// anything else, so both fields must be assigned.
	/// </summary>
	public PhpUtilsPlayerPrefs	m_phpUtilsPlayerPrefs;
	public MongoCore			m_mongoCore;

	/// <summary>
	/// Missing references are only logged and the component stays enabled, so the first coroutine
	/// call still reaches the null field.
	/// </summary>
	void Awake()
	{
		if( m_phpUtilsPlayerPrefs == null )
		{
			Debug.LogError( "m_phpUtilsPlayerPrefs==null" );
			return;
		}
		if( m_mongoCore == null )
		{
			Debug.LogError( "m_mongoCore == null" );
			return;
		}
	}

	//========================================================================================
	public IEnumerator PostExecSalt( MvString mvStrSalted, MvString mvStrError, string strSaltin, string strUrlSalt )
	{
		// Asks the script at strUrlSalt to salt strSaltin. The PlayerPrefs helper answers at once
		// in local mode, and there the outputs are not cleared beforehand.
		if( m_mongoCore.IsUseLocalDatabase() )
		{
			m_phpUtilsPlayerPrefs.PostExecSalt( mvStrSalted, mvStrError, strSaltin );
			yield break;
		}

		//==Encode
		string strSaltinEncoded = IncrementalCrypter.IncrementalStringEncodeFlash( strSaltin );
		string strSaltinEscapedEncoded = WWW.EscapeURL( strSaltinEncoded );

		//==Postdata
		WWWForm form = new WWWForm();
		form.AddField( "saltin", strSaltinEscapedEncoded );

		//==Reset feedback
		mvStrError.m_str = string.Empty;
		// Both outputs are cleared first, so a value left from an earlier call cannot pass for
		// this call's result.
		mvStrSalted.m_str = string.Empty;

		//==Upload
		MvString mvStrResult = new MvString( string.Empty );
		yield return StartCoroutine( TryWWWForm( mvStrError, mvStrResult, strUrlSalt, form, 0, "salt", 4.0f ) );

		yield return new WaitForSeconds( 0.1f );

		//==Did it fail?
		if( mvStrError.m_str == string.Empty )
		{
			string strSalted = WWW.UnEscapeURL( mvStrResult.m_str );
			// Only the first 32 characters of the unescaped reply are kept. A 40-character reply
			// is cut to 32, while a 20-character reply becomes empty and is reported as an unknown
			// salting error.
			strSalted = strSalted.Length >= 32 ? strSalted.Substring( 0, 32 ) : string.Empty;
			if( strSalted != string.Empty )
			{
				mvStrSalted.m_str = strSalted;
			}
			else
			{
				mvStrError.m_str = "Unknown Error Salting";
			}
		}
	}

	
	//========================================================================================
	public IEnumerator UploadTexture( MvBool mvboolSuccess, MvString mvStrUrlFileServer, MvString mvStrUrlLocal, string strFolder, string strFilenameIncExtension, string strExtensionImageType, Texture2D tex, string strUrlFileServer, string strUploadImagePhp )
	{
		if( m_mongoCore.IsUseLocalDatabase() )
		{
			Debug.LogError( "uploading of texture is not supported for LocalDatabase mode" );
			yield break;
		}
		string strUploadImagePhpUrl = strUrlFileServer + "/" + strUploadImagePhp;
		// The loop runs exactly once, so each failed parameter check can break out before anything
		// is sent.
		for( int i = 0; i < 1; i++ )
		{
			// Check parameters
			if( strExtensionImageType!="png" && strExtensionImageType!= "jpg" )
			{
				Debug.LogError( "unsupported image file type" );
				break;
			}
			if( strFilenameIncExtension.Length < strExtensionImageType.Length )
			{
				Debug.LogError( "invalid image file name" );
				break;
			}
			// The last four characters must be a dot plus the type. With type "png", "shot.png"
			// passes and "shot.jpg" is rejected.
			if( strFilenameIncExtension.Substring( strFilenameIncExtension.Length-4, 4 ) != "."+strExtensionImageType )
			{
				Debug.LogError( "invalid extension on strFilename" );
				break;
			}

			mvboolSuccess.m_bool = false;
			yield return new WaitForEndOfFrame();
			int width = Screen.width;
			int height = Screen.height;
			byte[] bytes = strExtensionImageType=="png" ? tex.EncodeToPNG() : tex.EncodeToJPG();
			string strSelector = "image/" + strExtensionImageType;

			//==Encode
			string strEncodedFilename = IncrementalCrypter.IncrementalStringEncodeFlash( strFilenameIncExtension );
			string strUrlEscapedEncodedFilename = WWW.EscapeURL( strEncodedFilename );

			string strEncodedFoldername = IncrementalCrypter.IncrementalStringEncodeFlash( strFolder );
			string strUrlEscapedEncodedFoldername = WWW.EscapeURL( strEncodedFoldername );

			//==Postdata
			WWWForm form = new WWWForm();
			form.AddField( "folder", strUrlEscapedEncodedFoldername );
			form.AddField( "frameCount", Time.frameCount.ToString() );
			// The image is sent as binary data under fileToUpload, with the encoded, escaped name
			// as its file name and image/png or image/jpg as its MIME type.
			form.AddBinaryData( "fileToUpload", bytes, strUrlEscapedEncodedFilename, strSelector );

			//==Reset feedback
			MvString mvStrError = new MvString( string.Empty );

			//==Upload
			MvString mvStrResult = new MvString( string.Empty );
			yield return StartCoroutine( TryWWWForm( mvStrError, mvStrResult, strUploadImagePhpUrl, form, 0, "UploadTex:" + strUrlEscapedEncodedFilename, 10.0f ) );

			//==Did it fail?
			if( mvStrError.m_str == string.Empty )
			{
				Debug.Log( mvStrResult.m_str );
				Debug.Log( "Finished Uploading:" + strFilenameIncExtension );
				mvboolSuccess.m_bool = true;
				mvStrUrlFileServer.m_str = strUrlFileServer;
				// The location is returned as the server URL plus a folder-relative path such as
				// "img/shot.png", the same two parts DeleteFile takes. A failed request leaves
				// mvboolSuccess false.
				mvStrUrlLocal.m_str = strFolder + "/" + strFilenameIncExtension;
			}
		}
	}
	
	//========================================================================================
	public IEnumerator DeleteFile( MvString mvStrError, string strUrlFileServer, string strUrlLocal, string strDeleteFilePhp )
	{
		if( m_mongoCore.IsUseLocalDatabase() )
		{
			m_phpUtilsPlayerPrefs.DeleteFile( mvStrError, strUrlLocal );
			yield break;
		}
		string strDeleteFileUrl = strUrlFileServer + "/" + strDeleteFilePhp;

		//==Encode
		string strUrlLocalEncoded = IncrementalCrypter.IncrementalStringEncodeFlash( strUrlLocal );
		string strUrlLocalEscapedEncoded = WWW.EscapeURL( strUrlLocalEncoded );

		//==Postdata
		WWWForm form = new WWWForm();
		form.AddField( "localfilename", strUrlLocalEscapedEncoded );

		//==Reset feedback
		mvStrError.m_str = string.Empty;

		//==Upload
		MvString mvStrResult = new MvString( string.Empty );
		yield return StartCoroutine( TryWWWForm( mvStrError, mvStrResult, strDeleteFileUrl, form, 0, "deletefile:" + strDeleteFilePhp, 4.0f ) );

		//==Did it fail?
		if( mvStrError.m_str == string.Empty )
		{
			// A reply of zero or one character counts as success. A longer reply, for example "not
			// found", is copied into mvStrError.
			if( mvStrResult.m_str != string.Empty && mvStrResult.m_str.Length > 1 )
			{
				mvStrError.m_str = "Error deleting 2: " + mvStrResult.m_str;
			}
		}
	}

	
	//========================================================================================
	public IEnumerator UploadTextToFile( MvString mvStrError, MvString mvStrUrlFileServer, MvString mvStrUrlLocal, string strFolder, string strFilenameIncExtension, string strContent, string strUrlFileServer, string strUploadTextPhp )
	{
		// In local mode the URL outputs are filled even if the helper reports an error. The online
		// path fills them only on success.
		if( m_mongoCore.IsUseLocalDatabase() )
		{
			m_phpUtilsPlayerPrefs.UploadTextToFile( mvStrError, strFolder, strFilenameIncExtension, strContent );
			mvStrUrlFileServer.m_str = strUrlFileServer;
			mvStrUrlLocal.m_str = strFolder + "/" + strFilenameIncExtension;
			yield break;
		}

		string strUrlUploadText = strUrlFileServer + "/" + strUploadTextPhp;

		//==Encode
		string strFolderEncoded = IncrementalCrypter.IncrementalStringEncodeFlash( strFolder );
		string strFolderEscapedEncoded = WWW.EscapeURL( strFolderEncoded );
		string strFilenameEncoded = IncrementalCrypter.IncrementalStringEncodeFlash( strFilenameIncExtension );
		string strFilenameEscapedEncoded = WWW.EscapeURL( strFilenameEncoded );
		// The content is only URL-escaped. It does not go through IncrementalCrypter like the
		// folder and file name do.
		string strContentEscaped = WWW.EscapeURL( strContent );

		//==Postdata
		WWWForm form = new WWWForm();
		form.AddField( "folder", strFolderEscapedEncoded );
		form.AddField( "filename", strFilenameEscapedEncoded );
		form.AddField( "content", strContentEscaped );

		//==Reset feedback
		mvStrError.m_str = string.Empty;

		//==Upload
		MvString mvStrResult = new MvString( string.Empty );
		yield return StartCoroutine( TryWWWForm( mvStrError, mvStrResult, strUrlUploadText, form, 0, "uploadText:" + strFilenameEscapedEncoded, 10.0f ) );

		//==Did it fail?
		if( mvStrError.m_str == string.Empty )
		{
			mvStrUrlFileServer.m_str = strUrlFileServer;
			mvStrUrlLocal.m_str = strFolder + "/" + strFilenameIncExtension;
		}
	}

	//========================================================================================
	public IEnumerator LoadTextFromTextFile( MvString msFeedback, MvString msLoadedText, string strUrlTextFile )
	{
		if( m_mongoCore.IsUseLocalDatabase() )
		{
			// The local store sets msFeedback only on failure. The online path below clears it
			// first and then sets it on failure.
			m_phpUtilsPlayerPrefs.LoadTextFromTextFile( msFeedback, msLoadedText, strUrlTextFile );
			yield break;
		}

		//==Reset feedback
		msFeedback.m_str = string.Empty;

		//==Download the text
		MvString mvStrResult = new MvString( string.Empty );
		// A null form makes TryWWWForm issue a plain GET of strUrlTextFile.
		yield return StartCoroutine( TryWWWForm( msFeedback, mvStrResult, strUrlTextFile, null, 0, "loadText", 6.0f ) );

		//==Did it fail?
		if( msFeedback.m_str == string.Empty )
		{
			// msLoadedText is written only on success. On failure it keeps the caller's value, and
			// that value is what the log below prints.
			msLoadedText.m_str = mvStrResult.m_str;
		}

		Debug.Log( "Downloaded from file " + strUrlTextFile + " : " );
		Debug.Log( msLoadedText.m_str );
	}

	//========================================================================================
	public IEnumerator TryWWWForm( MvString mvStrError, MvString mvStrResult, string strUrl, WWWForm form, int nNofAttemptsDone, string strErrorCircumstance, float fTimeOutDetect )
	{
		// Makes one request. On a www error it waits one second and calls itself with the attempt
		// count raised by one. With the limit of 5, attempts 0 to 5 allow up to six requests.
		// After the last failure the error is logged online and mvStrError keeps the final
		// message. On success mvStrError is cleared and the reply text is copied into mvStrResult.
		if( m_mongoCore.IsUseLocalDatabase() )
		{
			Debug.LogError( "TryWWWForm is not supported in PlayerPrefs mode" );
			yield break;
		}
		if( nNofAttemptsDone == 0 )
		{
			// Detection is begun only on attempt 0, so retries do not start it again.
			Globals.BeginTimeoutDetectionOnline( fTimeOutDetect, strErrorCircumstance );
		}
		WWW www = form==null ? new WWW( strUrl ) : new WWW( strUrl, form );
		yield return www;
		if( !string.IsNullOrEmpty( www.error ) )
		{
			mvStrError.m_str = "www error:"+www.error + " when " + strErrorCircumstance;
			const int c_nNofTrialsMax = 5;
			if( nNofAttemptsDone < c_nNofTrialsMax ) 
			{
				yield return new WaitForSeconds( 1.0f );
				yield return StartCoroutine( TryWWWForm( mvStrError, mvStrResult, strUrl, form, nNofAttemptsDone+1, strErrorCircumstance, fTimeOutDetect ) );
			}
			else
			{
				yield return StartCoroutine( Globals.Instance().CoLogOnline( "At call to:" + strUrl + "- After " + nNofAttemptsDone.ToString()+ " trials, still www.error:"+www.error + "- when:" + strErrorCircumstance ) );
			}
		}
		else
		{
			mvStrError.m_str = string.Empty;
			mvStrResult.m_str = www.text;
			if( nNofAttemptsDone > 0 )
			{
				Debug.LogWarning( "Succeeded with " + strErrorCircumstance + " after " + nNofAttemptsDone.ToString() + " trials" );
			}
		}

		Globals.EndTimeoutDetectionOnline();
	}

	
	//========================================================================================
	public IEnumerator TryWWWFormLoadTexture( MvString mvStrError, string strUrl, WWWForm form, int nNofAttemptsDone, string strErrorCircumstance, float fTimeOutDetect, Texture2D tex )
	{
		// Uses the same retry scheme as TryWWWForm. On success the downloaded image is loaded into
		// tex instead of returning text, and each failed try before the last is also logged
		// locally.
		if( m_mongoCore.IsUseLocalDatabase() )
		{
			Debug.LogError( "TryWWWFormLoadTexture is not supported in PlayerPrefs mode" );
			yield break;
		}
		if( nNofAttemptsDone == 0 )
		{
			Globals.BeginTimeoutDetectionOnline( fTimeOutDetect, strErrorCircumstance );
		}
		WWW www = form==null ? new WWW( strUrl ) : new WWW( strUrl, form );
		yield return www;
		if( !string.IsNullOrEmpty( www.error ) )
		{
			mvStrError.m_str = "www error:"+www.error + " when " + strErrorCircumstance;
			const int c_nNofTrialsMax = 5;
			if( nNofAttemptsDone < c_nNofTrialsMax ) 
			{
				Debug.Log( mvStrError.m_str );
				yield return new WaitForSeconds( 1.0f );
				yield return StartCoroutine( TryWWWFormLoadTexture( mvStrError, strUrl, form, nNofAttemptsDone+1, strErrorCircumstance, fTimeOutDetect, tex ) );
			}
			else
			{
				yield return StartCoroutine( Globals.Instance().CoLogOnline( "At call to:" + strUrl + "- After " + nNofAttemptsDone.ToString()+ " trials, still www.error:"+www.error + "- when:" + strErrorCircumstance ) );
			}
		}
		else
		{
			mvStrError.m_str = string.Empty;
			www.LoadImageIntoTexture( tex );
			if( nNofAttemptsDone > 0 )
			{
				Debug.LogWarning( "Succeeded with " + strErrorCircumstance + " after " + nNofAttemptsDone.ToString() + " trials" );
			}
		}

		Globals.EndTimeoutDetectionOnline();
	}

	// ================ HELPERS ================
	//============================================================================
	public static string	QueryStringFromJSon( string strKey, string strJson )
	{
		// Pulls out a quoted value by plain text search rather than parsing: it finds the key,
		// then the next colon, then the next pair of double quotes. For {"name":"abc"} and key
		// name, the key is at 2, the colon at 7 and the quotes at 8 and 12, so 12-9 = 3
		// characters, "abc", are returned. If any step finds nothing, the result is an empty
		// string.
		string strValue = string.Empty;
		int nStrKeyIndex = strJson.IndexOf( strKey );
		if( nStrKeyIndex != -1 )
		{
			int nIndexFindingColon = strJson.IndexOf( ":", nStrKeyIndex );
			if( nIndexFindingColon != -1 )
			{
				int nIndexFindingOpenQuote = strJson.IndexOf( '"', nIndexFindingColon+1 );
				if( nIndexFindingOpenQuote != -1 )
				{
					int nIndexFindingCloseQuote = strJson.IndexOf( '"', nIndexFindingOpenQuote+1 );
					if( nIndexFindingCloseQuote != -1 )
					{
						int nSubStrLen = nIndexFindingCloseQuote - (nIndexFindingOpenQuote+1);
						strValue = strJson.Substring( nIndexFindingOpenQuote+1, nSubStrLen );
					}
				}
			}
		}
		return strValue;
	}

} // END OF CLASS
} // END OF NAMESPACE
