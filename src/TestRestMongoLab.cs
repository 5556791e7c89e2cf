/*
 * Exercises a MongoDB-style REST backend and a PHP file server from inside a Unity scene. Start
 * initialises the helper components with the REST URLs and the ShowFeedback callback, then DoTests
 * runs one chosen test coroutine. Each test builds its input (JSON text, a serialised TestA, a
 * MongoUser or a screenshot texture), starts a helper coroutine and then logs the values the
 * helper left in MvString, MvInt or MvBool holders. Several tests chain steps, such as creating a
 * user or uploading a file and then passing the resulting object id or URLs on to a delete, load
 * or email step.
 */
using UnityEngine;
using System.Collections.Generic;

using CoreLibs.FenviBex;
using CoreLibs.Memory;
using CoreLibs.Core;


public class TestRestMongoLab : MonoBehaviour 
{

   /// <summary>
   /// Small test record that serialises itself through ILocalStreamFb. Its stream keys ("sd1",
   /// "sd2", "nd3", "booltje") are also the field names that the where conditions in the querying
   /// tests filter and sort on.
   /// </summary>
   public class TestA : INiffializeFb
   {
      /// <summary>
      /// Chunk tag that Niffialize opens and closes around the fields, so a stored TestA can be
      /// recognised when it is read back.
      /// </summary>
      private const string m_strChunk = "tstA";

      /// <summary>
      /// Metadata block serialised ahead of the data fields; after a load from the server, its
      /// object id can be read through GetObjectId, as TestQueryMongoUsers does for MongoUser.
      /// </summary>
      public MongoMeta m_mongoMeta = new MongoMeta();
      public string m_strData1 = "1";
      public string m_strData2 = "2";
      public int m_nData3 = 3;
      public bool m_bBooltje = true;

      /// <summary>
      /// Keeps the default field values ("1", "2", 3, true). TestUploadAndLoadObjectToLinkedFile
      /// relies on them to tell a failed load from a successful one.
      /// </summary>
      public TestA()
      {
      }

      /// <summary>
      /// m_bBooltje is not a parameter and keeps its default of true.
      /// </summary>
      public TestA(string strData1, string strData2, int nData3)
      {
         m_strData1 = strData1;
         m_strData2 = strData2;
         m_nData3 = nData3;
      }

      /// <summary>
      /// Compares only the three data fields; m_bBooltje and m_mongoMeta are ignored, so a record
      /// loaded from a linked file can match even without metadata. other must not be null, because
      /// its fields are read without a check.
      /// </summary>
      public bool IsEqual(TestA other)
      {
         return (m_strData1 == other.m_strData1 && m_strData2 == other.m_strData2 && m_nData3 == other.m_nData3);
      }

      public void Display()
      {
         Debug.Log("sd1:" + m_strData1 + ",sd2:" + m_strData2 + ",nd3:" + m_nData3.ToString());
      }
      
      /// <summary>
      /// One method serves both writing and reading: each rw call receives the current value and
      /// returns the value to keep. The order of the calls defines the layout, so fields must be
      /// added or reordered the same way on both sides. If StartChunk fails, it returns false at
      /// once and no field is touched.
      /// </summary>
      public bool Niffialize(ILocalStreamFb localStream)
      { 
         if (localStream.StartChunk(m_strChunk) == false) { return false; }

         m_mongoMeta.Niffialize(localStream);
         m_strData1 = localStream.rwString(m_strData1, "sd1");       
         m_strData2 = localStream.rwString(m_strData2, "sd2");       
         m_nData3 = localStream.rwInt(m_nData3, "nd3");
         m_bBooltje = localStream.rwBool(m_bBooltje, "booltje");

         localStream.EndChunk();
         return true;
      }
   }


   /// <summary>
   /// Helper components assigned in the inspector. Awake only reports the first missing one; the
   /// later checks are skipped.
   /// </summary>
   public MongoCore m_mongoCore;
   public MongoNiff m_mongoNiff;
   public MongoFileLinks m_mongoFileLinks;
   public MongoMisc m_mongoMisc;
   public PhpUtils m_phpUtils;

   /// <summary>
   /// Selects which of the two REST endpoints MongoCore uses. It is passed to MongoCore.Init in
   /// Start, so it must be set before play starts.
   /// </summary>
   private bool m_bUseBinaryRestApi = false;

   public GameObject m_goTestCube;

   /// <summary>
   /// Base URL of the PHP file server. The upload and delete script names below are passed
   /// separately and combined by PhpUtils and MongoFileLinks.
   /// </summary>
   string m_strUrlFileServer = "http://files.example/HotServers/LittleBikers2/FileServer";
   string m_strPhpUploadImage = "UploadImage.php";
   string m_strPhpUploadText = "UploadText.php";
   string m_strPhpDeleteFile = "DeleteFile.php";

   /// <summary>
   /// Target pages placed in the emailed links by SendPartialUpdateLink: one for a password reset
   /// and one for account validation.
   /// </summary>
   string m_strUrlResetPassword = "http://www.game.example/LittleBikers2/en/TrackMaker/ResetPassword";
   string m_strUrlValidateRegistration = "http://www.game.example/LittleBikers2/en/TrackMaker/ValidateRegistration";
   string m_strUrlEmailRestLink = "http://www.game.example/HotServers/LittleBikers2/RestServer/EmailRestLink.php";
   string m_strUrlSendMail = "http://www.game.example/HotServers/LittleBikers2/RestServer/Email.php";


