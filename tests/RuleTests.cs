/*
 * Plays shipped levels with tutorials off and compares the equation text before and after a move,
 * one case per rule. Further cases cover turning a deck card, two-step manual moves, moves no rule
 * accepts, and undo and replay. Level builds each run: it starts a chapter-menu run, opens the
 * level, plays the setup moves, and hands the Play to the caller to dispose. Equations read as
 * Levels.Equation writes them: a product group is bracketed, "*" joins factors and "/" marks a
 * denominator.
 */
using System.Linq;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        /// <summary>
        /// The caller owns the returned Play and must dispose it. An empty string skips Play,
        /// because "" splits into one empty move that has no "&gt;" part.
        /// </summary>
        static Play Level(int chapter, string levelId, string moves)
        {
            var play = new Play("ScMenuChap");
            play.TutorialsOff();
            play.StartLevel(chapter, levelId);
            if (moves != "") { play.Play(moves); }
            return play;
        }

        /// <summary>
        /// Deck values are read raw from CardElementString.value, without the trimming Levels.Text
        /// applies. The cast assumes every deck card is a string element.
        /// </summary>
        static string Deck() => string.Join(",", Levels.Level.cardGroupDeck.elements.Select(e => ((CardElementString)e.card).value));

        /// <summary>Each rule, through the rule manager and the level as the play screen joins them.</summary>
        [Theory]
        [InlineData("DeckToAdd", 0, "01", "", "D0>LE", "x+3+-3=5+-3")]
        [InlineData("XmXTo0", 0, "01", "D0>LE", "L1>L2", "x+0=5+-3")]
        [InlineData("Kill0", 0, "01", "D0>LE L1>L2", "c:L1", "x=5+-3")]
        [InlineData("NaddNToN", 0, "01", "D0>LE", "R1>R0", "x+3+-3=2")]
        [InlineData("DeckToDiv", 1, "01", "", "D0>L0v", "(2*x/2)=(2*3/2)")]
        [InlineData("XdivXTo1", 1, "01", "D0>L0v", "R0.2>R0.0", "(2*x/2)=(1*3)")]
        [InlineData("Kill1", 1, "01", "D0>L0v R0.2>R0.0", "c:R0.0", "(2*x/2)=3")]
        [InlineData("DeckToMult", 1, "02", "", "D0>L0.0r", "(x*3/3)=(2*3)")]
        [InlineData("NmultNToN", 1, "02", "D0>L0.0r", "R0.1>R0.0", "(x*3/3)=6")]
        [InlineData("TurnInMult", 2, "01", "", "c:L0.0", "(2*x)=(2*3)")]
        [InlineData("TurnOnlyCard", 2, "02", "", "c:L0", "(-1*x)=-3")]
        [InlineData("DeckToMult manual", 2, "03", "t:D0 D0>L0.0r", "D0>R0r", "(x*2/2)=(4*2)")]
        [InlineData("Distribute", 3, "01", "", "L0.0>L0.1.0r", "(x*2)+(1*2)=(2*4)")]
        [InlineData("Factorize", 3, "02", "", "L0.0>L1", "(2*x+1)=(2*4)")]
        [InlineData("NAaddNAToNA", 3, "03", "", "L1>L0", "(5*x)=(5*2)")]
        [InlineData("DeckToDiv manual", 4, "02", "D0>L0v", "D0>R0.2", "(3*x/3)=(3*2/3)")]
        public void ARuleTurnsTheEquationIntoTheNext(string rule, int chapter, string levelId, string before, string move, string after)
        {
            // Traced case "XmXTo0": the setup "D0>LE" gives x+3+-3=5+-3, and "L1>L2" then drags 3
            // onto -3, leaving x+0=5+-3.
            using (var play = Level(chapter, levelId, before))
            {
                play.Play(move);
                // Assert.True with a message is used so that a failure prints the rule name and
                // the actual equation.
                Assert.True(after == Levels.Equation(), rule + ": " + Levels.Equation());
            }
        }

        [Fact]
        public void TurnInDeckTurnsTheDeckCard()
        {
            using (var play = Level(0, "03", ""))
            {
                // A short drag turns the deck card from 4 to -4 and leaves the board at 7=x+4.
                play.Play("t:D0");
                Assert.Equal("-4", Deck());
                Assert.Equal("7=x+4", Levels.Equation());
                // A double tap turns it too.
                var deckCard = Levels.Centre(Levels.Deck(0));
                // Two clicks at the same point make a double tap, which turns the card back to 4.
                play.Session.Click(deckCard.x, deckCard.y);
                play.Session.Click(deckCard.x, deckCard.y);
                play.Session.Wait(1.5f);
                Assert.Equal("4", Deck());
            }
        }

        [Fact]
        public void AManualMoveWaitsForItsSecondStep()
        {
            using (var play = Level(0, "02", "D0>LE"))
            {
                // The first drop put the deck card 2 on the left only. Dropping it on the left
                // again changes nothing but still counts one move, and the right drop then
                // completes the step with a count of 2.
                Assert.Equal("x+-2+2=4", Levels.Equation());
                // A drop on the side already done is refused, but counts as a move.
                play.Play("D0>LE");
                Assert.Equal("x+-2+2=4", Levels.Equation());
                Assert.Equal(1, Levels.Moves);
                play.Play("D0>RE");
                Assert.Equal("x+-2+2=4+2", Levels.Equation());
                Assert.Equal(2, Levels.Moves);
            }
        }

        [Fact]
        public void AMoveNoRuleTakesLeavesTheEquation()
        {
            using (var play = Level(0, "01", ""))
            {
                // None of these three moves fits a rule: the equation stays x+3=5 and the move
                // count stays 0.
                play.Play("L0>R0 c:L1 R0>L1");
                Assert.Equal("x+3=5", Levels.Equation());
                Assert.Equal(0, Levels.Moves);
            }
        }

        [Fact]
        public void UndoGoesBackOneMoveAndReplayToTheStart()
        {
            using (var play = Level(0, "01", "D0>LE R1>R0 L1>L2"))
            {
                Assert.Equal(2, Levels.Moves);
                // After the setup the board reads x+0=2 with 2 moves. This click undoes one move,
                // giving x+3+-3=2 with 1 move, and the next click replays to the start, giving
                // x+3=5 with 0 moves.
                play.Session.Click(932, 33);
                play.Session.Wait(1);
                Assert.Equal("x+3+-3=2", Levels.Equation());
                Assert.Equal(1, Levels.Moves);
                play.Session.Click(990, 33);
                play.Session.Wait(1);
                Assert.Equal("x+3=5", Levels.Equation());
                Assert.Equal(0, Levels.Moves);
                // This click leaves for chapter 0's level menu, and the in-game music is logged.
                play.Session.Click(50, 50);
                Assert.Contains("scene: ScMenuLevel1", play.Output.ToString());
                Assert.Contains("music: Sons/SndLoop_Game_WhilePlaying", play.Output.ToString());
            }
        }
    }
}
