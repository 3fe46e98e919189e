/*
 * Runs the chapter selection screen, where five islands sit side by side on a background that
 * scrolls horizontally under drag input. The scroll position m_T runs from 0 (first island
 * centred) to 1 (last island centred); Update turns mouse drags into the velocity m_vx, and
 * FixedUpdate integrates and damps it, adds one dragon overlay per tick of m_Delay, then lays out
 * the background, islands and dragons from m_T. A short click on an island opens its chapter if
 * progression says it is not locked. The island last chosen for each currentBundle value is kept
 * in a static map, so Start can restore the scroll position when the scene is loaded again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Utilities;
using Ralvania.Profiles;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Views;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Levels
{
    public class ChapterMenu : Menu
    {
        [Inject]
        private ChapterBank chapterBank;

        [Inject]
        private LevelBank levelBank;

        [Inject]
        private ChapterManager chapterManager;

        /// <summary>
        /// Keyed by the progression's currentBundle string; being static, it outlives the menu
        /// instance across scene loads.
        /// </summary>
        private static readonly Dictionary<string, int> currentIslandLevelDesignMap = new Dictionary<string, int>();

        [Inject]
        private ProgressionManager progressionManager;

        [Inject]
        private IProfile profile;

        [Inject]
        private ProfileAvatarBundle profileAvatarBundle;

        /// <summary>
        /// Set in Awake; the most recently awakened menu replaces any earlier value.
        /// </summary>
        public static ChapterMenu m_Inst;
        private const int islandCount = 5;
        public GUITexture[] m_AIle = new GUITexture[islandCount];
        public GameObject[] m_ADragon = new GameObject[islandCount];

        /// <summary>
        /// Returns 0 for a bundle that has never been stored, so the first visit starts on the
        /// first island.
        /// </summary>
        public static int GetCurrentIsland(string levelDesign)
        {
            int result;
            if (!currentIslandLevelDesignMap.TryGetValue(levelDesign, out result))
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// The value is passed through Within with bounds 0 and islandCount - 1 before storing, so
        /// later reads use the bounded result.
        /// </summary>
        public static void SetCurrentIsland(string levelDesign, int island)
        {
            currentIslandLevelDesignMap[levelDesign] = island.Within(0, islandCount - 1);
        }

        /// <summary>
        /// Scale applied to m_TexEtoile's pixel size when it is drawn in OnGUI.
        /// </summary>
        private readonly float m_EtoileResize = 0.6f;
        public Texture2D m_TexEtoile;
        private float m_DelayTime;
        /// <summary>
        /// Seconds between successive dragon creations in AddOneDragon; with five slots the set
        /// fills in about half a second.
        /// </summary>
        private readonly float m_Delay = 0.1f;
        public bool m_ScreenIsMoving;
        /// <summary>
        /// Scroll position shared by layout and input: island i is centred when m_T equals i / 4,
        /// and RecomputeOffsetAndSpeed lets it overshoot to -0.05 or 1.05.
        /// </summary>
        public static float m_T;
        public float m_vx;
        public static float m_v = 0.02f;
        /// <summary>
        /// Per-physics-step damping of m_vx; for example 0.01 drops to about 0.0037 after 1000
        /// steps.
        /// </summary>
        public float m_decreaseVx = 0.999f;
        private readonly float[] m_Theta = new float[islandCount];
        private readonly float[] m_Radius = new float[islandCount];
        private readonly float[] m_VRadius = new float[islandCount];
        /// <summary>
        /// The -1 x marks that no press has been recorded yet, which Update checks before it
        /// computes a drag velocity.
        /// </summary>
        private Vector3 m_LastPosition = new Vector3(-1, -1, -1);
        private Vector3 m_PosButtonDown = new Vector3(-1, -1, -1);
        private float m_TimeButtonDown;
        /// <summary>
        /// A release counts as a click only within 0.4 seconds and 100 horizontal pixels of the
        /// press.
        /// </summary>
        private readonly float m_TimeMaxClic = 0.4f;
        private readonly float m_DistMaxClic = 100f;

        private void Awake()
        {
            m_Inst = this;
            CreateBackButton("Intro");

            m_Fondall = GameObject.Find("Fondall").GetComponent<GUITexture>();
            m_Fondall.pixelInset = m_Fondall.pixelInset.AdaptToScreenResolutionBasedOnHeight();

            // Each island texture is looked up by the object names ile1 to ile5 and resized for
            // the screen height before its orbit is set up.
            for (int i = 0; i < islandCount; i++)
            {
                m_AIle[i] = GameObject.Find("ile" + (i + 1)).GetComponent<GUITexture>();
                m_AIle[i].pixelInset = m_AIle[i].pixelInset.AdaptToScreenResolutionBasedOnHeight();

                // Starting angles are spread by 3π/5, so island 1 starts at 0.6π and island 4 at
                // 2.4π.
                m_Theta[i] = i * Mathf.PI * 3 / islandCount;
                m_Radius[i] = 5.0f;
                m_VRadius[i] = UnityEngine.Random.Range(-0.1f, 0.1f);
            }

            // Delays the first dragon by one m_Delay after Awake.
            m_DelayTime = Time.time + m_Delay;
        }

        private void Start()
        {
            // Turns the stored island into a scroll position, e.g. island 2 of 5 gives 2 / 4 =
            // 0.5, which centres it.
            m_T = (float) GetCurrentIsland(progressionManager.Progression.currentBundle) / (m_AIle.Length - 1);
        }

        public GUITexture m_Fondall;
        public GUISkin m_Skin;

        void SetGUIPosition()
        {
            Rect pos = m_Fondall.pixelInset;
            float x, z;

            // The background's left edge runs from -extraWidth at m_T = 0 to where its right edge
            // sits extraWidth past the screen at m_T = 1; e.g. width 4000 on a 1000 px screen
            // gives extraWidth 100 and x from -100 to -2900.
            var extraWidth = pos.width / 40;
            pos.x = -extraWidth - m_T * (pos.width - Screen.width - 2 * extraWidth);
            m_Fondall.pixelInset = pos;

            for (int i = 0; i < islandCount; i++)
            {
                pos = m_AIle[i].pixelInset;
                // Each island wobbles on a small orbit around its slot: x and z come from the
                // current angle and radius.
                x = Mathf.Cos(m_Theta[i]) * m_Radius[i];
                z = Mathf.Sin(m_Theta[i]) * m_Radius[i];
                // The angle advances 2π/1000 per call, one full turn every 1000 physics steps.
                m_Theta[i] += 2.0f * Mathf.PI / 1000.0f;
                // The radial speed takes a random kick and loses a fifth of itself each step, so
                // the radius drifts without growing steadily.
                m_VRadius[i] += UnityEngine.Random.Range(-0.03f, 0.03f) - m_VRadius[i] / 5.0f;
                m_Radius[i] += m_VRadius[i];
                pos.y = Mathf.Floor(Screen.height / 2 - pos.height / 2 + z);
                // Slots are half a screen apart and m_T * 2 * width shifts them; e.g. width 1000,
                // i = 2 and m_T = 0.5 gives 1000 - 1000 = 0, so island 2 is centred.
                pos.x = Mathf.Floor(Screen.width / 2 - pos.width / 2 + (Screen.width / 2) * i -
                                    m_T * ((Screen.width * 4) / 2) + x);
                m_AIle[i].pixelInset = pos;

                // Position sur l'ile s'il y a bien un dragon:
                if (m_ADragon[i] != null)
                {
                    // With the transform scale at zero, the GUITexture's pixelInset alone decides
                    // its on-screen rectangle.
                    m_ADragon[i].transform.localScale = Vector3.zero;
                    Rect r = new Rect();
                    GUITexture dragon = m_ADragon[i].GetComponent<GUITexture>();

                    r = new Rect(-dragon.texture.width / 2.0f, -dragon.texture.height / 2.0f, dragon.texture.width,
                        dragon.texture.height).AdaptToScreenResolutionBasedOnHeight();

                    // The dragon's rect is built around the origin, so adding the island's centre
                    // centres the dragon on its island.
                    r.x += Mathf.Floor(pos.x) + pos.width / 2;
                    r.y += Mathf.Floor(pos.y) + pos.height / 2;
                    dragon.pixelInset = r;
                }
            }
        }

        private void FixedUpdate()
        {
            if (LeavingScene())
            {
                return;
            }

            // Layout runs after AddOneDragon so a dragon created in this step is positioned before
            // it is drawn.
            RecomputeOffsetAndSpeed();
            AddOneDragon();
            SetGUIPosition();
        }

        private void RecomputeOffsetAndSpeed()
        {
            // Integrates velocity, clamps m_T to [-0.05, 1.05], damps m_vx, then pushes back from
            // either end; e.g. m_T = 1.02 with m_vx = 0 gets m_vx = -0.001 and starts returning.
            m_T += m_vx;

            if (m_T < -0.05f)
            {
                m_T = -0.05f;
            }

            if (m_T > 1.05f)
            {
                m_T = 1.05f;
            }

            m_vx *= m_decreaseVx;

            // Below 0 the velocity is replaced outright, while above 1 it is reduced by 0.001 each
            // step, so the two ends recover differently.
            if (m_T < 0.0f)
            {
                m_vx = +0.001f;
            }

            if (m_T > 1.0f)
            {
                m_vx -= 0.001f;
            }
        }

        private void Update()
        {
            if (LeavingScene())
            {
                return;
            }

            if (HandleBackButton())
            {
                return;
            }

            {
                if (Input.GetButtonDown("Fire1"))
                {
                    // Press position and time are both kept: m_PosButtonDown and m_TimeButtonDown
                    // are the reference for the drag speed and the click test.
                    m_PosButtonDown = m_LastPosition = Input.mousePosition;
                    m_TimeButtonDown = Time.time;
                }

                if (Input.GetButton("Fire1") && (m_LastPosition.x != -1))
                {
                    // The t > 0 check avoids dividing by zero on the frame the press starts.
                    float t = Time.time - m_TimeButtonDown;
                    if (t > 0.0f)
                    {
                        float d = Input.mousePosition.x - m_PosButtonDown.x;
                        // Velocity comes from the total displacement since the press over elapsed
                        // time, with the sign flipped; e.g. dragging 200 px left in 0.5 s gives
                        // m_vx = 0.004, scrolling toward higher islands.
                        m_vx = -0.00001f * d / t;
                        m_LastPosition = Input.mousePosition;
                    }
                }

                if (Input.GetButtonUp("Fire1"))
                {
                    // Rounds the scroll position to the nearest island, e.g. m_T = 0.6 gives 2.4,
                    // i.e. island 2, which is stored even when the release is a drag.
                    int which = Mathf.RoundToInt(m_T * 4);

                    SetCurrentIsland(progressionManager.Progression.currentBundle, which);

                    // Only a short, nearly stationary press is a click; longer gestures only
                    // scroll.
                    if ((Time.time - m_TimeButtonDown < m_TimeMaxClic) &&
                        (Mathf.Abs(Input.mousePosition.x - m_PosButtonDown.x) < m_DistMaxClic))
                    {
                        for (int i = 0; i < m_AIle.Length; i++)
                        {
                            if (m_AIle[i].HitTest(Input.mousePosition))
                            {
                                if (ChapterIsOpen(i))
                                {
                                    var color = Color.red;
                                    // Halving red gives (0.5, 0, 0) as feedback on the clicked
                                    // dragon.
                                    color.r /= 2;
                                    if (m_ADragon[i] != null)
                                    {
                                        m_ADragon[i].GetComponent<GUITexture>().color = color;
                                    }

                                    StartChapter(i);

                                    AudioManager.PlayClip2D("Sons/click_sound", 1.0f);
                                }
                                else
                                {
                                    AudioManager.PlayClip2D("Sons/locked_chapter_or_level/locked_chapter3", 1.0f);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// VerifyChapterUnlock runs on the bundle before LockState is read, so the answer reflects
        /// that check.
        /// </summary>
        bool ChapterIsOpen(int chapterId)
        {
            Progression progression = progressionManager.Progression;
            progression.GetOrCreateBundle().VerifyChapterUnlock(chapterId);

            return progression.GetOrCreateBundle().GetOrCreateChapter(chapterId).LockState != LockState.Locked;
        }

        private void OnGUI()
        {
            if (LeavingScene())
            {
                return;
            }

            DrawBackButton();

            // The skin font is swapped for the title font for all labels below and restored at the
            // end of OnGUI.
            var old = GUI.skin.font;

            GUI.skin.font = FontManager.Instance.GetFontTitle(2).font;

            // Labels and star counts appear only for slots whose dragon already exists, so they
            // show up in step with AddOneDragon.
            for (int s = 0; s < m_ADragon.Length; s++)
            {
                var df = m_ADragon[s];
                if (df != null)
                {
                    if (m_TexEtoile == null)
                    {
                        m_TexEtoile = (Texture2D) Resources.Load("Images/Fx/Etoiles/Etoile");
                    }

                    Progression.Chapter chapter =
                        progressionManager.Progression.GetOrCreateBundle().GetOrCreateChapter(s);

                    // Locked chapters get no label, star icon or star count.
                    if (chapter.LockState != LockState.Locked)
                    {
                        Rect starsPosition = new Rect();
                        Rect isle = m_AIle[s].pixelInset;
                        Rect firstIsle = m_AIle[0].pixelInset;

                        starsPosition.x = isle.x + (isle.width / 3);
                        starsPosition.y = firstIsle.y + firstIsle.height;
                        starsPosition.width = starsPosition.height = 200 * GUIUtility.AdaptScreenHeightFactor();

                        string total = textManager.Get("MenuChap.ChapterX", s + 1);
                        GUI.Label(starsPosition, total);

                        starsPosition.y += GUIUtility.MeasureString(total).y * 1.0f;
                        starsPosition.width = m_TexEtoile.width * m_EtoileResize * GUIUtility.AdaptScreenWidthFactor();
                        starsPosition.height = m_TexEtoile.height * m_EtoileResize *
                                               GUIUtility.AdaptScreenWidthFactor();
                        GUI.DrawTexture(starsPosition, m_TexEtoile);

                        starsPosition.x += starsPosition.width + 10;
                        starsPosition.height = starsPosition.width = 200;

                        // Stars earned are summed over the chapter's levels and shown against
                        // chapterBank's maxStars for that chapter.
                        var stars = chapter.levels.Sum(level => level.stars);

                        GUI.Label(starsPosition, stars + "/" + chapterBank.chapters[s].maxStars);
                    }
                }
            }

            if (m_TexEtoile != null)
            {
                // The total-stars block is anchored at five sixths of the screen width, near the
                // bottom.
                Rect r = new Rect((Screen.width * 5 / 6), (Screen.height - 70 * GUIUtility.AdaptScreenHeightFactor()),
                    200, 100);
                string starCount = progressionManager.Progression.GetOrCreateBundle().Stars.ToString();
                Vector2 size = GUIUtility.MeasureString(starCount);
                // Shifting left by the measured text width makes the count end at the anchor
                // point.
                r.x -= size.x;
                GUI.Label(r, starCount);
                r.x += size.x + 10 * GUIUtility.AdaptScreenHeightFactor();
                r.width = m_TexEtoile.width * m_EtoileResize * GUIUtility.AdaptScreenHeightFactor();
                r.height = m_TexEtoile.height * m_EtoileResize * GUIUtility.AdaptScreenHeightFactor();
                // Centres the star icon vertically on the text line.
                r.y += size.y / 2 - r.height / 2;
                GUI.DrawTexture(r, m_TexEtoile);

                // avatar image of profile
                var profileSettings = profile.Get<ProfileSettings>();
                if (profileSettings != null)
                {
                    var avatarSprite = profileAvatarBundle.GetAvatar(profileSettings.Avatar);
                    if (avatarSprite)
                    {
                        var avatar = avatarSprite.texture;

                        // The avatar is placed immediately right of the star icon and raised by
                        // half its own height.
                        r.x += r.width;
                        r.width = avatar.width * 2 / 3 * GUIUtility.AdaptScreenWidthFactor();
                        r.height = avatar.height * 2 / 3 * GUIUtility.AdaptScreenWidthFactor();
                        r.y -= r.height / 2.0f;

                        GUI.DrawTexture(r, avatar);
                    }
                }
            }

            // Restores the font saved above so other GUI code keeps its skin.
            GUI.skin.font = old;
        }

        public void StartChapter(int which)
        {
            // An index past the number of chapters reloads this menu instead of starting a
            // chapter.
            if (which >= chapterBank.GetNbChapter())
            {
                LoadScene("ScMenuChap");
                return;
            }

            var progression = progressionManager.Progression;
            var uniqueMapId = progression.currentBundle;
            // The island is stored and read back, so chapterManager receives the value as
            // SetCurrentIsland stored it.
            SetCurrentIsland(uniqueMapId, which);
            var currentIslandId = GetCurrentIsland(uniqueMapId);

            chapterManager.StartChapter(currentIslandId);
            levelBank.LoadChapter(chapterManager.currentChapter.prototype);

            // Scene names are 1-based, e.g. island 0 loads ScMenuLevel1.
            LoadScene("ScMenuLevel" + (currentIslandId + 1));
        }

        /// <summary>
        /// Creates at most one dragon per call, in the first empty slot, and only once m_Delay has
        /// passed since the last one, so dragons appear one by one.
        /// </summary>
        private void AddOneDragon()
        {
            if (Time.time < m_DelayTime)
            {
                return;
            }

            m_DelayTime = Time.time + m_Delay;

            for (int i = 0; i < m_ADragon.Length; i++)
            {
                if (m_ADragon[i] == null)
                {
                    GameObject go = new GameObject();
                    var gut = go.AddComponent<GUITexture>();
                    // The z is one above the island's so the dragon draws over it.
                    go.transform.localPosition = m_AIle[i].transform.localPosition + new Vector3(0, 0, 1);
                    go.transform.localScale = Vector3.zero;

                    Component c = go.GetComponent<GUITexture>();

                    Texture2D tex = null;
                    Color col = new Color();

                    ComputeChapterDragon(ref tex, ref col, i);

                    c.GetComponent<GUITexture>().texture = tex;
                    c.GetComponent<GUITexture>().color = col;

                    m_ADragon[i] = go;
                    // Returning here limits creation to a single dragon per call.
                    return;
                }
            }
        }

        /// <summary>
        /// Picks texture and tint for a chapter's dragon: locked chapters get a dim translucent
        /// tint and a fixed image and return early; others use grey with an image chosen by
        /// progress.
        /// </summary>
        private void ComputeChapterDragon(ref Texture2D texture, ref Color color, int chapter)
        {
            // Coloration:
            Progression progression = progressionManager.Progression;
            var bundle = progression.GetOrCreateBundle();
            bundle.VerifyChapterUnlock(chapter);
            if (bundle.GetOrCreateChapter(chapter).LockState == LockState.Locked)
            {
                color.r = color.b = color.g = 0.2f;
                color.a = 0.5f;

                texture = (Texture2D) Resources.Load("Images/fond/kadna");
                return;
            }

            color = Color.grey;
            int lastUnlockedLevelIdx = FindLastUnlockedLevelIdxForChapter(progression, chapter);
            // E.g. chapter 2 with last unlocked level index 3 gives DragonsDemi/L3_03.
            string textureName = "DragonsDemi/L" + (chapter + 1) + "_0" + lastUnlockedLevelIdx;

            TextureUtility.LoadFromBytes(ref texture, textureName);

            if (texture == null)
            {
                // A missing image stops the menu with an exception instead of drawing an empty
                // dragon.
                throw new Exception($"Resource '{textureName}' not found");
            }
        }

        /// <summary>
        /// Returns the level number used in the dragon image name, defaulting to 1 when no unlocked
        /// level is found.
        /// </summary>
        private int FindLastUnlockedLevelIdxForChapter(Progression progression, int chapterId)
        {
            var lastUnlockedLevelIdx = 1;
            // For the two nicknames checked here the index is fixed at 8 regardless of
            // progression.
            if (profile.Nickname.ToLower() == "valrovia" || profile.Nickname.ToLower() == "allopen")
            {
                lastUnlockedLevelIdx = 8;
            }
            else
            {
                // The chapter is looked up with FirstOrDefault first, so GetOrCreateChapter is
                // only reached for a chapter already in the bundle.
                Progression.Chapter chapter =
                    progression.GetOrCreateBundle().chapters.FirstOrDefault(
                        c => c.index == chapterId);

                Progression.Level lastUnlockedLevel =
                    chapter != null ? progression.GetOrCreateBundle().GetOrCreateChapter(chapterId).FindLastUnlockedLevel() : null;

                if (lastUnlockedLevel != null)
                {
                    // One is added to what LevelBank.GetLevel returns for the level's name, e.g. 2
                    // becomes 3.
                    lastUnlockedLevelIdx = LevelBank.GetLevel(lastUnlockedLevel.name) + 1;
                }
            }
            return lastUnlockedLevelIdx;
        }

        private void OnDestroy()
        {
        }
    }
}