   string m_strUrlBinaryRestApi =     "http://www.game.example/HotServers/LittleBikers2_2/RestServer/BinaryRestApi.php";
   string m_strUrlNonBinaryRestApi =  "http://www.game.example/HotServers/LittleBikers2_2/RestServer/NonBinaryRestApi.php";
   /// <summary>
   /// Passed unchanged to MongoCore.Init as its last argument.
   /// </summary>
   bool m_bUseLocalDatabase = true;
   string m_strUrlSalt = "http://www.game.example/HotServers/LittleBikers2/RestServer/Salt.php";
   string m_strDatabasename = "littlebikers";
   /// <summary>
   /// Test collections share the "zzzz_" prefix. Tests that create objects add new documents on
   /// every run and never remove them, except TestDeleteObject and
   /// TestUploadAndDeleteObjectLinkedFile.
   /// </summary>
   string m_strCollectionUsers = "zzzz_test_users";
   string m_strCollectionTest1 = "zzzz_test1";
   string m_strCollectionTest2 = "zzzz_test2";
   string m_strCollectionTest1_in = "zzzz_test1_in";
   string m_strCollectionTestA1 = "zzzz_testA1";
   string m_strCollectionTestLinkedTextFiles1 = "zzzz_testLinkTextFiles1";
   string m_strCollectionTestLinkedJpgFiles1 = "zzzz_testLinkJpgFiles1";
   string m_strCollectionTestLinkedPngFiles1 = "zzzz_testLinkPngFiles1";
   string m_strTestEmail = "tester@mail.example";


   /// <summary>
   /// Returning early only skips the remaining checks. Unity still calls Start, which would then
   /// fail on the null component, so the first logged error is the one to look at.
   /// </summary>
   void Awake()
   {
      if (m_mongoCore == null)   { Debug.LogError("m_mongoCore == null"); return; }
      if (m_mongoNiff == null)   { Debug.LogError("m_mongoNiff == null"); return; }
      if (m_mongoFileLinks == null) { Debug.LogError("m_mongoFileLinks == null"); return; }
      if (m_mongoMisc == null) { Debug.LogError("m_mongoMisc == null"); return; }
      if (m_phpUtils == null) { Debug.LogError("m_phpUtils == null"); return; }

      if (m_goTestCube == null) { Debug.LogError("m_goTestCube == null"); return; }
   }

   /// <summary>
   /// Returns the binary or non-binary REST URL, depending on m_bUseBinaryRestApi.
   /// </summary>
   private string GetUrlRestApi()
   {
      return (m_bUseBinaryRestApi ? m_strUrlBinaryRestApi : m_strUrlNonBinaryRestApi);
   }

   /// <summary>
   /// The Init calls must come before any test coroutine starts, because every test goes through
   /// these components. ShowFeedback is handed in as the channel for their status messages.
   /// </summary>
   void Start()
   {
      m_mongoCore.Init(m_strUrlBinaryRestApi, m_strUrlNonBinaryRestApi, ShowFeedback, m_bUseBinaryRestApi, m_bUseLocalDatabase);
      m_mongoNiff.Init(ShowFeedback);
      m_mongoFileLinks.Init(ShowFeedback);
      m_mongoMisc.Init(ShowFeedback);

      StartCoroutine(DoTests());
   }

   public void ShowFeedback(string str)
   {
      Debug.Log(str);
   }
   
   /// <summary>
   /// The single place that picks which test runs. To run another one, replace TestDeleteObject
   /// here. The half-second wait gives the scene time to settle after Start before the first
   /// request goes out.
   /// </summary>
   System.Collections.IEnumerator DoTests()
   {       
      yield return new WaitForSeconds(0.5f);

      yield return StartCoroutine(TestDeleteObject());      
      yield return null;
   }
   
   /// <summary>
   /// Sends a raw curl command line as text to the REST API script. The {MongoServer} and {API_KEY}
   /// placeholders are sent as written; nothing in this class fills them in.
   /// </summary>
   System.Collections.IEnumerator Test1()
   {
      string strCurl = "curl -X POST ";
      strCurl += "-H \"Content-Type: application/json\" ";
      strCurl += "-d '{\"biker\":\"Klaas\",\"leveltje\":22}' ";
      strCurl += "{MongoServer}/databases/littlebikers/collections/testcollection2?apiKey={API_KEY}";

      // Iterator methods cannot take ref or out parameters, so results come back through mutable
      // holder objects like this one. They are read only after the yielded coroutine has finished.
      MvString mvStrFeedback = new MvString(string.Empty);
      yield return StartCoroutine(m_mongoCore.PostExecCommand(mvStrFeedback, strCurl, m_strUrlBinaryRestApi));

      ShowFeedback(mvStrFeedback.m_str);
      yield return null;
   }

   public System.Collections.IEnumerator Test2()
   {
      Debug.Log("Get array of AllObjects of a collection / class");
      string strCurl = "curl -X GET ";
      strCurl += "{MongoServer}/databases/littlebikers/collections/testcollection2?apiKey={API_KEY}";

     MvString mvStrFeedback = new MvString(string.Empty);

      yield return StartCoroutine(m_mongoCore.PostExecCommand(mvStrFeedback, strCurl, m_strUrlBinaryRestApi));

      ShowFeedback(mvStrFeedback.m_str);
      yield return null;
   }

   /// <summary>
   /// strObjectId is appended to the path without escaping, so it must already be a plain object
   /// id.
   /// </summary>
   public System.Collections.IEnumerator Test3(string strObjectId)
   {
      Debug.Log("Get object with objectid of collection / class");
      string strCurl = "curl -X GET ";
      strCurl += "{MongoServer}/databases/littlebikers/collections/testcollection2/";
      strCurl += strObjectId;
      strCurl +=  "?apiKey={API_KEY}";

      MvString mvStrFeedback = new MvString(string.Empty);
      yield return StartCoroutine(m_mongoCore.PostExecCommand(mvStrFeedback, strCurl, m_strUrlBinaryRestApi));

      ShowFeedback(mvStrFeedback.m_str);
      yield return null;
   }

