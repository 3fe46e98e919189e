/*
 * Covers services under the screens: moving legacy player prefs into a profile save, counting won
 * levels, the modal commands, an optional "Data" level bundle, the practice bundle and the debug
 * overlay. Most tests run the host, but the calculator test builds a Progression in memory and
 * feeds it to the calculator directly. Tests that write files either clear the data folder first
 * or delete what they add in a finally block, so later runs start from a known state.
 */
using System.Collections.Generic;
using System.IO;
using TalreLin.Algebra.App;
using TalreLin.Algebra.App.Synchronization;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using VALROVIA.Persistence;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        [Fact]
        public void TheFirstStartMovesTheLegacyKeysOnce()
        {
            // Saved data is cleared by hand here, and the legacy prefs file is written before the
            // run. The run keeps saves so that Play does not delete this file.
            if (Directory.Exists(Application.persistentDataPath)) { Directory.Delete(Application.persistentDataPath, true); }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(PreviewLabs.PlayerPrefs.FilePath, new[]
            {
                "ShowTutorials=0", "MusicVol=30", "LevelDesign=AppStore", "Slot0=ann", "SlotTexNum0=3",
                "PlayerStatus_ann_3.txt={\"chapters\":[{\"lastLevelWon\":false,\"levels\":[{\"levelId\":\"01\",\"stars\":2,\"won\":true},{\"levelId\":\"02\",\"stars\":0,\"won\":false}]}]}"
            });
            // ShowTutorials=0 turns tutorials off, and MusicVol=30 is shown as "3".
            using (var play = new Play("ScOption", keepSaves: true))
            {
                Assert.False(play.Resolve<AppStatusManager>().GetShowTutorial());
                Assert.Contains("guitext MusicVal \"3\"", play.Show());
            }
            // After the run the prefs file is empty and profile "ann" has a save holding
            // "Progression", so the keys were moved.
            Assert.Empty(File.ReadAllLines(PreviewLabs.PlayerPrefs.FilePath));
            var profile = File.ReadAllText(TalreLin.Algebra.App.Storage.StorageUtility.GetProfileSavePath("ann"));
            Assert.Contains("Progression", profile);

            // A new ShowTutorials=1 key is ignored: tutorials stay off and the line stays in the
            // file, so the move runs only once.
            File.WriteAllLines(PreviewLabs.PlayerPrefs.FilePath, new[] { "ShowTutorials=1" });
            using (var play = new Play("ScOption", keepSaves: true))
            {
                Assert.False(play.Resolve<AppStatusManager>().GetShowTutorial());
            }
            Assert.Single(File.ReadAllLines(PreviewLabs.PlayerPrefs.FilePath));
        }

        [Fact]
        public void TheCalculatorCountsTheWonLevels()
        {
            // Of three levels, "01" and "02" are Won and "03" keeps its default state, so
            // levelsComplete is 2. The generation value 2 passes through unchanged.
            var progression = new Progression { generation = 2 };
            var chapter = progression.GetOrCreateBundle("AppStore").GetOrCreateChapter(0);
            chapter.GetOrCreateLevel("01").LockState = LockState.Won;
            chapter.GetOrCreateLevel("02").LockState = LockState.Won;
            chapter.GetOrCreateLevel("03");
            var result = new ProfileProgressionCalculator().Compute(new DataPersistenceObjectModel(new Dictionary<string, object> { ["Progression"] = progression }));
            Assert.Equal(2, result.levelsComplete);
            Assert.Equal(2, result.generation);
        }

        [Fact]
        public void TheModalCommandsBlockAndFreeTheIntro()
        {
            using (var play = new Play("ScOption"))
            {
                // The Before command sets IntroMenu.DisableGUI, Intro is logged as loaded, and the
                // After command clears the flag.
                play.Session.Command("BeforeShowUIModalCommand");
                Assert.True(IntroMenu.DisableGUI);
                Assert.Contains("scene: Intro", play.Output.ToString());
                play.Session.Command("AfterCloseUIModalCommand");
                Assert.False(IntroMenu.DisableGUI);
            }
        }

        [Fact]
        public void TheDataFolderIsOfferedOnlyWhenPresent()
        {
            // The folder sits beside the test binaries. With no folder, the key list has no
            // "Data".
            var data = Path.Combine(System.AppContext.BaseDirectory, "Data");
            using (var play = new Play("ScOption"))
            {
                Assert.DoesNotContain("Data", play.Resolve<LevelBundleManager>().GetLevelBundleKeys());
            }
            Directory.CreateDirectory(data);
            // The shipped LevelAppStore files are copied in. The bundle then appears and becomes
            // the current one, and the finally block removes the folder even when an assertion
            // fails.
            foreach (var file in Directory.GetFiles(Path.Combine(Resources.Root, "LevelAppStore"))) { File.Copy(file, Path.Combine(data, Path.GetFileName(file))); }
            try
            {
                using (var play = new Play("ScOption"))
                {
                    var bundles = play.Resolve<LevelBundleManager>();
                    Assert.Contains("Data", bundles.GetLevelBundleKeys());
                    Assert.Equal("Data", bundles.GetCurrentLevelBundleKey());
                }
            }
            finally { Directory.Delete(data, true); }
        }

        [Fact]
        public void ThePracticeBundleReadsItsOwnLevels()
        {
            using (var play = new Play("ScMenuChap"))
            {
                play.TutorialsOff();
                // The switch happens before StartLevel so that the level is read from the practice
                // bundle, whose background is asserted.
                play.Resolve<LevelBundleManager>().SwitchToPractice();
                play.StartLevel(0, "01");
                Assert.Contains("guitexture Fond Images/fond/FondPractice", play.Show());
            }
        }

        [Fact]
        public void TheDKeyShowsTheDebugOverlayWithTheRulesPlayed()
        {
            using (var play = new Play("ScMenuChap"))
            {
                play.TutorialsOff();
                play.StartLevel(0, "01");
                play.Play("D0>LE");
                // One press shows the overlay with the rule just played ("DeckToAdd Drag") and an
                // "Evt:" label. Two more presses leave it hidden.
                play.Session.Key(KeyCode.D);
                Assert.Contains("Rule: ", play.Show());
                Assert.Contains("DeckToAdd Drag", play.Show());
                Assert.Contains("label \"Evt: ", play.Show());
                play.Session.Key(KeyCode.D);
                play.Session.Key(KeyCode.D);
                Assert.DoesNotContain("Rule: ", play.Show());
            }
        }
    }
}
