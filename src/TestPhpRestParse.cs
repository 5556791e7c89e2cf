/*
 * Exercises a Parse REST backend through a relay. Each operation builds a curl command string and
 * fills its placeholders by string replacement. All operations except
 * RetrieveObjectsAppScopeNoCurl then hand the command to PostExecCommand, which encodes it, posts
 * it as the restmessage form field to the URL from GetUrlRestApi, and returns the reply text
 * through an MvString holder. Coroutines cannot take ref or out parameters, so callers pass
 * Hashtables and MvStrings that an operation fills once its request has finished, and
 * QueryStringFromJSon pulls single string values out of those replies. Start clears the GUIText
 * and runs the image test, which chains upload, object creation and retrieval, each step reading
 * the previous step's results.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using CoreLibs;
using CoreLibs.Core;
using CoreLibs.Encryption;

/// <summary>
/// Its coroutines run one after another through yield return StartCoroutine, so each REST step
/// starts only after the previous request has finished and written its results.
/// </summary>
public class TestPhpRestParse : MonoBehaviour
{
    // -----------
    // entry start
    private IEnumerator Start()
    {
        // Cleared first because ShowFeedback only appends; m_guiText must be assigned in the
        // Inspector or this line throws a NullReferenceException.
        m_guiText.text = string.Empty;
        // Start returns IEnumerator, so Unity runs it as a coroutine and it waits here for the
        // whole image sequence.
        yield return StartCoroutine(TestFileHandling_withImage());
    }
    // -----------

    private IEnumerator TestFileHandling()
    {
        // Filled by UploadTextToFile with the server's name and url for the file; it is read only
        // after the yield below, when the upload coroutine has finished.
        Hashtable hasUploadFileResults = new Hashtable();
        yield return StartCoroutine(UploadTextToFile(hasUploadFileResults, m_strAppId, m_strRestApiKey, m_strTestFilenameText1, m_strTestText1));

        // create object with file reference
        string strJsonDataWithFileReference = "{\"textFile\": {\"name\": \"" + (string)hasUploadFileResults["ParsePrefixedFilename"] + "\", \"__type\": \"File\"}}";
        // Receives objectId and createdAt. The object created next carries a textFile field that
        // points at the uploaded file by its server-assigned name, so the upload must complete
        // before this step.
        Hashtable hashCreateObjectAppScopeResults = new Hashtable();
        yield return StartCoroutine(CreateObjectAppScope(hashCreateObjectAppScopeResults, m_strAppId, m_strRestApiKey, m_strTestClassname, strJsonDataWithFileReference));

        // retrieve object
        Hashtable hashRetrieveObjectAppScopeResults = new Hashtable();
        // If creation failed, objectId is an empty string and the request goes to the class URL
        // with a trailing slash.
        yield return StartCoroutine(RetrieveObjectAppScope(hashRetrieveObjectAppScopeResults, m_strAppId, m_strRestApiKey, m_strTestClassname, (string)hashCreateObjectAppScopeResults["objectId"]));

        // These are the first "name" and "url" strings found in the retrieved object's JSON; a
        // missing key gives an empty string.
        string strParsePrefixedFilename = QueryStringFromJSon("name", (string)hashRetrieveObjectAppScopeResults["result"]);
        string strUrl = QueryStringFromJSon("url", (string)hashRetrieveObjectAppScopeResults["result"]);
        ShowFeedback("ParsePrefixedFilename: " + strParsePrefixedFilename);
        ShowFeedback("Retrieved Url:" + strUrl);

        // load file from URL --> load text (uses WWW)
        MvString msFeedback = new MvString(string.Empty);
        MvString msLoadedText = new MvString(string.Empty);
        // Fetches the file content straight from the retrieved URL, without the relay. Errors land
        // in msFeedback, which is not shown here, so a failed load prints an empty line.
        yield return StartCoroutine(LoadTextFromTextFile(msFeedback, msLoadedText, strUrl));
        ShowFeedback(msLoadedText.m_str);

        // clean
        yield return StartCoroutine(DeleteFile(m_strAppId, m_strMasterKey, strParsePrefixedFilename));
    }

    /// <summary>
    /// Follows the same chain as TestFileHandling, but uploads an image with curl's --data-binary,
    /// and ends after showing the retrieved name and url.
    /// </summary>
    private IEnumerator TestFileHandling_withImage()
    {
        Hashtable hasUploadFileResults = new Hashtable();
        // The image is stored under m_strTestFilenameTgtImage with content type image/png.
        yield return StartCoroutine(UploadImageFromServerToParseFile(hasUploadFileResults, m_strAppId, m_strRestApiKey, m_strTestFilenameTgtImage, m_strTestFilenameSrcImage, m_strTestImageTypeFileExtension));

        // create object with file reference
        string strJsonDataWithFileReference = "{\"textFile\": {\"name\": \"" + (string)hasUploadFileResults["ParsePrefixedFilename"] + "\", \"__type\": \"File\"}}";
        Hashtable hashCreateObjectAppScopeResults = new Hashtable();
        // The image reference goes in a field named textFile, the same JSON shape the text test
        // uses.
        yield return StartCoroutine(CreateObjectAppScope(hashCreateObjectAppScopeResults, m_strAppId, m_strRestApiKey, m_strTestClassname, strJsonDataWithFileReference));

        // retrieve object
        Hashtable hashRetrieveObjectAppScopeResults = new Hashtable();
        yield return StartCoroutine(RetrieveObjectAppScope(hashRetrieveObjectAppScopeResults, m_strAppId, m_strRestApiKey, m_strTestClassname, (string)hashCreateObjectAppScopeResults["objectId"]));

        string strParsePrefixedFilename = QueryStringFromJSon("name", (string)hashRetrieveObjectAppScopeResults["result"]);
        string strUrl = QueryStringFromJSon("url", (string)hashRetrieveObjectAppScopeResults["result"]);
        ShowFeedback("ParsePrefixedFilename: " + strParsePrefixedFilename);
        ShowFeedback("Retrieved Url:" + strUrl);

        MvString msFeedback = new MvString(string.Empty);
        MvString msLoadedText = new MvString(string.Empty);
    }

    // -----------
    // super utils

    private IEnumerator PostExecCommand(MvString msFeedback, string strCommand, string strRestUrl)
    {
        // Only the displayed copy is redacted; the command that is encoded and posted below still
        // carries the real keys and passwords.
        ShowFeedback(RedactSecrets(strCommand) + "\n");
        // The command is passed through IncrementalStringEncodeFlash, and that result is
        // URL-escaped before it becomes the restmessage field.
        string strCurlEncoded = CoreLibs.Encryption.IncrementalCrypter.IncrementalStringEncodeFlash(strCommand);
        string strCurlEscapedEncoded = WWW.EscapeURL(strCurlEncoded);

        WWWForm form = new WWWForm();
        form.AddField("restmessage", strCurlEscapedEncoded);
        // Passing a WWWForm makes WWW send a POST, and the request starts at once.
        WWW download = new WWW(strRestUrl, form);

        // Suspends until the response or an error arrives.
        yield return download;

        // A network or HTTP failure does not throw. The error text comes back in msFeedback, so
        // callers parse it like a reply, and QueryStringFromJSon yields empty strings for the keys
        // it lacks.
        if (!string.IsNullOrEmpty(download.error))
        {
            msFeedback.m_str = "Error downloading: " + download.error;
        }
        else
        {
            /* Show result as text */
            msFeedback.m_str = download.text;
        }
    }

    /// <summary>
    /// Plain GET of a URL into msLoadedText; msFeedback gets text only on error, and msLoadedText
    /// is then left as it was.
    /// </summary>
    private IEnumerator LoadTextFromTextFile(MvString msFeedback, MvString msLoadedText, string strTextFileUrl)
    {
        Debug.Log("LoadTextFromTextFile");
        // Only logs when the URL does not end in .txt, and the download still proceeds. A URL
        // shorter than four characters makes Substring throw ArgumentOutOfRangeException.
        if (strTextFileUrl.Substring(strTextFileUrl.Length - 4) != ".txt")
        {
            Debug.LogError("Filename of plain textfile should end with .txt");
        }

        WWW download = new WWW(strTextFileUrl);

        yield return download;

        if (!string.IsNullOrEmpty(download.error))
        {
            msFeedback.m_str = "Error downloading: " + download.error;
        }
        else
        {
            /* Show result as text */
            msLoadedText.m_str = download.text;
        }
    }


    private string QueryStringFromJSon(string strKey, string strJson)
    {
        string strRet = string.Empty;
        // This is a substring match, so "name" also matches inside "username", and a key that
        // first appears inside an earlier value is found there.
        int iIndexName = strJson.IndexOf(strKey);
        if (iIndexName != -1)
        {
            int iIndexNameAssignSign = strJson.IndexOf(":", iIndexName);
            if (iIndexNameAssignSign != -1)
            {
                // A non-string value is skipped over: for "count":5,"x":"y" and key count, the
                // next quoted text, x, is returned.
                int iIndexNameQuoteFirst = strJson.IndexOf('"', iIndexNameAssignSign + 1);
                if (iIndexNameQuoteFirst != -1)
                {
                    // An escaped quote inside the value ends the result early.
                    int iIndexNameQuoteLast = strJson.IndexOf('"', iIndexNameQuoteFirst + 1);
                    if (iIndexNameQuoteLast != -1)
                    {
                        strRet = strJson.Substring(iIndexNameQuoteFirst + 1, iIndexNameQuoteLast - iIndexNameQuoteFirst - 1);
                    }
                }
            }
        }
        // Empty when any of the searches fails to find its character.
        return strRet;
    }

    /// <summary>
    /// Builds a display copy with header secrets and password values replaced by ***; null or empty
    /// input is returned unchanged.
    /// </summary>
    private static string RedactSecrets(string strCommand)
    {
        if (string.IsNullOrEmpty(strCommand))
        {
            return strCommand;
        }
        // Group 1 keeps the header name and its colon-space, and everything up to the next double
        // quote is replaced. So -H "X-Parse-Master-Key: abc" becomes -H "X-Parse-Master-Key: ***".
        // The Application-Id header is not matched and stays visible.
        string strRedacted = Regex.Replace(strCommand, "(X-Parse-(REST-API-Key|Master-Key|Session-Token): )[^\"]*", "$1***");
        // Covers both the JSON body and the query form, stopping at the first double or single
        // quote: "password":"p" becomes "password":"***", and password=p' becomes password=***'.
        return Regex.Replace(strRedacted, "(password\"?[:=]\"?)[^\"']*", "$1***");
    }

    // -----------
    // special utils


    private static string restUrlLocalHost = "http://localhost/TestRestKii/RestApi.php";
    /// <summary>
    /// GetUrlRestApi returns this relay URL unless m_bUseLocalHost is set.
    /// </summary>
    private static string restUrlOnline = "http://www.restserver.example/RestServer/RestApi.php";

    /// <summary>
    /// Static and false here, and nothing in this class changes it, so every relay call goes to
    /// restUrlOnline.
    /// </summary>
    private static bool m_bUseLocalHost = false;
    private static string GetUrlRestApi()
    {
        if (m_bUseLocalHost)
        {
            return restUrlLocalHost;
        }
        return restUrlOnline;
    }

    // ---------
    // util

    private void ShowFeedback(string strFeedback)
    {
        // The GUI gets at most the first 100 characters of each message, while Debug.Log below
        // gets the whole text; a null message throws on Length.
        string strOutput = (strFeedback.Length > 100) ? strFeedback.Substring(0, 100) : strFeedback;
        m_guiText.text += strOutput; /* append text to guiText */
        m_guiText.text += "\n";          /* append text to guiText */
        Debug.Log(strFeedback);
    }

    /// <summary>
    /// Set in the Inspector; Start and ShowFeedback write to it.
    /// </summary>
    public GUIText m_guiText;
    // -----------

    // ---------
    // new REST

    private string m_strTestImageTypeFileExtension = "png";
    /// <summary>
    /// The source path that curl reads through --data-binary '@...' and the name the file is stored
    /// under; both must end in a dot plus m_strTestImageTypeFileExtension.
    /// </summary>
    private string m_strTestFilenameSrcImage = "screenshot.png";
    private string m_strTestFilenameTgtImage = "screenshot.png";

    /// <summary>
    /// Must end in .txt to pass UploadTextToFile's check.
    /// </summary>
    private string m_strTestFilenameText1 = "TestFilenameText1.txt";
    private string m_strTestText1 = "Dit is Text 1";

    /// <summary>
    /// The app id goes into every request. The REST API key goes into all of them except
    /// DeleteFile, which sends the master key instead.
    /// </summary>
    private string m_strAppId = "YOUR_PARSE_APP_ID";
    private string m_strRestApiKey = "YOUR_PARSE_REST_API_KEY";
    private string m_strMasterKey = "YOUR_PARSE_MASTER_KEY";

    /// <summary>
    /// Two username and password pairs in the shape that SignUp and SignIn take.
    /// </summary>
    private string m_strTestUserName1 = "user123";
    private string m_strTestUserPwd1 = "password123";
    private string m_strTestUserName2 = "user123b";
    private string m_strTestUserPwd2 = "password123b";
    /// <summary>
    /// Class under which the test objects are created, retrieved and deleted.
    /// </summary>
    private string m_strTestClassname = "ZZZZZ_TestClass1";
    private string m_strUserScopePrefix = "ZZZ_User_";
    /// <summary>
    /// A nested sample: jsHelper1 holds scalars, arrays of each scalar type, one jsHelper2 object,
    /// and an array of two jsHelper2-shaped objects, each of which holds two jsHelper3-shaped
    /// objects.
    /// </summary>
    private string m_strTestJsonData =
        "{" +
            "\"jsHelper1\":{" +
                "\"myInt1\":11," +
                "\"myFloat1\":1.12345E+09," +
                "\"myString1\":\"1 Hij zei: /qje bent een giegel/q tegen me\"," +
                "\"myBool1\":true," +
                "\"jsHelper2\":{" +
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
                        "},{" +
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
                            "},{" +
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
                    "},{" +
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
                            "},{" +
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
    /// Creates a user with a POST to /1/users and stores the objectId and sessionToken found in the
    /// reply; either one is empty if the reply lacks it.
    /// </summary>
    private IEnumerator SignUp(Hashtable hashSignUpResults, string strAppId, string strRestApiKey, string strUsername, string strPassword)
    {
        Debug.Log("SignUp_Rest");

        string strCurl = "curl -X POST "; /* QUERY */
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" "; /* Application ID */
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" "; /* REST API Key */
        strCurl += "-H \"X-Parse-Revocable-Session: 1\" "; /* SEND A FLAG WITH THE SIGN UP REQUEST TO RECEIVE A one session token TO USE FOR LATER REST OPERATIONS */
        strCurl += "-H \"Content-Type: application/json\" ";
        // Values go in without escaping, so the username and password must not contain a double or
        // single quote.
        strCurl += "-d '{\"username\":\"{Username}\",\"password\":\"{Password}\"}' "; /* Define Username and Password */
        strCurl += "https://api.parse.com/1/users"; /* signup USER url */
        // Placeholders are replaced in order, so a username containing {Password} would be
        // substituted again, while the password, replaced last, is never rescanned.
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Username}", strUsername);
        strCurl = strCurl.Replace("{Password}", strPassword);

        MvString msFeedback = new MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
        // Parsed from the full reply, not from the 100-character GUI copy.
        hashSignUpResults["objectId"] = QueryStringFromJSon("objectId", msFeedback.m_str);
        hashSignUpResults["sessionToken"] = QueryStringFromJSon("sessionToken", msFeedback.m_str);
    }

    /// <summary>
    /// Logs in with a GET to /1/login, with credentials sent as URL-encoded query parameters, and
    /// returns objectId and sessionToken the way SignUp does.
    /// </summary>
    private IEnumerator SignIn(Hashtable hashSignInResults, string strAppId, string strRestApiKey, string strUsername, string strPassword)
    {
        Debug.Log("SignIn_Rest");

        string strCurl = "curl -X GET "; /* RETRIEVE */
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" "; /* Application ID */
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" "; /* REST API Key */
        strCurl += "-H \"X-Parse-Revocable-Session: 1\" "; /* SEND A FLAG WITH THE SIGN UP REQUEST TO RECEIVE A one session token TO USE FOR LATER REST OPERATIONS */
        strCurl += "-G --data-urlencode 'username={Username}' "; /* Define Username (url encoders necessary, which are shown by the -G flag option) */
        strCurl += "--data-urlencode 'password={Password}' "; /* Define password (url encoders necessary, which are shown by the -G flag option) */
        strCurl += "https://api.parse.com/1/login"; /* login USER url */
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Username}", strUsername);
        strCurl = strCurl.Replace("{Password}", strPassword);

        MvString msFeedback = new MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
        hashSignInResults["objectId"] = QueryStringFromJSon("objectId", msFeedback.m_str);
        hashSignInResults["sessionToken"] = QueryStringFromJSon("sessionToken", msFeedback.m_str);
    }

    /// <summary>
    /// Deletes the user at /1/users/objectId, with the session token from SignUp or SignIn
    /// identifying the caller; the reply is only shown and nothing is returned.
    /// </summary>
    private IEnumerator DeleteUser(string strAppId, string strRestApiKey, string strObjectId_of_user, string strSessionToken)
    {
        Debug.Log("DeleteUser");

        string strCurl = "curl -X DELETE "; /* DELETE a specific USER */
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" "; /* Application ID */
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" "; /* REST API Key */
        strCurl += "-H \"X-Parse-Session-Token: {sessionToken}\" "; /* Session Token to specify user */
        strCurl += "https://api.parse.com/1/users/{ObjectId_of_user}"; /* Specify USER via objectID url */
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{ObjectId_of_user}", strObjectId_of_user);
        strCurl = strCurl.Replace("{sessionToken}", strSessionToken); /* Session Token is specific to a login */

        MvString msFeedback = new MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
    }

    /// <summary>
    /// Posts to /1/logout with the session token; the reply is only shown.
    /// </summary>
    private IEnumerator Logout(string strAppId, string strRestApiKey, string strSessionToken)
    {
        Debug.Log("Logout");

        string strCurl = "curl -X POST "; /* POST */
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" "; /* Application ID */
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" "; /* REST API Key */
        strCurl += "-H \"X-Parse-Session-Token: {sessionToken}\" "; /* Session Token to specify user */
        strCurl += "https://api.parse.com/1/logout"; /* logout USER url */
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{sessionToken}", strSessionToken); /* Session Token is specific to a login */

        MvString msFeedback = new MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
    }

    /// <summary>
    /// POSTs strJsonData as the body to /1/classes/strClassname and returns objectId and createdAt
    /// from the reply.
    /// </summary>
    private IEnumerator CreateObjectAppScope(Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname, string strJsonData /* {strKey1:strValue1,strKey2:strValue2,...) eg: {"score":1337,"cheatMode":false} */)
    {
        Debug.Log("CreateObjectAppScope");

        string strCurl = "curl -X POST "; /* CREATE */
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" "; /* Application ID */
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" "; /* REST API Key */
        strCurl += "-H \"Content-Type: application/json\" ";
        // strJsonData is wrapped in single quotes without escaping, so it must not contain a
        // single quote.
        strCurl += "-d '{JsonData}' ";
        strCurl += "https://api.parse.com/1/classes/{Classname}"; /* Specify Class url */
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Classname}", strClassname);
        // Replaced last, so text inside the JSON is never taken for another placeholder.
        strCurl = strCurl.Replace("{JsonData}", strJsonData);

        MvString msFeedback = new MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
        hasCreateObjectResults["objectId"] = QueryStringFromJSon("objectId", msFeedback.m_str);
        hasCreateObjectResults["createdAt"] = QueryStringFromJSon("createdAt", msFeedback.m_str);
    }

    /// <summary>
    /// Uploads strText as a text/plain file to /1/files/strFilename. It stores the reply's name
    /// under ParsePrefixedFilename, along with its url, and that returned name, not strFilename, is
    /// what TestFileHandling later links and deletes.
    /// </summary>
    private IEnumerator UploadTextToFile(Hashtable hasUploadFileResults, string strAppId, string strRestApiKey, string strFilename, string strText)
    {
        Debug.Log("UploadTextToFile");
        // A mismatch is only logged, and a filename shorter than four characters makes Substring
        // throw.
        if (strFilename.Substring(strFilename.Length - 4) != ".txt")
        {
            Debug.LogError("Filename of plain textfile should end with .txt");
        }
        string strCurl = "curl -X POST "; /* UPLOAD FILE */
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" "; /* Application ID */
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" "; /* REST API Key */
        strCurl += "-H \"Content-Type: text/plain\" ";
        strCurl += "-d '{Text}' "; /* Text content of the file */
        strCurl += "https://api.parse.com/1/files/{Filename}"; /* Specify online location to store and organize uploaded files */
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        // Text is replaced before Filename, so text containing {Filename} would also be
        // substituted.
        strCurl = strCurl.Replace("{Text}", strText);
        strCurl = strCurl.Replace("{Filename}", strFilename);

        MvString msFeedback = new MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
        hasUploadFileResults["ParsePrefixedFilename"] = QueryStringFromJSon("name", msFeedback.m_str);
        hasUploadFileResults["url"] = QueryStringFromJSon("url", msFeedback.m_str);
    }

    /// <summary>
    /// Works like UploadTextToFile, but the body is the file named by strSrcFilename and the
    /// content type is image/ plus strExtension.
    /// </summary>
    private IEnumerator UploadImageFromServerToParseFile(Hashtable hasUploadFileResults, string strAppId, string strRestApiKey, string strTgtFilename, string strSrcFilename, string strExtension)
    {
        Debug.Log("UploadImageFromServerToParseFile");
        string strDotExtension = "." + strExtension;
        // Compares the last four characters with a dot plus strExtension, so the check can pass
        // only for a three-letter extension such as png; a mismatch is logged and the upload
        // continues.
        if (strSrcFilename.Substring(strSrcFilename.Length - 4) != strDotExtension)
        {
            Debug.LogError("invalid extension of filename");
        }
        if (strTgtFilename.Substring(strTgtFilename.Length - 4) != strDotExtension)
        {
            Debug.LogError("invalid extension of filename");
        }
        string strCurl = "curl -X POST "; /* UPLOAD FILE */
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" "; /* Application ID */
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" "; /* REST API Key */
        strCurl += "-H \"Content-Type: image/{FileExtension}\" ";
        // curl's @ prefix makes it read the body from the file at that path instead of sending the
        // literal text.
        strCurl += "--data-binary '@{SrcFilename}' "; /* Where File is located on system */
        strCurl += "https://api.parse.com/1/files/{TgtFilename}"; /* Specify online location to store and organize uploaded files */
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{SrcFilename}", strSrcFilename);
        strCurl = strCurl.Replace("{TgtFilename}", strTgtFilename);
        strCurl = strCurl.Replace("{FileExtension}", strExtension);

        MvString msFeedback = new MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
        hasUploadFileResults["ParsePrefixedFilename"] = QueryStringFromJSon("name", msFeedback.m_str);
        hasUploadFileResults["url"] = QueryStringFromJSon("url", msFeedback.m_str);
    }

    /// <summary>
    /// Removes a stored file by its server-assigned name. It authenticates with the master key
    /// header, which RedactSecrets masks, instead of the REST API key.
    /// </summary>
    private IEnumerator DeleteFile(string strAppId, string strMasterKey, string strParsePrefixedFilename)
    {
        Debug.Log("DeleteFile");
        string strCurl = "curl -X DELETE "; /* DELETE A FILE */
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" "; /* Application ID */
        strCurl += "-H \"X-Parse-Master-Key: {MASTER_KEY}\" "; /* Master Key */
        strCurl += "https://api.parse.com/1/files/{ParsePrefixedFilename}"; /* Specify File url */
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{MASTER_KEY}", strMasterKey);
        strCurl = strCurl.Replace("{ParsePrefixedFilename}", strParsePrefixedFilename);

        MvString msFeedback = new MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
    }

    /// <summary>
    /// Same steps and result as PostExecCommand: a redacted display, an encoded and escaped
    /// restmessage POST to strRestUrl, then the reply or error text in msFeedback.
    /// </summary>
    private IEnumerator Curl(MvString msFeedback, string strCommand, string strRestUrl)
    {
        ShowFeedback(RedactSecrets(strCommand) + "\n");
        string strCurlEncoded = CoreLibs.Encryption.IncrementalCrypter.IncrementalStringEncodeFlash(strCommand);
        string strCurlEscapedEncoded = WWW.EscapeURL(strCurlEncoded);

        WWWForm form = new WWWForm();
        form.AddField("restmessage", strCurlEscapedEncoded);
        WWW download = new WWW(strRestUrl, form);

        yield return download;

        if (!string.IsNullOrEmpty(download.error))
        {
            msFeedback.m_str = "Error downloading: " + download.error;
        }
        else
        {
            /* Show result as text */
            msFeedback.m_str = download.text;
        }
    }

    /// <summary>
    /// Calls the class endpoint directly with WWW instead of through the relay, setting the Parse
    /// headers on the request itself, and only shows the reply.
    /// </summary>
    private IEnumerator RetrieveObjectsAppScopeNoCurl(Hashtable hasCreateObjectResults, string strAppId, string strRestApiKey, string strClassname)
    {
        WWWForm form = new WWWForm();

        string strUrl = "https://api.parse.com/1/classes/{Classname}"; /* Specify Class url */
        strUrl = strUrl.Replace("{Classname}", strClassname);
        Dictionary<string, string> headers = form.headers; /* a new dictionary on each read */
        headers["Method"] = "GET"; /* RETRIEVE */
        headers["X-Parse-Application-Id"] = strAppId; /* Application ID */
        headers["X-Parse-REST-API-Key"] = strRestApiKey; /* REST API Key */
        WWW download = new WWW(strUrl, null, headers); /* no body: a GET */

        yield return download;

        // The holder here only carries the error or success text to ShowFeedback.
        MvString msFeedback = new MvString(string.Empty);
        if (!string.IsNullOrEmpty(download.error))
        {
            msFeedback.m_str = "Error downloading: " + download.error;
        }
        else
        {
            /* Show result as text */
            msFeedback.m_str = download.text;
        }

        ShowFeedback(msFeedback.m_str);
    }

    /// <summary>
    /// GETs the class listing through the relay and stores the raw reply under result without
    /// parsing it.
    /// </summary>
    private IEnumerator RetrieveObjectsAppScope(Hashtable hasRetrieveObjectResults, string strAppId, string strRestApiKey, string strClassname)
    {
        Debug.Log("RetrieveObjectsAppScope");
        string strCurl = "curl -X GET "; /* RETRIEVE OBJECT(S) */
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" "; /* Application ID */
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" "; /* REST API Key */
        strCurl += "https://api.parse.com/1/classes/{Classname}"; /* Specify a Class url */
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Classname}", strClassname);

        MvString msFeedback = new MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        // Stored before display, so callers get the full text even though ShowFeedback truncates
        // to 100 characters.
        hasRetrieveObjectResults["result"] = msFeedback.m_str;
        ShowFeedback(msFeedback.m_str);
    }

    /// <summary>
    /// Same as RetrieveObjectsAppScope, but for one object at /classes/name/objectId; callers pull
    /// name and url out of result.
    /// </summary>
    private IEnumerator RetrieveObjectAppScope(Hashtable hasRetrieveObjectResults, string strAppId, string strRestApiKey, string strClassname, string strObjectId)
    {
        Debug.Log("RetrieveObjectAppScope");
        string strCurl = "curl -X GET "; /* RETRIEVE OBJECT(S) */
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" "; /* Application ID */
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" "; /* REST API Key */
        strCurl += "https://api.parse.com/1/classes/{Classname}/{ObjectId}"; /* Specify Object url */
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Classname}", strClassname);
        strCurl = strCurl.Replace("{ObjectId}", strObjectId);

        MvString msFeedback = new MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        hasRetrieveObjectResults["result"] = msFeedback.m_str;
        ShowFeedback(msFeedback.m_str);
    }

    /// <summary>
    /// DELETEs one object by class and objectId using the REST API key; the reply is only shown.
    /// </summary>
    private IEnumerator DeleteObject(string strAppId, string strRestApiKey, string strClassname, string strObjectId)
    {
        Debug.Log("DeleteObject");
        string strCurl = "curl -X DELETE "; /* DELETE OBJECT */
        strCurl += "-H \"X-Parse-Application-Id: {APP_ID}\" "; /* Application ID */
        strCurl += "-H \"X-Parse-REST-API-Key: {APP_KEY}\" "; /* REST API Key */
        strCurl += "https://api.parse.com/1/classes/{Classname}/{ObjectId}"; /* Specify Object url */
        strCurl = strCurl.Replace("{APP_ID}", strAppId);
        strCurl = strCurl.Replace("{APP_KEY}", strRestApiKey);
        strCurl = strCurl.Replace("{Classname}", strClassname);
        strCurl = strCurl.Replace("{ObjectId}", strObjectId);

        MvString msFeedback = new MvString(string.Empty);
        yield return StartCoroutine(PostExecCommand(msFeedback, strCurl, GetUrlRestApi()));

        ShowFeedback(msFeedback.m_str);
    }

}
