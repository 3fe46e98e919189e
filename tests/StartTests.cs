/*
 * Checks the start of the program: Intro leads to the expired screen with the stop date and writes
 * nothing to Errors, and a setting toggled in one run is read by a run that keeps saves.
 */
using TalreLin.Algebra.App;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void TheIntroLeadsToTheExpiredScreenWithTheStopDateAndNoError()
        {
            using (var play = new Play("Intro"))
            {
                var screen = play.Show();
                Assert.StartsWith("scene ScGameExpired", screen);
                // The expected date uses the "D" long-date pattern of the current culture, the
                // same call the screen's text is compared against.
                Assert.Contains("guitext StopDate \"" + AppStatusManager.StopDate.ToString("D") + "\"", screen);
                Assert.Equal("", play.Errors.ToString());
            }
        }

        [Fact]
        public void SettingsSavedByOneRunAreReadByTheNext()
        {
            using (var play = new Play("ScGameExpired"))
            {
                // A fresh run has tutorials on. The toggle in this run must then show as off in
                // the next run.
                Assert.True(play.Resolve<AppStatusManager>().GetShowTutorial());
                play.Resolve<AppStatusManager>().ToggleShowTutorial();
            }
            using (var play = new Play("ScGameExpired", keepSaves: true))
            {
                Assert.False(play.Resolve<AppStatusManager>().GetShowTutorial());
            }
        }
    }
}
