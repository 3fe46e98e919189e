// The engine's part: the scene table. Each scene is its context and the objects the game looks
// up, with plain values for the fields a scene file would set. No scene files are involved.
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Menus.AgeGate;
using TalreLin.Algebra.Menus;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using valrovia.ViewSystem;
using TalreLin.Zenject.SceneContextHierarchy;
using Zenject;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;

namespace Host
{
    /// <summary>
    /// Builds each scene in code. Install points PlayerLoop.SceneBuilder at Build. Build then
    /// creates the shared contexts and a camera, and runs the table entry for the scene name.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Keys are the names Build accepts; any other name throws. An entry that does nothing
        /// still gets the scene context and camera from Build.
        /// </summary>
        public static readonly Dictionary<string, Action> Table = new Dictionary<string, Action>
        {
            ["Intro"] = Intro,
            ["ScGameExpired"] = GameExpired,
            ["ScAbout"] = About,
            ["ScOption"] = Option,
            ["ScMenuChap"] = ChapterMenu,
            ["MathPlay"] = Play,
            // No class in the game drives these scenes: they load with their context only.
            ["ScHallOfFame"] = () => { },
        };

        /// <summary>
        /// Adds ten more entries after the initializer: ScMenuLevel1 to ScMenuLevel5 and ScVictory1
        /// to ScVictory5.
        /// </summary>
        static Scenes()
        {
            for (int n = 1; n <= 5; n++)
            {
                // A copy made for each pass, so each lambda keeps its own zero-based chapter:
                // ScMenuLevel3 calls LevelMenu(2). A lambda that captured n itself would share the
                // one loop variable and see 6 after the loop.
                int chapter = n - 1;
                Table["ScMenuLevel" + n] = () => LevelMenu(chapter);
                Table["ScVictory" + n] = () => { };
            }
        }

        /// <summary>
        /// Includes the ten keys added by the static constructor.
        /// </summary>
        public static IEnumerable<string> Names => Table.Keys;

        /// <summary>Program start: the installers of the project context and the scene builder.</summary>
        public static void Install()
        {
            // Reset comes first, so no state from an earlier session is left in the loop when the
            // new installer list and builder are set.
            PlayerLoop.Reset();
            PreviewLabs.PlayerPrefs.Reload();
            // Cleared before adding, so right after this AppInstaller is the only project
            // installer type.
            ProjectContext.InstallerTypes.Clear();
            ProjectContext.InstallerTypes.Add(typeof(AppInstaller));
            // From here on, each scene load goes through Build.
            PlayerLoop.SceneBuilder = Build;
        }

        static void Build(string name)
        {
            // The profile objects are made only when ProfileContext.Instance is not set, as on the
            // first build.
            if (!ProfileContext.Instance) { Profile(); }
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            // This matches the "Profile" contract name given in Profile, so the profile context
            // becomes this scene context's parent.
            context.ParentContractNames.Add("Profile");
            context.Installers.Add(context.gameObject.AddComponent<SceneContextLoaderInstaller>());
            new GameObject("Camera").AddComponent<Camera>();
            // The context and camera already exist when an unknown name throws.
            if (Table.TryGetValue(name, out var build)) { build(); }
            else { throw new ArgumentException("no scene named " + name); }
        }

        /// <summary>The profile context and the font manager, kept for the whole run.</summary>
        static void Profile()
        {
            var go = new GameObject("ProfileContext");
            var context = go.AddComponent<SceneContext>();
            // The contract name that each scene context lists as its parent.
            context.ContractNames.Add("Profile");
            // The ProfileContext component is itself the installer of this context.
            context.Installers.Add(go.AddComponent<ProfileContext>());
            go.AddComponent<DontDestroyOnLoad>();

            var fonts = new GameObject("FontManager");
            var manager = fonts.AddComponent<FontManager>();
            // Fonts carry only a size. Each skin array has five entries in the order given, so
            // m_SkinTitle[0] has size 14 and m_SkinTitle[4] has size 36.
            manager.m_FontTile = Font(24);
            manager.m_FontPara = Font(18);
            manager.m_SkinTitle = Skins(14, 18, 22, 28, 36);
            manager.m_SkinTuto = Skins(12, 14, 16, 20, 24);
            manager.m_SkinKorean = Skins(14, 18, 22, 28, 36);
            fonts.AddComponent<DontDestroyOnLoad>();
        }

        static Font Font(int size) => new Font { fontSize = size };

        /// <summary>
        /// Makes one skin per size, in argument order.
        /// </summary>
        static GUISkin[] Skins(params int[] sizes) => sizes.Select(s => new GUISkin { font = Font(s) }).ToArray();

