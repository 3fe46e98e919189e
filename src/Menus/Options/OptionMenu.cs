/*
 * Runs the options screen. Start finds the named scene objects for labels and buttons, puts the
 * title font on every label, lays out a grid of language flags, and then fills in all the texts.
 * Each frame, Update fades the registered labels back toward white. It also turns clicks on flags,
 * the music and sound plus/minus buttons and the gated rows into changes on the app status, level
 * bundle and audio managers, then refreshes the affected texts. OnGUI draws the flag grid and
 * shows the current language at full opacity. The flag lists are filled in Start, which Unity runs
 * before the first Update.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Options
{
    public class OptionMenu : Menu
    {
        /// <summary>
        /// Injected by Zenject; supplies the level bundle key shown in the level design row and
        /// cycles to the next bundle.
        /// </summary>
        [Inject] LevelBundleManager levelBundleManager;

        /// <summary>
        /// Holds each GUIText registered by FindAndResizeText; ResetFont swaps their font and
        /// Update fades their material colour back to white.
        /// </summary>
        readonly List<GUIText> m_LGO = new List<GUIText>();
        /// <summary>
        /// Entry i of m_LFlag and m_LRFlag2 belongs to TextManager.supportedLanguages[i]. The
        /// shrunk rects in m_LRFlag2 are used both for hit tests in Update and for drawing in
        /// OnGUI.
        /// </summary>
        readonly List<Texture2D> m_LFlag = new List<Texture2D>();
        readonly List<Rect> m_LRFlag = new List<Rect>();
        readonly List<Rect> m_LRFlag2 = new List<Rect>();
        /// <summary>
        /// White at 30% alpha, the tint for every flag except the current language's.
        /// </summary>
        readonly Color UnselectedFlagColor = new Color(1, 1, 1, 0.3f);

        GameObject m_LanguageVal;
        GameObject m_MusicPlus, m_MusicMinus;
        GameObject m_SoundPlus, m_SoundMinus;
        GameObject m_LanguageTxt, m_LevelDesignTxt, m_LevelDesignVal, m_OptionTutoTxt, m_OptionTutoVal;
        GameObject m_MusicTxt, m_SoundTxt, m_MusicVal, m_SoundVal, m_ScreenVal, m_ScreenTxt;
        /// <summary>
        /// Rect of the first flag cell; its x is also the left margin each new row of flags returns
        /// to.
        /// </summary>
        Rect m_RFlag;
        const int flagsPerLine = 6;

        /// <summary>
        /// Returns false, so Start deactivates the screen, level design and tutorial rows, and
        /// their click handlers and the debug corner in Update never run.
        /// </summary>
        bool IsWorkVersion() => false;

        void Start()
        {
            gamingStatsManager.NotifySelectedOption("Options");

            FindAndAdaptToScreenRect("Background");

            m_LanguageTxt = FindAndResizeText("LanguageTxt");
            m_LanguageVal = FindAndResizeText("LanguageVal");

            m_ScreenTxt = FindAndResizeText("ScreenTxt");
            m_ScreenVal = FindAndResizeText("ScreenVal");
            // The row is hidden but still looked up, because SetLanguage and SetLevelDesign write
            // into these objects regardless.
            m_ScreenTxt.active = IsWorkVersion();
            m_ScreenVal.active = IsWorkVersion();

            m_LevelDesignTxt = FindAndResizeText("LevelDesignTxt");
            m_LevelDesignVal = FindAndResizeText("LevelDesignVal");
            m_LevelDesignTxt.active = IsWorkVersion();
            m_LevelDesignVal.active = IsWorkVersion();

            m_OptionTutoTxt = FindAndResizeText("OptionTutoTxt");
            m_OptionTutoVal = FindAndResizeText("OptionTutoVal");
            m_OptionTutoTxt.active = IsWorkVersion();
            m_OptionTutoVal.active = IsWorkVersion();

            m_MusicTxt = FindAndResizeText("MusicTxt");
            m_SoundTxt = FindAndResizeText("SoundTxt");
            m_MusicVal = FindAndResizeText("MusicVal");
            m_SoundVal = FindAndResizeText("SoundVal");

            m_MusicMinus = FindAndResizeButton("MusicMinus");
            m_MusicPlus = FindAndResizeButton("MusicPlus");

            m_SoundPlus = FindAndResizeButton("SoundPlus");
            m_SoundMinus = FindAndResizeButton("SoundMinus");

            CreateBackButton("Intro");

            // Screen.width / 2 / flagsPerLine is integer division, so a 1024-pixel-wide screen
            // gives 512 / 6 = 85 pixels before any scaling.
            m_RFlag.x = Screen.width * 0.4f;
            m_RFlag.y = Screen.height * 0.075f;
            m_RFlag.width = Screen.width / 2 / flagsPerLine;
            // When the screen ratio is below 0.99, cells widen by 30%; for example, 85 becomes
            // 110.5.
            if (GUIUtility.GetScreenRefRatio() < 0.99f)
            {
                m_RFlag.width *= 1.3f;
            }
            // The horizontal step between flags is the cell width times the screen ratio, so the
            // spacing and the cell width can differ.
            var flagWidthNotAdapted = m_RFlag.width * GUIUtility.GetScreenRefRatio();
            // Cells have a 4:3 width-to-height shape.
            m_RFlag.height = m_RFlag.width * 3.0f / 4.0f;

            Rect RFlagNext;
            RFlagNext = m_RFlag;

            for (int i = 0; i < TextManager.supportedLanguages.Length; i++)
            {
                // The texture path comes from the language's extension, and the flag is drawn with
                // whatever Resources.Load returns for it.
                m_LFlag.Add((Texture2D)Resources.Load("Languages/Flag/Flag_" + TextManager.GetExtension(TextManager.supportedLanguages[i])));
                m_LRFlag.Add(RFlagNext);
                Rect r = RFlagNext;

                // Shrinks the drawn flag to four fifths of the cell, offset by a tenth; an
                // 85-pixel cell gives an 8.5-pixel offset and a 68-pixel width.
                r.x += RFlagNext.width / 10;
                r.y += RFlagNext.height / 10;
                r.width = r.width * 4.0f / 5.0f;
                r.height = r.height * 4.0f / 5.0f;

                r = GUIUtility.ResizeRectToKeepRatio(r, true);
                // After ResizeRectToKeepRatio, x is pinned back to the cell's left edge, so only
                // the vertical offset and the resized size remain.
                r.x = RFlagNext.x;

                m_LRFlag2.Add(r);

                RFlagNext.x += flagWidthNotAdapted;
                // Wraps after every sixth flag. At i = 5, (5 + 1) % 6 == 0, so flag i = 6 starts
                // back at m_RFlag.x one cell height lower.
                if ((i + 1) % flagsPerLine == 0)
                {
                    RFlagNext.x = m_RFlag.x;
                    RFlagNext.y += RFlagNext.height;
                }
            }

            // Both run after all lookups because they write into the GUIText objects found above.
            SetLevelDesign();
            SetLanguage();
        }

        /// <summary>
        /// Scales the button's pixelInset through AdaptToScreenR. The named object must exist,
        /// because Find's result is dereferenced at once.
        /// </summary>
        GameObject FindAndResizeButton(string _GOName)
        {
            var go = GameObject.Find(_GOName);
            var guiTexture = go.GetComponent<GUITexture>();
            guiTexture.pixelInset = GUIUtility.AdaptToScreenR(guiTexture.pixelInset);
            return go;
        }

        /// <summary>
        /// Resizes nothing. It assigns title font 3 and registers the label for ResetFont and the
        /// fade. An object without a GUIText is still returned, but it is not registered.
        /// </summary>
        GameObject FindAndResizeText(string _GOName)
        {
            GameObject theTextGO = GameObject.Find(_GOName);
            if (theTextGO.GetComponent<GUIText>() != null)
            {
                theTextGO.GetComponent<GUIText>().font = fontManager.GetFontTitle(3).font;
                m_LGO.Add(theTextGO.GetComponent<GUIText>());
            }
            return theTextGO;
        }

        /// <summary>
        /// Re-reads title font 3 after a language switch and sets it and its material on every
        /// registered label, so the font and material match before SetLanguage rewrites the texts.
        /// </summary>
        void ResetFont()
        {
            Font theFont = fontManager.GetFontTitle(3).font;
            for (int i = 0; i < m_LGO.Count; i++)
            {
                m_LGO[i].GetComponent<GUIText>().font = theFont;
                m_LGO[i].GetComponent<GUIText>().material = theFont.material;
            }
        }

        void SetLevelDesign()
        {
            m_LevelDesignVal.GetComponent<GUIText>().text = levelBundleManager.GetCurrentLevelBundleKey();
        }

        /// <summary>
        /// Shows the localized ON or OFF for the app status tutorial flag; it is called from
        /// SetLanguage and after a toggle.
        /// </summary>
        void SetOptionTuto()
        {
            textManager.GetDictionary(appStatusManager.GetCurrentLanguage());
            if (appStatusManager.GetShowTutorial())
            {
                m_OptionTutoVal.GetComponent<GUIText>().text = textManager.Get("ON");
            }
            else
            {
                m_OptionTutoVal.GetComponent<GUIText>().text = textManager.Get("OFF");
            }
        }

        /// <summary>
        /// Rewrites every localized label for the current language. The screen value key is
        /// "Option.Screen." followed by appStatusManager.screen. It ends by refreshing the tutorial
        /// and volume values, so a language change updates them too.
        /// </summary>
        void SetLanguage()
        {
            m_LanguageTxt.GetComponent<GUIText>().text = textManager.Get("Language");
            m_LanguageVal.GetComponent<GUIText>().text = textManager.Get("LanguageName");
            m_LevelDesignTxt.GetComponent<GUIText>().text = textManager.Get("LevelDesign");
            m_ScreenTxt.GetComponent<GUIText>().text = textManager.Get("Option.Screen");
            m_ScreenVal.GetComponent<GUIText>().text = textManager.Get("Option.Screen." + appStatusManager.screen);

            m_OptionTutoTxt.GetComponent<GUIText>().text = textManager.Get("OptionTuto");
            SetOptionTuto();

            m_MusicTxt.GetComponent<GUIText>().text = textManager.Get("Music");
            m_SoundTxt.GetComponent<GUIText>().text = textManager.Get("Sound");
            SetMusicVolumeText();
        }

        /// <summary>
        /// Shows both volumes on a 0 to 10 scale by rounding value × 10, so 0.7 and a drifted
        /// 0.6999999 after repeated 0.1 steps both show 7.
        /// </summary>
        void SetMusicVolumeText()
        {
            m_MusicVal.GetComponent<GUIText>().text = Mathf.RoundToInt(AudioManager.m_MusicVol * 10).ToString();
            m_SoundVal.GetComponent<GUIText>().text = Mathf.RoundToInt(AudioManager.m_SoundEffectVol * 10).ToString();
        }

        void Update()
        {
            // Leaving the scene or pressing back ends the frame early, so no click is processed on
            // that frame.
            if (LeavingScene())
            {
                return;
            }
            if (HandleBackButton())
            {
                return;
            }

            // Each channel moves toward 1 by deltaTime times the remaining gap. Red (1,0,0) at
            // deltaTime 0.02 becomes (1,0.02,0.02), so a label turned red by a click eases back to
            // white over a few seconds.
            for (int i = 0; i < m_LGO.Count; i++)
            {
                var color = m_LGO[i].material.color;
                color.g += (1 - color.g) * Time.deltaTime;
                color.b += (1 - color.b) * Time.deltaTime;
                color.r += (1 - color.r) * Time.deltaTime;
                m_LGO[i].material.color = color;
            }

            var theValueGUIText = m_LanguageVal.GetComponent<GUIText>();

            // Flag i selects supportedLanguages[i], using the same shrunk rect that OnGUI draws.
            for (int i = 0; i < TextManager.supportedLanguages.Length; i++)
            {
                if (MouseFinger.TestButtonDown(m_LRFlag2[i]))
                {
                    AudioManager.PlayClip2D("Sons/click_sound", 1);
                    // The order matters: store the language, reload the fonts, rewrite all labels,
                    // then flash the value red so the fade above brings it back.
                    appStatusManager.SetCurrentLanguage(TextManager.supportedLanguages[i]);
                    ResetFont();
                    SetLanguage();
                    theValueGUIText.material.color = Color.red;
                }
            }

            theValueGUIText = m_ScreenVal.GetComponent<GUIText>();
            // The && short-circuits, so while IsWorkVersion is false no hit test is made.
            if (IsWorkVersion() && MouseFinger.TestButtonDown(theValueGUIText))
            {
                AudioManager.PlayClip2D("Sons/click_sound", 1);
                appStatusManager.NextScreen();
                SetLanguage();
                theValueGUIText.material.color = Color.red;
            }

            theValueGUIText = m_LevelDesignVal.GetComponent<GUIText>();
            if (IsWorkVersion() && MouseFinger.TestButtonDown(theValueGUIText))
            {
                AudioManager.PlayClip2D("Sons/click_sound", 1);
                levelBundleManager.NextLevelBundle();
                SetLevelDesign();
                theValueGUIText.material.color = Color.red;
            }

            theValueGUIText = m_OptionTutoVal.GetComponent<GUIText>();
            if (IsWorkVersion() && MouseFinger.TestButtonDown(theValueGUIText))
            {
                AudioManager.PlayClip2D("Sons/click_sound", 1);
                appStatusManager.ToggleShowTutorial();
                SetOptionTuto();
                theValueGUIText.material.color = Color.red;
            }
            // Each plus/minus click adds ±0.1, and the text is then re-read from AudioManager's
            // stored volumes rather than tracked here.
            if (MouseFinger.TestButtonDown(m_MusicPlus.GetComponent<GUITexture>()))
            {
                AudioManager.PlayClip2D("Sons/click_sound", 1);
                AudioManager.AddMusicVol(0.1f);
                SetMusicVolumeText();
            }

            if (MouseFinger.TestButtonDown(m_MusicMinus.GetComponent<GUITexture>()))
            {
                AudioManager.PlayClip2D("Sons/click_sound", 1);
                AudioManager.AddMusicVol(-0.1f);
                SetMusicVolumeText();
            }

            if (MouseFinger.TestButtonDown(m_SoundPlus.GetComponent<GUITexture>()))
            {
                AudioManager.PlayClip2D("Sons/click_sound", 1);
                AudioManager.AddSoundEffectVol(0.1f);
                SetMusicVolumeText();
            }

            if (MouseFinger.TestButtonDown(m_SoundMinus.GetComponent<GUITexture>()))
            {
                AudioManager.PlayClip2D("Sons/click_sound", 1);
                AudioManager.AddSoundEffectVol(-0.1f);
                SetMusicVolumeText();
            }

            // A 30-pixel square in the top-right corner toggles debug mode; it can only be reached
            // when IsWorkVersion is true.
            if (IsWorkVersion() && MouseFinger.TestButtonDown(new Rect(Screen.width - 30, 0, 30, 30)))
            {
                AudioManager.PlayClip2D("Sons/click_sound", 1);
                DebugManager.ToggleDebug();
            }
        }

        void OnGUI()
        {
            if (LeavingScene())
            {
                return;
            }

            DrawBackButton();

            // GUI.color tints every later GUI draw, so it is saved before the flags and restored
            // after them.
            Color savedColor = GUI.color;
            for (int i = 0; i < TextManager.supportedLanguages.Length; i++)
            {
                GUI.color = UnselectedFlagColor;
                // The highlight compares the flag index with the language cast to int, so a
                // language's enum value must equal its position in supportedLanguages for the
                // right flag to light up.
                if (i == (int)appStatusManager.GetCurrentLanguage())
                {
                    GUI.color = Color.white;
                }
                GUI.DrawTexture(m_LRFlag2[i], m_LFlag[i]);
            }
            GUI.color = savedColor;

            // The debug status label appears whenever it is not Nothing, independent of
            // IsWorkVersion.
            if (DebugManager.m_ShowDebug != DebugManager.ShowDebugStatus.Nothing)
            {
                GUI.Label(new Rect(Screen.width - 100, 10, 100, 25), "Debug " + DebugManager.m_ShowDebug);
            }
        }
    }
}
