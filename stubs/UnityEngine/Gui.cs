// Stand-in for the game engine's immediate-mode GUI. Nothing is rendered: GUI.Label,
// GUI.DrawTexture and Graphics.DrawTexture append a record to GUI.Drawn, which the host prints.
// Text size is measured from the font size: each character is 0.55 of it wide, a line 1.25 of it high.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout }

    public class Event
    {
        public static Event current { get; internal set; } = new Event();
        public EventType type = EventType.Repaint;
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        internal GUISkin skin;
        Font ownFont;

        public string name = "";
        public bool wordWrap;
        public TextAnchor alignment;
        public Font font { get => ownFont ?? skin?.font; set => ownFont = value; }

        public Vector2 CalcSize(GUIContent content)
        {
            int size = font != null ? font.fontSize : 16;
            var lines = (content.text ?? "").Split('\n');
            return new Vector2(Mathf.CeilToInt(lines.Max(l => l.Length) * size * 0.55f), Mathf.CeilToInt(lines.Length * size * 1.25f));
        }
    }

    public class GUISkin : ScriptableObject
    {
        public Font font;
        public GUIStyle label;
        public GUIStyle[] customStyles;

        public GUISkin()
        {
            label = new GUIStyle { skin = this, name = "Label" };
            customStyles = new[] { new GUIStyle { skin = this, name = "Custom" } };
        }

        public GUIStyle GetStyle(string styleName) =>
            styleName == "Label" ? label : customStyles.FirstOrDefault(s => s.name == styleName) ?? label;
    }

    public class GUIDrawing
    {
        public string kind;
        public Rect rect;
        public string text;
        public Texture texture;
        public Color color;
        public float rotation;
        public int fontSize;

        public override string ToString()
        {
            string where = $"{rect.x:F0} {rect.y:F0} {rect.width:F0}x{rect.height:F0}";
            string extra = (color != Color.white ? $" color {color}" : "") + (rotation != 0 ? $" rotated {rotation:F0}" : "");
            return kind == "label"
                ? $"label \"{text}\" at {where} size {fontSize}{extra}"
                : $"texture {texture?.resourcePath ?? (string.IsNullOrEmpty(texture?.name) ? "(generated)" : texture.name)} at {where}{extra}";
        }
    }

    public static class GUI
    {
        static GUISkin skinValue;

        /// <summary>What the last OnGUI pass drew, in order.</summary>
        public static readonly List<GUIDrawing> Drawn = new List<GUIDrawing>();
        public static Color color = Color.white;
        public static Matrix4x4 matrix;
        public static GUISkin skin { get => skinValue ??= new GUISkin { font = new Font() }; set => skinValue = value; }

        static void Record(string kind, Rect rect, string text, Texture texture, GUIStyle style)
        {
            Drawn.Add(new GUIDrawing
            {
                kind = kind, rect = rect, text = text, texture = texture, color = color, rotation = matrix.rotation,
                fontSize = (style?.font ?? skin.font)?.fontSize ?? 0
            });
        }

        public static void Label(Rect position, string text) { Record("label", position, text, null, skin.label); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, text, null, style); }
        /// <summary>A null texture draws nothing (the engine only warns).</summary>
        public static void DrawTexture(Rect position, Texture image) { if (image != null) { Record("texture", position, null, image, null); } }
        /// <summary>
        /// The scale mode is ignored here, so the whole rect is recorded; Unity fits or crops the
        /// image inside it by that mode.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            // Only the angle is kept here and the pivot is ignored; Unity rotates GUI.matrix
            // around the pivot point.
            GUI.matrix.rotation += angle;
        }
    }

    public static class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
        {
            // The material is ignored here; Unity draws the texture through it.
            GUI.Drawn.Add(new GUIDrawing { kind = "texture", rect = screenRect, texture = texture, color = GUI.color });
        }
    }
}
