/*
 * Starts levels with tutorials on or off and checks the tutorial label, the rule box that blocks
 * moves until it is tapped, and the arrow that disappears once the tutorial's goal is reached. A
 * fresh run has tutorials on unless TutorialsOff is called before StartLevel.
 */
using TalreLin.Algebra.App;
using Xunit;

namespace Tests
{
    public class TutorialTests
    {
        [Fact]
        public void ALevelShowsItsTutorialOnlyWhenTutorialsAreOn()
        {
            using (var play = new Play("ScMenuChap"))
            {
                play.StartLevel(4, "03");
                Assert.Contains("label \"Drag a card onto its opposite", play.Show());
            }
            using (var play = new Play("ScMenuChap"))
            {
                play.TutorialsOff();
                play.StartLevel(4, "03");
                Assert.DoesNotContain("label \"Drag a card onto its opposite", play.Show());
            }
        }

        [Fact]
        public void TheRuleBoxBlocksPlayUntilTapped()
        {
            using (var play = new Play("ScMenuChap"))
            {
                play.StartLevel(0, "01");
                Assert.Contains("texture Images/Tuto/RuleIsole2", play.Show());
                // While the rule box is shown, the drag leaves x+3=5 unchanged. A tap and a
                // 2-second wait close the box, and the same drag then applies DeckToAdd.
                play.Play("D0>LE");
                Assert.Equal("x+3=5", Levels.Equation());
                play.Session.Click(512, 384);
                play.Session.Wait(2);
                Assert.DoesNotContain("texture Images/Tuto/RuleIsole2", play.Show());
                play.Play("D0>LE");
                Assert.Equal("x+3+-3=5+-3", Levels.Equation());
            }
        }

        [Fact]
        public void ATutorialEndsWhenItsGoalIsReached()
        {
            using (var play = new Play("ScMenuChap"))
            {
                play.StartLevel(4, "03");
                // After the deck card is dropped on the right, the arrow shows. Joining R1 onto R2
                // gives 5+2=x+0, and the arrow is gone.
                play.Play("D0>RE");
                Assert.Contains("texture Images/Fx/Arrows/fl02", play.Show());
                play.Play("R1>R2");
                Assert.Equal("5+2=x+0", Levels.Equation());
                Assert.DoesNotContain("texture Images/Fx/Arrows/fl02", play.Show());
            }
        }
    }
}