   /// <summary>
   /// Creates a two-field document and then sends a whole-document update holding only data2. The
   /// creation failure is only logged; the update is still issued with whatever id the holder
   /// contains (empty on failure).
   /// </summary>
   public System.Collections.IEnumerator TestUpdateObject()
   {
      string strOriginal = "{\"data1\":0,\"data2\":1}";
      MvString mvStrObjectId = new MvString(string.Empty);
      MvString mvStrCreatedAt = new MvString(string.Empty);
      // Fills mvStrObjectId and mvStrCreatedAt. The created-at value is then passed along to the
      // update call.
      yield return StartCoroutine(m_mongoCore.CreateObject(mvStrObjectId, mvStrCreatedAt, m_strDatabasename, m_strCollectionTest1, strOriginal));
      if (mvStrObjectId.m_str == string.Empty)
      {
         Debug.LogError("error: object was not created");
      }

      string strUpdate = "{\"data2\":1111}";
      Debug.Log("Update:" + strUpdate);
      yield return StartCoroutine(m_mongoCore.UpdateObject(mvStrObjectId.m_str, mvStrCreatedAt, m_strDatabasename, m_strCollectionTest1, strUpdate));
   }

   /// <summary>
   /// Same create-then-update flow as TestUpdateObject, but with a TestA that MongoNiff serialises
   /// through its Niffialize method. Only m_strData1 is changed before the update.
   /// </summary>
   public System.Collections.IEnumerator TestUpdateObject2()
   {
      TestA testA = new TestA("aaa", "bbb", 111);
      MvString mvStrObjectId = new MvString(string.Empty);
      MvString mvStrCreatedAt = new MvString(string.Empty);
      yield return StartCoroutine(m_mongoNiff.CreateObject<TestA>(mvStrObjectId, mvStrCreatedAt, m_strDatabasename, m_strCollectionTestA1, testA));
      if (mvStrObjectId.m_str == string.Empty)
      {
         Debug.LogError("error: object was not created");
      }
      testA.m_strData1 = "abc";
      yield return StartCoroutine(m_mongoNiff.UpdateObject<TestA>(mvStrObjectId.m_str, mvStrCreatedAt, m_strDatabasename, m_strCollectionTestA1, testA));
   }


   /// <summary>
   /// Identical to TestUpdateObject except for the final call, so the two tests can be compared:
   /// here only data2 is sent as a partial update, which allows checking that data1 is kept on the
   /// server.
   /// </summary>
   public System.Collections.IEnumerator TestPartialUpdateObject()
   {
      string strOriginal = "{\"data1\":0,\"data2\":1}";
      MvString mvStrObjectId = new MvString(string.Empty);
      MvString mvStrCreatedAt = new MvString(string.Empty);
      yield return StartCoroutine(m_mongoCore.CreateObject(mvStrObjectId, mvStrCreatedAt, m_strDatabasename, m_strCollectionTest1, strOriginal));
      if (mvStrObjectId.m_str == string.Empty)
      {
         Debug.LogError("error: object was not created");
      }

      string strUpdate = "{\"data2\":1111}";
      Debug.Log("Update:" + strUpdate);
      yield return StartCoroutine(m_mongoCore.PartialUpdateObject(mvStrObjectId.m_str, mvStrCreatedAt, m_strDatabasename, m_strCollectionTest1, strUpdate));

   }

   public System.Collections.IEnumerator TestPartialUpdateObject2()
   {
      TestA testA = new TestA("aaa", "bbb", 111);
      MvString mvStrObjectId = new MvString(string.Empty);
      MvString mvStrCreatedAt = new MvString(string.Empty);
      yield return StartCoroutine(m_mongoNiff.CreateObject<TestA>(mvStrObjectId, mvStrCreatedAt, m_strDatabasename, m_strCollectionTestA1, testA));
      if (mvStrObjectId.m_str == string.Empty)
      {
         Debug.LogError("error: object was not created");
      }
      testA.m_strData1 = "abc";
      yield return StartCoroutine(m_mongoNiff.PartialUpdateObject<TestA>(mvStrObjectId.m_str, mvStrCreatedAt, m_strDatabasename, m_strCollectionTestA1, testA));
   }

   /// <summary>
   /// Wrapper that discards the created user's id; other tests call the _Internal version when they
   /// need the id.
   /// </summary>
   public System.Collections.IEnumerator TestCreateMongoUser()
   {
      MvString mvStrObjectId = new MvString(string.Empty);
      yield return StartCoroutine(TestCreateMongoUser_Internal(mvStrObjectId));      
   }

