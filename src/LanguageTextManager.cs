using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The game's text in the current language. The strings come from the table that ships with the
/// game (the data asset "LanguageText"), one list of id and text a language. An id the table does
/// not hold, and every id when the table is missing, comes back unchanged.
/// </summary>
public class LanguageTextManager
{
	[System.Serializable]
	public class LanguageText
	{
		public string _id;
		public string _text;
	}

	[System.Serializable]
	public class Language
	{
		public string _lang;
		public LanguageText[] _texts;
	}

	[System.Serializable]
	public class LanguageTable : ScriptableObject
	{
		public Language[] _languages;
	}

	private const string TABLE_NAME = "LanguageText";

	/// <summary>
	/// Two-letter code of the device's language (Application.systemLanguage), e.g. "en" or "de":
	/// the language the texts are shown in. A language without a code is taken as English.
	/// </summary>
	public static string CurSystemLang
	{
		get
		{
			foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
			{
				if (culture.EnglishName == Application.systemLanguage.ToString())
				{
					return culture.TwoLetterISOLanguageName;
				}
			}
			return "en";
		}
	}

	private static LanguageTable _table;
	private static Dictionary<string, string> _texts;
	private static string _textsLang;

	/// <summary>
	/// The text for id in CurSystemLang. A language the table lacks falls back to the table's
	/// first language; an id without an entry is returned as it is, and null gives an empty string.
	/// </summary>
	public static string GetString(string id)
	{
		if (id == null)
		{
			return string.Empty;
		}

		if (_texts == null || _textsLang != CurSystemLang)
		{
			BuildTexts();
		}

		string text;
		if (_texts.TryGetValue(id, out text))
		{
			return text;
		}
		return id;
	}

	private static void BuildTexts()
	{
		if (_table == null)
		{
			_table = Resources.Load(TABLE_NAME, typeof(LanguageTable)) as LanguageTable;
			if (_table == null)
			{
				Logger.log(LOG_TYPE.Normal, "LanguageTextManager: no text table, ids are shown as they are");
			}
		}

		_texts = new Dictionary<string, string>();
		_textsLang = CurSystemLang;

		if (_table == null || _table._languages == null || _table._languages.Length == 0)
		{
			return;
		}

		Language language = _table._languages[0];
		foreach (Language lang in _table._languages)
		{
			if (lang._lang == CurSystemLang)
			{
				language = lang;
				break;
			}
		}

		if (language._texts == null)
		{
			return;
		}

		foreach (LanguageText entry in language._texts)
		{
			if (entry._id != null)
			{
				_texts[entry._id] = entry._text;
			}
		}
	}
}
