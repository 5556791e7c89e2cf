using UnityEngine;

using CoreLibs.Core;

/// <summary>
/// The labels the code translates, in English and Dutch, the two languages the menus offer. Laid
/// out as Language reads it: cell 0 holds the column count, then one tab-separated row per line;
/// rows 0 and 1 are headers; each further row is the label, then one cell per LanguageCode GB..NO.
/// Only the GB and NL cells are filled.
/// </summary>
public class TranslationTable : TranslationTableBase
{
	private const int m_nNofCols = (int)Language.LanguageCode.LAST + 2;

	public override string GetTranslationTable()
	{
		string strTable = m_nNofCols.ToString();
		for (int i = 0; i <= (int)Language.LanguageCode.LAST; ++i)
		{
			strTable += "\t" + Language.GetLanguageStr((Language.LanguageCode)i);
		}
		strTable += "\n";

		strTable += Row("Label", "English", "Nederlands");

		// Display quality names (MvMenuNonVrOptions).
		strTable += Row("Low", "Low", "Laag");
		strTable += Row("Medium", "Medium", "Gemiddeld");
		strTable += Row("High", "High", "Hoog");

		// Login errors (MongoMisc).
		strTable += Row("Unknown error.", "Unknown error.", "Onbekende fout.");
		strTable += Row("Please try again another time.", "Please try again another time.", "Probeer het later nog eens.");
		strTable += Row("That password is incorrect.", "That password is incorrect.", "Dat wachtwoord is onjuist.");
		strTable += Row("That username has not been registered.", "That username has not been registered.", "Die gebruikersnaam is niet geregistreerd.");

		// MvTempTest.
		strTable += Row("Race Competition", "Race Competition", "Racewedstrijd");

		return strTable;
	}

	private static string Row(string strLabel, string strGB, string strNL)
	{
		string[] arCells = new string[m_nNofCols];
		for (int i = 0; i < m_nNofCols; ++i)
		{
			arCells[i] = string.Empty;
		}
		arCells[0] = strLabel;
		arCells[(int)Language.LanguageCode.GB + 1] = strGB;
		arCells[(int)Language.LanguageCode.NL + 1] = strNL;
		return string.Join("\t", arCells) + "\n";
	}
}
