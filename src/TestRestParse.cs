/*
 * Drives a fixed sequence of Parse REST requests from a Unity scene. Most requests are built as
 * curl command lines in text and posted, encoded, to a PHP relay page. Start runs as a coroutine
 * and waits on each request helper in turn. Each helper fills the placeholders in its command,
 * waits on PostExecCommand, then shows the reply. Sign-up, sign-in and create also copy fields
 * such as objectId and sessionToken into a Hashtable the caller supplies, using a plain substring
 * search. Results come back through mutable holders because coroutines cannot return values, so
 * callers read them only after their yield returns.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;








/// <summary>
/// Request helpers take app id, key and their other inputs as parameters rather than reading the
/// instance fields, so only Start ties them to the values configured below.
/// </summary>
public class TestRestParse : MonoBehaviour
{
    /// <summary>
    /// Relay endpoint on the local machine. GetUrlRestApi chooses between this field and the next,
    /// and every curl-based helper posts its encoded command to whichever one it returns.
    /// </summary>
    private static string restUrlLocalHost = "http://localhost/TestRestKii/RestApi.php";
    private static string restUrlOnline = "http://www.restserver.example/TestRestKii/RestApi.php";

    /// <summary>
    /// Nothing in this class assigns it, so it keeps its default of false and GetUrlRestApi returns
    /// the online relay.
    /// </summary>
    private static bool m_bUseLocalHost;
    /// <summary>
    /// Must be set before Start runs. Start clears its text straight away and ShowFeedback appends
    /// to it, so a null here fails on the first line of Start.
    /// </summary>
    public GUIText m_guiText = null;

    #region Constants
    /// <summary>
    ///     The parse application ID.
    /// </summary>
    private string m_strAppId = "YOUR_PARSE_APP_ID";

    /// <summary>
    ///     The parse REST API key.
    /// </summary>
	private string m_strRestApiKey = "YOUR_PARSE_REST_API_KEY";

    #endregion

    // The test user can be created in the REST API with the POST method
    private string m_strTestUserName1 = "user123";
    /// <summary>
    /// Credentials for the first sign-in. The account must already exist, because Start only signs
    /// in and never calls SignUp.
    /// </summary>
    private string m_strTestUserPwd1 = "password123";

    /// <summary>
    /// Second account. It signs in after the first object is created, and its objectId and
    /// sessionToken are reported the same way.
    /// </summary>
    private string m_strTestUserName2 = "user123b";
    private string m_strTestUserPwd2 = "password123b";

    /// <summary>
    /// Class name placed into the classes path of the create, retrieve and delete commands. Start
    /// stores both test objects under this one class.
    /// </summary>
    private string m_strTestClassname = "ZZZZZ_TestClass1";
    private string m_strUserScopePrefix = "ZZZ_User_";
    
    /// <summary>
    /// Nested test payload, sent unchanged as the -d body of the create request. The top-level key
    /// jsHelper1 holds scalars and arrays of each basic type, one nested jsHelper2 object, and
    /// myArHelper2s1, an array of two second-level objects. Each second-level object holds
    /// myArHelper3s2, an array of two third-level objects. The text contains no single quote, which
    /// matters because the command wraps it in single quotes.
    /// </summary>
    private string m_strTestJsonData = 
                                    "{"+
                                        "\"jsHelper1\":{" + 
                                            "\"myInt1\":11,"+
                                            "\"myFloat1\":1.12345E+09,"+
                                            "\"myString1\":\"1 Hij zei: /qje bent een giegel/q tegen me\"," +
                                            "\"myBool1\":true," +                                            
                                            "\"jsHelper2\":" +
                                                "{" +
                                                    "\"myInt2\":21," +
                                                    "\"myFloat2\":2123.456," +
                                                    "\"myString2\":\"2giegel\"," +
                                                    "\"myBool2\":true," +
                                                    "\"myArBools2\":[true,false]," +
                                                    "\"myArHelper3s2\":[" +
                                                                "{" +
                                                                    "\"myInt3\":1," +
                                                                    "\"myFloat3\":123.456," +
                                                                    "\"myString3\":\"giegel\"," +
                                                                    "\"myBool3\":true," +
                                                                    "\"myArInts3\":[30,31]," +
                                                                    "\"myArFloats3\":[31.23,32.45]," +
                                                                    "\"myArStrings3\":[\"3strValue1\",\"3strValue2\"]," +
                                                                    "\"myArBools3\":[true,false]" +
                                                                "}," +
                                                                "{" +
                                                                    "\"myInt3\":1," +
                                                                    "\"myFloat3\":123.456," +
                                                                    "\"myString3\":\"giegel\"," +
                                                                    "\"myBool3\":true," +
                                                                    "\"myArInts3\":[30,31]," +
                                                                    "\"myArFloats3\":[31.23,32.45]," +
                                                                    "\"myArStrings3\":[\"3strValue1\",\"3strValue2\"]," +
                                                                    "\"myArBools3\":[true,false]" +
                                                                "}" +
                                                             "]" +
                                                "}," +
                                            "\"myArInts1\":[10,11]," +
                                            "\"myArFloats1\":[11.23,12.45]," +
                                            "\"myArStrings1\":[\"1strValue1\",\"1strValue2\"]," +
                                            "\"myArBools1\":[true,false]," +
                                            "\"myArHelper2s1\":[" +
                                                        "{" +
                                                            "\"myInt2\":21," +
                                                            "\"myFloat2\":2123.456," +
                                                            "\"myString2\":\"2giegel\"," +
                                                            "\"myBool2\":true," +
                                                            "\"myArBools2\":[true,false]," +
                                                            "\"myArHelper3s2\":[" +
                                                                        "{" +
                                                                            "\"myInt3\":1," +
                                                                            "\"myFloat3\":123.456," +
                                                                            "\"myString3\":\"giegel\"," +
                                                                            "\"myBool3\":true," +
                                                                            "\"myArInts3\":[30,31]," +
                                                                            "\"myArFloats3\":[31.23,32.45]," +
                                                                            "\"myArStrings3\":[\"3strValue1\",\"3strValue2\"]," +
                                                                            "\"myArBools3\":[true,false]" +
                                                                        "}," +
                                                                        "{" +
                                                                            "\"myInt3\":1," +
                                                                            "\"myFloat3\":123.456," +
                                                                            "\"myString3\":\"giegel\"," +
                                                                            "\"myBool3\":true," +
                                                                            "\"myArInts3\":[30,31]," +
                                                                            "\"myArFloats3\":[31.23,32.45]," +
                                                                            "\"myArStrings3\":[\"3strValue1\",\"3strValue2\"]," +
                                                                            "\"myArBools3\":[true,false]" +
                                                                        "}" +
                                                                     "]" +
                                                         "}," +
                                                         "{" +
                                                            "\"myInt2\":21," +
                                                            "\"myFloat2\":2123.456," +
                                                            "\"myString2\":\"2giegel\"," +
                                                            "\"myBool2\":true," +
                                                            "\"myArBools2\":[true,false]," +
                                                            "\"myArHelper3s2\":[" +
                                                                        "{" +
                                                                            "\"myInt3\":1," +
                                                                            "\"myFloat3\":123.456," +
                                                                            "\"myString3\":\"giegel\"," +
                                                                            "\"myBool3\":true," +
                                                                            "\"myArInts3\":[30,31]," +
                                                                            "\"myArFloats3\":[31.23,32.45]," +
                                                                            "\"myArStrings3\":[\"3strValue1\",\"3strValue2\"]," +
                                                                            "\"myArBools3\":[true,false]" +
                                                                        "}," +
                                                                        "{" +
                                                                            "\"myInt3\":1," +
                                                                            "\"myFloat3\":123.456," +
                                                                            "\"myString3\":\"giegel\"," +
                                                                            "\"myBool3\":true," +
                                                                            "\"myArInts3\":[30,31]," +
                                                                            "\"myArFloats3\":[31.23,32.45]," +
                                                                            "\"myArStrings3\":[\"3strValue1\",\"3strValue2\"]," +
                                                                            "\"myArBools3\":[true,false]" +
                                                                        "}" +
                                                                     "]" +
                                                         "}" +
                                                     "]" +
                        
                                        "}" +
                                    "}";    

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so the sequence plays out over several
    /// frames. Each yield return StartCoroutine waits for that request to finish before the next
    /// line reads its hashtable.
    /// </summary>
    private IEnumerator Start()
    {
        // Clears the display first, so only this run's feedback is shown.
        m_guiText.text = string.Empty;

		// Test REST methods with Parse.com

        Hashtable hashSignInResults1 = new Hashtable();
		// Signs in the first test user. SignIn always writes both keys, using empty strings when
		// the reply lacks them, so a failed sign-in prints empty values rather than throwing.
		yield return StartCoroutine(SignIn(hashSignInResults1, m_strAppId, m_strRestApiKey, m_strTestUserName1, m_strTestUserPwd1));
        // The trailing newline plus the one ShowFeedback adds leaves a blank line between entries.
        ShowFeedback("objectId: " + hashSignInResults1["objectId"] + "\n");
        ShowFeedback("sessionToken : " + hashSignInResults1["sessionToken"] + "\n");

        Hashtable hashCreateObjectAppScopeResults1 = new Hashtable();
        // The create command carries only the app id and key headers. It does not use the
        // sessionToken read above, so it runs whether or not the sign-in succeeded.
        yield return StartCoroutine(CreateObjectAppScope(hashCreateObjectAppScopeResults1, m_strAppId, m_strRestApiKey, m_strTestClassname, m_strTestJsonData));	
        ShowFeedback("objectId of created object: " + hashCreateObjectAppScopeResults1["objectId"]);

        Hashtable hashSignInResults2 = new Hashtable();
        // Same steps for the second account, with its own hashtable, so the first user's results
        // stay intact.
        yield return StartCoroutine(SignIn(hashSignInResults2, m_strAppId, m_strRestApiKey, m_strTestUserName2, m_strTestUserPwd2));
        ShowFeedback("objectId: " + hashSignInResults2["objectId"] + "\n");
        ShowFeedback("sessionToken : " + hashSignInResults2["sessionToken"] + "\n");

        Hashtable hashCreateObjectAppScopeResults2 = new Hashtable();
        // Posts the same JSON to the same class again, so a successful run prints a second,
        // separate objectId.
        yield return StartCoroutine(CreateObjectAppScope(hashCreateObjectAppScopeResults2, m_strAppId, m_strRestApiKey, m_strTestClassname, m_strTestJsonData));
        ShowFeedback("objectId of created object: " + hashCreateObjectAppScopeResults2["objectId"]);
    }

    /// <summary>
    /// Sends one curl command line to the relay and leaves the reply in msFeedback.m_str for the
    /// caller to read after its yield returns. The command passes through
    /// IncrementalStringEncodeFlash, is URL-escaped, and is posted as the restmessage field.
    /// Because a WWWForm is attached, WWW sends a POST.
    /// </summary>
    private IEnumerator PostExecCommand(CoreLibs.Core.MvString msFeedback, string strCommand, string strRestUrl)
    {
        // Shows the plain command before it is encoded. The screen gets at most 100 characters,
        // but the log gets the whole command.
        ShowFeedback(strCommand + "\n");

        string strCurlEncoded = CoreLibs.Encryption.IncrementalCrypter.IncrementalStringEncodeFlash(strCommand);
        // Escapes the encoded text so it can travel as a single form field value.
        string strCurlEscapedEncoded = WWW.EscapeURL(strCurlEncoded);


        // Send command to Php server
        WWWForm form = new WWWForm();
        form.AddField("restmessage", strCurlEscapedEncoded);

        WWW download = new WWW(strRestUrl, form);

        // Suspends until the request completes or fails. download.error and download.text are read
        // only after this point.
        yield return download;

        // A non-empty error takes precedence over any body text. The prefixed message means a
        // later QueryStringFromJSon search finds nothing unless the error text happens to contain
        // the key.
        if (!string.IsNullOrEmpty(download.error))
        {
            msFeedback.m_str = "Error downloading: " + download.error;            
        }
        else
        {
            msFeedback.m_str = download.text;
        }
    }

	/// <summary>
	/// Pulls the first quoted value that follows a key, without parsing the JSON. It finds the
	/// first occurrence of the key text anywhere, then the next colon, then the quoted string after
	/// that. For {"objectId":"ab12"} the key is at index 2, the colon at 11 and the quotes at 12
	/// and 17, so Substring(13, 4) returns ab12.
	/// </summary>
	private string QueryStringFromJSon(string strKey, string strJson)
	{
		string strReturn = string.Empty;
		// "createdAt":"2013-07-14T20:45:15.826Z","objectId":"zzzbWhfuru"
		int nPos = strJson.IndexOf(strKey);
		// If the key text appears nowhere, the method returns the empty string. The same happens
		// when no colon or quote pair follows it.
		if (nPos != -1)
		{
			int nPosColumn = strJson.IndexOf(":", nPos);
			if (nPosColumn != -1)
			{
				// The search starts just past the colon, so spaces before the opening quote are
				// skipped. If the value is not quoted, such as a number, the next quote found
				// belongs to whatever follows.
				int nPosStringDataBeginQuote = strJson.IndexOf('"', nPosColumn+1);
				if (nPosStringDataBeginQuote != -1)
				{
					// No escapes are handled, so a backslash-escaped quote inside the value ends
					// the match at that point.
					int nPosStringDataEndQuote = strJson.IndexOf('"', nPosStringDataBeginQuote+1);
					if (nPosStringDataEndQuote != -1)
						strReturn = strJson.Substring(nPosStringDataBeginQuote + 1, nPosStringDataEndQuote - nPosStringDataBeginQuote - 1);
				}
			}
		}
		return strReturn;
	}

    /// <summary>
    /// Picks the relay page that every curl-based helper posts to, based on the shared static flag.
    /// </summary>
    private static string GetUrlRestApi()
    {
        if (m_bUseLocalHost)
            return restUrlLocalHost;
        else
            return restUrlOnline;
    }

    private void ShowFeedback(string strFeedback)
    {
        // Cuts only what is shown on screen. For example, a 250-character reply displays its first
        // 100 characters.
        string strTempFeedback = (strFeedback.Length > 100) ? strFeedback.Substring(0, 100) : strFeedback;

        m_guiText.text += strTempFeedback;
        m_guiText.text += "\n";
        // Logs the untruncated text, so long replies can still be read in full in the log.
        Debug.Log(strFeedback);
    }



    /// <summary>
    /// Builds a curl POST that creates a user, sends it through the relay, and stores objectId and
    /// sessionToken from the reply in hashSignUpResults. Both keys are always written, as empty
    /// strings if the reply lacks them.
    /// </summary>
    private IEnumerator SignUp(Hashtable hashSignUpResults, string strAppId, string strRestApiKey, string strUsername, string strPassword)
    {
        Debug.Log("SignUp_Rest");

        string strCurl = "curl -X POST ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        strCurl += "-H \"X-Parse-Revocable-Session: 1\" ";
        strCurl += "-H \"Content-Type: application/json\" ";
        // The JSON body sits inside single quotes in the command line, with the {Username} and
        // {Password} placeholders inside it.
        strCurl += "-d '{\"username\":\"{Username}\",\"password\":\"{Password}\"}' ";
		strCurl += "https://api.parse.com/1/users";




        // Placeholders are replaced only after the whole command is built. Replace substitutes
        // every occurrence and inserts each value exactly as given, with no quoting or escaping.
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Username}", strUsername);
        strCurl = strCurl.Replace("{Password}", strPassword);


        CoreLibs.Core.MvString msFeedback = new CoreLibs.Core.MvString(string.Empty);
        // Waits for the relay round trip. msFeedback holds either the reply body or the prefixed
        // error text.
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));
        ShowFeedback(msFeedback.m_str);
        // Reads both fields from the same reply, so each value comes from this one request.
        hashSignUpResults["objectId"] = QueryStringFromJSon("objectId", msFeedback.m_str);
        hashSignUpResults["sessionToken"] = QueryStringFromJSon("sessionToken", msFeedback.m_str);
    }

    /// <summary>
    /// Signs in through the relay and stores objectId and sessionToken in hashSignInResults. Start
    /// reads these right after the yield.
    /// </summary>
    private IEnumerator SignIn(Hashtable hashSignInResults, string strAppId, string strRestApiKey, string strUsername, string strPassword)
    {


        Debug.Log("SignIn_Rest");


        string strCurl = "curl -X GET ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        strCurl += "-H \"X-Parse-Revocable-Session: 1\" ";
        // With -G, curl sends the --data-urlencode pairs as a query string on the GET request
        // instead of as a body, and encodes each value.
        strCurl += "-G --data-urlencode 'username={Username}' ";
        strCurl += "--data-urlencode 'password={Password}' ";
        strCurl += "https://api.parse.com/1/login";
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Username}", strUsername);
        strCurl = strCurl.Replace("{Password}", strPassword);

        CoreLibs.Core.MvString msFeedback = new CoreLibs.Core.MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));
        ShowFeedback(msFeedback.m_str);
        hashSignInResults["objectId"] = QueryStringFromJSon("objectId", msFeedback.m_str);
        hashSignInResults["sessionToken"] = QueryStringFromJSon("sessionToken", msFeedback.m_str);
    }

    /// <summary>
    /// Builds a DELETE on the user's path and sends it through the relay. It needs the user's
    /// objectId and a sessionToken, both of the kind SignIn stores, and it only shows the reply.
    /// </summary>
    private IEnumerator DeleteUser(string strAppId, string strRestApiKey, string strObjectId_of_user, string strSessionToken)
    {


        Debug.Log("DeleteUser");


        string strCurl = "curl -X DELETE ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        // This header carries the session token passed in. Unlike the object requests, the user
        // request sends one.
        strCurl += "-H \"X-Parse-Session-Token: {sessionToken}\" ";
        strCurl += "https://api.parse.com/1/users/{ObjectId_of_user}";
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{ObjectId_of_user}", strObjectId_of_user);
        strCurl = strCurl.Replace("{sessionToken}", strSessionToken);

        CoreLibs.Core.MvString msFeedback = new CoreLibs.Core.MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));
        ShowFeedback(msFeedback.m_str);
    }

    /// <summary>
    /// Creates one object of class strClassname from strJsonData through the relay. It stores the
    /// objectId and createdAt found in the reply into hasCreateObjectResults.
    /// </summary>
    private IEnumerator CreateObjectAppScope(Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname, string strJsonData)
    {
        Debug.Log("CreateObjectAppScope");


        string strCurl = "curl -X POST ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        strCurl += "-H \"Content-Type: application/json\" ";
        // The payload goes inside single quotes on the command line, so it must not itself contain
        // a single quote.
        strCurl += "-d '{JsonData}' ";
        strCurl += "https://api.parse.com/1/classes/{Classname}";
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Classname}", strClassname);
        // The JSON is inserted last, so earlier replacements never touch text inside the payload.
        strCurl = strCurl.Replace("{JsonData}", strJsonData);

        CoreLibs.Core.MvString msFeedback = new CoreLibs.Core.MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));
        ShowFeedback(msFeedback.m_str);

        // Remember
        hasCreateObjectResults["objectId"] = QueryStringFromJSon("objectId", msFeedback.m_str);
        // If the reply or error lacks a key, that entry becomes an empty string instead of being
        // left unset.
        hasCreateObjectResults["createdAt"] = QueryStringFromJSon("createdAt", msFeedback.m_str);
    }



    /// <summary>
    /// Runs the same encode, escape and post sequence as PostExecCommand and fills msFeedback the
    /// same way.
    /// </summary>
    private IEnumerator Curl(CoreLibs.Core.MvString msFeedback, string strCommand, string strRestUrl)
    {
        ShowFeedback(strCommand + "\n");

        string strCurlEncoded = CoreLibs.Encryption.IncrementalCrypter.IncrementalStringEncodeFlash(strCommand);
        string strCurlEscapedEncoded = WWW.EscapeURL(strCurlEncoded);


        // Send command to Php server
        WWWForm form = new WWWForm();
        form.AddField("restmessage", strCurlEscapedEncoded);

        WWW download = new WWW(strRestUrl, form);

        yield return download;
        if (!string.IsNullOrEmpty(download.error))
            msFeedback.m_str = "Error downloading: " + download.error;
        else
            msFeedback.m_str = download.text;
    }

	/// <summary>
	/// Calls the REST API directly with WWW instead of going through the relay. No body is passed,
	/// so WWW sends a GET with the custom headers. The "Method" entry is only an ordinary header.
	/// </summary>
	private IEnumerator RetrieveObjectsAppScopeNoCurl(Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname)
	{
		WWWForm form = new WWWForm();
		// The classes URL is requested directly here rather than through the relay.
		string strUrl = "https://api.parse.com/1/classes/{Classname}";
		strUrl = strUrl.Replace("{Classname}", strClassname);
		
		// form.headers gives a new dictionary on each read, so the entries go into one copy.
		Dictionary<string, string> headers = form.headers;
		headers["Method"] = "GET";
		headers["X-Parse-Application-Id"] = strAppId;
		headers["X-Parse-REST-API-Key"] = strRestApiKey;
		
		// With null post data, WWW sends a GET to the service along with the app id and key
		// headers.
		WWW download = new WWW(strUrl, null, headers);
		
		yield return download;

		
		// The reply goes into a local holder and is only shown through ShowFeedback.
		CoreLibs.Core.MvString msFeedback = new CoreLibs.Core.MvString(string.Empty);
		
		if (!string.IsNullOrEmpty(download.error))
			msFeedback.m_str = "Error downloading: " + download.error;
		else
			msFeedback.m_str = download.text;
		
		ShowFeedback(msFeedback.m_str);
	}

    /// <summary>
    /// Lists objects of class strClassname through the relay with a GET that carries only the app
    /// id and key headers, and shows the reply.
    /// </summary>
    private IEnumerator RetrieveObjectsAppScope(Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname)
    {
        Debug.Log("RetrieveObjectsAppScope");

        string strCurl = "curl -X GET ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        strCurl += "https://api.parse.com/1/classes/{Classname}";
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Classname}", strClassname);

        CoreLibs.Core.MvString msFeedback = new CoreLibs.Core.MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));
        ShowFeedback(msFeedback.m_str);
    }

    /// <summary>
    /// Fetches one object by class and objectId through the relay, for example an objectId stored
    /// by CreateObjectAppScope, and shows the reply.
    /// </summary>
    private IEnumerator RetrieveObjectAppScope(Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname, string strObjectId)
    {
        Debug.Log("RetrieveObjectAppScope");


        string strCurl = "curl -X GET ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        // Both path placeholders are replaced as given, so an empty strObjectId leaves a trailing
        // slash on the URL.
        strCurl += "https://api.parse.com/1/classes/{Classname}/{ObjectId}";
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Classname}", strClassname);
        strCurl = strCurl.Replace("{ObjectId}", strObjectId);

        CoreLibs.Core.MvString msFeedback = new CoreLibs.Core.MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));
        ShowFeedback(msFeedback.m_str);
    }

    /// <summary>
    /// Deletes one object by class and objectId through the relay, using only the app id and key
    /// headers with no session token, and shows the reply.
    /// </summary>
    private IEnumerator DeleteObject(string strAppId, string strRestApiKey, string strClassname, string strObjectId)
    {
        Debug.Log("DeleteObject");


        string strCurl = "curl -X DELETE ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        strCurl += "https://api.parse.com/1/classes/{Classname}/{ObjectId}";
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Classname}", strClassname);
        strCurl = strCurl.Replace("{ObjectId}", strObjectId);

        CoreLibs.Core.MvString msFeedback = new CoreLibs.Core.MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));
        ShowFeedback(msFeedback.m_str);
    }

}
