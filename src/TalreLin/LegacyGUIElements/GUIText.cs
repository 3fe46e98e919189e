using UnityEngine;

namespace TalreLin.LegacyGUIElements
{
    /// <summary>
    /// Draws its text at the transform's x and y taken as screen fractions (y up), tinted by its
    /// material's colour.
    /// </summary>
    public class GUIText : GUIElement
    {
        public string text = "";
        public Font font;
        private Material ownMaterial = new Material(Shader.Find("GUI/Text Shader"));

        /// <summary>
        /// Each text keeps its own copy of the material it is given, so tinting one tints no
        /// other.
        /// </summary>
        public Material material
        {
            get { return ownMaterial; }
            set { ownMaterial = new Material(value.shader) { color = value.color }; }
        }

        private Rect GetScreenRect()
        {
            var lStyle = new GUIStyle();
            lStyle.font = font != null ? font : GUI.skin.font;
            Vector2 lSize = lStyle.CalcSize(new GUIContent(text));
            return new Rect(transform.position.x * Screen.width, (1 - transform.position.y) * Screen.height, lSize.x, lSize.y);
        }

        private void OnGUI()
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            GUI.skin.font = font != null ? font : GUI.skin.font;
            GUI.color = material.color;
            GUI.Label(GetScreenRect(), text);
            GUI.color = Color.white;
        }

        public override bool HitTest(Vector3 screenPos)
        {
            return GetScreenRect().Contains(new Vector2(screenPos.x, Screen.height - screenPos.y));
        }
    }
}