   /// <summary>
   /// Salts the password through the PHP salt script first and creates the user only if a salted
   /// value came back. On failure, the error text is shown and mvStrObjectId stays empty, so a
   /// caller that goes on with that id works with an empty string.
   /// </summary>
   public System.Collections.IEnumerator TestCreateMongoUser_Internal(MvString mvStrObjectId)
   {
      string strPw = "pw3b";
      MvString mvStrSalted = new MvString(string.Empty);
      MvString mvStrError = new MvString(string.Empty);
      yield return StartCoroutine(m_phpUtils.PostExecSalt(mvStrSalted, mvStrError, strPw, m_strUrlSalt));
      if (mvStrSalted.m_str != string.Empty)
      {
         MongoUser mongoUser = new MongoUser();	  
	      mongoUser.m_bEmailVerified = false;	   
         mongoUser.m_strEmail = "tester@mail2.example";	   
         // The salted string returned by the server is stored as the password field; the plain
         // password is never stored in the user object.
         mongoUser.m_strPwdMd5 = mvStrSalted.m_str;
	      mongoUser.m_strUsername = "user123b";
         MvString mvStrCreatedAt = new MvString(string.Empty);
   	   yield return StartCoroutine(m_mongoNiff.CreateObject<MongoUser>(mvStrObjectId, mvStrCreatedAt, m_strDatabasename, m_strCollectionUsers, mongoUser)); 	 
      }
      else
      {
         ShowFeedback(mvStrError.m_str);
      }
	}

   /// <summary>
   /// Creates a fresh user and deletes it again by the id returned from creation. If creation
   /// failed, DeleteObject receives an empty id.
   /// </summary>
   public System.Collections.IEnumerator TestDeleteObject()
   {
     MvString mvStrObjectId = new MvString(string.Empty);
      yield return StartCoroutine(TestCreateMongoUser_Internal(mvStrObjectId));

      MvString mvStrFeedback = new MvString(string.Empty);
      yield return StartCoroutine(m_mongoCore.DeleteObject(mvStrFeedback, m_strDatabasename, m_strCollectionUsers, mvStrObjectId.m_str));
   }

   /// <summary>
   /// Looks up one user by email and one by username. Each result is written into the MongoUser
   /// passed in, so the fields stay at their defaults when nothing matches.
   /// </summary>
   public System.Collections.IEnumerator TestQueryMongoUsers()
   {
      MongoUser mongoUser = new MongoUser();
      
      yield return StartCoroutine(m_mongoMisc.QueryMongoUserFromEmail(mongoUser, m_strDatabasename, m_strCollectionUsers, "querytest@mail.example"));
      ShowFeedback(mongoUser.m_strUsername);

      MongoUser mongoUser2 = new MongoUser();
      yield return StartCoroutine(m_mongoMisc.QueryMongoUserFromUsername(mongoUser2, m_strDatabasename, m_strCollectionUsers, "user123a"));
      ShowFeedback(mongoUser2.m_strUsername);
      ShowFeedback(mongoUser2.m_mongoMeta.GetObjectId());
   }

   /// <summary>
   /// Sends a fixed password to the salt script and logs both outputs; normally one of the two
   /// holders stays empty.
   /// </summary>
   public System.Collections.IEnumerator TestSalting()
   {
      MvString mvStrSalted = new MvString(string.Empty);
      MvString mvStrError = new MvString(string.Empty);
      yield return StartCoroutine(m_phpUtils.PostExecSalt(mvStrSalted, mvStrError, "pw3d", m_strUrlSalt));
      ShowFeedback(mvStrSalted.m_str);
      ShowFeedback(mvStrError.m_str);
   }


#region test querying
   /// <summary>
   /// Inserts four TestA records with fields chosen for the where test below: sd1 values "aaa" to
   /// "daa" and nd3 values 111, 211, 411, 311. Each is serialised to a string first and sent
   /// through MongoCore, not MongoNiff. The same holders are reused, so afterwards they only hold
   /// the last object's id. Every call adds four more documents.
   /// </summary>
   public System.Collections.IEnumerator PrepareTestQuerying(string strCollection)
   {
      TestA testA1 = new TestA("aaa", "dbb", 111);
      TestA testA2 = new TestA("baa", "cbb", 211);
      TestA testA3 = new TestA("caa", "bbb", 411);
      TestA testA4 = new TestA("daa", "abb", 311);

      MvString mvStrObjectId = new MvString(string.Empty);
      MvString mvStrCreatedAt = new MvString(string.Empty);
      MvString mvStrStream = new MvString(string.Empty);

      // Overwrites mvStrStream with the serialised form of testA1 before each create call.
      LocalStreamFbString.StoreToStreamString(mvStrStream, testA1);
      yield return StartCoroutine(m_mongoCore.CreateObject(mvStrObjectId, mvStrCreatedAt, m_strDatabasename, strCollection, mvStrStream.m_str));
      LocalStreamFbString.StoreToStreamString(mvStrStream, testA2);
      yield return StartCoroutine(m_mongoCore.CreateObject(mvStrObjectId, mvStrCreatedAt, m_strDatabasename, strCollection, mvStrStream.m_str));
      LocalStreamFbString.StoreToStreamString(mvStrStream, testA3);
      yield return StartCoroutine(m_mongoCore.CreateObject(mvStrObjectId, mvStrCreatedAt, m_strDatabasename, strCollection, mvStrStream.m_str));
      LocalStreamFbString.StoreToStreamString(mvStrStream, testA4);
      yield return StartCoroutine(m_mongoCore.CreateObject(mvStrObjectId, mvStrCreatedAt, m_strDatabasename, strCollection, mvStrStream.m_str));
   }

