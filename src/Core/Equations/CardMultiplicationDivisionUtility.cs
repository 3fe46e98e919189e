/*
 * Draws the multiply sign and the division bar between cards with Unity's immediate-mode GUI,
 * using one of two static texture sets. ChooseMultAndDivTexture must run before the draw methods:
 * it loads the requested set the first time it is needed, then points the active texture and
 * offset fields at it. CanDrawMultiplyButton and CanDrawDivisionBar report whether the active
 * textures loaded.
 */
using UnityEngine;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Equations
{
    public class CardMultiplicationDivisionUtility
    {
        public static bool CanDrawMultiplyButton()
        {
            return m_TexButtonMult != null;
        }

        public static bool CanDrawDivisionBar()
        {
            return m_TexBarreLeft != null && m_TexBarreMidd != null && m_TexBarreRight != null;
        }

        /* Pre-load transparent image */
        static void PreloadTextureTransparent()
        {
            m_TexButtonMultTransparent = (Texture2D) Resources.Load("Images/Fx/MultDivT/CT04");
            m_TexBarreLeftTransparent = (Texture2D) Resources.Load("Images/Fx/MultDivT/BarreLeft_t");
            m_TexBarreMiddTransparent = (Texture2D) Resources.Load("Images/Fx/MultDivT/BarreMiddle_t");
            m_TexBarreRightTransparent = (Texture2D) Resources.Load("Images/Fx/MultDivT/BarreRight_t");
        }

        /* Pre-load Pokemon image */
        static void PreloadTexturePokemon()
        {
            m_TexButtonMultPokemon = (Texture2D) Resources.Load("Images/Fx/MultDiv/PntMult");
            m_TexBarreLeftPokemon = (Texture2D) Resources.Load("Images/Fx/MultDiv/BarreLeft");
            m_TexBarreMiddPokemon = (Texture2D) Resources.Load("Images/Fx/MultDiv/BarreMiddle");
            m_TexBarreRightPokemon = (Texture2D) Resources.Load("Images/Fx/MultDiv/BarreRight");
        }
        
        public static void ChooseMultAndDivTexture(CardPrototype.CardType cardType)
        {
            /* If the image correspond, don't do anything */
            if (m_TexButtonMult != null && cardType == m_CurrentCardType) return;
            
            m_CurrentCardType = cardType;
            if (cardType == CardPrototype.CardType.Transparent) {
                // Each set is loaded once, then reused when switching between types.
                if (m_TexButtonMultTransparent == null) PreloadTextureTransparent();
                m_TexButtonMult = m_TexButtonMultTransparent;
               // These per-set offsets are scaled by zoom and subtracted when placing the multiply
               // sign.
               m_TexButtonMultDecal = new Vector2(30, 26);
                m_TexBarreLeft = m_TexBarreLeftTransparent;
                m_TexBarreMidd = m_TexBarreMiddTransparent;
                m_TexBarreRight = m_TexBarreRightTransparent;
                m_TexBarreDecalY = 0;
            } else {
                if (m_TexButtonMultPokemon == null) PreloadTexturePokemon();
                m_TexButtonMult = m_TexButtonMultPokemon;
                m_TexButtonMultDecal = new Vector2(13, 13);
                m_TexBarreLeft = m_TexBarreLeftPokemon;
                m_TexBarreMidd = m_TexBarreMiddPokemon;
                m_TexBarreRight = m_TexBarreRightPokemon;
                m_TexBarreDecalY = 0;
            }
        }
        
        public static Rect DrawMultiplyButtonBetween(Rect _RLeft, Rect _RRight, Vector2 _ZoomGlobal)
        {
            // x sits left of the right rect by the scaled x offset; y is the left rect's y plus
            // its width, minus 36 plus the y offset. With the transparent offsets (30, 26) at zoom
            // 1, right x 300, left y 100 and width 80, this gives (270, 118).
            var r = new Rect
            {
                x = _RRight.x - m_TexButtonMultDecal.x * _ZoomGlobal.x,
                y = _RLeft.y + _RLeft.width - (36 + m_TexButtonMultDecal.y) * _ZoomGlobal.y,
                width = m_TexButtonMult.width * _ZoomGlobal.x,
                height = m_TexButtonMult.height * _ZoomGlobal.y
            };

            GUI.DrawTexture(r.AdaptToScreenR(), m_TexButtonMult);
            // Returns the rect before screen adaptation, in the same space as the inputs.
            return r;
        }

        public void DrawDivisionBarBetween(Rect _RNum, Rect _RDen, Vector2 _ZoomGlobal)
        {
            var leftCap = new Rect();
            var middle = new Rect();
            var rightCap = new Rect();

            /*Adapt the zoomRect for every screen resolution base on height*/
            _RNum.AdaptToScreenResolutionBasedOnWidth();

            // The bar sits directly under the numerator's bottom edge, shifted by the set's y
            // offset, which both sets keep at 0.
            var y = _RNum.y + _RNum.height + m_TexBarreDecalY;
            // Height is the left cap's texture height divided by the screen reference ratio, then
            // zoom-scaled; cap widths are only zoom-scaled.
            var sy = m_TexBarreLeft.height / Utilities.GUIUtility.GetScreenRefRatio() * _ZoomGlobal.y;
            var xl = Mathf.Min(_RNum.x, _RDen.x);
            // The bar spans the wider of the two rects: numerator x 100 with width 60 and
            // denominator x 90 with width 100 give 90 to 190.
            var xr = Mathf.Max(_RNum.x + _RNum.width, _RDen.x + _RDen.width);

            leftCap.y = y;
            leftCap.height = sy;

            leftCap.width = m_TexBarreLeft.width * _ZoomGlobal.x;
            leftCap.x = xl;

            GUI.DrawTexture(leftCap.AdaptToScreenR(), m_TexBarreLeft);

            rightCap.y = y;
            rightCap.height = sy;

            rightCap.width = m_TexBarreRight.width * _ZoomGlobal.x;
            rightCap.x = xr - rightCap.width;

            GUI.DrawTexture(rightCap.AdaptToScreenR(), m_TexBarreRight);


            middle.y = y;
            middle.height = sy;

            middle.x = leftCap.x + leftCap.width;
            // The middle fills the gap between the caps; with 10-wide caps on 90 to 190 it runs
            // from 100 to 180, and it is skipped when the caps meet or overlap.
            middle.width = rightCap.x - middle.x;

            if (middle.width > 0)
                GUI.DrawTexture(middle.AdaptToScreenR(), m_TexBarreMidd);
        }


        public static float InterBarre = 12f;

        private static UnityEngine.Texture2D m_TexButtonMult;

        private static UnityEngine.Texture2D m_TexBarreLeft;
        private static UnityEngine.Texture2D m_TexBarreMidd;
        private static UnityEngine.Texture2D m_TexBarreRight;
        private static float m_TexBarreDecalY;
        private static UnityEngine.Texture2D m_TexButtonMultTransparent;
        private static UnityEngine.Texture2D m_TexBarreLeftTransparent;
        private static UnityEngine.Texture2D m_TexBarreMiddTransparent;
        private static UnityEngine.Texture2D m_TexBarreRightTransparent;
        private static UnityEngine.Texture2D m_TexButtonMultPokemon;
        private static UnityEngine.Texture2D m_TexBarreLeftPokemon;
        private static UnityEngine.Texture2D m_TexBarreMiddPokemon;
        private static UnityEngine.Texture2D m_TexBarreRightPokemon;
        private static UnityEngine.Vector2 m_TexButtonMultDecal = UnityEngine.Vector2.zero;
        private static CardPrototype.CardType m_CurrentCardType = CardPrototype.CardType.Pokemon;
    }
}
