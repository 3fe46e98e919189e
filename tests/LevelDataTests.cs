/*
 * Checks the shipped level data and the card decoder. Every level of both bundles must decode into
 * known cards, and sample card texts must decode to the expected expressions. A level with no
 * timer key must load with its timer off, and products must compare, fold and reset as expected.
 * Each shipped level must be won in its best count with three stars. Each test resolves game
 * services from a Play built from "ScMenuChap", and the using block disposes of it afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.EquationDecoder;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LevelDataTests
    {
        [Fact]
        public void EveryShippedLevelDecodesIntoKnownCards()
        {
            using (var play = new Play("ScMenuChap"))
            {
                var bundles = play.Resolve<LevelBundleManager>();
                var bank = play.Resolve<LevelBank>();
                var chapters = play.Resolve<ChapterBank>().chapters;
                Assert.Equal(5, chapters.Count);
                foreach (var bundle in new[] { "AppStore", "Practice" })
                {
                    // Each bundle is set in turn, and every chapter is reloaded under it, so the
                    // same five chapters are checked against both sets of level files.
                    bundles.SetLevelBundleOrDefault(bundle);
                    foreach (var chapter in chapters)
                    {
                        bank.LoadChapter(chapter);
                        Assert.True(bank.NbLevels() >= 3);
                        for (int i = 0; i < bank.NbLevels(); i++)
                        {
                            bank.LoadLevelById(bank.FindLevelId(i));
                            var level = bank.levelDebug;
                            // A "?" marks a card text the decoder could not read, as the
                            // "div(KeyT)" case below shows, and "x" is what KeyT decodes to. So
                            // each side must decode fully, and the unknown must appear somewhere
                            // in the equation.
                            var text = Levels.Text(level.lines.m_LeftSide) + "=" + Levels.Text(level.lines.m_RightSide);
                            Assert.DoesNotContain("?", text);
                            Assert.Contains("x", text);
                            Assert.True(level.bestCountPossible > 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// These cases trace the decoder. KeyT gives x, N3T gives 3 and C1T gives a, and a leading
        /// minus negates. A negated number in a sum prints as "x+-3", while a negated product
        /// prints as "x-(2*a)". Products and quotients are wrapped in brackets, and a division
        /// given one argument gives "?".
        /// </summary>
        [Theory]
        [InlineData("add(KeyT,-N3T)", "x+-3")]
        [InlineData("add(KeyT,-mult(N2T,C1T))", "x-(2*a)")]
        [InlineData("mult(N2T,KeyT)", "(2*x)")]
        [InlineData("div(KeyT,N4T)", "(x/4)")]
        [InlineData("-N3T", "-3")]
        [InlineData("div(mult(N2T,C1T),N3T)", "(2*a/3)")]
        [InlineData("div(KeyT)", "?")]
        public void CardTextDecodesIntoItsCards(string text, string expected)
        {
            using (var play = new Play("ScMenuChap"))
            {
                // Decode takes this flag by reference, and each call starts it at true; the tests
                // never read it back.
                bool positive = true;
                var card = play.Resolve<EquationCardBank>().Decode(ref positive, text);
                Assert.Equal(expected, Levels.Text(card));
            }
        }

        [Fact]
        public void ALevelWithNoTimerLoadsWithItsTimerOff()
        {
            using (var play = new Play("ScMenuChap"))
            {
                // Reads the first level's config from the first chapter of the AppStore level
                // files and removes its timer key before building the level from what is left.
                var chapter = (IDictionary<string, object>)Json.Deserialize(((TextAsset)Resources.Load("LevelAppStore/Chapter1")).text);
                var level = (IDictionary<string, object>)((IDictionary<string, object>)((List<object>)chapter["levels"])[0])["config"];
                level.Remove("timer");
                Assert.False(LevelPrototype.BuildFromJson(level, "Chapter1", "01", play.Resolve<EquationCardBank>()).timer.inUse);
            }
        }

        [Fact]
        public void ProductsCompareFoldAndResetTheirFactors()
        {
            using (var play = new Play("ScMenuChap"))
            {
                Card Decode(string text) { bool positive = true; return play.Resolve<EquationCardBank>().Decode(ref positive, text); }
                // Two identical products of a with a compare as SameSign, while a/2 against a
                // compares as DifferentValue even though both share the card a.
                Assert.Equal(Card.ComparedAbsoluteValue.SameSign, Decode("mult(C1T,C1T)").CompareAbsoluteValue(Decode("mult(C1T,C1T)")));
                Assert.Equal(Card.ComparedAbsoluteValue.DifferentValue, Decode("div(C1T,N2T)").CompareAbsoluteValue(Decode("C1T")));
                Assert.False(Decode("mult(N2T,C1T)").IsSameValue(Decode("C1T")));
                var product = Decode("mult(N2T,-N3T)");
                // Folding 2 times -3 leaves the single number shown as "(-6)".
                product.ComputeNumbers();
                Assert.Equal("(-6)", Levels.Text(product));
                var nested = (CardGroup)Decode("mult(N2T,add(C1T,KeyT))");
                // The second element of the product is add(C1T,KeyT), and its first element is the
                // a card, two levels down from the root. Setting its x to 5 and seeing it return
                // to 0 shows that SetChildTo0 reaches nested children.
                var grandchild = ((CardGroup)nested.elements[1].card).elements[0].card;
                grandchild.localRect.x = 5;
                CardFunc.SetChildTo0(nested);
                Assert.Equal(0, grandchild.localRect.x);
            }
        }

        /// <summary>Each shipped level is won in its best count of moves, to its best answer.</summary>
        [Theory]
        [InlineData(0, "01", "D0>LE R1>R0 L1>L2 c:L1")]
        [InlineData(0, "02", "D0>LE D0>RE R1>R0 L1>L2 c:L1")]
        [InlineData(0, "03", "t:D0 D0>RE L1>L0 R1>R2 c:R1")]
        [InlineData(1, "01", "D0>L0v R0.2>R0.0 c:R0.0 L0.2>L0.0 c:L0.0")]
        [InlineData(1, "02", "D0>L0.0r R0.1>R0.0 L0.2>L0.1 c:L0.1")]
        [InlineData(1, "03", "L0.0>L0.1 D0>L0v R0.2>R0.0 c:R0.0 L0.2>L0.0 c:L0.0")]
        [InlineData(2, "01", "c:L0.0 D0>L0v R0.2>R0.0 c:R0.0 L0.2>L0.0 c:L0.0")]
        [InlineData(2, "02", "c:L0 c:R0 D0>L0v R0.2>R0.0 c:R0.0 L0.2>L0.0 c:L0.0")]
        [InlineData(2, "03", "t:D0 D0>L0.0r D0>R0r R0.1>R0.0 L0.2>L0.1 c:L0.1")]
        [InlineData(3, "01", "D0>L0v R0.2>R0.0 c:R0.0 L0.2>L0.0 c:L0.0 D1>LE R1>R0 L1>L2 c:L1")]
        [InlineData(3, "02", "L0.0>L1 D0>L0v R0.2>R0.0 c:R0.0 L0.2>L0.0 c:L0.0 D1>LE R1>R0 L1>L2 c:L1")]
        [InlineData(3, "03", "L1>L0 D0>L0v R0.2>R0.0 c:R0.0 L0.2>L0.0 c:L0.0")]
        [InlineData(4, "01", "D1>LE D1>R1 L1>L0 c:R1")]
        [InlineData(4, "02", "D0>L0v D0>R0.2 R0.2>R0.0 c:R0.0 L0.2>L0.0 c:L0.0")]
        [InlineData(4, "03", "D0>RE L1>L0 R1>R2 c:R1")]
        public void ShippedLevelIsWonInItsBestCount(int chapter, string levelId, string moves)
        {
            // Chapters are indexed from 0, so 0 to 4 cover the five chapters, while level ids are
            // the strings "01" to "03". Tutorials are turned off before the level starts, and the
            // listed moves must use exactly the level's best count. After the wait, play must have
            // moved to the score menu with three stars.
            using (var play = new Play("ScMenuChap"))
            {
                play.TutorialsOff();
                play.StartLevel(chapter, levelId);
                play.Play(moves);
                Assert.Equal(Levels.Level.levelPrototype.bestCountPossible, Levels.Moves);
                play.Session.Wait(5);
                Assert.Equal(PlayController.State.MenuScore, PlayController.instance.state);
                Assert.Equal(3, PlayController.instance.levelResult.starCount);
            }
        }
    }
}