        /// <summary>
        /// A GUITexture at a rect given from the top left of the 1024x768 reference screen, placed
        /// as the scenes place them: at the screen centre, with the inset relative to it.
        /// </summary>
        static GUITexture Texture(string name, string texture, float x, float y, float w, float h, float z = 0)
        {
            var go = new GameObject(name);
            // The centre of the screen in 0 to 1 screen units. z orders elements, and the
            // backgrounds here pass -1.
            go.transform.localPosition = new Vector3(0.5f, 0.5f, z);
            // With zero scale, the pixel inset alone gives the size.
            go.transform.localScale = Vector3.zero;
            var gt = go.AddComponent<GUITexture>();
            // A null path gives an element with no texture, as in the Play and LevelMenu
            // backgrounds.
            gt.texture = texture == null ? null : (Texture)Resources.Load(texture);
            gt.color = Color.grey;
            // This flips the top-down reference y into a bottom-up offset from the centre.
            // LogoTitre (312, 40, 400, 160) gives the inset (-200, 184, 400, 160): its left edge
            // is at 512 - 200 = 312, and its top edge at 384 + 184 + 160 = 728 from the bottom,
            // which is 40 from the top.
            gt.pixelInset = new Rect(x - 512, 384 - y - h, w, h);
            return gt;
        }

        /// <summary>A GUITexture whose inset is in screen pixels (origin bottom left): the screen positions it itself.</summary>
        static GUITexture Absolute(string name, string texture, float w, float h)
        {
            var gt = Texture(name, texture, 0, 0, w, h);
            // Moved to the origin and given an inset starting at 0,0, so the element is anchored
            // at the bottom-left corner rather than at the centre.
            gt.transform.localPosition = Vector3.zero;
            gt.pixelInset = new Rect(0, 0, w, h);
            return gt;
        }

        /// <summary>A GUIText whose top left is at a point of the reference screen.</summary>
        static GUIText Text(string name, float x, float y, string text = "")
        {
            var go = new GameObject(name);
            // Screen units from the bottom left. (80, 60) gives (0.078125, 0.921875).
            go.transform.localPosition = new Vector3(x / 1024f, 1 - y / 768f, 0);
            var gt = go.AddComponent<GUIText>();
            gt.text = text;
            return gt;
        }

        static GameObject Plain(string name) => new GameObject(name);

        /// <summary>A private serialized field, as the scene file would set it.</summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

        static void Intro()
        {
            Texture("Fond", "Images/fond/FondIntro", 0, 0, 1024, 768, -1);
            Plain("DeuxiemePlan");
            Texture("LogoTitre", "Images/Fx/LogoTitre", 312, 40, 400, 160);
            Texture("ButPlay", "Images/Fx/ButPlay", 437, 300, 150, 150);
            Texture("ButPractice", "Images/Fx/ButPlay", 437, 300, 150, 150);
            Texture("ButOptions", "Images/Fx/ButOptions", 40, 620, 100, 100);
            Texture("ButQuit", "Images/Fx/ButQuit", 884, 40, 100, 100);
            Texture("ButWeb", "Images/Fx/ButWeb", 884, 600, 100, 100);
            Plain("PlaneTourbillon").transform.localScale = Vector3.one;
            Plain("PlaneCacheY").transform.localScale = Vector3.one;
            Plain("Firefly").AddComponent<Firefly>();
            Plain("EditorLanguageSwitcher").AddComponent<EditorLanguageSwitcher>();

            // The popup View is tied to this layer through its private viewLayer field. IntroMenu
            // then gets the same layer through popupViewLayer.
            var layer = Plain("PopupLayer").AddComponent<ViewLayer>();
            var popup = Plain("Popup");
            popup.AddComponent<View>();
            var element = popup.AddComponent<ViewLayerElement>();
            Set(element, "viewLayer", layer);

            // Built before the menu, so that menu.ageGate can be set.
            var popUp = AgeGate();

            var menu = Plain("IntroMenu").AddComponent<IntroMenu>();
            menu.ageGate = popUp;
            Set(menu, "popupViewLayer", layer);
        }

        /// <summary>The parent gate: a panel in the middle of the screen, over a full-screen locker.</summary>
        public static AgeGatePopUp AgeGate()
        {
            var gate = Plain("AgeGatePopUp");
            gate.transform.localPosition = new Vector3(0, 0, 1);
            // The 500 by 400 rect starts at (262, 184), so its centre is (512, 384), the middle of
            // the reference screen.
            gate.AddComponent<Collider>().screenRect = new Rect(262, 184, 500, 400);
            gate.AddComponent<MeshRenderer>();
            var popUp = gate.AddComponent<AgeGatePopUp>();
            popUp.m_LatinFont = Font(20);
            popUp.m_NonLatinFont = Font(20);
            popUp.m_Title = GateText("AgeGateTitle", "AgeGate.Title", gate);
            popUp.m_Content = GateText("AgeGateContent", "AgeGate.Content", gate);
            var locker = Plain("AgeGateLocker");
            locker.transform.localPosition = new Vector3(0, 0, 2);
            // The locker covers the whole 1024 by 768 reference screen and holds a reference to
            // the popup.
            locker.AddComponent<Collider>().screenRect = new Rect(0, 0, 1024, 768);
            locker.AddComponent<AgeGateLocker>().m_AgeGate = popUp;

            return popUp;
        }

