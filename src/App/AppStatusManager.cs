using System;
using System.Globalization;
using System.IO;
using TalreLin.Algebra.App.Storage;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.Algebra.App
{
	/// <summary>
	/// App-wide settings and status, kept as an AppStatus in the app save file.
	/// </summary>
	public class AppStatusManager
	{
		public enum Screen
		{
			Small,
			Big,
			Window
		}

		private const string StorageKey = "AppStatus";

		/// <summary>
		/// The game stops on this date: from then on the intro only shows the expired screen.
		/// </summary>
		public static readonly DateTime StopDate = new DateTime(2026, 6, 30);

		public static float CardFingerDistanceY = 40f;
		public static float CardSize = 80f;
		public static float CardZoomFactor = 1.2f;

		public static AppStatusManager Instance;

		private readonly FileBaseDataStorage storage;
		private readonly AppStatus status;

		public AppStatusManager(ISerializor<string> serializer)
		{
			Instance = this;
			storage = new FileBaseDataStorage(new ObjectFileStorer(serializer, StorageUtility.GetAppSavePath()));
			status = storage.GetOrCreateSafe<AppStatus>(StorageKey);
			AudioManager.m_MusicVol = status.musicVol;
			AudioManager.m_SoundEffectVol = status.soundEffectVol;
		}

		public Screen screen
		{
			get { return status.screen; }
		}

		public static Vector2 GetCardZoomVector()
		{
			return new Vector2(CardZoomFactor, CardZoomFactor);
		}

		/// <summary>
		/// Levels may come from the Data folder beside the program only when that folder exists.
		/// </summary>
		public static bool CanLoadFromExternDataFolder()
		{
			return Directory.Exists(FileUtility.GetExternDataPath());
		}

		/// <summary>
		/// Read lazily: TextManager is built after this class, and the default comes from it.
		/// </summary>
		public TextManager.Language GetCurrentLanguage()
		{
			if (status.language < 0)
			{
				TextManager.Language lLanguage = TextManager.GetLanguageFromCultureInfo(CultureInfo.CurrentCulture);
				status.language = (int)(lLanguage == TextManager.Language.Max ? TextManager.Language.English : lLanguage);
			}
			return (TextManager.Language)status.language;
		}

		public void SetCurrentLanguage(TextManager.Language _Language)
		{
			status.language = (int)_Language;
			Save();
		}

		public void NextLanguage()
		{
			int lIndex = TextManager.GetSupportedLanguageIndex(GetCurrentLanguage()) + 1;
			SetCurrentLanguage(TextManager.supportedLanguages[lIndex % TextManager.supportedLanguages.Length]);
		}

		public bool GetShowTutorial()
		{
			return status.showTutorials;
		}

		public void ToggleShowTutorial()
		{
			status.showTutorials = !status.showTutorials;
			Save();
		}

		public void NextScreen()
		{
			status.screen = (Screen)(((int)status.screen + 1) % 3);
			Save();
		}

		public void SetVolumes(float _MusicVol, float _SoundEffectVol)
		{
			status.musicVol = _MusicVol;
			status.soundEffectVol = _SoundEffectVol;
			Save();
		}

		public void Save()
		{
			storage.Set(StorageKey, status);
			storage.Save();
		}

		public string GetFullDisplayVersionNumber()
		{
			return Version.version + " (" + Version.buildNumber + ", build " + Version.buildId + ")";
		}
	}
}
