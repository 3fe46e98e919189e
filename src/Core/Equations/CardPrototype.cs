/*
 * Describes each card face and how its textures are found, loaded and animated, and keeps a static
 * bank of prototypes for lookup. A CardPrototype is either static, loading a front and an inverse
 * texture on first request, or animated, picking a numbered frame from elapsed time and caching
 * the last frame loaded. CardPrototypeBank fills the shared list once when Zenject calls
 * Initialize. FindCardPrototype and FindTexture then search that list in insertion order and
 * return the first match on name or simplified name; in FindTexture a leading "-" selects the
 * inverse texture.
 */
namespace TalreLin.Algebra.Core.Equations
{
    using System.Collections.Generic;
    using UnityEngine;
    using TalreLin.Algebra.Utilities;
    using TalreLin.Algebra.Utilities.Log;
    using System;

    
    /**
     * this class contains all the information to create a new card 
     * It's use for creatting new card element
     */
    public class CardPrototype
    {
        private readonly Utilities.Log.Logger logger = LogManager.getLogger(typeof(CardPrototype), Level.Error);

        public enum CardType { Pokemon, Letter, Transparent};
		  
        public readonly string name;
        public readonly string simplifiedName;
        /// <summary>
        /// Animation cycle length in seconds; the animated constructor sets it, but an object
        /// initializer runs afterwards and can override it.
        /// </summary>
        public float  duration=2f;

        /** if the card needs to have an offset when drawn. offsetX and offsetY in pixel*/
        public int offsetX;
        public int offsetY;

        /** define where to find the textures when the card needs to be loaded */
        readonly string textureName;
        readonly string inverseTextureName;

		  
        /** to define if it's a transparent card*/
        public bool isTransparent;

        /** is this card an animated one */
        readonly bool isAnimated;
        
        Texture2D texture;
        Texture2D textureInverse;
		  
       /** things for animation cards.(Fires, Moves, ...) */
        string directoryName;
        int imageNb;
        int skippedImageNb;
        
        readonly float durationPerImage=0.2f;        
        string animLastName;
        Texture2D animLastImage;
                
        readonly float timeStart;
        int currentImage;


        /** special card prototype constructor for card with static background textures.*/
        public CardPrototype(string name, string simplifiedName, string textureName,string inverseTextureName )
        {
            this.name = name;
            this.simplifiedName = simplifiedName;
            this.textureName = textureName;
            this.inverseTextureName = inverseTextureName;

            // A simplified name ending in 'T' marks the transparent variant, whose textures load
            // from a separate folder; an empty simplified name throws here.
            if (simplifiedName[simplifiedName.Length-1] == 'T')
            {
                isTransparent = true;
            }

            this.isAnimated = false;
        }

        /** special card prototype constructor for card with animated textures.*/
        public CardPrototype(string name, string simplifiedName, string directoryName, int imageNb, int skippedImageNb, float durationPerImage, string textureName, string inverseTextureName)
        {
            this.name = name;
            this.simplifiedName = simplifiedName;
            this.textureName = textureName;
            this.inverseTextureName = inverseTextureName;
            this.directoryName = directoryName;
            this.imageNb = imageNb;
            this.skippedImageNb = skippedImageNb;
            this.durationPerImage = durationPerImage;
            // For example, the zero card's 60 frames at 0.032 s give 1.92 s.
            this.duration = this.durationPerImage * this.imageNb;

            this.isAnimated = true;

            LoadTexture();
        }

        public void AvoidWhiteAlpha(ref Texture2D texture)
        {
            if (texture == null)
                return;

            // Blackens the colour of every fully transparent pixel, then Apply uploads the change;
            // GetPixels requires a readable texture.
            var colA = texture.GetPixels();
            for (var i = 0; i < colA.Length; i++)
            {
                if (colA[i].a == 0f)
                {
                    colA[i].r = colA[i].g = colA[i].b = 0f;
                }
            }
            texture.SetPixels(colA);
            texture.Apply();
        }


        void LoadTexture()
        {
            if (!isAnimated)
            {
                string basePeth = "Images/Cartes/";

                // isTransparent can be set by an initializer after construction and still applies,
                // because static textures load only on first use.
                if (isTransparent)
                    basePeth = "Images/CartesT/";
					
					
                texture = (Texture2D)Resources.Load(basePeth + textureName);
                if (texture == null)
                {
                    logger.Debug("m_TexIma Null {0}", textureName);
                }

                textureInverse = (Texture2D)Resources.Load(basePeth + inverseTextureName);
                if (textureInverse == null)
                {
                    logger.Debug("TexInv Null {0}", inverseTextureName);
                    return;
                }
            }
            else 
            {
                animLastName = "";
                animLastImage = null;
            }
        }

