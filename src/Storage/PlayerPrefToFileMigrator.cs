/*
 * Moves settings and per-slot player progression out of PreviewLabs PlayerPrefs into JSON files,
 * once. TryMigrate first writes the app-status file through MigratePrefManager. MigrateSlots then
 * reads ten slot entries into the shared arrays, converts each stored progression to the new
 * format and saves it under a per-user path. Old keys are deleted only after their data has been
 * copied, and PlayerPrefs is saved at the end of each step.
 */
namespace TalreLin.Algebra.Storage
{
    using System.IO;
    using TalreLin.Algebra.App;
    using WWTK.Persistence;
    using UnityEngine;
    using TalreLin.Algebra.Core.Progression;
    using TalreLin.Algebra.App.Storage;

    public class PlayerPrefToFileMigrator
    {
        private readonly string DefaultKahootFamilyUserName = "default_k_family_user";

        /// <summary>
        /// Parallel arrays indexed by slot number; they stay null until LoadAllSlots fills them, so
        /// IsSlotOpen must not run before it.
        /// </summary>
        private string[] SlotUserID;
        private int[] SlotAvatarTextureNumber;

        public void TryMigrate()
        {
            // The app save file written by MigratePrefManager marks that migration already ran, so
            // any slots left unmigrated once it exists are not retried.
            if (File.Exists(StorageUtility.GetAppSavePath()))
            {
                Debug.Log("already migrated");
                return;
            }

            MigratePrefManager();
            MigrateSlots();
        }

        /// <summary>
        /// Stored as 1 or 0; any other stored value reads as false.
        /// </summary>
        private bool GetBoolPref(string key, bool defaultValue)
        {
            var defaultValueInt = defaultValue ? 1 : 0;

            return PreviewLabs.PlayerPrefs.GetInt(key, defaultValueInt) == 1;
        }

        /// <summary>
        /// Volumes are kept as whole percentages: a default of 0.75 becomes 75, and a stored 80
        /// returns 0.8. The cast truncates, so 0.755 becomes 75.
        /// </summary>
        private static float GetPercentPref(string key, float percentValue)
        {
            var defaultValue = (int)(percentValue * 100);

            var percentAsInt = PreviewLabs.PlayerPrefs.GetInt(key, defaultValue);

            return 0.01f * percentAsInt;
        }

        private void MigratePrefManager()
        {
            // A fresh AppStatus supplies the defaults used when a key is missing.
            var appStatus = new AppStatus();

            var preferences = new FileBaseDataStorage(
                new ObjectFileStorer(new JsonUtilitySerializor(), StorageUtility.GetAppSavePath()));

            appStatus.levelDesign = PreviewLabs.PlayerPrefs.GetString("LevelDesign");
            PreviewLabs.PlayerPrefs.DeleteKey("LevelDesign");

            appStatus.showTutorials = GetBoolPref("ShowTutorials", appStatus.showTutorials);
            PreviewLabs.PlayerPrefs.DeleteKey("ShowTutorials");

            appStatus.musicVol = GetPercentPref("MusicVol", appStatus.musicVol);
            PreviewLabs.PlayerPrefs.DeleteKey("MusicVol");

            appStatus.soundEffectVol = GetPercentPref("SoundEffectVol", appStatus.soundEffectVol);
            PreviewLabs.PlayerPrefs.DeleteKey("SoundEffectVol");

            // Saving this file is what makes later TryMigrate calls return early; the key
            // deletions above persist only after the PlayerPrefs save.
            preferences.Set("AppStatus", appStatus);
            preferences.Save();
            PreviewLabs.PlayerPrefs.Save();
        }

        private void LoadAllSlots()
        {
            // Ten fixed slots: a missing id reads as empty, which marks the slot closed, and a
            // missing texture number defaults to 1.
            SlotUserID = new string[10];
            SlotAvatarTextureNumber = new int[10];

            for (var i = 0; i < SlotUserID.Length; i++)
            {
                SlotUserID[i] = PreviewLabs.PlayerPrefs.GetString("Slot" + i, "");
                SlotAvatarTextureNumber[i] = PreviewLabs.PlayerPrefs.GetInt("SlotTexNum" + i, 1);
            }
        }

        private bool IsSlotOpen(int i)
        {
            return !string.IsNullOrEmpty(SlotUserID[i]);
        }

        private void MigrateSlots()
        {
            LoadAllSlots();

            for (var i = 0; i < SlotUserID.Length; i++)
            {
                if (IsSlotOpen(i))
                {
                    // For example, user id u1 with texture 3 gives PlayerStatus_u1_3.txt.
                    var statusKey = "PlayerStatus_" + SlotUserID[i] + "_" + SlotAvatarTextureNumber[i] + ".txt";

                    var oldJsonData = PreviewLabs.PlayerPrefs.GetString(statusKey);

                    // Slots with no data, or whose JSON yields null, keep their PlayerPrefs keys.
                    if (!string.IsNullOrEmpty(oldJsonData))
                    {
                        var oldFormat = JsonUtility.FromJson<PlayerprefProfileProgression>(oldJsonData);
                        if (oldFormat != null)
                        {
                            var newProgression = oldFormat.Export();
                            // auto is our internal magic constant to identify the local user. so any profile named "auto" can not cause trouble
                            var user = SlotUserID[i];
                            if (user == DefaultKahootFamilyUserName)
                            {
                                user = "auto";
                            }

                            var progressionSavePath = StorageUtility.GetProfileSavePath(user);


                            // without this, we would need to restart the app to recognize the new folder
                            var storer = new ObjectFileStorer(new JsonUtilitySerializor(), progressionSavePath);
                            storer.GetPath(true);
                            var progressionFile = new FileBaseDataStorage(storer);
                            progressionFile.Set("Progression", newProgression);
                            progressionFile.Save();

                            // The old keys are removed only after the new file has been saved.
                            DeleteSlot(i, statusKey);
                        }
                    }
                }
            }
            PreviewLabs.PlayerPrefs.Save();
        }

        private void DeleteSlot(int slotIndex, string key)
        {
            PreviewLabs.PlayerPrefs.DeleteKey(key);
            PreviewLabs.PlayerPrefs.DeleteKey("Slot" + slotIndex);
            PreviewLabs.PlayerPrefs.DeleteKey("SlotTexNum" + slotIndex);
        }
    }
}
