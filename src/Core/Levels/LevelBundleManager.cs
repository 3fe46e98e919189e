/*
 * Chooses which level bundle, a named file source, level and chapter files are read from, and
 * routes every read through it. The key-to-loader map is rebuilt on each call: it always has the
 * store and practice resource loaders, and adds an external data folder loader when
 * AppStatusManager allows it. That same check makes the folder bundle the default. Until a bundle
 * is set, reads use the default. Each set raises OnLevelBundleChange with the new key.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.FileLoader;
using Zenject;

namespace TalreLin.Algebra.Core.Levels
{
    public class LevelBundleManager : IInitializable
    {
        private const string StoreLevelId = "AppStore";
        private const string PracticeLevelId = "Practice";
        private const string FolderLevelId = "Data";

        /// <summary>
        /// Raised on every set, even when the key does not change.
        /// </summary>
        public event Action<string> OnLevelBundleChange;

        /// <summary>
        /// Null until the first set, which GetCurrentLevelBundleKey reads as the default bundle.
        /// </summary>
        private string currentLevelBundle;

        public LevelBundleManager()
        {
        }

        public void Initialize()
        {
        }

        public string LoadChapterBankData()
        {
            return ReadFileText("ChapterBk");
        }

        public string ReadChapterText(string _Filename)
        {
            return ReadFileText(_Filename);
        }

        public void SetLevelBundleOrDefault(string current)
        {
            var keys = GetLevelBundleKeys();
            int index = FindIndex(keys, current);

            // An unknown key falls back to the default bundle.
            if (index == -1)
            {
                // GetDefaultBundleKey picks the folder key under the same check that adds it to
                // the map.
                index = FindIndex(keys, GetDefaultBundleKey());
            }

            var newKey = keys[index];
            SetLevelBundle(newKey);
        }

        public List<string> GetLevelBundleKeys()
        {
            return new List<string>(GetLevelBundleLoaderMap().Keys);
        }

        public string NextLevelBundle()
        {
            var currentKey = GetCurrentLevelBundleKey();
            var keys = GetLevelBundleKeys();

            // An unknown current key gives -1 + 1 = 0, the first key; from the last key the index
            // reaches Count and wraps to 0.
            var index = FindIndex(keys, currentKey) + 1;
            if (index >= keys.Count)
            {
                index = 0;
            }

            var newKey = keys[index];
            SetLevelBundle(newKey);
            return newKey;
        }

        public void SwitchToPractice()
        {
            SetLevelBundle(PracticeLevelId);
        }

        public void SwitchToDefault()
        {
            SetLevelBundle(GetDefaultBundleKey());
        }

        private int FindIndex(IReadOnlyList<string> keys, string current)
        {
            // Keeps the last match; map keys are unique, so at most one matches.
            int idx = -1;
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i] == current)
                {
                    idx = i;
                }
            }

            return idx;
        }

        private void SetLevelBundle(string levelBundle)
        {
            currentLevelBundle = levelBundle;

            OnLevelBundleChange?.Invoke(levelBundle);
        }

        private IDictionary<string, IFileLoader> GetLevelBundleLoaderMap()
        {
            var storeLevelBundleKey = StoreLevelId;
            var practiceLevelBundleKey = PracticeLevelId;

            // New loader objects are made on every call, so nothing is shared between reads.
            var map = new Dictionary<string, IFileLoader>
            {
                {storeLevelBundleKey, new ResourceFileLoader("LevelAppStore")},
                {practiceLevelBundleKey, new ResourceFileLoader("LevelPractice")},
            };

            if (AppStatusManager.CanLoadFromExternDataFolder())
            {
                map.Add(FolderLevelId, new ExternalDataFileLoader());
            }

            return map;
        }

        public string GetCurrentLevelBundleKey()
        {
            return currentLevelBundle ?? GetDefaultBundleKey();
        }

        private string GetDefaultBundleKey()
        {
            var key = StoreLevelId;

            if (AppStatusManager.CanLoadFromExternDataFolder())
            {
                key = FolderLevelId;
            }

            return key;
        }

        private string ReadFileText(string fileName)
        {
            var loaderMap = GetLevelBundleLoaderMap();
            var key = GetCurrentLevelBundleKey();

            // The current key must be in the rebuilt map; a missing key makes the dictionary
            // indexer throw KeyNotFoundException.
            return loaderMap[key].ReadFileText(fileName);
        }

        public bool IsPractice()
        {
            // Checks the stored field, not the default, so this is false before any bundle is set.
            return string.Equals(currentLevelBundle, LevelBundleManager.PracticeLevelId);
        }
    }
}
