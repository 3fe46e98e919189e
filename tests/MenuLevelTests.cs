/*
 * Checks the chapter and level menus against saved progress. Each run starts on the chapter menu
 * and is judged by the lines the host writes to Output and by the screen text from Show. In the
 * second test the first run writes progress and persists it, and a second run with keepSaves reads
 * it back, so both writes must finish before the first run is disposed.
 */
using TalreLin.AccountServices.Storage;
using TalreLin.Algebra.Core.Progression;
using Xunit;

namespace Tests
{
    public class MenuLevelTests
    {
        [Fact]
        public void AChapterOpensOnceTheOneBeforeHasItsLastLevelWon()
        {
            // A fresh run deletes saved data, so chapter 0 has no lastLevelWon and the click at
            // this point plays the locked chapter sound and loads no level menu.
            using (var play = new Play("ScMenuChap"))
            {
                play.Session.Wait(1);
                play.Session.Click(950, 384);
                Assert.Contains("sound: Sons/locked_chapter_or_level/locked_chapter3", play.Output.ToString());
                Assert.DoesNotContain("scene: ScMenuLevel2", play.Output.ToString());

                // The flag is only set in memory, with no save, and the same click then loads the
                // level menu.
                play.ResolveProfile<ProgressionManager>().Progression.GetOrCreateBundle().GetOrCreateChapter(0).lastLevelWon = true;
                play.Session.Click(950, 384);
                Assert.Contains("scene: ScMenuLevel2", play.Output.ToString());
            }
        }

        [Fact]
        public void TheLevelGridShowsLocksAndStarsFromTheSavedProgress()
        {
            using (var play = new Play("ScMenuChap"))
            {
                var progression = play.ResolveProfile<ProgressionManager>();
                var chapter = progression.Progression.GetOrCreateBundle().GetOrCreateChapter(0);
                chapter.GetOrCreateLevel("01").LockState = LockState.Won;
                chapter.GetOrCreateLevel("01").stars = 2;
                chapter.GetOrCreateLevel("02").LockState = LockState.Opened;
                // Save is followed by PersistChanges so that the files are on disk when the next
                // run, which keeps saves, starts.
                progression.Save();
                play.Resolve<DataStorageManager>().PersistChanges();
            }
            using (var play = new Play("ScMenuChap", keepSaves: true))
            {
                // Expected grid: level "01" (Won, 2 stars) is drawn in full colour with the 2-star
                // image, and level "02" (Opened) is drawn at half alpha. The lock image is
                // expected at x 368 but not at 258.
                play.Session.Click(512, 384);
                play.Session.Wait(1);
                var grid = play.Show();
                Assert.Contains("texture DragonsDemi/L1_01 at 130 100 80x80\n", grid);
                Assert.Contains("texture Images/Fx/Etoiles/2Etoiles", grid);
                Assert.Contains("texture DragonsDemi/L1_01 at 240 100 80x80 color RGBA(1.000, 1.000, 1.000, 0.500)", grid);
                Assert.Contains("texture Images/fond/kadna at 368 118", grid);
                Assert.DoesNotContain("texture Images/fond/kadna at 258 118", grid);
                // A click on the opened level is expected to start play.
                play.Session.Click(280, 140);
                Assert.Contains("scene: MathPlay", play.Output.ToString());
            }
        }
    }
}
