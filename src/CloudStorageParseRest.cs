/*
 * Runs a scripted test of a cloud backend's REST API when the scene starts: it signs in two test
 * users and creates one object after each sign-in, printing every reply on screen. Each request is
 * first written as a curl command line with placeholders filled in. That text is encoded,
 * URL-escaped and posted as the form field "restmessage" to a relay URL, and the relay's reply
 * comes back through an MvString holder. Coroutines cannot return values, so request methods put
 * parsed fields into a caller's Hashtable. The caller must wait for the coroutine to finish before
 * reading that table.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CoreLibs.Encryption;
using CoreLibs.Core;

public class CloudStorageParseRest : MonoBehaviour // please place it on an object in the scene
{
    /// <summary>
    /// Read only by GetUrlRestApi; it chooses which relay address every relayed request in this
    /// class is posted to.
    /// </summary>
    static bool m_bUseLocalHost = false;
    static string restUrlLocalHost = "http://localhost/TestRestKii/RestApi.php";
    static string restUrlOnline    = "http://www.rest-relay.example/RestServer/RestApi.php";
    
    /// <summary>
    /// Start clears this text and ShowFeedback appends to it, so it must be assigned in the
    /// Inspector before the scene runs.
    /// </summary>
    public GUIText         m_guiText;

    /// <summary>
    /// These are substituted for the {APP_ID} and {APP_KEY} placeholders in each command that Start
    /// issues.
    /// </summary>
    string m_strAppId	       = "YOUR_PARSE_APP_ID";
	string m_strRestApiKey  = "YOUR_PARSE_REST_API_KEY";

    /// <summary>
    /// These are the first of the two test accounts that Start signs in, one after the other.
    /// </summary>
    string m_strTestUserName1 = "user123";
    string m_strTestUserPwd1  = "password123";

    string m_strTestUserName2 = "user123b";
    string m_strTestUserPwd2  = "password123b";


    /// <summary>
    /// Used as the {Classname} path segment of the object URL when Start creates its objects.
    /// </summary>
    string m_strTestClassname = "ZZZZZ_TestClass1";

    string m_strUserScopePrefix  = "ZZZ_User_";
    
    /// <summary>
    /// Sent unchanged as the request body of CreateObjectAppScope, where it is placed between
    /// single quotes after -d in the command text.
    /// </summary>
    string m_strTestJsonData  = 
        "{\"jsHelper1\":{\"myInt1\":11,\"myFloat1\":1.12345E+09,\"myString1\":\"1 Hij zei: /qje bent een giegel/q tegen me\",\"myBool1\":true,"
         +"\"jsHelper2\":{\"myInt2\":21,\"myFloat2\":2123.456,\"myString2\":\"2giegel\",\"myBool2\":true,"
         +"\"myArBools2\":[true,false],\"myArHelper3s2\":[{\"myInt3\":1,\"myFloat3\":123.456,\"myString3\":\"giegel\",\"myBool3\":true,"
         +"\"myArInts3\":[30,31],\"myArFloats3\":[31.23,32.45],\"myArStrings3\":[\"3strValue1\",\"3strValue2\"],\"myArBools3\":[true,false]},"
         +"{\"myInt3\":1,\"myFloat3\":123.456,\"myString3\":\"giegel\",\"myBool3\":true,\"myArInts3\":[30,31],\"myArFloats3\":[31.23,32.45],"
         +"\"myArStrings3\":[\"3strValue1\",\"3strValue2\"],\"myArBools3\":[true,false]}]},"
         +"\"myArInts1\":[10,11],\"myArFloats1\":[11.23,12.45],\"myArStrings1\":[\"1strValue1\",\"1strValue2\"],\"myArBools1\":[true,false],\"myArHelper2s1\":"
         +"[{\"myInt2\":21,\"myFloat2\":2123.456,\"myString2\":\"2giegel\",\"myBool2\":true,\"myArBools2\":[true,false],\"myArHelper3s2\":"
         +"[{\"myInt3\":1,\"myFloat3\":123.456,\"myString3\":\"giegel\",\"myBool3\":true,\"myArInts3\":[30,31],\"myArFloats3\":[31.23,32.45],"
         +"\"myArStrings3\":[\"3strValue1\",\"3strValue2\"],\"myArBools3\":[true,false]},{\"myInt3\":1,\"myFloat3\":123.456,"
         +"\"myString3\":\"giegel\",\"myBool3\":true,\"myArInts3\":[30,31],\"myArFloats3\":[31.23,32.45],\"myArStrings3\":"
         +"[\"3strValue1\",\"3strValue2\"],\"myArBools3\":[true,false]}]},{\"myInt2\":21,\"myFloat2\":2123.456,\"myString2\":\"2giegel\","
         +"\"myBool2\":true,\"myArBools2\":[true,false],\"myArHelper3s2\":[{\"myInt3\":1,\"myFloat3\":123.456,\"myString3\":\"giegel\",\"myBool3\":true,"
         +"\"myArInts3\":[30,31],\"myArFloats3\":[31.23,32.45],\"myArStrings3\":[\"3strValue1\",\"3strValue2\"],\"myArBools3\":[true,false]},"
         +"{\"myInt3\":1,\"myFloat3\":123.456,\"myString3\":\"giegel\",\"myBool3\":true,\"myArInts3\":[30,31],\"myArFloats3\":[31.23,32.45],"
         +"\"myArStrings3\":[\"3strValue1\",\"3strValue2\"],\"myArBools3\":[true,false]}]}]}}";

    
    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine. Each yield return StartCoroutine suspends
    /// until the inner request has finished, so the Hashtable is filled before the lines below read
    /// it. A key missing from the reply shows as an empty string.
    /// </summary>
    IEnumerator Start()
    {
        m_guiText.text = String.Empty;

        System.Collections.Hashtable hashSignInResults1 = new System.Collections.Hashtable();
        yield return StartCoroutine(SignIn(hashSignInResults1, m_strAppId, m_strRestApiKey, m_strTestUserName1, m_strTestUserPwd1));

        ShowFeedback("objectId: " + (hashSignInResults1["objectId"] as string) + "\n");
        ShowFeedback("sessionToken : " + (hashSignInResults1["sessionToken"] as string) + "\n");

        System.Collections.Hashtable hashCreateObjectAppScopeResults1 = new System.Collections.Hashtable();
        yield return StartCoroutine(CreateObjectAppScope(hashCreateObjectAppScopeResults1, m_strAppId, m_strRestApiKey, m_strTestClassname, m_strTestJsonData));

        ShowFeedback("objectId of created object: " + (hashCreateObjectAppScopeResults1["objectId"]));

        // The second account repeats the same sign-in and create sequence, writing into fresh
        // tables so the first results stay intact.
        System.Collections.Hashtable hashSignInResults2 = new System.Collections.Hashtable();
        yield return StartCoroutine(SignIn(hashSignInResults2, m_strAppId, m_strRestApiKey, m_strTestUserName2, m_strTestUserPwd2));

        ShowFeedback("objectId: " + (hashSignInResults2["objectId"] as string) + "\n");
        ShowFeedback("sessionToken : " + (hashSignInResults2["sessionToken"] as string) + "\n");

        System.Collections.Hashtable hashCreateObjectAppScopeResults2 = new System.Collections.Hashtable();
        yield return StartCoroutine(CreateObjectAppScope(hashCreateObjectAppScopeResults2, m_strAppId, m_strRestApiKey, m_strTestClassname, m_strTestJsonData));

        ShowFeedback("objectId of created object: " + (hashCreateObjectAppScopeResults2["objectId"]));
    }

    /// <summary>
    /// Pulls one string value out of a reply by plain text search, without parsing the JSON.
    /// Example: for {"objectId":"a1B2",...} and the key objectId, the key is found at 2 and the
    /// colon at 11. The quotes are at 12 and 17, so Substring(13, 4) gives "a1B2".
    /// </summary>
    string QueryStringFromJSon(string strKey, string strJson)
    {
        string strResult = String.Empty;
        // Looks for the first occurrence of the bare key text, without surrounding quotes.
        int nResObjectIdPos = strJson.IndexOf(strKey);
        
        if (nResObjectIdPos != -1)
        {
            int nColumnPos = 0;
            int nResObjectIdLeftDelimiterPos  = 0;
            int nResObjectIdRightDelimiterPos = 0;

            nColumnPos = strJson.IndexOf(":", nResObjectIdPos);
            if (nColumnPos != -1)
            {
                // The value is taken as the text between the next two double-quote characters
                // after the colon.
                nResObjectIdLeftDelimiterPos = strJson.IndexOf('"', nColumnPos + 1);
                if (nResObjectIdLeftDelimiterPos != -1)
                {
                    nResObjectIdRightDelimiterPos = strJson.IndexOf('"', nResObjectIdLeftDelimiterPos + 1);
                    if (nResObjectIdRightDelimiterPos != -1)
                    {
                        strResult = strJson.Substring(nResObjectIdLeftDelimiterPos + 1, nResObjectIdRightDelimiterPos - nResObjectIdLeftDelimiterPos - 1);
                    }
                }
            }
        }

        // Stays String.Empty if the key, the colon or either quote is not found, for example when
        // the reply is the "Error downloading" text from PostExecCommand.
        return strResult;
    }

	/// <summary>
	/// Both request paths that use a relay (PostExecCommand via its callers) get their address
	/// here.
	/// </summary>
	static string GetUrlRestApi()
    {
        if (m_bUseLocalHost == true)
            return restUrlLocalHost;
        else
            return restUrlOnline;
    }

    /// <summary>
    /// Appends a message to the on-screen text and writes it in full to the Unity log.
    /// </summary>
    void ShowFeedback(string strFeedback)
    {
        // Only the first 100 characters reach the screen. A 250-character reply shows its first
        // 100 on screen, while Debug.Log still gets all 250.
        string strShort = strFeedback.Length > 100 ? strFeedback.Substring(0, 100) : strFeedback;
        m_guiText.text += strShort;
        m_guiText.text += "\n";
        Debug.Log(strFeedback);
    }

    // Shows only the target url of a command, so keys and passwords stay out of the log.
    static string CommandTarget(string strCommand)
    {
        // A null or empty command is returned as it is.
        if (String.IsNullOrEmpty(strCommand))
            return strCommand;
        // Everything after the last space is kept. For the commands built here, that is the
        // trailing service URL. With no space at all, LastIndexOf gives -1, the start becomes 0,
        // and the whole string is returned.
        return strCommand.Substring(strCommand.LastIndexOf(' ') + 1);
    }

    /// <summary>
    /// Registers an account by relaying a curl POST whose JSON body holds the username and
    /// password. It then stores the objectId and sessionToken from the reply in the caller's
    /// Hashtable.
    /// </summary>
    IEnumerator SignUp(System.Collections.Hashtable hashSignUpResults, string strAppId, string strRestApiKey, string strUsername, string strPassword)
    {
        Debug.Log("SignUp_Rest");
        string strCurl = "curl -X POST ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        strCurl += "-H \"X-Parse-Revocable-Session: 1\" ";
        strCurl += "-H \"Content-Type: application/json\" ";
        strCurl += "-d '{\"username\":\"{Username}\",\"password\":\"{Password}\"}' ";
        strCurl += "https://api.parse.com/1/users";

        // Each placeholder is replaced over the whole string in this order, and each value is
        // inserted exactly as given.
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Username}", strUsername);
        strCurl = strCurl.Replace("{Password}", strPassword);
        
        // A holder object is used because iterator methods cannot take out or ref parameters;
        // PostExecCommand writes the reply into m_str.
        CoreLibs.Core.MvString msFeedback = new MvString(String.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
        
        // If the reply lacks a field, its entry is set to an empty string rather than left
        // missing.
        hashSignUpResults["objectId"]     = QueryStringFromJSon("objectId", msFeedback.m_str);
        hashSignUpResults["sessionToken"] = QueryStringFromJSon("sessionToken", msFeedback.m_str);
    }

    /// <summary>
    /// Sends a complete command line to the relay and waits for the answer. Afterwards
    /// msFeedback.m_str holds either the response body or an error message. Callers start it with
    /// yield return StartCoroutine so that m_str is final when they read it.
    /// </summary>
    IEnumerator PostExecCommand(MvString msFeedback, string strCommand, string strRestUrl)
    {
        // Only the URL part is shown, because the full command carries the keys and password.
        ShowFeedback(CommandTarget(strCommand) + "\n");

        // The whole command text is encoded, including headers and body, not just the URL.
        string strCurlEncoded = IncrementalCrypter.IncrementalStringEncodeFlash(strCommand);

        // The encoded text is URL-escaped before being placed in the form field.
        string strCurlEscapedEncoded = WWW.EscapeURL(strCurlEncoded);

        WWWForm form = new WWWForm();
        form.AddField("restmessage", strCurlEscapedEncoded);

        WWW download = new WWW(strRestUrl, form);

        // Yielding the WWW object suspends this coroutine until the request completes or fails.
        yield return download;
        
        // An error replaces the body, so callers always receive a string, and it never contains a
        // parsed field.
        if (!String.IsNullOrEmpty(download.error))
        {
            msFeedback.m_str = "Error downloading: " + download.error;
        }
        else
        {
            msFeedback.m_str = download.text;
        }
    }

    /// <summary>
    /// Logs in by relaying a curl GET. Because of -G, curl moves the --data-urlencode pairs into
    /// the URL query string. The reply's objectId and sessionToken are stored under the same keys
    /// that SignUp uses.
    /// </summary>
    IEnumerator SignIn(System.Collections.Hashtable hashSignInResults, string strAppId, string strRestApiKey, string strUsername, string strPassword)
    {
        Debug.Log("SignIn_Rest");
        string strCurl = "curl -X GET ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        strCurl += "-H \"X-Parse-Revocable-Session: 1\" ";
        strCurl += "-G --data-urlencode 'username={Username}' ";
        strCurl += "--data-urlencode 'password={Password}' ";
        strCurl += "https://api.parse.com/1/login";

        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Username}", strUsername);
        strCurl = strCurl.Replace("{Password}", strPassword);

        MvString msFeedback = new MvString(String.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);

        hashSignInResults["objectId"] = QueryStringFromJSon("objectId", msFeedback.m_str);
        hashSignInResults["sessionToken"] = QueryStringFromJSon("sessionToken", msFeedback.m_str);
    }

    /// <summary>
    /// Removes a user account; it needs the objectId and sessionToken stored by SignIn or SignUp
    /// for that same user. The reply is only shown.
    /// </summary>
    IEnumerator DeleteUser(string strAppId, string strRestApiKey, string strObjectId_of_user, string strSessionToken)
    {
        Debug.Log("DeleteUser");
        string strCurl = "curl -X DELETE ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        strCurl += "-H \"X-Parse-Session-Token: {sessionToken}\" ";
        strCurl += "https://api.parse.com/1/users/{ObjectId_of_user}";

        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{ObjectId_of_user}", strObjectId_of_user);
        strCurl = strCurl.Replace("{sessionToken}", strSessionToken);

        MvString msFeedback = new MvString(String.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
    }   


    /// <summary>
    /// Creates an object of the given class by relaying a curl POST with the JSON as its body. The
    /// new object's objectId and createdAt are stored in the caller's Hashtable.
    /// </summary>
    IEnumerator CreateObjectAppScope(Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname, string strJsonData)
    {
        Debug.Log("CreateObjectAppScope");

        string strCurl = "curl -X POST ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        strCurl += "-H \"Content-Type: application/json\" ";
        strCurl += "-d '{JsonData}' ";
        strCurl += "https://api.parse.com/1/classes/{Classname}";

        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Classname}", strClassname);
        // {JsonData} is substituted last, so any placeholder-like text inside the JSON is left as
        // it is.
        strCurl = strCurl.Replace("{JsonData}", strJsonData);
        
        MvString msFeedback = new MvString(String.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);

        hasCreateObjectResults["objectId"]  = QueryStringFromJSon("objectId", msFeedback.m_str);
        hasCreateObjectResults["createdAt"] = QueryStringFromJSon("createdAt", msFeedback.m_str);
    }

    /// <summary>
    /// Performs the same encode, escape, post and wait steps as PostExecCommand, but posts to a
    /// relay URL chosen by the caller.
    /// </summary>
    IEnumerator Curl(MvString msFeedback, string strCommand, string strRestUrl)
    {
        ShowFeedback(CommandTarget(strCommand) + "\n");

        string strCurlEncoded = IncrementalCrypter.IncrementalStringEncodeFlash(strCommand);
        string strCurlEscapedEncoded = WWW.EscapeURL(strCurlEncoded);

        WWWForm form = new WWWForm();
        form.AddField("restmessage", strCurlEscapedEncoded);

        WWW download = new WWW(strRestUrl, form);

        yield return download;
        if (!String.IsNullOrEmpty(download.error))
        {
            msFeedback.m_str = "Error downloading: " + download.error;
        }
        else
        {
            msFeedback.m_str = download.text;
        }
    }

    /// <summary>
    /// Lists a class's objects by calling the service URL directly through WWW, with no relay and
    /// no encoding step. The reply is only shown.
    /// </summary>
    IEnumerator RetrieveObjectsAppScopeNoCurl(Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname)
    {
        WWWForm form = new WWWForm();
        string strUrl = "https://api.parse.com/1/classes/{Classname}";
        strUrl = strUrl.Replace("{Classname}", strClassname);

        // form.headers gives a new dictionary on each read, so the entries go into one copy; no
        // body, so the request is a GET.
        Dictionary<string,string> headers = form.headers;
        headers["Method"] = "GET";
        headers["X-Parse-Application-Id"] = strAppId;
        headers["X-Parse-REST-API-Key"] = strRestApiKey;

        // The app id and API key travel as real HTTP headers here, not inside a command string.
        WWW download = new WWW(strUrl, null, headers);

        yield return download;
        // The reply is handled the same way as in PostExecCommand: either an error message or the
        // body.
        MvString msFeedback = new MvString(String.Empty);
        if (!String.IsNullOrEmpty(download.error))
        {
            msFeedback.m_str = "Error downloading: " + download.error;
        }
        else
        {
            msFeedback.m_str = download.text;
        }

        ShowFeedback(msFeedback.m_str);
    }

    /// <summary>
    /// Lists all objects of a class through the relay with a curl GET; the reply is only shown.
    /// </summary>
    IEnumerator RetrieveObjectsAppScope(Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname)
    {
        Debug.Log("RetrieveObjectsAppScope");

        string strCurl = "curl -X GET ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        strCurl += "https://api.parse.com/1/classes/{Classname}";

        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Classname}", strClassname);

        MvString msFeedback = new MvString(String.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
    }


    /// <summary>
    /// Fetches a single object by class and objectId, such as the objectId stored by
    /// CreateObjectAppScope. The reply is only shown.
    /// </summary>
    IEnumerator RetrieveObjectAppScope(Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname, string strObjectId)
    {
        Debug.Log("RetrieveObjectAppScope");
        
        string strCurl = "curl -X GET ";
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" ";
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" ";
        strCurl += "https://api.parse.com/1/classes/{Classname}/{ObjectId}";

        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Classname}", strClassname);
        strCurl = strCurl.Replace("{ObjectId}", strObjectId);

        MvString msFeedback = new MvString(String.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
    }

    /// <summary>
    /// Deletes a single object by class and objectId through the relay with a curl DELETE. The
    /// reply is only shown.
    /// </summary>
    IEnumerator DeleteObject(string strAppId, string strRestApiKey, string strClassname, string strObjectId)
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

        MvString msFeedback = new MvString(String.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
    }
}
