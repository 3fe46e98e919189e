/*
 * Plays a frame-by-frame texture animation in a fixed screen rectangle. SetAnimImages appends the
 * frames and sizes the rectangle. StartAction stamps the start time. DoAction turns elapsed time
 * into a frame index and returns false once the duration is over. OnGUI draws the current frame,
 * tinted only when a colour was given.
 */
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    using System.Collections.Generic;
    using TalreLin.Algebra.Core.Actions.ActionStandard;
    using TalreLin.Algebra.Utilities.Log;
    using UnityEngine;
    using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
    using Logger = TalreLin.Algebra.Utilities.Log.Logger;

    public class ActionAnim : ActionCardBase
    {
        private Logger m_Logger = LogManager.getLogger(typeof(ActionAnim), Level.Error);

        /// <summary>
        /// Fully transparent colour used as the "no tint" marker: OnGUI changes GUI.color only when
        /// m_Color differs from it.
        /// </summary>
        public static readonly Color Invisible = new (0, 0, 0, 0);
        public Vector2 m_Pos;

        public Vector2 m_Zoom;

        public float m_HowLong;

        public float m_HowLongPerImage;

        public int m_NbImage;

        public string m_FileName;

        public List<Texture2D> m_LTex = new List<Texture2D>();

        private Color m_Color;

        public float m_TimeStart;

        public int m_CurrentImage;

        public Rect m_Rect;

        public ActionAnim(Vector2 _Pos, Vector2 _Zoom, float _HowLong, float _HowLongPerImage) : this(_Pos, _Zoom, _HowLong, _HowLongPerImage, Invisible)
        {
        }

        public ActionAnim(Vector2 _Pos, Vector2 _Zoom, float _HowLong, float _HowLongPerImage, Color _Color)
        {
            this.m_Pos = _Pos;
            this.m_Zoom = _Zoom;
            this.m_HowLong = _HowLong;
            this.m_HowLongPerImage = _HowLongPerImage;
            this.m_Color = _Color;
        }

        /// <summary>
        /// Resource names take a four-digit index starting at 1, so 3 frames of "A/b" are "A/b0001"
        /// to "A/b0003". A failed load is logged, but its null is still added so list positions
        /// match frame numbers.
        /// </summary>
        public static List<Texture2D> LoadImages(int _NbImage, string _FileName)
        {
            List<Texture2D> lTex = new List<Texture2D>();
            for (int i = 0; i < _NbImage; i++)
            {
                var resourceName = _FileName + (i + 1).ToString("0000");
                var tex = (Texture2D)Resources.Load(resourceName);
                if (!tex)
                {
                    Debug.LogError("couldn't load resource " + resourceName);
                }
                lTex.Add(tex);
            }
            return lTex;
        }

        public void SetAnimImages(int _NbImage, string _FileName)
        {
            List<Texture2D> lTex = ActionAnim.LoadImages(_NbImage, _FileName);
            this.SetAnimImages(lTex);
        }

        /// <summary>
        /// Appends to m_LTex rather than replacing it, while m_NbImage becomes the count of the
        /// list just passed. The list must not be empty, because ComputeRect reads its first frame.
        /// </summary>
        public void SetAnimImages(List<Texture2D> _LTex)
        {
            this.m_NbImage = _LTex.Count;

            for (int i = 0; i < this.m_NbImage; i++)
            {
                this.m_LTex.Add(_LTex[i]);
            }

            this.ComputeRect();
        }

        /// <summary>
        /// Every frame is drawn in this one rectangle. Its size is the first frame's pixel size
        /// times the zoom, and m_Pos is its corner before screen adaptation.
        /// </summary>
        public void ComputeRect()
        {
            this.m_Rect.width = this.m_LTex[0].width * this.m_Zoom.x;
            this.m_Rect.height = this.m_LTex[0].height * this.m_Zoom.y;

            this.m_Rect.x = this.m_Pos.x;
            this.m_Rect.y = this.m_Pos.y;

            this.m_Rect = GUIUtility.AdaptToScreenR(this.m_Rect);
        }

        public override void StartAction()
        {
            this.m_TimeStart = Time.time;
            this.m_CurrentImage = 0;
        }

        public override bool DoAction()
        {
            float l = Time.time - this.m_TimeStart;
            if (l >= this.m_HowLong)
            {
                return false;
            }

            // The frame index is elapsed time divided by per-frame time, clamped to the last
            // frame. With 0.2 s over 8 slots and 6 frames, 0.15 s gives index 6, which becomes 5,
            // so the last frame holds until the end.
            this.m_CurrentImage = (int)(l / this.m_HowLongPerImage);
            if (this.m_CurrentImage >= this.m_NbImage)
            {
                this.m_CurrentImage = this.m_NbImage - 1;
            }

            return true;
        }

        public override bool OnGUI()
        {
            if ((this.m_LTex == null) ||
                (this.m_CurrentImage >= this.m_LTex.Count))
            {
                this.m_Logger.Debug("Pb");
            }

            if (this.m_LTex[this.m_CurrentImage] == null)
            {
                this.m_Logger.Debug("Pb");
            }

            // The previous GUI colour is restored after drawing so the tint does not spread to
            // other GUI drawing.
            Color c = GUI.color;
            if (this.m_Color != Invisible)
            {
                GUI.color = this.m_Color;
            }

            GUI.DrawTexture(this.m_Rect, this.m_LTex[this.m_CurrentImage]);
            GUI.color = c;
            return true;
        }
    }
}
