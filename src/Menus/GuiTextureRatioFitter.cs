/*
 * Scales a GUITexture once at start so that it covers the whole screen while keeping its aspect
 * ratio, and offsets it by minus half its size so it sits centered on the element's position.
 */
namespace TalreLin.Algebra.Menus
{
    using UnityEngine;

    using LegacyGUIElements;

    public class GuiTextureRatioFitter : MonoBehaviour
    {
        [SerializeField] private GUITexture background;

        private void Start()
        {
            // get aspect ratio
            var heightRatio = Screen.height / background.pixelInset.height;
            var widthRatio = Screen.width / background.pixelInset.width;
            // Taking the larger ratio makes both sides reach the screen edges, cropping the
            // overflow: on a 1920x1080 screen a 960x960 inset gives ratios 1.125 and 2, so it
            // becomes 1920x1920.
            var ratio = (heightRatio > widthRatio) ? heightRatio : widthRatio;
            var newWidth = Mathf.CeilToInt(ratio * background.pixelInset.width);
            var newHeight = Mathf.CeilToInt(ratio * background.pixelInset.height);

            // Set wallpaper size to cover whole background
            background.pixelInset = new Rect(new Vector2(-newWidth / 2, -newHeight / 2),
                new Vector2(newWidth, newHeight));
        }
    }
}
