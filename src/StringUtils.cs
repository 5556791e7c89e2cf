using System;
using System.Collections.Generic;
using UnityEngine;

using CoreLibs.Core;

public class StringUtils {
  //
  // Returns the entered string reversed
 // Parameters: ’str’ is a string.
 // The data type returned is: String
  public static string RevertString(string str) {
    // Concatenation in a loop copies the string each step, so cost grows with the square of the
    // length; a null string throws.
    string reverted1 = string.Empty;
    for (int i = str.Length - 1; i >= 0; i--)
    {
      reverted1 += str[i];
    }
    return reverted1;
  }

//
// Returns the character of a certain character code as a string
// Parameters: ’nUnicode’ is an integer.
// The data type returned is: String
  public static string stringFromCharCode(int nUnicode) {
    // Casts the code to a single UTF-16 unit, so values above 0xFFFF are truncated.
    return ((char)nUnicode).ToString();
  }


  // List<string> proper...
  // Convert an array to a List<string>
  // Parameters: ’arStrings’ is a collection of: String
  // The data type returned is: Collection of: String
  public static List<string> StringListFromStringArray(string[] arStrings) {
    if (arStrings == null) {
      return null;
    }

    List<string> arRet = new List<string>();
    for (int i = 0; i < arStrings.Length; i++) {
      arRet.Add(arStrings[i]);
    }
    return arRet;
  }

  // Convert a list of integers into one comma-separated string
  // Parameters: ’arInts’ is a collection of: Int32
  // The data type returned is: String
  //
  public static string CommaSeparatedStringFromListInt(List<int> arInts) {
    // An empty list gives an empty string; no trailing comma is added.
    string str = string.Empty;
    for (int i = 0; i < arInts.Count; i++) {
      str += arInts[i].ToString();
      if (i < arInts.Count - 1) {
        str += ",";
      }
    }
    return str;
  }
  

  // Convert a comma-separated string into an array of integers
  // Parameters:’strCsInts’ is a string.
  // The data type returned is: Collection of: Int32
  public static List<int> ListIntFromCommaSeparatedString(string strCsInts) {
    // Empty pieces are skipped, and logged only when the input had a separator; a non-numeric
    // piece throws FormatException.
    string[] arRaw      = strCsInts.Split(',');
    List<int> arInts    = new List<int>();
    for (int i = 0; i < arRaw.Length; i++) {
      // ignore empty strings..
      if (arRaw[i] == string.Empty) {
        if (arRaw.Length > 1) {
          string strLog = "asdgew43";
          Debug.LogError(strLog);          
          Globals.Instance().LogOnline(strLog);          
        }
      }
      else {
        arInts.Add(Convert.ToInt32(arRaw[i]));
      }
    }
    return arInts;
  }

  //
  //  Returns one string joining a given list of strings with a separator
  //  Parameters:
  //  ’arString’ List of Strings
  //  ’chSeparator’ Char
  //  The data type returned is: String
  //
  public static string StringFromListString(List<string> arString, char chSeparator) {
    string str = string.Empty;
    for (int i = 0; i < arString.Count; i++) {
      str += arString[i];
      if (i < arString.Count - 1) {
        str += chSeparator;
      }
    }
    return str;
  }


  //
  // CREATE LIST OF STRINGS BASED ON SEPARATOR
  //  Parameters:
  //  ’str’ String
  //  ’chSeparator’ Char
  // The data type returned is: Collection of: String
  //
  public static List<string> ListStringFromString(string str, char chSeparator) {
    // Same rule as the integer version: empty pieces are dropped and logged only when a separator
    // was present.
    string[] arRaw = str.Split(chSeparator);
    List<string> arStrings = new List<string>();
    for (int i = 0; i < arRaw.Length; i++) {
      // ignore empty strings..
      if (arRaw[i] == string.Empty) {
        if (arRaw.Length > 1) {
          string strLog = "jksafd98";
          Debug.LogError(strLog);          
          Globals.Instance().LogOnline(strLog);          
        }
      }
      else {
        arStrings.Add(arRaw[i]);
      }
    }
    return arStrings;
  }

  /// <summary>
  /// Keeps only characters found as keys in the dictionary, then cuts the result to at most
  /// nClipSize characters.
  /// </summary>
  public static string PurgeString(string strIn, Dictionary<string, bool> dicValidCharacters, int nClipSize)
  {
    string strScrubbed = string.Empty;
    
    string strNextChar = string.Empty;
    for (int i = 0; i < strIn.Length; i++) {
      strNextChar = strIn.Substring(i, 1);

      if (dicValidCharacters.ContainsKey(strNextChar)) {
        strScrubbed += strNextChar;
      }
    }
    
    Debug.Log("Purged Result = " + strScrubbed);
    if (strScrubbed.Length > nClipSize) {
      strScrubbed = strScrubbed.Substring(0, nClipSize);
    }
    return strScrubbed;
  }
}