   /// <summary>
   /// Creates the four test records and then queries them with a filter and sort, printing each
   /// matching TestA.
   /// </summary>
   public System.Collections.IEnumerator TestQuerying()
   {
      string strCollection = m_strCollectionTest2;

      // create test objects
      yield return StartCoroutine(PrepareTestQuerying(strCollection));

      // retrieve our objects with a specific where condition
      List<TestA> arOutputObjects = new List<TestA>();
      // Both conditions must hold. From one batch: "aaa" fails on sd1; "baa" has nd3 211 < 311;
      // "caa"/411 and "daa"/311 pass. With the descending nd3 order below, they come back as caa
      // then daa, repeated once for each earlier run that added records.
      string strWhere = "{\"sd1\":{$gte:\"baa\"},\"nd3\":{$gte:311}}";
      string strOrder = "{\"nd3\":-1}";
      int nSkip = 0;
      int nLimit = 0;
      MvString strError = new MvString(string.Empty);
      yield return StartCoroutine(m_mongoNiff.RetrieveObjectsForWhereCondition<TestA>(strError, arOutputObjects, m_strDatabasename, strCollection, strWhere, strOrder, string.Empty, nSkip, nLimit));
      for (int a=0; a<arOutputObjects.Count; a++)
      {
         arOutputObjects[a].Display();
      }
   }


   /// <summary>
   /// Fetches every document in the test collection, with no filter, and displays each as a TestA.
   /// </summary>
   public System.Collections.IEnumerator TestQuerying3()
   {
      string strCollection = m_strCollectionTest2;

      // retrieve all objects of the collection
      List<TestA> arOutputObjects = new List<TestA>();
      yield return StartCoroutine(m_mongoNiff.RetrieveObjects<TestA>(arOutputObjects, m_strDatabasename, strCollection));
      for (int a = 0; a < arOutputObjects.Count; a++)
      {
         arOutputObjects[a].Display();
      }
   }

   /// <summary>
   /// Creates one record and then finds it by object id with an $in filter, returning the raw
   /// result text rather than TestA objects.
   /// </summary>
   public System.Collections.IEnumerator TestQuerying_in()
   {
      string strCollection = m_strCollectionTest1_in;

      // create one testobject
      TestA testA1 = new TestA("aaa", "dbb", 111);
      MvString mvStrObjectId = new MvString(string.Empty);
      MvString mvStrCreatedAt = new MvString(string.Empty);
      MvString mvStrStream = new MvString(string.Empty);
      LocalStreamFbString.StoreToStreamString(mvStrStream, testA1);
      yield return StartCoroutine(m_mongoCore.CreateObject(mvStrObjectId, mvStrCreatedAt, m_strDatabasename, strCollection, mvStrStream.m_str));

      // retrieve our objects with a specific where condition
      MvString mvStrFeedback = new MvString(string.Empty);

      // The id is wrapped as {"$oid": ...} so that the server compares it as an ObjectId, not as a
      // plain string. For example, an id of abc gives {"_id":{"$in": [{"$oid":"abc"}]}}.
      string strWhere = "{\"_id\":{\"$in\": [{\"$oid\":\"" + mvStrObjectId.m_str + "\"}]}}";

      // The empty order and projection strings, the zero skip and limit, and the final false are
      // passed as given; the result is written into mvStrFeedback as text.
      yield return StartCoroutine(m_mongoCore.RetrieveObjectsForWhereCondition(mvStrFeedback, m_strDatabasename, strCollection, strWhere, string.Empty, string.Empty, 0, 0, false));

      ShowFeedback(mvStrFeedback.m_str);
   }

   /// <summary>
   /// Creates nothing itself; it depends on records already in zzzz_test2, for example from
   /// TestQuerying. It retrieves them with the same where and order as TestQuerying and then counts
   /// with that same where, so the logged count should equal the number of objects displayed.
   /// </summary>
   public System.Collections.IEnumerator TestCounting()
   {
      string strCollection = m_strCollectionTest2;

      // retrieve our objects with a specific where condition
      List<TestA> arOutputObjects = new List<TestA>();
      string strWhere = "{\"sd1\":{$gte:\"baa\"},\"nd3\":{$gte:311}}";
      string strOrder = "{\"nd3\":-1}";
      int nSkip = 0;
      int nLimit = 0;
      MvString strError = new MvString(string.Empty);
      yield return StartCoroutine(m_mongoNiff.RetrieveObjectsForWhereCondition<TestA>(strError, arOutputObjects, m_strDatabasename, strCollection, strWhere, strOrder, string.Empty, nSkip, nLimit));
      for (int a = 0; a < arOutputObjects.Count; a++)
      {
         arOutputObjects[a].Display();
      }

      // now count them with a written down where condition
      MvInt mvIntCount = new MvInt(0);
      yield return StartCoroutine(m_mongoCore.CountObjectsForWhereCondition(mvIntCount, m_strDatabasename, strCollection, strWhere, strOrder, nSkip, nLimit));
  
      ShowFeedback(mvIntCount.m_nInt.ToString());      
   }


   /// <summary>
   /// Uses a raw curl GET with a URL-encoded q parameter. The collection here is "test2", not the
   /// zzzz_test2 collection held in m_strCollectionTest2.
   /// </summary>
   public System.Collections.IEnumerator TestQuerying2()
   {
      string strCurl = "curl -X GET -G --data-urlencode 'q={\"sd1\":\"aaa\"}' {MongoServer}/databases/littlebikers/collections/test2?apiKey={API_KEY}";
      MvString mvStrFeedback = new MvString(string.Empty);
      yield return StartCoroutine(m_mongoCore.PostExecCommand(mvStrFeedback, strCurl, m_strUrlBinaryRestApi));

      ShowFeedback(mvStrFeedback.m_str);
      yield return null;
   }
#endregion

   public System.Collections.IEnumerator TestUploadTextToFile()
   {
      MvString mvStrUrlFileServer = new MvString(string.Empty);
      MvString mvStrUrlLocal = new MvString(string.Empty);

      yield return StartCoroutine(TestUploadTextToFile_Internal(mvStrUrlFileServer, mvStrUrlLocal));      
   }

