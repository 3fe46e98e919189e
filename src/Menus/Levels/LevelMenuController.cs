/*
 * Shows the levels of one chapter as a grid of dragon buttons and loads the gameplay scene for a
 * tapped open level. Start loads the background, star and lock textures, writes this chapter's
 * names into DragonTextureUtility.dragonTextureNames, counts sub-levels to choose grid spacing,
 * then PrepareDragons builds one Dragon per sub-level with rectangles and a look taken from
 * progression. Update raises nbLevelLoaded over time and handles taps; OnGUI walks the levels in
 * the same order as PrepareDragons, drawing only the first nbLevelLoaded dragons so the grid fills
 * in. OnDestroy releases the loaded dragon textures.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Levels
{
    public class LevelMenuController : Menu
    {
        [Inject]
        private LevelBank levelBank;

        [Inject]
        private ProgressionManager progressionManager;

        [FormerlySerializedAs("m_NumChapter")]
        public int chapter;
        [FormerlySerializedAs("m_GUISkin")]
        public GUISkin guiSkin;
        [FormerlySerializedAs("m_GUISkinTuto")]
        public GUISkin tutoSkin;
        /// <summary>
        /// Per-sub-level button state built by PrepareDragons: rect is the tap area, the other
        /// rects place the dragon image, star strip and lock icon, and the field defaults are
        /// overwritten there.
        /// </summary>
        public class Dragon
        {
            public Rect rect;
            public Rect dragonRect = new Rect(0, 0, 80, 80);
            public Rect starRect = new Rect(0, 0, 80, 40);
            public bool isOpen;
            public int level;
            public int subLevel;
            public bool drawStar;
            public Progression.Level progression;
            public Color color;
            public Texture2D dragonTexture;
            public Texture2D starTexture;
            public bool drawLock;
            public Rect lockRect = new Rect(0, 0, 64, 64);
        }

        /// <summary>
        /// Index of the highlighted dragon in build order; -1 means none, which is how Start leaves
        /// it before PrepareDragons runs.
        /// </summary>
        private int selectedSubLevel = -1;
        private Vector2 gridStart = new Vector2(130, 40);
        private Vector2 gridOffset = new Vector2(110, 90);

        private readonly List<Dragon> dragons = new List<Dragon>();

        /// <summary>
        /// One texture per level index, loaded lazily in PrepareDragons and destroyed in OnDestroy.
        /// </summary>
        private readonly Texture2D[] dragonTextures = new Texture2D[10];
        /// <summary>
        /// Indexed by a sub-level's star count, 0 to 3, matching the resource names 0Etoiles to
        /// 3Etoiles.
        /// </summary>
        private readonly Texture2D[] starTextures = new Texture2D[4];
        private int subLevel;
        private int nbLevelLoaded;
        private Progression progression;
        private Texture2D lockTexture;

        private void Awake()
        {
            CreateBackButton("ScMenuChap");
        }

        private float startTime;

        private void Start()
        {
            int idChapter = chapter + 1;

            LoadAndCenterBackground(idChapter);

            // Names take the form L{chapter}_0{n}, e.g. chapter index 1 gives L2_01, L2_02 and so
            // on.
            for (int i = 0; i < DragonTextureUtility.dragonTextureNames.Length; i++)
            {
                DragonTextureUtility.dragonTextureNames[i] = "L" + idChapter + "_0" + (i + 1);
            }

            for (int i = 0; i < 4; i++)
            {
                string name = "Images/Fx/Etoiles/" + i + "Etoiles";
                starTextures[i] = (Texture2D) Resources.Load(name);
            }

            lockTexture = (Texture2D) Resources.Load("Images/fond/kadna");

            progression = progressionManager.Progression;

            startTime = Time.time;

            selectedSubLevel = -1;

            subLevel = 0;

            // subLevel ends as the total sub-level count in the chapter, which alone picks the
            // spacing below.
            for (int i = 0; i < levelBank.GetNbLevel(); i++)
            {
                subLevel += levelBank.GetNbSubLevel(i);
            }

            // More than 49 entries means at least 8 rows of 7, so the grid starts higher and packs
            // tighter; more than 30 means 5 or more rows.
            if (subLevel > 49)
            {
                gridStart = new Vector2(130, 40);
                gridOffset = new Vector2(110, 90);
            }
            else if (subLevel > 30)
            {
                gridStart = new Vector2(130, 90);
                gridOffset = new Vector2(110, 100);
            }
            else
            {
                gridStart = new Vector2(130, 100);
                gridOffset = new Vector2(110, 110);
            }

            PrepareDragons();
        }

        /// <summary>
        /// Rebuilds the dragon list in level then sub-level order; OnGUI and Update rely on this
        /// order matching their own indexing.
        /// </summary>
        private void PrepareDragons()
        {
            int dragonIndex = 0;
            dragons.Clear();
            Rect lockPositon = RelativeTexturePosition(lockTexture, 80, 80);

            for (int level = 0; level < levelBank.GetNbLevel(); level++)
            {
                // Each level's texture is loaded once and shared by all of that level's
                // sub-levels.
                if (dragonTextures[level] == null)
                {
                    TextureUtility.LoadFromBytes(ref dragonTextures[level],
                        "DragonsDemi/" + DragonTextureUtility.dragonTextureNames[level]);
                }

                for (int subLevel = 0; subLevel < levelBank.GetNbSubLevel(level); subLevel++)
                {
                    Dragon dragon = new Dragon();
                    dragon.dragonTexture = dragonTextures[level];
                    Rect dragonPosition = RelativeTexturePosition(dragon.dragonTexture, 80, 80);
                    dragon.level = level;
                    dragon.subLevel = subLevel;

                    Vector2 offset;
                    // Seven per row: dragonIndex 9 is column 2, row 1, so x = 130 + 2 * 110 = 350.
                    offset.x = gridStart.x + (dragonIndex % 7) * gridOffset.x;
                    offset.y = gridStart.y + (dragonIndex / 7) * gridOffset.y;

                    // PRINT CASE
                    dragon.drawStar = true;
                    // The tap area is 100 by 100 in base units, starting 10 units up and left of
                    // the cell.
                    dragon.rect = new Rect(offset.x - 10, offset.y - 10, 100, 100).AdaptToScreenResolutionBasedOnHeight();

                    dragon.dragonRect = new Rect(offset.x + dragonPosition.x,
                        offset.y + dragonPosition.y, dragonPosition.width,
                        dragonPosition.height).AdaptToScreenResolutionBasedOnHeight();

                    // Stars sit near the cell's bottom, 70 units below its top.
                    dragon.starRect =
                        new Rect(offset.x + 18, offset.y + 70, 54, 19).AdaptToScreenResolutionBasedOnHeight();

                    dragon.lockRect = new Rect(offset.x + lockPositon.x + 18,
                            offset.y + lockPositon.y + 18,
                            lockPositon.width, lockPositon.height)
                        .AdaptToScreenResolutionBasedOnHeight();


                    // Coloration:
                    String subLevelId = levelBank.GetSubLevelId(level, subLevel);
                    dragon.progression = progression.GetOrCreateBundle()
                        .GetOrCreateChapter(chapter).GetOrCreateLevel(subLevelId);

                    // Locked sub-levels are dark and half transparent with a lock icon and no
                    // stars; any other state is open.
                    if (dragon.progression.LockState == LockState.Locked)
                    {
                        dragon.isOpen = false;
                        dragon.color = new Color(0f, 0f, 0f, 0.5f);
                        dragon.drawStar = false;
                        dragon.drawLock = true;
                    }
                    else
                    {
                        dragon.isOpen = true;
                        // Only the Unlocked state shows its star image; other open states are
                        // drawn half transparent without stars.
                        if (dragon.progression.LockState == LockState.Unlocked)
                        {
                            dragon.color = Color.white;
                            dragon.starTexture = starTextures[dragon.progression.Stars];
                            dragon.drawStar = true;
                        }
                        else
                        {
                            dragon.color = new Color(1, 1, 1, 0.5f);
                            dragon.drawStar = false;
                        }

                        // The selected entry is tinted dark red over whatever colour its state
                        // gave it.
                        if (dragonIndex == selectedSubLevel)
                        {
                            dragon.color = new Color(0.5f, 0, 0, 1);
                        }
                    }

                    dragons.Add(dragon);
                    dragonIndex++;
                }
            }
        }

        private void LoadAndCenterBackground(int _ChaptitreId)
        {
            GameObject background = GameObject.Find("Fond");

            string textureName = "Fond" + _ChaptitreId + "b";

            background.GetComponent<GUITexture>().texture = (Texture2D) Resources.Load("Images/fond/" + textureName);
            Center(background);
        }

        private static void Center(GameObject gameObject)
        {
            gameObject.transform.position = new Vector3(0.5f, 0.5f, 0);
            gameObject.transform.localScale = new Vector3(0, 0, 0);
            gameObject.GetComponent<GUITexture>().pixelInset =
                gameObject.GetComponent<GUITexture>().pixelInset.AdaptToScreenR();
        }

        /// <summary>
        /// Fits a texture into a width by height box keeping its aspect ratio, centred on the short
        /// side; e.g. 200×100 into 80×80 gives (0, 20, 80, 40) in integer pixels.
        /// </summary>
        private Rect RelativeTexturePosition(Texture2D _Texture, int _Width, int _Height)
        {
            int width = _Width;
            int height = _Height;
            int offsetx = 0;
            int offsety = 0;
            if (_Texture.width > _Texture.height)
            {
                height = (_Height * _Texture.height) / _Texture.width;
                offsety = (_Height - height) / 2;
            }
            else
            {
                width = (_Width * _Texture.width) / _Texture.height;
                offsetx = (_Width - width) / 2;
            }

            return new Rect(offsetx, offsety, width, height);
        }

        private void OnGUI()
        {
            if (LeavingScene())
            {
                return;
            }

            DrawBackButton();

            var old = GUI.skin;
            // Both skins are fetched from FontManager on every GUI pass, replacing whatever was
            // assigned in the inspector.
            guiSkin = FontManager.Instance.GetFontTitle(2);
            tutoSkin = FontManager.Instance.GetFontTuto(2);
            GUI.skin.font = guiSkin.font;

            var title = textManager.Get("MenuLevel.Title");
            GUIUtility.DrawTextXCentered(Screen.height - 80 * GUIUtility.AdaptScreenHeightFactor(), title);

            GUI.skin = old;

            Color oldcolor = GUI.color;

            // Without this, the indexing below would fail before PrepareDragons has filled the
            // list.
            if (dragons.Count == 0)
            {
                return;
            }

            int dragonIndex = 0;

            for (int level = 0; level < levelBank.GetNbLevel(); level++)
            {
                for (int subLevel = 0; subLevel < levelBank.GetNbSubLevel(level); subLevel++)
                {
                    // dragonIndex follows the same nested order as PrepareDragons, so it matches
                    // the list entry for this level and sub-level.
                    Dragon dragon = dragons[dragonIndex];
                    GUI.color = dragon.color;

                    if (dragon.dragonTexture != null)
                    {
                        GUI.DrawTexture(dragon.dragonRect, dragon.dragonTexture);
                    }

                    // Restoring the colour here keeps the dragon's tint off the star and lock
                    // images.
                    GUI.color = oldcolor;

                    if (dragon.drawStar)
                    {
                        GUI.DrawTexture(dragon.starRect, dragon.starTexture);
                    }

                    if (dragon.drawLock)
                    {
                        GUI.DrawTexture(dragon.lockRect, lockTexture);
                    }

                    // Numbers are shown 1-based in the tutorial font over each dragon image.
                    GUI.skin.font = tutoSkin.font;
                    GUI.Label(dragon.dragonRect, (dragonIndex + 1).ToString());

                    dragonIndex++;
                    // Stops after nbLevelLoaded entries, which gives the fill-in animation.
                    if (dragonIndex >= nbLevelLoaded)
                    {
                        return;
                    }
                }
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

            // Forty dragons per second become visible, e.g. 0.5 s after Start shows 20.
            nbLevelLoaded = (int) ((Time.time - startTime) * 40.0f);

            for (int i = 0; i < dragons.Count; ++i)
            {
                // Taps are tested against every dragon's rect; an open one records itself as
                // selected, sets the level file to load and switches to MathPlay, and any tap
                // plays a click or locked sound.
                if (MouseFinger.TestButtonUp(dragons[i].rect))
                {
                    string sound;
                    if (dragons[i].isOpen)
                    {
                        selectedSubLevel = i;
                        ProfileContext.Instance.LevelToLoad =
                            levelBank.GetSubLevelFilename(dragons[i].level, dragons[i].subLevel);

                        LoadScene("MathPlay");
                        sound = "Sons/click_sound";
                    }
                    else
                    {
                        sound = "Sons/locked_chapter_or_level/locked_chapter3";
                    }

                    var clip = (AudioClip) Resources.Load(sound);
                    AudioManager.PlayClip2D(clip, 1.0f);
                }
            }
        }

        /// <summary>
        /// Destroys each level texture loaded in PrepareDragons and then clears the dragons'
        /// references to them.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < levelBank.GetNbLevel(); i++)
            {
                if (dragonTextures[i] != null)
                {
                    TextureUtility.DestroyTexture(ref dragonTextures[i]);
                }
            }

            for (int j = 0; j < dragons.Count; j++)
            {
                dragons[j].dragonTexture = null;
            }
        }
    }
}
