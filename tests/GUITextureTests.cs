/*
 * Checks that a legacy GUI texture on an object with zero scale takes its pixel inset as its
 * screen rect, and that it is hit only at points inside that inset.
 */
using TalreLin.LegacyGUIElements;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GUITextureTests
    {
        [Fact]
        public void AButtonIsHitOnItsInsetAndNowhereElse()
        {
            PlayerLoop.Reset();
            new GameObject("Camera").AddComponent<Camera>();
            var go = new GameObject("ButPlay");
            // The zero scale leaves the pixel inset alone to set the screen rect, which the first
            // assertion confirms.
            go.transform.localScale = Vector3.zero;
            var button = go.AddComponent<GUITexture>();
            button.pixelInset = new Rect(100, 200, 80, 40);
            button.texture = new Texture2D(80, 40);
            button.UpdateQuad();

            Assert.Equal(new Rect(100, 200, 80, 40), button.GetScreenRect());
            Assert.True(button.HitTest(new Vector3(140, 220, 0)));
            // The inset spans x 100 to 180 and y 200 to 240, so x 90 falls left of it and y 250
            // falls above it.
            Assert.False(button.HitTest(new Vector3(90, 220, 0)));
            Assert.False(button.HitTest(new Vector3(140, 250, 0)));
        }
    }
}