   /// <summary>
   /// Uploads a fixed text file. On return, the two holders contain the server URL and the local
   /// path that identify the file, which TestDeleteUploadedTextToFile needs to delete it.
   /// </summary>
   public System.Collections.IEnumerator TestUploadTextToFile_Internal(CoreLibs.Core.MvString mvStrUrlFileServer, CoreLibs.Core.MvString mvStrUrlLocal)
   {      
      MvString mvStrError = new MvString(string.Empty);
      string strFolder = "TestTexts";
      string strFilename = "testText1.txt";
      string strContent = "Dit is een test text"; 
      yield return StartCoroutine(m_phpUtils.UploadTextToFile(mvStrError, mvStrUrlFileServer, mvStrUrlLocal, strFolder, strFilename, strContent, m_strUrlFileServer, m_strPhpUploadText));

      ShowFeedback(mvStrError.m_str);
      ShowFeedback(mvStrUrlFileServer.m_str);
      ShowFeedback(mvStrUrlLocal.m_str);  
   }

   /// <summary>
   /// Uploads and then deletes the same file, using the server URL and local path produced by the
   /// upload rather than the configured base URL. An empty error string is read as success.
   /// </summary>
   public System.Collections.IEnumerator TestDeleteUploadedTextToFile()
   {     
      MvString mvStrUrlFileServer = new MvString(string.Empty);
      MvString mvStrUrlLocal = new MvString(string.Empty);
      yield return StartCoroutine(TestUploadTextToFile_Internal(mvStrUrlFileServer, mvStrUrlLocal));      

      MvString mvStrError = new MvString(string.Empty);
      yield return StartCoroutine(m_phpUtils.DeleteFile(mvStrError, mvStrUrlFileServer.m_str, mvStrUrlLocal.m_str, m_strPhpDeleteFile));
      if (mvStrError.m_str != string.Empty)
      {
          ShowFeedback(mvStrError.m_str);
      }
      else
      {
          ShowFeedback(mvStrUrlFileServer.m_str + "/" + mvStrUrlLocal.m_str + "  should be succesfully deleted by now");
      }
   }

   public System.Collections.IEnumerator TestUploadTextToLinkedFile()
   {
      MvString mvStrObjectId = new MvString(string.Empty);
      yield return StartCoroutine(TestUploadTextToLinkedFile_Internal(mvStrObjectId));
   }

   /// <summary>
   /// Uploads a text file and also creates a database object that links to it. The linking object's
   /// id comes back in mvStrObjectId, and the file location in the URL holders.
   /// </summary>
   public System.Collections.IEnumerator TestUploadTextToLinkedFile_Internal(CoreLibs.Core.MvString mvStrObjectId)
   {
      MvString mvStrError = new MvString(string.Empty);
      MvString mvStrUrlFileServer = new MvString(string.Empty);
      MvString mvStrUrlLocal = new MvString(string.Empty);
      MvString mvStrCreatedAt = new MvString(string.Empty);
      string strFolder = "TestTextsMongo";
      string strFilenameExExtension = "testTextMongo1";
      string strExtensionType = "txt";
      string strContent = "Dit is een Mongo test text"; 
      yield return StartCoroutine(m_mongoFileLinks.UploadTextToLinkedFile(mvStrError, mvStrUrlFileServer, mvStrUrlLocal, mvStrObjectId, mvStrCreatedAt, m_strDatabasename, m_strCollectionTestLinkedTextFiles1, strFolder, strFilenameExExtension, strExtensionType, strContent,m_strUrlFileServer, m_strPhpUploadText));

      ShowFeedback(mvStrError.m_str);
      ShowFeedback(mvStrUrlFileServer.m_str);
      ShowFeedback(mvStrUrlLocal.m_str);     
   }

   /// <summary>
   /// Deletes through the linking object's id only. DeleteLinkedFile is given the database and
   /// collection to find the link record, but no file URL.
   /// </summary>
   public System.Collections.IEnumerator TestUploadAndDeleteObjectLinkedFile()
   {
      MvString mvStrObjectId = new MvString(string.Empty);
      yield return StartCoroutine(TestUploadTextToLinkedFile_Internal(mvStrObjectId));

      MvString mvStrError = new MvString(string.Empty);
      yield return StartCoroutine(m_mongoFileLinks.DeleteLinkedFile(mvStrError, mvStrObjectId.m_str, m_strDatabasename, m_strCollectionTestLinkedTextFiles1, m_strPhpDeleteFile));
      ShowFeedback(mvStrError.m_str);
   }

   /// <summary>
   /// Captures the current screen into a texture and uploads it as a JPG linked to a new database
   /// object, whose id is left in the caller's mvStrObjectId. The folder name equals the collection
   /// name, so the files sit under FileServer/zzzz_testLinkJpgFiles1.
   /// </summary>
   public System.Collections.IEnumerator TestUploadJpgToLinkedFile(MvString mvStrObjectId)
   {
      MvString mvStrError = new MvString(string.Empty);
      MvString mvStrUrlFileServer = new MvString(string.Empty);
      MvString mvStrUrlLocal = new MvString(string.Empty);
      MvString mvStrCreatedAt = new MvString(string.Empty);
      string strFolder = m_strCollectionTestLinkedJpgFiles1;
      string strFilename = "Screenshot";
      string strExtensionType = "jpg"; // (png doesnt work?)

      //http://unity3d.com/learn/tutorials/modules/beginner/scripting/screenshots?playlist=17141
      int width = Screen.width;
      int height = Screen.height;
      Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
      // Read screen contents into the texture
      yield return new WaitForEndOfFrame();
      tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
      // Apply pushes the pixels read into the texture before it is handed to the upload.
      tex.Apply();      
       
      MvBool mvBoolSuccess = new MvBool(false);
      yield return StartCoroutine(m_mongoFileLinks.UploadTextureToLinkedFile(mvBoolSuccess, mvStrUrlFileServer, mvStrUrlLocal, mvStrObjectId, mvStrCreatedAt, m_strDatabasename, m_strCollectionTestLinkedJpgFiles1, strFolder, strFilename, strExtensionType, tex, m_strUrlFileServer, m_strPhpUploadImage));
  
      ShowFeedback(mvStrUrlFileServer.m_str);
      ShowFeedback(mvStrUrlLocal.m_str);   
   }

