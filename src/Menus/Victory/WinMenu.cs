/*
 * Runs the level-complete overlay as a plain object driven by its owner. The constructor finds the
 * named scene objects, scales their pixel insets by screen height, and loads the textures and star
 * sounds. Open hides everything and starts the clock. Each OnGUI call waits tempo seconds, then
 * draws three result lines with tick or cross marks, dotted separators, the play button and the
 * appreciation image. Star k is revealed once k × tempo has passed and slides into place. Results
 * are read from PlayController.instance.levelResult on every call.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Victory
{
    public class WinMenu
    {
        /// <summary>
        /// Supplied by the constructor; used for the message texts and the font sizes.
        /// </summary>
        readonly TextManager textManager;
        readonly FontManager fontManager;

        GameObject m_Appreciation;
        Rect m_AppreciationRect;
        GameObject m_Etoile1, m_Etoile2, m_Etoile3;
        GameObject m_ButPlay;
        /// <summary>
        /// Final star positions after screen scaling; MoveStar animates each star toward its rect.
        /// </summary>
        Rect m_REtoile1, m_REtoile2, m_REtoile3;
        AudioClip m_AudioVlan;
        AudioClip m_AudioVlan3;
        bool m_LastVlan = false;
        /// <summary>
        /// In seconds: the delay before anything is drawn, the gap between stars, and the length of
        /// each star's slide.
        /// </summary>
        readonly float tempo = 0.2f;
        float m_StartTime;

        Texture2D m_PointilleTex, m_TickTex, m_CrossTex;
        /// <summary>
        /// A value of -1 means no font has been chosen yet. It is set once by
        /// FindGoodSkinForMessage and kept across Open calls, because Open does not reset it.
        /// </summary>
        int m_SizeFontForMessage = -1;

        /// <summary>
        /// The scene must contain Appreciation, Etoile1 to Etoile3 and ButPlay, each with a
        /// GUITexture.
        /// </summary>
        public WinMenu(TextManager textManager, FontManager fontManager)
        {
            this.textManager = textManager;
            this.fontManager = fontManager;

            m_PointilleTex = (Texture2D)Resources.Load("Images/Fx/pointill");
            m_TickTex = (Texture2D)Resources.Load("Images/Fx/Tick64");
            m_CrossTex = (Texture2D)Resources.Load("Images/Fx/Cross64");

            m_Appreciation = GameObject.Find("Appreciation");
            m_Appreciation.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(m_Appreciation.GetComponent<GUITexture>().pixelInset);
            m_AppreciationRect = m_Appreciation.GetComponent<GUITexture>().pixelInset;

            m_Etoile1 = GameObject.Find("Etoile1");
            // The chained assignment stores the scaled inset both on the texture and in m_REtoile1
            // as the star's target.
            m_REtoile1 = m_Etoile1.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(m_Etoile1.GetComponent<GUITexture>().pixelInset);
            m_Etoile2 = GameObject.Find("Etoile2");
            m_REtoile2 = m_Etoile2.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(m_Etoile2.GetComponent<GUITexture>().pixelInset);
            m_Etoile3 = GameObject.Find("Etoile3");
            m_REtoile3 = m_Etoile3.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(m_Etoile3.GetComponent<GUITexture>().pixelInset);

            m_ButPlay = GameObject.Find("ButPlay");
            m_ButPlay.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(m_ButPlay.GetComponent<GUITexture>().pixelInset);

            m_AudioVlan = (AudioClip)Resources.Load("Sons/SndEff_A_SnapDetected_star_sound");
            m_AudioVlan3 = (AudioClip)Resources.Load("Sons/SndEff_A_3rd_star_sound");
            m_SizeFontForMessage = -1;
        }

        /// <summary>
        /// Resets the timing base that OnGUI and HasFinished measure from.
        /// </summary>
        public void Open()
        {
            m_LastVlan = false;

            HideMenuWinTextures();

            m_StartTime = Time.time;
        }

        public void Close()
        {
            // Unity's overloaded == makes a destroyed object compare equal to null, so Close does
            // nothing once the scene objects are gone.
            if (m_Etoile1 == null)
            {
                return;
            }
            HideMenuWinTextures();
        }

        void HideMenuWinTextures()
        {
            m_Appreciation.GetComponent<GUITexture>().enabled = false;
            m_Etoile1.GetComponent<GUITexture>().enabled = false;
            m_Etoile2.GetComponent<GUITexture>().enabled = false;
            m_Etoile3.GetComponent<GUITexture>().enabled = false;
            m_ButPlay.GetComponent<GUITexture>().enabled = false;
        }

        /// <summary>
        /// Becomes true once the first delay has passed, which is when the messages start drawing;
        /// stars may still be animating.
        /// </summary>
        public bool HasFinished()
        {
            return Time.time - m_StartTime > tempo;
        }

        /// <summary>
        /// The enabled flag marks the work as done. Open disables it, so the image is chosen once
        /// per opening even though OnGUI calls this every frame.
        /// </summary>
        public void SetAppreciation()
        {
            if (m_Appreciation.GetComponent<GUITexture>().enabled)
            {
                return;
            }
            Texture2D theTex;
            LevelResult result = PlayController.instance.levelResult;

            // The image number is starCount + 1, so 0 stars gives M01 and 2 stars gives M03. When
            // movePointCount equals m_MaxPntPerLine, it becomes 5 with fewer than 3 stars and 6
            // with 3.
            int count = result.starCount + 1;

            if (result.movePointCount == result.m_MaxPntPerLine)
            {
                if (result.starCount < 3)
                {
                    count = 5;
                }
                else
                {
                    count = 6;
                }
            }

            theTex = (Texture2D)Resources.Load("images/APRECIATIONS/M0" + count);
            m_Appreciation.GetComponent<GUITexture>().texture = theTex;

            m_Appreciation.GetComponent<GUITexture>().enabled = true;
        }

        /// <summary>
        /// DT2 is progress from 0 to 1. The star is offset by (1 - DT2) × 200 added to x and (1 -
        /// DT2) × 600 taken from y; at DT2 = 0.5 that is 100 and 300. From 1 on, it snaps exactly
        /// onto finalRect.
        /// </summary>
        public void MoveStar(float DT2, GUITexture theguitexture, Rect finalRect)
        {
            if (DT2 >= 1)
            {
                theguitexture.pixelInset = finalRect;
                return;
            }

            Rect r = theguitexture.pixelInset;

            r.x = finalRect.x + (1 - DT2) * 200;
            r.y = finalRect.y - (1 - DT2) * 600;

            theguitexture.pixelInset = r;
        }

        /// <summary>
        /// Placed flush right of the message rect. Both tick and cross are sized from the tick
        /// texture's dimensions times the height factor.
        /// </summary>
        Rect TickOrCrossTextureRect(Rect _RMessage) => new Rect(_RMessage.x + _RMessage.width, _RMessage.y, m_TickTex.width * GUIUtility.AdaptScreenHeightFactor(), m_TickTex.height * GUIUtility.AdaptScreenHeightFactor());

        float MeasureThreeMessages() => Mathf.Max(
            Mathf.Max(GUIUtility.MeasureString(textManager.Get("LevelComplete")).x,
                GUIUtility.MeasureString(textManager.Get("UselessMoves")).x),
            GUIUtility.MeasureString(textManager.Get("UselessCards")).x);

        /// <summary>
        /// Tries font 3 downward, setting each candidate on GUI.skin.font before measuring, and
        /// stops at the first one whose widest message fits. If 3 is too wide and 2 fits, it
        /// returns 2; if none fits, it returns 0. GUI.skin.font is left on the returned font.
        /// </summary>
        int FindGoodSkinForMessage(Rect RMessage)
        {
            int actualSkin = 3;

            GUI.skin.font = fontManager.GetFontTitle(actualSkin).font;

            while (actualSkin > 0)
            {
                if (MeasureThreeMessages() <= RMessage.width)
                {
                    break;
                }

                actualSkin--;
                GUI.skin.font = fontManager.GetFontTitle(actualSkin).font;
            }

            return actualSkin;
        }
        public void OnGUI()
        {
            float DT = Time.time - m_StartTime;

            LevelResult result = PlayController.instance.levelResult;

            if (DT > tempo)
            {
                Rect RMessage, RMessage2;

                // The block starts 50 scaled pixels from the left at Screen.height / 3 - 30
                // (integer division: 768 gives 226). RMessage steps down line by line, while
                // RMessage2 stays put for the first separator.
                RMessage = new Rect(50 * GUIUtility.AdaptScreenWidthFactor(), Screen.height / 3 - 30, 380 * GUIUtility.AdaptScreenWidthFactor(), 200 * GUIUtility.AdaptScreenHeightFactor());
                RMessage2 = new Rect(50 * GUIUtility.AdaptScreenWidthFactor(), Screen.height / 3 - 30, 380 * GUIUtility.AdaptScreenWidthFactor(), 200 * GUIUtility.AdaptScreenHeightFactor());

                // GUI.skin is a shared global, so the font saved here is put back after drawing to
                // avoid leaking this font to other OnGUI code.
                var saveGUIfont = GUI.skin.font;

                // The font is measured only on the first draw after the delay and reused
                // afterwards.
                if (m_SizeFontForMessage == -1)
                {
                    m_SizeFontForMessage = FindGoodSkinForMessage(RMessage);
                }
                GUI.skin.font = fontManager.GetFontTitle(m_SizeFontForMessage).font;

                GUI.Label(RMessage, textManager.Get("LevelComplete"));
                GUI.DrawTexture(TickOrCrossTextureRect(RMessage), TickOrCrossTexture(true));
                // Lines are 100 scaled pixels apart. RMessage3 keeps the second line's position
                // for the second separator.
                RMessage.y += 100 * GUIUtility.AdaptScreenHeightFactor();
                Rect RMessage3 = RMessage;

                GUI.Label(RMessage, textManager.Get("UselessMoves"));
                GUI.DrawTexture(TickOrCrossTextureRect(RMessage), TickOrCrossTexture(result.HadNoUselessMoves()));
                RMessage.y += 100 * GUIUtility.AdaptScreenHeightFactor();

                GUI.Label(RMessage, textManager.Get("UselessCards"));
                GUI.DrawTexture(TickOrCrossTextureRect(RMessage), TickOrCrossTexture(result.WasFullySimplified()));

                // Each separator sits 80 scaled pixels below the top of the first or second line,
                // between the lines, and is sized from the dotted texture.
                RMessage2.y += 80 * GUIUtility.AdaptScreenHeightFactor();
                RMessage2.width = m_PointilleTex.width * GUIUtility.AdaptScreenWidthFactor();
                RMessage2.height = m_PointilleTex.height * GUIUtility.AdaptScreenHeightFactor();
                GUI.DrawTexture(RMessage2, m_PointilleTex);

                RMessage3.y += 80 * GUIUtility.AdaptScreenHeightFactor();
                RMessage3.width = m_PointilleTex.width * GUIUtility.AdaptScreenWidthFactor();
                RMessage3.height = m_PointilleTex.height * GUIUtility.AdaptScreenHeightFactor();
                GUI.DrawTexture(RMessage3, m_PointilleTex);

                // Draw the ButPlay
                m_ButPlay.GetComponent<GUITexture>().enabled = true;
                ActionFirstPage.DrawButtonText(m_ButPlay, "Win.PlayNext", ActionFirstPage.TextAlignment.Centered, 0); //Bouton Play
                // Called every frame after the delay, but it only acts the first time per opening.
                SetAppreciation();

                GUI.skin.font = saveGUIfont;
            }

            // Stops once the scene objects are destroyed, as in Close.
            if (m_Etoile1 == null)
            {
                return;
            }

            // Star k turns on once DT exceeds k × tempo and starCount is at least k; with tempo
            // 0.2, that is at 0.2, 0.4 and 0.6 seconds. Checking enabled first makes its sound
            // play only once.
            if ((DT > tempo) && (!m_Etoile1.GetComponent<GUITexture>().enabled))
            {
                if (result.starCount >= 1)
                {
                    m_Etoile1.GetComponent<GUITexture>().enabled = true;
                    AudioManager.PlayClip2D(m_AudioVlan, 1);
                }
            }

            if (m_Etoile1.GetComponent<GUITexture>().enabled)
            {
                // Progress is (DT - tempo) / tempo, which reaches 1 at twice tempo; at DT 0.3 it
                // is 0.5.
                MoveStar((DT - tempo) / tempo, m_Etoile1.GetComponent<GUITexture>(), m_REtoile1);
            }
            if ((DT > tempo * 2) && (!m_Etoile2.GetComponent<GUITexture>().enabled))
            {
                if (result.starCount >= 2)
                {
                    m_Etoile2.GetComponent<GUITexture>().enabled = true;
                    AudioManager.PlayClip2D(m_AudioVlan, 1);
                }
            }

            if (m_Etoile2.GetComponent<GUITexture>().enabled)
            {
                MoveStar((DT - (tempo * 2)) / tempo, m_Etoile2.GetComponent<GUITexture>(), m_REtoile2);
            }
            if ((DT > tempo * 3) && (!m_Etoile3.GetComponent<GUITexture>().enabled))
            {
                if (result.starCount >= 3)
                {
                    m_Etoile3.GetComponent<GUITexture>().enabled = true;
                    // The third star plays a different clip from the first two.
                    AudioManager.PlayClip2D(m_AudioVlan3, 1);
                }
            }

            if (m_Etoile3.GetComponent<GUITexture>().enabled)
            {
                MoveStar((DT - (tempo * 3)) / tempo, m_Etoile3.GetComponent<GUITexture>(), m_REtoile3);
            }
        }

        /// <summary>
        /// Returns the tick for success and the cross otherwise.
        /// </summary>
        Texture2D TickOrCrossTexture(bool success) => success ? m_TickTex : m_CrossTex;
    }
}
