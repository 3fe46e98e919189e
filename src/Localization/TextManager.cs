/*
 * Holds one key-to-text table per language and formats text for the current language reported by
 * AppStatusManager. The constructor sets the static Instance, which the static GetExtension and
 * GetLanguageFromExtension read, so a TextManager must be constructed before either is called.
 * Each table is read from a Resources text file named after its culture code. Spreadsheet-style
 * quoting is stripped first, then TranslationParser splits the lines. After loading, every table
 * is checked in both directions against one reference table and missing keys are logged. A key
 * missing at lookup falls back to the key text itself.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.App;
using UnityEngine;
using Zenject;

namespace TalreLin.Algebra.Localization
{
	public class TextManager
	{
		/// <summary>
		/// Values run from 0 upward in declaration order. Max counts the languages and is also the
		/// result when a culture code cannot be matched.
		/// </summary>
		public enum Language
		{
			English,				// 0
			French,					// 1
			Norwegian,				// 2
			Swedish,				// 3
			Spanish,				// 4
			Korean,					// 5
			Italian,				// 6
			Portuguese,				// 7
			Danish,					// 8
			German,					// 9
			Russian,				// 10
			ChineseSimplified,		// 11
			ChineseTraditional,		// 12
			Finnish,				// 13
			Dutch,					// 14
			Basque,					// 15
			Estonian,				// 16
			Turkish,				// 17
			Czech,					// 18
			Lithuanian,				// 19
			Hungarian,				// 20
			Japanese,				// 21
			SerboCroatian,			// 22
			Galego,					// 23
			Greek,					// 24
			Polish,					// 25
			Romanian,				// 26
			Ukrainian,				// 27
			Max						// 28
		}

		/// <summary>
		/// Built from every value below Max, so each language is present and its index equals its
		/// own enum value.
		/// </summary>
		public static readonly Language[] supportedLanguages = AllLanguages();
		
		private readonly AppStatusManager appStatusManager; 

		/// <summary>
		/// Assigned in the constructor, so the most recently constructed instance is the one the
		/// static methods use.
		/// </summary>
		public static TextManager Instance; 

		private static Language[] AllLanguages()
		{
			// The array length is Max (28), one slot per language in enum order.
			Language[]					all			= new Language[(int)Language.Max];
			for ( int i = 0; i < (int) Language.Max; ++i )
			{
				all[i] = (Language) i;
			}
			return all;
		}

		/// <summary>
		/// Each call passes the culture code, which names the resource and becomes the language's
		/// extension. The false argument marks a non-Latin script. CheckDictionaries runs last so
		/// that it sees every loaded table.
		/// </summary>
		public TextManager(AppStatusManager appStatusManager)
		{
			Instance = this;
			this.appStatusManager = appStatusManager;
			LoadDictionary(Language.English, "en-US");
			LoadDictionary(Language.French, "fr-FR");
			LoadDictionary(Language.Norwegian, "no-NO");
			LoadDictionary(Language.Swedish, "sv-SE");
			LoadDictionary(Language.Spanish, "es-ES");
			LoadDictionary(Language.Korean, "ko-KR", false);
			LoadDictionary(Language.Italian, "it-IT");
			LoadDictionary(Language.Portuguese, "pt-PT");
			LoadDictionary(Language.Danish, "da-DK");
			LoadDictionary(Language.German, "de-DE");
			LoadDictionary(Language.Russian, "ru-RU", false);
			LoadDictionary(Language.ChineseSimplified, "zh-CN", false);
			LoadDictionary(Language.ChineseTraditional, "zh-TW", false);
			LoadDictionary(Language.Finnish, "fi-FI");
			LoadDictionary(Language.Dutch, "nl-NL");
			LoadDictionary(Language.Basque, "eu-ES");
			LoadDictionary(Language.Estonian, "et-EE");
			LoadDictionary(Language.Turkish, "tr-TR", false);
			LoadDictionary(Language.Czech, "cs-CZ", false);
			LoadDictionary(Language.Lithuanian, "lt-LT", false);
			LoadDictionary(Language.Hungarian, "hu-HU");
			LoadDictionary(Language.Japanese, "ja-JP", false);
			LoadDictionary(Language.SerboCroatian, "sr-SP", false);
			LoadDictionary(Language.Galego, "gl-ES");
			LoadDictionary(Language.Greek, "el-GR", false);
			LoadDictionary(Language.Polish, "pl-PL", false);
			LoadDictionary(Language.Romanian, "ro-RO", false);
			LoadDictionary(Language.Ukrainian, "uk-UA", false);
			CheckDictionaries();
		}

		/// <summary>
		/// Field initializers run before the constructor body, so these maps already exist when
		/// LoadDictionary fills them.
		/// </summary>
		private readonly Dictionary<Language, Dictionary<string, string>> translationMap = new Dictionary<Language, Dictionary<string, string>>();
		private readonly Dictionary<Language, string> extensionMap = new Dictionary<Language, string>();
		private readonly Dictionary<Language, bool> isLatinMap = new Dictionary<Language, bool>();

		private void CheckDictionaries()
		{
			// The first table in the copied list is the reference. Each other table is compared in
			// both directions, so a key missing on either side is logged.
			Dictionary<string,string>[] dicos	= new List<Dictionary<string,string>>(translationMap.Values).ToArray();
			
			for ( int i = 1; i < dicos.Length; ++i )
			{
				CompareDictionaries(dicos[0], dicos[i]);
				CompareDictionaries(dicos[i], dicos[0]);
			}
		}

		/// <summary>
		/// Logs each key of the first table that is absent from the second. The second table is
		/// named by its own LanguageName entry, or by "Unknown Dico" if it has none. Nothing is
		/// added or thrown.
		/// </summary>
		private void CompareDictionaries(Dictionary<string,string> dictionary, Dictionary<string,string> dictionary2)
		{
			foreach ( string key in dictionary.Keys )
			{
				if ( !dictionary2.ContainsKey(key) )
				{
					string extraString	= "Unknown Dico";
					if ( dictionary2.ContainsKey("LanguageName") )
					{
						extraString		= dictionary2["LanguageName"];
					}
					Debug.LogError("Dictionary " + extraString + " missing key " + key );
				}
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for a language that was never loaded.
		/// </summary>
		public Dictionary<string, string> GetDictionary(Language language)
		{
			return translationMap[language];
		}

		/// <summary>
		/// Static but reads Instance, so it needs a constructed TextManager.
		/// </summary>
		public static string GetExtension(Language language)
		{
			return Instance.extensionMap[language];
		}

		/// <summary>
		/// An unknown key is logged and returned unchanged, so missing text shows up as its key
		/// instead of failing.
		/// </summary>
		private string GetParametrisedWord(string key)
		{
			Dictionary<string, string>	translationMap	= GetDictionary(appStatusManager.GetCurrentLanguage());
			
			if ( !translationMap.ContainsKey(key) )
			{
				Debug.Log("Localization : Key unknown : " + key);
				return key;
			}

			return translationMap[key];
		}
		
		/// <summary>
		/// The looked-up text is a composite format string. For example, "Score {0}" with the
		/// argument 5 gives "Score 5". Unbalanced braces in the text make String.Format throw
		/// FormatException.
		/// </summary>
		public string Get(string _Key, params object[] _Args)
		{
			return String.Format(GetParametrisedWord(_Key), _Args);
		}
		
		private void LoadDictionary(Language _Language, string _extensionName, bool _IsLatin = true)
		{
			// Because supportedLanguages holds every value below Max, this only skips Max itself.
			if ( GetSupportedLanguageIndex(_Language) == -1 )
			{
				return;
			}
			// The resource path is, for example, "Languages/TalreLin_fr-FR". Loading the same
			// language twice throws from Dictionary.Add.
			translationMap.Add(_Language, Parse("Languages/TalreLin_" + _extensionName));
			extensionMap.Add(_Language, _extensionName);
			isLatinMap.Add(_Language, _IsLatin);
		}

		private static Dictionary<string, string> Parse(string resourceName)
		{
			// A missing resource logs an error and yields an empty table, which CheckDictionaries
			// then reports as lacking every key.
			var textAsset	= (TextAsset) Resources.Load(resourceName);
			if ( textAsset == null || textAsset.text == null )
			{
				Debug.LogError("No text found for resource: "+resourceName);
				return new Dictionary<string, string>();
			}

			return TranslationParser.parse(CleanXlsmFileContent(textAsset.text));
		}

		/// <summary>
		/// Matches the full culture name, such as "fr-FR", against the loaded codes. A name ending
		/// in "NO" that matched nothing, such as "nb-NO", maps to Norwegian. The "Unknown Culture"
		/// line is logged even when the exact match succeeded.
		/// </summary>
		public static Language GetLanguageFromCultureInfo(System.Globalization.CultureInfo culture)
		{
			Language lang = GetLanguageFromExtension(culture.Name);
			if ( lang == Language.Max && culture.Name.Length >= 2 && culture.Name.Substring(culture.Name.Length - 2) == "NO" )
			{
				return Language.Norwegian;
			}
			Debug.Log("Unknown Culture : "+culture.Name);
			return lang;
		}

		/// <summary>
		/// Linear, case-sensitive search over the stored codes. Returns Max when no code equals
		/// _ext.
		/// </summary>
		public static Language GetLanguageFromExtension(string _ext)
		{
			Language retVal = Language.Max;
			Dictionary<Language, string> extMap = Instance.extensionMap;
			foreach ( Language language in extMap.Keys )
			{
				if ( extMap[language] == _ext )
				{
					retVal = language;
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// If the text starts with a quote, it drops that quote and everything from the last quote
		/// onward, then halves doubled quotes. For example, the text "a=""x""" becomes a="x".
		/// </summary>
		private static string CleanXlsmFileContent(string _fileContent)
		{
			if (_fileContent.Length > 0 && _fileContent[0] == '"')
			{
				int lastIndex = _fileContent.LastIndexOf('"');
				_fileContent = _fileContent.Substring(1, lastIndex-1);
			}
			return _fileContent.Replace("\"\"", "\"");
		}

		/// <summary>
		/// Merges another resource into a language that is already loaded. Keys already present
		/// keep their old value, and the clash is only logged.
		/// </summary>
		public void AddToDictionary(Language language, string _fileName)
		{
			Debug.Log("AddToDictionary _fileName:" + _fileName);
			Dictionary<string, string> translations		= Parse(_fileName);
			AddToDictionary(language, translations);
		}

		private void AddToDictionary(Language language, Dictionary<string, string> translationMap)
		{
			Debug.Log("AddToDictionary _Dico:" + language);
			// Throws KeyNotFoundException if the language was never loaded.
			Dictionary<string, string> dico				= this.translationMap[language];
			foreach (KeyValuePair<string, string> kv in translationMap)
			{
				if ( dico.ContainsKey(kv.Key) )
				{
					Debug.Log("Key : (" + kv.Key + ") already exist in Language (" + language + ") Dictionnary");
					continue;
				}
				
				dico.Add( kv.Key, translationMap[kv.Key] );
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for a language that was never loaded.
		/// </summary>
		public bool IsLatinLanguage(Language language)
		{
			return isLatinMap[language];
		}

		/// <summary>
		/// Returns the first position holding _Language, or -1 if there is none.
		/// </summary>
		public static int GetSupportedLanguageIndex(Language _Language)
		{
			var index	= -1;
			for ( int i = 0; i < supportedLanguages.Length; ++i ) 
			{
				if ( supportedLanguages[i] == _Language )
				{
					index = i;
					break;
				}
			}
			return index;
		}
	}

}
