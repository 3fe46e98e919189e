/*
 * Drives the about, options and age-gate screens with clicks, keys and holds, and checks the
 * host's Output log and the Show screen text. The language test runs twice, and the second run
 * keeps saves, so the chosen language must survive into a new run. The gate test adds a scene of
 * its own to Scenes.Table and removes it at the end so that other tests don't find it.
 */
using Host;
using TalreLin.Algebra.Menus.AgeGate;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void AboutOpensItsLinksAndGoesBack()
        {
            using (var play = new Play("ScAbout"))
            {
                // Each of these clicks is expected to make the host log a "url:" line.
                play.Session.Click(170, 240);
                Assert.Contains("url: https://talrelin.com/privacy-policy", play.Output.ToString());
                play.Session.Click(170, 360);
                Assert.Contains("url: https://www.talrelin.com/", play.Output.ToString());
                Assert.Contains("label \"Version: 1.3.1", play.Show());
                // Escape leaves the about screen for Intro.
                play.Session.Key(KeyCode.Escape);
                Assert.Contains("scene: Intro", play.Output.ToString());
            }
        }

        [Fact]
        public void AFlagSetsTheLanguageForTheTextsAndTheNextRun()
        {
            using (var play = new Play("ScOption"))
            {
                Assert.Contains("guitext LanguageVal \"English\"", play.Show());
                // The click switches the texts on this screen to French in the same run. The next
                // run then reads that choice back.
                play.Session.Click(535, 90);
                Assert.Contains("guitext MusicTxt \"Musique\"", play.Show());
            }
            using (var play = new Play("ScOption", keepSaves: true))
            {
                Assert.Contains("guitext LanguageVal \"Français\"", play.Show());
                play.Session.Key(KeyCode.Escape);
                Assert.Contains("scene: Intro", play.Output.ToString());
            }
        }

        [Fact]
        public void TheVolumeStepsByOneWithinZeroAndTen()
        {
            using (var play = new Play("ScOption"))
            {
                // Four raises end at "10" and twelve lowers end at "0", so both ends hold. One
                // raise from 0 then gives "1", which shows a step of one.
                for (int i = 0; i < 4; i++) { play.Session.Click(480, 430); }
                Assert.Contains("guitext MusicVal \"10\"", play.Show());
                for (int i = 0; i < 12; i++) { play.Session.Click(330, 530); }
                Assert.Contains("guitext SoundVal \"0\"", play.Show());
                play.Session.Click(480, 530);
                Assert.Contains("guitext SoundVal \"1\"", play.Show());
            }
        }

        [Fact]
        public void TheGateRunsItsActionAfterAThreeSecondHoldOnly()
        {
            // The scene exists only for this test and is removed after the run.
            Scenes.Table["GateTry"] = () => Scenes.AgeGate();
            using (var play = new Play("GateTry"))
            {
                var gate = Object.FindObjectOfType<AgeGatePopUp>();
                int runs = 0;

                // A 2-second hold closes the gate without running the action, so runs stays 0.
                gate.Open(() => runs++);
                play.Session.Frames(1);
                play.Session.Hold(512, 384, 2);
                Assert.Equal(0, runs);
                Assert.False(gate.IsOpened);

                gate.Open(() => runs++);
                play.Session.Frames(1);
                // A click away from the hold point also closes the gate, and the action does not
                // run.
                play.Session.Click(20, 20);
                Assert.False(gate.IsOpened);

                gate.Open(() => runs++);
                play.Session.Frames(1);
                // A 3.2-second hold runs the action exactly once, and the gate closes afterwards.
                play.Session.Hold(512, 384, 3.2f);
                Assert.Equal(1, runs);
                Assert.False(gate.IsOpened);
            }
            Scenes.Table.Remove("GateTry");
        }
    }
}
