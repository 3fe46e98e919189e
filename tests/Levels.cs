using System.Linq;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests
{
    /// <summary>Starts a shipped level as the level menu does, and reads or plays its board.</summary>
    public static class Levels
    {
        public static void StartLevel(this Play play, int chapter, string levelId)
        {
            var chapters = play.Resolve<ChapterManager>();
            chapters.StartChapter(chapter);
            play.Resolve<LevelBank>().LoadChapter(chapters.currentChapter.prototype);
            SceneManager.LoadScene("ScMenuLevel" + (chapter + 1));
            play.Session.Frames(2);
            ProfileContext.Instance.LevelToLoad = levelId;
            SceneManager.LoadScene("MathPlay");
            play.Session.Wait(2);
        }

        public static void TutorialsOff(this Play play)
        {
            var status = play.Resolve<AppStatusManager>();
            if (status.GetShowTutorial()) { status.ToggleShowTutorial(); }
        }

        public static LevelController Level => LevelController.Instance;

        /// <summary>The equation as text: "x+3=5"; a product reads "2*x", a denominator "/2".</summary>
        public static string Equation()
        {
            var line = Level.GetEquationLine();
            return Text(line.m_LeftSide) + "=" + Text(line.m_RightSide);
        }

        public static string Text(Card card)
        {
            switch (card)
            {
                case CardGroupAdd add:
                    return string.Concat(add.elements.Select((e, i) => (e.positive ? (i > 0 ? "+" : "") : "-") + Text(e.card)));
                case CardGroupMult mult:
                    return "(" + string.Concat(mult.elements.Select((e, i) => (e.positive ? (i > 0 ? "*" : "") : "/") + Text(e.card))) + ")";
                case CardElementString s:
                    return s.value.TrimEnd('T', 'L');
                default:
                    return "?";
            }
        }

        public static Vector2 Centre(Card card) => card.GetVisibleCardRect().center;

        static Vector2 RightOf(Card card) => new Vector2(card.GetVisibleCardRect().xMax + 20, card.GetVisibleCardRect().center.y);

        static Vector2 Below(Card card) => new Vector2(card.GetVisibleCardRect().center.x, card.GetVisibleCardRect().yMax + 40);

        public static Card Left(int i) => Level.GetEquationLine().m_LeftSide.elements[i].card;
        public static Card Right(int i) => Level.GetEquationLine().m_RightSide.elements[i].card;
        public static Card Deck(int i) => Level.cardGroupDeck.Get(i);

        /// <summary>The dragged card rides CardFingerDistanceY above the finger, so the finger ends that far below the target.</summary>
        public static void Drag(this Play play, Card from, Vector2 to)
        {
            var a = Centre(from);
            play.Session.Drag(a.x, a.y, to.x, to.y + AppStatusManager.CardFingerDistanceY);
            play.Session.Wait(1.5f);
        }

        public static void Drag(this Play play, Card from, Card to) => play.Drag(from, Centre(to));

        public static void Click(this Play play, Card card)
        {
            var a = Centre(card);
            play.Session.Click(a.x, a.y);
            play.Session.Wait(1.5f);
        }

        public static int Moves => Level.GetNbMove();

        /// <summary>
        /// A card by path: L or R for a side, D for the deck, then element indexes into groups,
        /// e.g. "L0.2" is the third factor of the first left term.
        /// </summary>
        public static Card Find(string path)
        {
            var parts = path.Substring(1).Split('.').Select(int.Parse).ToArray();
            Card card = path[0] == 'D' ? Deck(parts[0]) : path[0] == 'L' ? Left(parts[0]) : Right(parts[0]);
            foreach (int i in parts.Skip(1)) { card = ((CardGroup)card).elements[i].card; }
            return card;
        }

        /// <summary>
        /// Plays moves such as "D0>LE" (a drag onto the empty left board), "L1>L2" (a drag onto a
        /// card), "c:L1" (a click) and "t:D0" (a short drag, which turns a deck card).
        /// </summary>
        public static void Play(this Play play, string moves)
        {
            foreach (var move in moves.Split(' '))
            {
                if (move.StartsWith("c:")) { play.Click(Find(move.Substring(2))); continue; }
                if (move.StartsWith("t:"))
                {
                    var a = Centre(Find(move.Substring(2)));
                    play.Session.Drag(a.x, a.y, a.x, a.y + AppStatusManager.CardFingerDistanceY);
                    play.Session.Wait(1.5f);
                    continue;
                }
                var ends = move.Split('>');
                var to = ends[1] == "LE" ? new Vector2(150, 450) : ends[1] == "RE" ? new Vector2(900, 450)
                    : ends[1].EndsWith("v") ? Below(Find(ends[1].TrimEnd('v')))
                    : ends[1].EndsWith("r") ? RightOf(Find(ends[1].TrimEnd('r'))) : Centre(Find(ends[1]));
                play.Drag(Find(ends[0]), to);
            }
        }
    }
}