   /// <summary>
   /// Same flow as the JPG upload, but with the "png" extension and its own collection and folder.
   /// It always starts by logging an error that PNG saving does not work.
   /// </summary>
   public System.Collections.IEnumerator TestUploadPngToLinkedFile()
   {
       Debug.LogError("Saving as png does not seem to work (-anymore?).. fix it, or stick to jpg.");

       MvString mvStrError = new MvString(string.Empty);
       MvString mvStrUrlFileServer = new MvString(string.Empty);
       MvString mvStrUrlLocal = new MvString(string.Empty);
       MvString mvStrObjectId = new MvString(string.Empty);
       MvString mvStrCreatedAt = new MvString(string.Empty);
       string strFolder = m_strCollectionTestLinkedPngFiles1;
       string strFilename = "Screenshot";
       string strExtensionType = "png"; // (png doesnt work?)

       //http://unity3d.com/learn/tutorials/modules/beginner/scripting/screenshots?playlist=17141
       int width = Screen.width;
       int height = Screen.height;
       Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
       // Read screen contents into the texture
       yield return new WaitForEndOfFrame();
       tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
       tex.Apply();

       MvBool mvBoolSuccess = new MvBool(false);
       yield return StartCoroutine(m_mongoFileLinks.UploadTextureToLinkedFile(mvBoolSuccess, mvStrUrlFileServer, mvStrUrlLocal, mvStrObjectId, mvStrCreatedAt, m_strDatabasename, m_strCollectionTestLinkedPngFiles1, strFolder, strFilename, strExtensionType, tex, m_strUrlFileServer, m_strPhpUploadImage));

       ShowFeedback(mvStrError.m_str);
       ShowFeedback(mvStrUrlFileServer.m_str);
       ShowFeedback(mvStrUrlLocal.m_str);
   }
   /// <summary>
   /// Uploads a new screenshot, loads it back through the linked object's id and shows it on the
   /// test cube. It is a visual round-trip check: the cube should display the captured screen.
   /// </summary>
   public System.Collections.IEnumerator TestLoadTextureFromLinkedFile()
   {
      MvString mvStrObjectId = new MvString(string.Empty);
      yield return StartCoroutine(TestUploadJpgToLinkedFile(mvStrObjectId));

      // Small placeholder texture that is passed to the load call. After that call it is assigned
      // to the cube's material.
      Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
      MvString mvStrError = new MvString(string.Empty);
      string strLoadMessage = "Loading snapshot image";
      yield return StartCoroutine(m_mongoFileLinks.LoadTextureFromLinkedFile(mvStrError, mvStrObjectId.m_str, m_strDatabasename, m_strCollectionTestLinkedJpgFiles1, tex));

      m_goTestCube.SetActive(true);
      m_goTestCube.GetComponent<Renderer>().material.mainTexture = tex;
   }


   /// <summary>
   /// Stress test with no exit condition: it requests the same image again as soon as each download
   /// finishes, logging a counter and a timestamp. It runs until the coroutine is stopped or the
   /// object is disabled. The downloaded data is never inspected.
   /// </summary>
   public System.Collections.IEnumerator TestHeavyDownloadingFromFileServer()
   {
      string strImageFile = "http://files.example/HotServers/LittleBikers2/FileServer/zzzz_testLinkJpgFiles1/Screenshot_635915945751214823.jpg";
      Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
      MvString mvStrError = new MvString(string.Empty);
      string strLoadMessage = "Loading snapshot image";

      int n = 0;
      while (true)
      {
         Debug.LogWarning("Number:" + n + "_Loading at:" + DateTimeUtils.QueryTimeStamp());
         WWW www = new WWW(strImageFile);
         yield return www;
         n++;
      }
   }

   /// <summary>
   /// Stress test that captures one screenshot and uploads it again and again with no exit
   /// condition. Each pass gets a new file name and logs the success flag and local path.
   /// </summary>
   public System.Collections.IEnumerator TestHeavyUploadingToFileServer()
   {
      MvString mvStrError = new MvString(string.Empty);
      MvString mvStrUrlFileServer = new MvString(string.Empty);
      MvString mvStrUrlLocal = new MvString(string.Empty);
      MvString mvStrObjectId = new MvString(string.Empty);
      MvString mvStrCreatedAt = new MvString(string.Empty);
      string strFolder = m_strCollectionTestLinkedJpgFiles1;
      string strFilename = "Screenshot";
      string strExtensionType = "jpg"; // (png doesnt work?)

      //http://unity3d.com/learn/tutorials/modules/beginner/scripting/screenshots?playlist=17141
      int width = Screen.width;
      int height = Screen.height;
      Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
      // Read screen contents into the texture
      yield return new WaitForEndOfFrame();
      tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
      tex.Apply();

      MvBool mvBoolSuccess = new MvBool(false);


      int n = 0;
      while (true)
      {
         // The file name gets the current UTC tick count so that each upload normally lands in a
         // new file, for example Screenshot_638000000000000000.jpg.
         string strUniquifiedFilenameWithExt = strFilename + "_" + System.DateTime.UtcNow.Ticks.ToString() + "." + strExtensionType;

         yield return StartCoroutine(m_phpUtils.UploadTexture(mvBoolSuccess, mvStrUrlFileServer, mvStrUrlLocal, strFolder, strUniquifiedFilenameWithExt, strExtensionType, tex, m_strUrlFileServer, m_strPhpUploadImage));

         ShowFeedback("bSuccess:" + mvBoolSuccess.m_bool.ToString());
         ShowFeedback(mvStrUrlLocal.m_str);

         Debug.LogWarning("Number:" + n + "_Uploading at:" + DateTimeUtils.QueryTimeStamp());
         n++;
      }
   }

