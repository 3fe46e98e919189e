/*
 * Leaf card whose identity is a string value plus a card type. SetValue looks up the matching
 * prototype, picks recto or verso from a leading '-', and sizes the rects to the texture. Turn
 * toggles that '-', and the comparison methods treat two values as identical or opposite purely by
 * string, with the '-' prefix as the only sign. DrawShadow and DrawCardOnly each rebuild
 * globalRect from the anchor, localRect and zoom before drawing with immediate-mode GUI, and later
 * hit tests use that rect. Negate builds a new product of -1 and a copy rather than changing the
 * card.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using System.Collections.Generic;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;

namespace TalreLin.Algebra.Core.Equations {

    public class CardElementString : Card {
        private readonly Color m_Color = Color.white;
        protected readonly AppStatusManager appStatusManager;
        private CardPrototype prototype;
        public string value;
        public CardPrototype.CardType type;
        /// <summary>
        /// Shared by all instances and loaded lazily on first draw.
        /// </summary>
        private static Texture2D m_TexShadow;
        private static Texture2D m_TexShadow2;
        private static Texture2D m_TexSnap;
        private static Texture2D m_TexSnapSelected;
        private readonly Logger logger = LogManager.getLogger(typeof(CardElementString), Level.Error);

        /// <summary>
        /// Leaves value and prototype unset, so SetValue must run before the card is drawn.
        /// </summary>
        public CardElementString() {
            this.localRect = new Rect(0f, 0f, 128f, 128f);
            this.globalRect = new Rect(0f, 0f, 128f, 128f);
            this.localScale = AppStatusManager.GetCardZoomVector();
            this.equationRect = new Rect(0f, 0f, 64f, 64f);
        }

        /// <summary>
        /// type is assigned before SetValue because the prototype lookup uses it.
        /// </summary>
        public CardElementString(string _value, CardPrototype.CardType type) {
            this.type = type;
            this.localRect = new Rect(0f, 0f, 128f, 128f);
            this.globalRect = new Rect(0f, 0f, 128f, 128f);
            this.localScale = AppStatusManager.GetCardZoomVector();
            this.equationRect = new Rect(0f, 0f, 64f, 64f);
            this.SetValue(_value);
        }

        public bool IsGauffre() {
            return value == "Gauffre";
        }

        /// <summary>
        /// value must be non-empty, since its first character is read. The width and height of both
        /// rects are overwritten with the texture size, while x and y keep their values.
        /// </summary>
        public void SetValue(string value) {
            this.value = value;
            prototype = CardPrototypeBank.FindCardPrototype(value, type);
            if (this.value[0] == '-') {
                this.isRecto = false;
            } else {
                this.isRecto = true;
            }
            this.texture = prototype.GetTexture(this.isRecto);
            if (this.texture == null) {
                this.texture = prototype.GetTexture(this.isRecto);
            }
            this.offsetX = prototype.offsetX;
            this.offsetY = prototype.offsetY;
            this.globalRect.width = (this.localRect.width = (float)this.texture.width);
            this.globalRect.height = (this.localRect.height = (float)this.texture.height);
        }

        public override void ReloadTex() {
            prototype = CardPrototypeBank.FindCardPrototype(value, type);
        }

        /// <summary>
        /// Example: "x" becomes "-x" and "-x" becomes "x"; SetValue then fetches the texture for
        /// the new side.
        /// </summary>
        public override void Turn() {
            if (this.value == null) {
                return;
            }
            if (this.value[0] == '-') {
                this.SetValue(this.value.Substring(1));
                return;
            }
            this.SetValue("-" + this.value);
        }

        public override bool IsIdentical(Card card) {
            CardElementString cardElementString = card as CardElementString;
            // Both the type and the exact string must match; a non-string card is never identical.
            return cardElementString != null && this.IsSameCardType(cardElementString) && this.value == cardElementString.value;
        }

        public override bool IsSameValue(Card card) {
            return IsIdentical(card);
        }

        private bool IsSameCardType(CardElementString _Other) {
            return this.type == _Other.type;
        }

        private bool IsOppositeValue_LL(CardElementString _Other) {
            // True when one value is the other with a single '-' prefix; "x" and "--x" do not
            // match.
            return ("-" + this.value == _Other.value) || (this.value == "-" + _Other.value);
        }

        public override bool IsOppositeValue(Card card) {
            CardElementString cardElementString = card as CardElementString;
            if (cardElementString != null) {
                return IsSameCardType(cardElementString) && IsOppositeValue_LL(cardElementString);
            }
            // For other cards, only an exact CardGroupMult that reports OppositeSign when compared
            // against this card counts.
            return card.GetType() == typeof(CardGroupMult) && card.CompareAbsoluteValue(this) == ComparedAbsoluteValue.OppositeSign;
        }

        /// <summary>
        /// Same value is tested before opposite value, so SameSign wins if both held.
        /// </summary>
        public override ComparedAbsoluteValue CompareAbsoluteValue(Card card) {
            if (IsSameValue(card)) {
                return ComparedAbsoluteValue.SameSign;
            }
            if (IsOppositeValue(card)) {
                return ComparedAbsoluteValue.OppositeSign;
            }
            return ComparedAbsoluteValue.DifferentValue;
        }

        public override void DrawShadow(Vector2 _where, Vector2 _zoom) {
            if (!showCard)
                return;
            // Transparent prototypes get no shadow.
            if (prototype.isTransparent) {
                return;
            }
            if (m_TexShadow == null) {
                m_TexShadow = (Texture2D)Resources.Load("Images/Cartes/carteOmbr1");
            }
            if (m_TexShadow2 == null) {
                m_TexShadow2 = (Texture2D)Resources.Load("Images/Cartes/carteOmbr2");
            }
            ComputeZoomGlobal(_zoom);
            // Position is the anchor plus localRect scaled by zoom; size is localRect scaled by
            // globalScale.
            this.globalRect = new Rect(_where.x + this.localRect.x * _zoom.x, _where.y + this.localRect.y * _zoom.y, this.localRect.width * this.globalScale.x, this.localRect.height * this.globalScale.y);
            Rect globaRect = this.globalRect;
            Color color = new Color(1f, 1f, 1f, 0.5f);
            if (showShadow) {
                Rect _Zoomer = GUIUtility.AdaptToScreenResolutionBasedOnWidth(this.globalRect);
                // The shadow uses a fixed 128-pixel base scaled by the zoom rather than the
                // texture size, and takes its y from the card's adapted rect.
                globaRect.width = 128f * this.globalScale.x;
                globaRect.height = 128f * this.globalScale.y;
                Rect shadowRect = GUIUtility.AdaptToScreenResolutionBasedOnWidth(globaRect);
                shadowRect.y = _Zoomer.y;
                GUI.DrawTexture(shadowRect, m_TexShadow);
                // The second shadow layer is drawn at half alpha, then the previous GUI.color is
                // restored.
                Color color2 = GUI.color;
                GUI.color = color;
                GUI.DrawTexture(shadowRect, m_TexShadow2);
                GUI.color = color2;
            }
        }

        public override void DrawCardOnly(Vector2 _where, Vector2 _zoom) {
            if (!showCard)
                return;

            // A negative zoom.y marks a view flipped upside down: layout uses its absolute value
            // and the texture is rotated 180 degrees below.
            bool isReversedView = (_zoom.y < 0);

            _zoom.y = Mathf.Abs(_zoom.y);

            // Re-fetched on each draw so that a Turn or SetValue since the last frame shows the
            // current side.
            texture = prototype.GetTexture(this.isRecto);
            if (m_TexSnap == null) {
                m_TexSnap = (Texture2D)Resources.Load("Images/Fx/halo");
            }
            if (m_TexSnapSelected == null) {
                m_TexSnapSelected = (Texture2D)Resources.Load("Images/Fx/halo2");
            }
            ComputeZoomGlobal(_zoom);
            this.globalRect = new Rect(_where.x + this.localRect.x * _zoom.x, _where.y + this.localRect.y * _zoom.y, this.localRect.width * this.globalScale.x, this.localRect.height * this.globalScale.y);
            GUI.color = this.m_Color;
            // Phantom cards are drawn at half the base alpha.
            if (this.isPhantom) {
                Color color = this.m_Color;
                color.a = 0.5f * this.m_Color.a;
                GUI.color = color;
            }
            if (this.texture == null) {
                this.logger.Debug("Tex null", new object[]
                {
                });
            }

            // Saved so the rotation applies only to this texture.
            var previousMatrix = GUI.matrix;

            Rect _Second = GUIUtility.AdaptToScreenResolutionBasedOnWidth(this.globalRect);

            if (isReversedView) {
                Rect visibleCardRect = GUIUtility.AdaptToScreenResolutionBasedOnWidth(GetVisibleCardRect());
                // The pivot is the center of the visible part, not of the whole texture, so the
                // offsets shift it.
                Vector2 pivotPoint = new Vector2(_Second.x + visibleCardRect.width / 2f, _Second.y + visibleCardRect.height / 2f);
                UnityEngine.GUIUtility.RotateAroundPivot(180f, pivotPoint);
            }

            GUI.DrawTexture(_Second, this.texture);
            GUI.matrix = previousMatrix;

            // Halos are drawn opaque, and a selected halo replaces the possible-snap halo.
            GUI.color = new Color(1f, 1f, 1f, 1f);
            Rect visibleCarRect = base.GetVisibleCardRect();
            if (this.isSnapSelected) {
                GUI.DrawTexture(GUIUtility.AdaptToScreenResolutionBasedOnWidth(visibleCarRect), m_TexSnapSelected);
                return;
            }
            if (this.isSnapPossible) {
                GUI.DrawTexture(GUIUtility.AdaptToScreenResolutionBasedOnWidth(visibleCarRect), m_TexSnap);
            }
        }

        public override void DrawEquation(Vector2 position, SpriteFont font, Color color, float depth) {
            base.DrawEquation(position, font, color, depth);
            string text = this.value;
            // Brackets appear only in the drawn label.
            if (this.showBracket) {
                text = "(" + this.value + ")";
            }
            GUI.Label(new Rect(position.x, position.y, 200f, 100f), text);
        }

        /// <summary>
        /// spriteFont is ignored; the size comes from the current GUI skin's Label style.
        /// </summary>
        public override Vector2 GetEquationSize(SpriteFont spriteFont) {
            return GUI.skin.GetStyle("Label").CalcSize(new GUIContent(this.value));
        }

        /// <summary>
        /// Built through the constructor so the prototype and texture are looked up again, then the
        /// layout is copied over.
        /// </summary>
        public override Card Clone() {
            CardElementString cardElementString = new CardElementString(this.value, this.type);
            cardElementString.CopyGraphicInfo(this);
            return cardElementString;
        }

        /// <summary>
        /// Leaves this card untouched and returns a new product of -1 and a fresh copy of the
        /// value. The product takes this card's layout, and the number shares this card's type.
        /// </summary>
        public override Card Negate() {
            CardGroupMult result = new CardGroupMult();

            result.CopyGraphicInfo(this);

            // Add an element with a -1 as number
            result.elements.Add(new CardGroup.EquationGroupElement(true, new CardElementNumber(-1, type)));

            // Add the initial element element
            result.elements.Add(new CardGroup.EquationGroupElement(true, new CardElementString(value, type)));

            return result;
        }

        public override int CountElt() {
            return 1;
        }

        /// <summary>
        /// Matches the searched value or its '-'-prefixed form. Example: searching "x" counts cards
        /// "x" and "-x"; searching "-x" counts "-x" and "--x" but not "x".
        /// </summary>
        public override void CountCard(ref int amount, CardElementString card) {
            if (card.value == this.value) {
                amount++;
            }
            if ("-" + card.value == this.value) {
                amount++;
            }
        }

        /// <summary>
        /// Uses the same matching as the counting overload, but collects the matching cards
        /// instead.
        /// </summary>
        public override void CountCard(List<Card> cards, CardElementString card) {
            if (card.value == this.value) {
                cards.Add(this);
            }
            if ("-" + card.value == this.value) {
                cards.Add(this);
            }
        }
    }
}