        static TextMesh GateText(string name, string key, GameObject parent)
        {
            var go = Plain(name);
            go.transform.SetParent(parent.transform);
            // The MeshRenderer is added so that Session.Show lists this text only while that
            // renderer is enabled.
            go.AddComponent<MeshRenderer>();
            var localizer = go.AddComponent<TextMeshLocalizer>();
            localizer.Key = key;
            localizer.NbrMaxCharPerLine = 40;
            return go.AddComponent<TextMesh>();
        }

        static void ChapterMenu()
        {
            // Anchored at the bottom left by Absolute; only z changes here. The five ile objects
            // share one rect.
            Absolute("Fondall", "Images/fond/Fondall", 3072, 768).transform.localPosition = new Vector3(0, 0, -1);
            for (int i = 1; i <= 5; i++) { Absolute("ile" + i, "Images/fond/ile", 300, 300); }
            Plain("ChapterMenu").AddComponent<TalreLin.Algebra.Menus.Levels.ChapterMenu>();
        }

        static void LevelMenu(int chapter)
        {
            Texture("Fond", null, 0, 0, 1024, 768, -1);
            // The field is set after AddComponent and takes the zero-based chapter from the table.
            Plain("LevelMenu").AddComponent<TalreLin.Algebra.Menus.Levels.LevelMenuController>().chapter = chapter;
        }

        static void Play()
        {
            Texture("Fond", null, 0, 0, 1024, 768, -1);
            Plain("ParticleCaisseSeule").AddComponent<ParticleSystem>();
            // The win menu's pictures start hidden; it shows them itself.
            Texture("Appreciation", null, 362, 60, 300, 200).enabled = false;
            Texture("Etoile1", "Images/Fx/Etoiles/Etoile", 352, 280, 100, 100).enabled = false;
            Texture("Etoile2", "Images/Fx/Etoiles/Etoile", 462, 260, 100, 100).enabled = false;
            Texture("Etoile3", "Images/Fx/Etoiles/Etoile", 572, 280, 100, 100).enabled = false;
            Texture("ButPlay", "Images/Fx/ButPlay", 437, 560, 150, 150).enabled = false;
            Plain("PlayController").AddComponent<TalreLin.Algebra.Core.PlayController>();
        }

        static void Option()
        {
            Texture("Background", "Images/fond/FondIntro", 0, 0, 1024, 768, -1);
            // Each Txt label and its Val share a row y. The value texts start empty, so Show lists
            // them only once they are filled.
            Text("LanguageTxt", 80, 60);
            Text("LanguageVal", 80, 110);
            Text("ScreenTxt", 80, 200);
            Text("ScreenVal", 300, 200);
            Text("LevelDesignTxt", 80, 250);
            Text("LevelDesignVal", 300, 250);
            Text("OptionTutoTxt", 80, 300);
            Text("OptionTutoVal", 300, 300);
            Text("MusicTxt", 80, 420);
            Texture("MusicMinus", "Images/Fx/ButMinus", 300, 400, 60, 60);
            Text("MusicVal", 390, 420);
            Texture("MusicPlus", "Images/Fx/ButPlus", 450, 400, 60, 60);
            Text("SoundTxt", 80, 520);
            Texture("SoundMinus", "Images/Fx/ButMinus", 300, 500, 60, 60);
            Text("SoundVal", 390, 520);
            Texture("SoundPlus", "Images/Fx/ButPlus", 450, 500, 60, 60);
            Plain("OptionMenu").AddComponent<TalreLin.Algebra.Menus.Options.OptionMenu>();
        }

        static void About()
        {
            Texture("Background", "Images/fond/FondIntro", 0, 0, 1024, 768, -1);
            Texture("Privacy", "Images/Fx/ButAbout", 40, 200, 260, 80);
            Texture("DBA", "Images/Fx/ButAbout", 40, 320, 260, 80);
            Texture("Version", null, 40, 660, 500, 60);
            Plain("AboutMenu").AddComponent<TalreLin.Algebra.Menus.About.AboutMenu>();
        }

        static void GameExpired()
        {
            var background = Texture("Background", "Images/fond/FondIntro", 0, 0, 1024, 768, -1);
            // The fitter is given the background through its private background field.
            Set(Plain("RatioFitter").AddComponent<GuiTextureRatioFitter>(), "background", background);
            // Starts empty, so Show leaves it out until something sets its text.
            Text("StopDate", 400, 380);
            Plain("ExpirationDateDisplayer").AddComponent<ExpirationDateDisplayer>();
        }
    }
}