   /// <summary>
   /// Round-trip check for object files: t1 is serialised into a text file linked to a new database
   /// object, then loaded from that link into t2. t2 starts with the default values ("1", "2", 3),
   /// so a load that changed nothing makes IsEqual return false.
   /// </summary>
   public System.Collections.IEnumerator TestUploadAndLoadObjectToLinkedFile()
   {
      TestA t1 = new TestA("jan", "piet", 12321);
      TestA t2 = new TestA();

      MvString mvStrError = new MvString(string.Empty);
      MvString mvStrUrlFileServer = new MvString(string.Empty);
      MvString mvStrUrlLocal = new MvString(string.Empty);
      MvString mvStrObjectId = new MvString(string.Empty);
      MvString mvStrCreatedAt = new MvString(string.Empty);
      string strFolder = m_strCollectionTestLinkedTextFiles1;
      string strFilenameExExtension = "myTestAfile";
      string strExtensionType = "txt";
      yield return StartCoroutine(m_mongoFileLinks.UploadObjectToLinkedFile<TestA>(mvStrError, mvStrUrlFileServer, mvStrUrlLocal, mvStrObjectId, mvStrCreatedAt, m_strDatabasename, m_strCollectionTestLinkedTextFiles1, strFolder, strFilenameExExtension, strExtensionType, t1, m_strUrlFileServer, m_strPhpUploadText));

      // Must run after the upload because it needs the object id that the upload wrote into
      // mvStrObjectId.
      yield return StartCoroutine(m_mongoFileLinks.LoadObjectFromLinkedFile<TestA>(mvStrError, t2, mvStrObjectId.m_str, m_strDatabasename, m_strCollectionTestLinkedTextFiles1));
    
      // test it
      if (t1.IsEqual(t2) == true)
      {
         ShowFeedback("TestUploadAndLoadObjectToLinkedFile succesful! _id is not found but that is ok. objects that are uploaded as file dont need MongoMeta, like TestA. Their FileLink Objects already have MongoMeta. No need for duplicate data. I just used TestA for this test to avoid the need to declare a TestB without MongoMeta");  
      }
      else
      {
         ShowFeedback("error while TestUploadAndLoadObjectToLinkedFile");
      }

   }

   /// <summary>
   /// Creates a test user and then asks MongoCore to email a link, built on the reset-password
   /// page, that allows a partial update of that user. The {Link} placeholder in the message is
   /// where the link text goes; the salt script URL is passed along as well.
   /// </summary>
   System.Collections.IEnumerator TestSendResetPasswordLink()
   {
      MvString mvStrObjectId = new MvString(string.Empty);
      yield return StartCoroutine(TestCreateMongoUser_Internal(mvStrObjectId));

      string strMessageWithLink = "<p>LittleBikers Password Reset Link</p><a href={Link}>click here to reset your password</a>";
      string strSubject = "Littlebikers Password Reset";
      string strSender = "info@game.example";

      yield return StartCoroutine(m_mongoCore.SendPartialUpdateLink(mvStrObjectId.m_str, m_strDatabasename, m_strCollectionUsers, m_strTestEmail, strSubject, strMessageWithLink, strSender, m_strUrlResetPassword, m_strUrlEmailRestLink, m_strUrlSalt));
   }

   /// <summary>
   /// Same flow as TestSendResetPasswordLink, but the link points to the registration validation
   /// page and the message asks the user to validate the account.
   /// </summary>
   System.Collections.IEnumerator TestSendValidateLink()
   {
      MvString mvStrObjectId = new MvString(string.Empty);
      yield return StartCoroutine(TestCreateMongoUser_Internal(mvStrObjectId));

      string strMessageWithLink = "<p>LittleBikers Account Validation Link</p><a href={Link}>click here to validate your Littlebikers account</a>";
      string strSubject = "Littlebikers Account Validation";
      string strSender = "info@game.example";

      yield return StartCoroutine(m_mongoCore.SendPartialUpdateLink(mvStrObjectId.m_str, m_strDatabasename, m_strCollectionUsers, m_strTestEmail, strSubject, strMessageWithLink, strSender, m_strUrlValidateRegistration, m_strUrlEmailRestLink, m_strUrlSalt));
   }

   /// <summary>
   /// Sends a plain HTML email through the mail script with the username written into the body. No
   /// user object is created or read.
   /// </summary>
   System.Collections.IEnumerator TestSendMailUsername()
   {
      string strUsername = "user123d";
      string strSubject = "Littlebikers Username";
      string strMessage = "<p>Your LittleBikers username is:<br>" + strUsername + "</p>";
      string strEmail = "tester@mail.example";
      string strSender = "info@game.example";

      yield return StartCoroutine(m_mongoCore.SendEmail(m_strUrlSendMail, strEmail, strSubject, strMessage, strSender));
   }
}
