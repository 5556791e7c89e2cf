/*
 * A Unity test component that signs in a test user when it starts, then runs a JSON round trip. It
 * serializes TestJsonHelper1 into m_mvString, stores that text as a remote object, retrieves it by
 * objectId, reads it back into the helper, serializes again and compares the two texts. Every REST
 * call is built as curl command text with placeholders replaced. PostExecCommand encodes that text
 * and posts it to a relay script, and the relay's response text comes back in an MvString. Callers
 * get results through a Hashtable that is filled only after the request coroutine has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using CoreLibs.Core;
using CoreLibs.Memory;

using CoreLibs.Tests.Json;   // my test only

public class TestPhpRestParseWithJson_tmpbak:MonoBehaviour {

	/// <summary>
	/// Static switch read by GetUrlRestApi to pick the local or the online relay URL.
	/// </summary>
	private static bool m_bUseLocalHost = false;

	/// <summary>
	/// Start and ShowFeedback write to this text, so it has to be assigned before Start runs.
	/// </summary>
	public GUIText m_guiText;

	private static string restUrlLocalHost = "http://localhost/TestRestKii/RestApi.php";
	private static string restUrlOnline = "http://rest-relay.example/RestServer/RestApi.php";


	// parse
	private string m_strAppId = "YOUR_PARSE_APPLICATION_ID";
	/// <summary>
	/// The app id and REST key are substituted into the header lines of each curl command.
	/// </summary>
	private string m_strRestApiKey = "YOUR_PARSE_REST_API_KEY";
	
	private string m_strTestUserName1 = "user123";
	private string m_strTestUserPwd1 = "password123";

	/// <summary>
	/// Class name used by TestStore to create objects and by TestLoad to fetch them back.
	/// </summary>
	private string m_strTestClassname = "ZZZZZ_TestClass1";

	private string m_strUserScopePrefix = "ZZZ_User_";

	private string m_strTestJsonData = "{\"score\": \"2800\", \"name\": \"game1\"}";

	private TestJsonHelper1 m_jsonHelper = new TestJsonHelper1();

	/// <summary>
	/// Shared buffer. TestStore writes serialized text here, TestLoad overwrites it with the server
	/// response, and the second TestStore overwrites it again.
	/// </summary>
	private MvString m_mvString = new MvString(string.Empty); 
	
	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, so sign-in fully completes before the JSON
	/// tests begin.
	/// </summary>
	IEnumerator Start() {

		m_guiText.text = string.Empty;	

		System.Collections.Hashtable hashSignInResults = new System.Collections.Hashtable();
		yield return StartCoroutine( SignIn( hashSignInResults, m_strAppId, m_strRestApiKey, m_strTestUserName1, m_strTestUserPwd1 ));
		ShowFeedback( "objectId: " + hashSignInResults[ "objectId" ] + "\n");	
		// Shows only whether a token came back, not the token itself.
		ShowFeedback( "sessionToken : " + ( string.IsNullOrEmpty( hashSignInResults[ "sessionToken" ] as string ) ? "none" : "received" ) + "\n" );	

		yield return StartCoroutine( StartTestsWithJson() );
	}
	
	IEnumerator StartTestsWithJson() {

		// Init sets the helper's starting values before the first serialization.
		m_jsonHelper.Init();

		System.Collections.Hashtable hashCreateObjectAppScopeResults = new System.Collections.Hashtable();
		yield return StartCoroutine( TestStore( hashCreateObjectAppScopeResults ) );

		// Keeps the first serialized text, because m_mvString.m_str is replaced by TestLoad and
		// again by the next TestStore.
		string strStored1 = m_mvString.m_str;

		string strObjectId = hashCreateObjectAppScopeResults[ "objectId" ] as string; 
		// Reset clears the helper so that, after loading, its values can come only from the
		// retrieved text.
		m_jsonHelper.Reset();
		yield return StartCoroutine( TestLoad( strObjectId ) );

		// Serializes the freshly loaded values and posts them as a new object, which also
		// overwrites objectId in the hashtable.
		yield return StartCoroutine( TestStore( hashCreateObjectAppScopeResults ) );

		string strStored2 = m_mvString.m_str;

		// Equal texts mean that reading the stored JSON restored the same values that were
		// written.
		if( strStored2 != strStored1 )
			Debug.LogError( "JSon Test read/write failed" );

		ShowFeedback( "TestJson Ready" );

		yield break;
	}

	IEnumerator TestStore( System.Collections.Hashtable hashCreateObjectAppScopeResults ) {
		ShowFeedback( "TestStore Start" );

		ILocalStreamFb localStreamForWrite = new LocalStreamFbString( m_mvString, "MyStream", false, false );
		localStreamForWrite.OpenStream( ILocalStream.IoMode_Write );
		// TestLoad opens the same chunk name before reading, so the two names must match.
		localStreamForWrite.StartChunk( "NamelessTopLevel" );
		m_jsonHelper.Niffialize( localStreamForWrite );
		localStreamForWrite.EndChunk();

		// Waited on before m_mvString.m_str is posted, so the post uses the text as it stands
		// after closing completes.
		yield return StartCoroutine( localStreamForWrite.CloseStream() );
				
		// The serialized text becomes the -d request body of the create command.
		yield return StartCoroutine( CreateObjectAppScope( hashCreateObjectAppScopeResults, m_strAppId, m_strRestApiKey, m_strTestClassname, m_mvString.m_str ) );
		ShowFeedback( "objectId of created object: " + hashCreateObjectAppScopeResults[ "objectId" ] );
		ShowFeedback( m_mvString.m_str );
	}

	IEnumerator TestLoad( string strObjectId ) {
		ShowFeedback( "TestLoad Start" );

		System.Collections.Hashtable hashRetrieveObjectAppScopeResults = new System.Collections.Hashtable();
		yield return StartCoroutine( RetrieveObjectAppScope( hashRetrieveObjectAppScopeResults, m_strAppId, m_strRestApiKey, m_strTestClassname, strObjectId ) );

		// The whole response body is used as read input; on a network failure this is the "Error
		// downloading:" text instead.
		m_mvString.m_str = hashRetrieveObjectAppScopeResults[ "response" ] as string;

		ILocalStreamFb localStreamForRead = new LocalStreamFbString( m_mvString, "MyStream", true, true );
		if ( !localStreamForRead.OpenStream( ILocalStream.IoMode_Read ) ) {
			Debug.LogError( "Open stream failed" );
			// On open failure the helper keeps its Reset values, which the later comparison then
			// serializes.
			yield return null;
			yield break;
		}

		localStreamForRead.StartChunk( "NamelessTopLevel" );
		m_jsonHelper.Niffialize( localStreamForRead );

		localStreamForRead.EndChunk();

		yield return StartCoroutine( localStreamForRead.CloseStream() );

	}
	
	/// <summary>
	/// Encodes the command with IncrementalStringEncodeFlash, URL-escapes the result and posts it
	/// as the form field "restmessage". Yielding the WWW waits until the request ends. msFeedback
	/// then holds either the response text or an "Error downloading:" message, and callers can tell
	/// these apart only by the text.
	/// </summary>
	IEnumerator PostExecCommand( MvString msFeedback, string strCommand, string strRestUrl ) {

		ShowFeedback( "Sending REST command to " + strRestUrl + "\n" );

		string strCurlEncoded = CoreLibs.Encryption.IncrementalCrypter.IncrementalStringEncodeFlash( strCommand );
		string strCurlEscapedEncoded =  WWW.EscapeURL( strCurlEncoded );

		WWWForm form = new WWWForm();

		form.AddField( "restmessage", strCurlEscapedEncoded );

		WWW download = new WWW( strRestUrl, form);
		yield return download;	
		
		if( !string.IsNullOrEmpty( download.error ) ) {
			msFeedback.m_str =  "Error downloading: " + download.error;
		}
		else {
			msFeedback.m_str = download.text;
		}
	}

	/// <summary>
	/// Extracts a quoted value by plain string search rather than JSON parsing, and returns empty
	/// when the key, a colon after it, or an opening or closing quote after that colon is missing.
	/// </summary>
	string QueryStringFromJSon( string strKey, string strJson ) {

		string strRet = string.Empty;

		// The first occurrence of the key text anywhere in the string is the one used.
		int nStart = strJson.IndexOf( strKey );

		if( nStart != -1 ) {
			int nFirstColon = strJson.IndexOf( ":", nStart );
			
			if( nFirstColon != -1 ) {
				// Example: for {"objectId":"ab12"} and key objectId, the colon is found at index
				// 11, the opening quote at 12 and the closing quote at 17, so Substring(13, 4)
				// gives ab12.
				int nStartOfValue = strJson.IndexOf( '"', (nFirstColon + 1) );
				
				if( nStartOfValue != -1 ) {
					int nEndOfValue = strJson.IndexOf( '"', (nStartOfValue + 1) );
					
					if( nEndOfValue != -1 )
						strRet = strJson.Substring( nStartOfValue + 1, nEndOfValue - nStartOfValue - 1 );
				}
			}
		}

		return strRet;
	}

	static string GetUrlRestApi() {
		if( m_bUseLocalHost )
			return restUrlLocalHost ;
		else
			return restUrlOnline ;

	}

	void ShowFeedback( string strFeedback ) {
		m_guiText.text += strFeedback;
		Debug.Log( strFeedback );
	}
	
	/// <summary>
	/// Posts a sign-up request with a JSON body and stores the extracted objectId and sessionToken
	/// in the hashtable. Username and password are inserted as-is into the single-quoted JSON of
	/// the command text.
	/// </summary>
	IEnumerator SignUp(	System.Collections.Hashtable hashSignUpResults, string strAppId, string strRestApiKey, string strUsername, string strPassword ) {

		Debug.Log( "SignUp_Rest" );

		string strCurl = "curl -X POST ";
		strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
		strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
		strCurl += "-H \"X-Parse-Revocable-Session: 1\" ";
		strCurl += "-H \"Content-Type: application/json\" ";
		strCurl += "-d '{\"username\":\"{Username}\",\"password\":\"{Password}\"}' ";
		strCurl += "https://api.parse.com/1/users";

		strCurl = strCurl.Replace( "{APP_ID}", strAppId );
		strCurl = strCurl.Replace( "{APP_KEY}", strRestApiKey );
		strCurl = strCurl.Replace( "{Username}", strUsername );
		strCurl = strCurl.Replace( "{Password}", strPassword );

		MvString msFeedback = new MvString(string.Empty);

		yield return StartCoroutine( PostExecCommand(msFeedback, strCurl, GetUrlRestApi() ));

		ShowFeedback( msFeedback.m_str );

		hashSignUpResults[ "objectId"] = QueryStringFromJSon("objectId", msFeedback.m_str );
		hashSignUpResults[ "sessionToken"]  = QueryStringFromJSon("sessionToken", msFeedback.m_str );

		yield break;
		
	}

	/// <summary>
	/// Sends the login as a GET; -G with --data-urlencode puts the credentials in the query string
	/// of the command. The relay itself still receives the command through a form POST.
	/// </summary>
	IEnumerator SignIn(	System.Collections.Hashtable hashSignInResults, string strAppId, string strRestApiKey, string strUsername, string strPassword ) {
		
		Debug.Log( "SignIn_Rest" );

		string strCurl = "curl -X GET ";
		strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
		strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
		strCurl += "-H \"X-Parse-Revocable-Session: 1\" ";
		strCurl += "-G --data-urlencode 'username={Username}' ";
		strCurl += "--data-urlencode 'password={Password}' ";
		strCurl += "https://api.parse.com/1/login";
		
		strCurl = strCurl.Replace( "{APP_ID}", strAppId );
		strCurl = strCurl.Replace( "{APP_KEY}", strRestApiKey );
		strCurl = strCurl.Replace( "{Username}", strUsername );
		strCurl = strCurl.Replace( "{Password}", strPassword );
		
		MvString msFeedback = new MvString(string.Empty);
		
		yield return StartCoroutine( PostExecCommand(msFeedback, strCurl, GetUrlRestApi() ));
		
		ShowFeedback( msFeedback.m_str );
		
		// Both entries are empty strings when the response lacks the key, for example on a
		// download error.
		hashSignInResults[ "objectId"] = QueryStringFromJSon("objectId", msFeedback.m_str );
		hashSignInResults[ "sessionToken"]  = QueryStringFromJSon("sessionToken", msFeedback.m_str );
		
		yield break;

	}
	

	/// <summary>
	/// Sends a DELETE for the given user id with that user's session token in a header. It only
	/// shows the response and fills no result table.
	/// </summary>
	IEnumerator DeleteUser(	string strAppId, string strRestApiKey, string strObjectId_of_user, string strSessionToken ) {
		
		Debug.Log( "DeleteUser" );

		string strCurl = "curl -X DELETE ";
		strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
		strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
		strCurl += "-H \"X-Parse-Session-Token: {sessionToken}\" ";
		strCurl += "https://api.parse.com/1/users/{ObjectId_of_user}";

		strCurl = strCurl.Replace( "{APP_ID}", strAppId );
		strCurl = strCurl.Replace( "{APP_KEY}", strRestApiKey );
		strCurl = strCurl.Replace( "{ObjectId_of_user}", strObjectId_of_user );
		strCurl = strCurl.Replace( "{sessionToken}", strSessionToken );

		MvString msFeedback = new MvString(string.Empty);

		yield return StartCoroutine( PostExecCommand(msFeedback, strCurl, GetUrlRestApi() ));

		ShowFeedback( msFeedback.m_str );

	}
	

	/// <summary>
	/// Creates an object of strClassname with strJsonData as its body and returns the new objectId
	/// and createdAt through the hashtable.
	/// </summary>
	IEnumerator CreateObjectAppScope( System.Collections.Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname, string strJsonData ) {
		
		Debug.Log( "CreateObjectAppScope" );
		
		string strCurl = "curl -X POST ";
		strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
		strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
		strCurl += "-H \"Content-Type: application/json\" ";
		strCurl += "-d '{JsonData}' ";
		strCurl += "https://api.parse.com/1/classes/{Classname}";
		
		strCurl = strCurl.Replace( "{APP_ID}", strAppId );
		strCurl = strCurl.Replace( "{APP_KEY}", strRestApiKey );
		strCurl = strCurl.Replace( "{Classname}", strClassname );
		// Replacing {JsonData} last keeps placeholder-like text inside the JSON from being changed
		// by the earlier Replace calls.
		strCurl = strCurl.Replace( "{JsonData}", strJsonData );
		
		MvString msFeedback = new MvString(string.Empty);
		
		yield return StartCoroutine( PostExecCommand(msFeedback, strCurl, GetUrlRestApi() ));
		
		ShowFeedback( msFeedback.m_str );
		
		hasCreateObjectResults[ "objectId"] = QueryStringFromJSon("objectId", msFeedback.m_str );
		hasCreateObjectResults[ "createdAt"]  = QueryStringFromJSon("createdAt", msFeedback.m_str );
		
		yield break;
		
	}

	/// <summary>
	/// Lists the objects of a class and stores the raw response under "response" without extracting
	/// any field.
	/// </summary>
	IEnumerator RetrieveObjectsAppScope( System.Collections.Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname ) {
		
		Debug.Log( "RetrieveObjectsAppScope" );
		
		string strCurl = "curl -X GET ";
		strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
		strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
		strCurl += "https://api.parse.com/1/classes/{Classname}";
		
		strCurl = strCurl.Replace( "{APP_ID}", strAppId );
		strCurl = strCurl.Replace( "{APP_KEY}", strRestApiKey );
		strCurl = strCurl.Replace( "{Classname}", strClassname );
		
		MvString msFeedback = new MvString(string.Empty);
		
		yield return StartCoroutine( PostExecCommand(msFeedback, strCurl, GetUrlRestApi() ));
		
		hasCreateObjectResults[ "response"] = msFeedback.m_str;

		ShowFeedback( msFeedback.m_str );
		
		yield break;
		
	}
	
	/// <summary>
	/// Fetches one object by id; the raw response stored under "response" is what TestLoad reads as
	/// its stream input.
	/// </summary>
	IEnumerator RetrieveObjectAppScope( System.Collections.Hashtable hasRetrieveObjectResults, string strAppId, string strRestApiKey, string strClassname, string strObjectId ) {
		
		Debug.Log( "RetrieveObjectAppScope" );
		
		string strCurl = "curl -X GET ";
		strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
		strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
		strCurl += "https://api.parse.com/1/classes/{Classname}/{ObjectId}";
		
		strCurl = strCurl.Replace( "{APP_ID}", strAppId );
		strCurl = strCurl.Replace( "{APP_KEY}", strRestApiKey );
		strCurl = strCurl.Replace( "{Classname}", strClassname );
		strCurl = strCurl.Replace( "{ObjectId}", strObjectId );
		
		MvString msFeedback = new MvString(string.Empty);
		
		yield return StartCoroutine( PostExecCommand(msFeedback, strCurl, GetUrlRestApi() ));
		
		hasRetrieveObjectResults[ "response"] = msFeedback.m_str;
		
		ShowFeedback( msFeedback.m_str );
		
		yield break;
		
	}

	/// <summary>
	/// Sends a DELETE for one object of a class and only shows the response.
	/// </summary>
	IEnumerator DeleteObject( string strAppId, string strRestApiKey, string strClassname, string strObjectId ) {
		
		Debug.Log( "DeleteObject" );
		
		string strCurl = "curl -X DELETE ";
		strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
		strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
		strCurl += "https://api.parse.com/1/classes/{Classname}/{ObjectId}";
		
		strCurl = strCurl.Replace( "{APP_ID}", strAppId );
		strCurl = strCurl.Replace( "{APP_KEY}", strRestApiKey );
		strCurl = strCurl.Replace( "{Classname}", strClassname );
		strCurl = strCurl.Replace( "{ObjectId}", strObjectId );
		
		MvString msFeedback = new MvString(string.Empty);
		
		yield return StartCoroutine( PostExecCommand(msFeedback, strCurl, GetUrlRestApi() ));
		
		ShowFeedback( msFeedback.m_str );
		
	}
}