        public Texture2D GetAnimImage(int which, bool isRecto)
        {
            
            // The clamp matters when duration exceeds durationPerImage times imageNb: the key card
            // runs 4 s over 13 frames of 0.1 s, so indices past 12 hold the last frame.
            if (currentImage >= imageNb)
                currentImage = imageNb - 1;
				
            // Frame files are numbered from 1 with four digits, so index 2 of the zero card loads
            // "Anims/animZero/zero0003".
            var animName = isRecto ? "Anims/" + directoryName + "/" + textureName + (currentImage + 1).ToString("0000")
                : "Anims/" + directoryName + "/" + inverseTextureName + (currentImage + 1).ToString("0000");
				
            // Repeated calls for the same frame return the cached image without loading again.
            if (animName == animLastName)
                return animLastImage;

            animLastName = animName;
            animLastImage = (Texture2D) Resources.Load(animName);
				
            return animLastImage;
        }


        public Texture2D GetTexture(bool isRecto)
        {

            if (isAnimated)
            {
                // Elapsed time wraps within one cycle, and the frame is floor(time /
                // durationPerImage), rounded down to a multiple of skippedImageNb, which must be
                // nonzero. For the zero card at 0.1 s: 0.1 / 0.032 = 3.125, giving frame 3,
                // rounded to 2.
                var currsec = Time.time - timeStart;
					
                currsec = Mathf.Repeat(currsec,duration);
					
                currentImage = (int) (currsec / durationPerImage);
					
                currentImage = (currentImage / skippedImageNb) * skippedImageNb;
					
                return GetAnimImage(currentImage, isRecto);
				
            }
            else
            {
                // Loads whenever the front texture is null, so after FlushTexture or a failed load
                // it tries again on the next call.
                if (texture == null)
                {
                    LoadTexture();
                }

                if (isRecto)
                {
                    return texture;
                }
                return textureInverse;
            }
        }

        public void FlushTexture()
        {
            // Dropping both references makes the next GetTexture reload them; the animated frame
            // cache is untouched.
            if (texture != null)
                texture = null;
				
            if (textureInverse != null)
                textureInverse = null;
        }
    }


    // In order to create prototypes easily, we store them all together here, in this "bank":
    public class CardPrototypeBank : global::Zenject.IInitializable
    {
        /// <summary>
        /// Static and shared by every bank instance; order matters, because lookups return the
        /// first match.
        /// </summary>
        static readonly List<CardPrototype> prototypes = new List<CardPrototype>();

        static bool initialized = false;

        // allow to create a card key:
        public static CardElementString CardKey { get; private set; }
        
        // allow to create a card -1:
        public static CardElementNumber CardMinusOne { get; private set; }
        
        // allow to create a card 0:
        public static CardElementNumber CardZero { get; private set; }

        // allow to create a card 1:
        public static CardElementNumber CardOne { get; private set; }

