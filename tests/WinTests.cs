/*
 * Plays levels through to a win and checks the play state, the stars, the saved progress and the
 * unlocking of the next chapter. Won starts a chapter-menu run with tutorials off, opens the
 * level, plays the moves and waits 5 seconds for the win to finish, then hands the Play to the
 * caller. Saved reads one level's record from the profile context's ProgressionManager.
 */
using TalreLin.AccountServices.Storage;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.Progression;
using Xunit;

namespace Tests
{
    public class WinTests
    {
        /// <summary>
        /// The caller disposes the run. keepSaves is passed through so that a second run can build
        /// on the first run's saved wins.
        /// </summary>
        static Play Won(int chapter, string levelId, string moves, bool keepSaves = false)
        {
            var play = new Play("ScMenuChap", keepSaves);
            play.TutorialsOff();
            play.StartLevel(chapter, levelId);
            play.Play(moves);
            play.Session.Wait(5);
            return play;
        }

        /// <summary>
        /// GetOrCreate returns a new record for a level that isn't there, so a missing save shows
        /// up as default values rather than null.
        /// </summary>
        static Progression.Level Saved(Play play, int chapter, string levelId) =>
            play.ResolveProfile<ProgressionManager>().Progression.GetOrCreateBundle().GetOrCreateChapter(chapter).GetOrCreateLevel(levelId);

        [Fact]
        public void TheUnknownAloneWinsAndNotBefore()
        {
            using (var play = new Play("ScMenuChap"))
            {
                play.TutorialsOff();
                play.StartLevel(0, "01");
                // x+0=2 is not yet a win and play continues. The click on the 0 leaves x alone,
                // which wins and moves the state to WaitingNext.
                play.Play("D0>LE R1>R0 L1>L2");
                Assert.Equal("x+0=2", Levels.Equation());
                Assert.False(Levels.Level.IsWon());
                Assert.Equal(PlayController.State.Play, PlayController.instance.state);
                play.Play("c:L1");
                Assert.True(Levels.Level.IsWon());
                Assert.Equal(PlayController.State.WaitingNext, PlayController.instance.state);
            }
        }

        [Theory]
        [InlineData("D0>LE R1>R0 L1>L2 c:L1", 3)]
        [InlineData("D0>L1 R1>R0 c:L1", 2)]
        public void TheStarsCountTheMoves(string moves, int stars)
        {
            using (var play = Won(0, "01", moves))
            {
                Assert.Equal(stars, PlayController.instance.levelResult.starCount);
                Assert.Contains("guitexture Appreciation images/APRECIATIONS/M0", play.Show());
            }
        }

        [Fact]
        public void AnUnsimplifiedAnswerLosesAStar()
        {
            // Dividing only the left side ends at x=(2*3/2). That answer is not fully simplified
            // and gets 2 stars.
            using (var play = Won(1, "01", "D0>L0v L0.2>L0.0 c:L0.0"))
            {
                Assert.Equal("x=(2*3/2)", Levels.Equation());
                Assert.False(PlayController.instance.levelResult.WasFullySimplified());
                Assert.Equal(2, PlayController.instance.levelResult.starCount);
            }
        }

        [Fact]
        public void AWinIsSavedOpensTheNextLevelAndKeepsTheBestStars()
        {
            using (var play = Won(0, "01", "D0>LE R1>R0 L1>L2 c:L1"))
            {
                Assert.Contains("label \"Level complete\"", play.Show());
                // A tap after the win opens the next level, whose equation is x+-2=4.
                play.Session.Click(512, 384);
                Assert.Equal("x+-2=4", Levels.Equation());
            }
            // The second win earns 2 stars, but the saved record still holds 3, so the best count
            // is kept, and level "02" is Opened.
            using (var play = Won(0, "01", "D0>L1 R1>R0 c:L1", keepSaves: true))
            {
                Assert.Equal(LockState.Won, Saved(play, 0, "01").LockState);
                Assert.Equal(3, Saved(play, 0, "01").stars);
                Assert.Equal(LockState.Opened, Saved(play, 0, "02").LockState);
            }
        }

        [Fact]
        public void TheLastLevelOfAChapterOpensTheNextChapter()
        {
            // Winning chapter 0's level "03" sets lastLevelWon and opens chapter 1. The tap then
            // goes to the victory scene, and a later run that keeps saves still reads the flag.
            using (var play = Won(0, "03", "t:D0 D0>RE L1>L0 R1>R2 c:R1"))
            {
                var bundle = play.ResolveProfile<ProgressionManager>().Progression.GetOrCreateBundle();
                Assert.True(bundle.GetOrCreateChapter(0).lastLevelWon);
                Assert.Equal(LockState.Opened, bundle.GetOrCreateChapter(1).LockState);
                play.Session.Click(512, 384);
                Assert.Contains("scene: ScVictory1", play.Output.ToString());
            }
            using (var play = new Play("ScMenuChap", keepSaves: true))
            {
                Assert.True(play.ResolveProfile<ProgressionManager>().Progression.GetOrCreateBundle().GetOrCreateChapter(0).lastLevelWon);
            }
        }
    }
}