        /// <summary>
        /// Builds the prototypes in a fixed order; the four shortcut cards are created last and
        /// stay null until this has run.
        /// </summary>
        public void Initialize()
        {
            // we use this variable allow to avoid double-initialization.

            if (initialized)
                return;

            initialized = true;

            // the x is an animated card, so it has a duration, which is described here as a variable:
            prototypes.Add(new CardPrototype("Key", "x", "animCarteCaisse", 13, 1, 0.1f, "caisse_", "caisseDos_") {duration = 4.0f});

            prototypes.Add(new CardPrototype("KeyL", "xL", "N_X", "Neg_X"));

            prototypes.Add(new CardPrototype("KeyT", "xT", "XPos_t", "XNeg_t"));

            prototypes.Add(new CardPrototype("Gauffre", "Gauffre", "N_gauffre", "N_gauffre")
                {offsetX = 0, offsetY = 0, isTransparent = true});
            //Création de toutes les cartes
            //lecture des textures
            for (var i = 0; i < 12; i++)
            {
                // Indices 0 to 11 give letters a to l, with names C1 to C12. Only a to j also get
                // letter and transparent variants: i = 0 adds "a", then "aL" with N_A/Neg_A, then
                // "aT" with APos_t/ANeg_t.
                var lowerLetter = (char) ('a' + i);
                var upperLetter = (char) ('A' + i);

                var prototype = new CardPrototype("C" + (i + 1),
                    lowerLetter.ToString(),
                    "C" + (i + 1), "C" + (i + 1) + "b")
                    {
                        offsetX = 28,
                        offsetY = 0
                    };
                prototypes.Add(prototype);

                if (i < 10)
                {
                    prototype = new CardPrototype("C" + (i + 1) + "L",
                        lowerLetter + "L",
                        "N_" + upperLetter, "Neg_" + upperLetter)
                        {
                            offsetX = 0,
                            offsetY = 0
                        };
                    prototypes.Add(prototype);

                    prototype = new CardPrototype("C" + (i + 1) + "T",
                        lowerLetter + "T",
                        upperLetter + "Pos_t", upperLetter + "Neg_t")
                        {
                            offsetX = 0,
                            offsetY = 0
                        };
                    prototypes.Add(prototype);
                }
            }

            prototypes.Add(new CardPrototype("N0", "0", "animZero", 60, 2, 0.032f, "zero", "zero")
                {offsetX = 0, offsetY = 0});

            prototypes.Add(new CardPrototype("N0L", "0L", "N_0", "N_0"));

            prototypes.Add(new CardPrototype("N0T", "0T", "0_t", "0_t"));

            for (var i = 1; i < 10; i++)
            {
                // Digits 1 to 9 use textures named by the digit and its negative, e.g. "3" and
                // "-3", plus N_/Neg_ letter forms.
                prototypes.Add(new CardPrototype("N" + i, "" + i,
                    "" + i, "-" + i)
                    {
                        offsetX = 0,
                        offsetY = 0
                    });

                prototypes.Add(new CardPrototype("N" + i + "L",
                    i + "L",
                    "N_" + i, "Neg_" + i)
                    {
                        offsetX = 0,
                        offsetY = 0
                    });
            }

            for (var i = 1; i < 10; i++)
            {
                prototypes.Add(new CardPrototype("N" + i + "T", "" + i + "T",
                    i + "Pos_t", i + "Neg_t")
                    {
                        offsetX = 0,
                        offsetY = 0
                    });
            }

            prototypes.Add(new CardPrototype("SnapPossible", "SnapPossible",
                "carteSnap", "carteSnap")
                {
                    offsetX = 56,
                    offsetY = 56
                });

            prototypes.Add(new CardPrototype("SnapPossibleL", "SnapPossibleL",
                "carteSnapL", "carteSnapL")
                {
                    offsetX = 56,
                    offsetY = 56
                });

            prototypes.Add(new CardPrototype("SnapPossibleU", "SnapPossibleU",
                "carteSnapU", "carteSnapU")
                {
                    offsetX = 56,
                    offsetY = 56
                });
            prototypes.Add(new CardPrototype("InterMult", "InterMult",
                "carteSnap", "carteSnap")
                {
                    offsetX = 56,
                    offsetY = 56
                });

            CardKey = new CardElementString("x", CardPrototype.CardType.Pokemon);
            CardZero = new CardElementNumber(0.0f, CardPrototype.CardType.Pokemon);
            CardOne = new CardElementNumber(1.0f, CardPrototype.CardType.Pokemon);
            CardMinusOne = new CardElementNumber(-1.0f, CardPrototype.CardType.Pokemon);
        }

        public static CardPrototype FindCardPrototype(string nameSimple, CardPrototype.CardType type)
        {
            var t = nameSimple;
            // The type appends a suffix, so "3" with Transparent searches "3T" and finds N3T.
            if (type == CardPrototype.CardType.Letter)
                t += "L";

            if (type == CardPrototype.CardType.Transparent)
                t += "T";

            foreach (var cp in prototypes)
            {
                if (cp.name == t || cp.simplifiedName == t)
                    return cp;

                // A leading "-" matches the same prototype as the unsigned name, so "-3" returns
                // N3 and the sign is not carried in the result.
                if ("-" + cp.name == t || "-" + cp.simplifiedName == t)
                    return cp;
            }

            // Unknown names throw, including every lookup before Initialize fills the list;
            // FindTexture returns null instead.
            throw new InvalidOperationException(string.Format("Card prototype {0} {1} not found", nameSimple, type));
        }


        public static Texture2D FindTexture(string name)
        {
            foreach (var cp in prototypes)
            {
                if (cp.name == name || cp.simplifiedName == name)
                    return cp.GetTexture(true);

                // "-3" returns N3's inverse texture, loaded from Images/Cartes/-3.
                if ("-" + cp.name == name || "-" + cp.simplifiedName == name)
                    return cp.GetTexture(false);
            }

            return null;
        }

        public static Texture2D FlushAllTexture()
        {
            // Makes every static card reload its textures on next use.
            foreach (var cp in prototypes)
                cp.FlushTexture();
			
            return null;
        }
    }

}
