/*
 * Base node of the equation card tree. It gives every card its layout state, a parent link, and
 * virtual hooks that default to no-ops or neutral answers. Layout flows from localRect and
 * localScale: ComputeZoomGlobal combines them with the caller's zoom into globalScale, and
 * subclass draw methods turn them into globalRect. Hit tests and GetVisibleCardRect read
 * globalRect, so they reflect the most recent draw. ComputeParenthood sets the parent links that
 * GetParent and CountLevel walk upward, and offsetX and offsetY are trimmed off the rect to get
 * the part of the card that counts as visible.
 */
using TalreLin.Algebra.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations {
    public class Card {
        /// <summary>
        /// Per-card scale; ComputeZoomGlobal multiplies it by the view zoom to produce globalScale,
        /// which the visible-rect math then uses.
        /// </summary>
        public Vector2 localScale = new Vector2(1f, 1f);
        public Vector2 globalScale = new Vector2(1f, 1f);
        public bool isRecto = true;
        public bool showCard = true;
        public bool showShadow = true;
        /// <summary>
        /// Pixels removed from the rect's width and height to get the visible card (see
        /// GetVisibleCardRect and GetLocalWidth); subclasses may overwrite these defaults.
        /// </summary>
        public int offsetX = 56;
        public int offsetY = 56;
        /// <summary>
        /// Shared by all cards and loaded once, on the first call to GetLineTexture.
        /// </summary>
        private static Texture2D lineTexture;
        public Card parent;
        /// <summary>
        /// Screen-space rect, recomputed by subclass draw methods and read by hit tests and
        /// MoveToCoordinates.
        /// </summary>
        public Rect globalRect;
        public Rect localRect;
        public Texture2D texture;
        public Rect equationRect;
        public bool isPhantom;
        public bool isSnapPossible;
        public bool isSnapSelected;
        public bool isBehind;
        public float percentageBehindX;
        public float percentageBehindY;
        public bool showBracket;

        protected static Texture2D GetLineTexture() {
            if (lineTexture == null) {
                lineTexture = (Texture2D)Resources.Load("Vide");
            }
            return lineTexture;
        }

        public virtual void DrawShadow(Vector2 _where, Vector2 _zoom) {
        }

        public virtual void DrawCardOnly(Vector2 _where, Vector2 _zoom) {
        }

        /// <summary>
        /// The shadow is drawn first so the card is painted over it.
        /// </summary>
        public virtual void DrawCard(Vector2 _where, Vector2 _zoom) {
            DrawShadow(_where, _zoom);
            DrawCardOnly(_where, _zoom);
        }

        public virtual void DrawEquation(Vector2 position, SpriteFont font, Color color, float depth) {
        }

        /// <summary>
        /// Copies only showBracket and the fields handled by CopyGraphicInfo; in the clone, parent,
        /// visibility and phantom/snap flags start at their defaults.
        /// </summary>
        public virtual Card Clone() {
            Card card = new Card {
                showBracket = showBracket
            };
            card.CopyGraphicInfo(this);
            return card;
        }

        /// <summary>
        /// Copies layout, texture, side and offsets, but not parent, show flags, phantom or snap
        /// state, or showBracket.
        /// </summary>
        public void CopyGraphicInfo(Card other) {
            globalRect = other.globalRect;
            localRect = other.localRect;
            equationRect = other.equationRect;
            localScale = other.localScale;
            globalScale = other.globalScale;
            texture = other.texture;
            isRecto = other.isRecto;
            offsetX = other.offsetX;
            offsetY = other.offsetY;
        }

        public virtual void SetPhantom(bool phantom) {
            isPhantom = phantom;
        }

        public virtual void ReloadTex() {
        }

        public virtual void ComputeZoomGlobal(Vector2 zoom) {
            globalScale.x = localScale.x * zoom.x;
            globalScale.y = localScale.y * zoom.y;
        }

        public virtual void ComputeParenthood(Card parent) {
            this.parent = parent;
        }

        /// <summary>
        /// Walks up levelAmount levels, stopping early at the root. A negative count is never
        /// decremented, so it always reaches the root. Example: levelAmount 1 on a card with parent
        /// P calls P.GetParent(0), which returns P; with levelAmount 5 and only two ancestors, the
        /// root is returned.
        /// </summary>
        public virtual Card GetParent(int levelAmount) {
            if (parent == null) {
                return this;
            }
            if (levelAmount == 0) {
                return this;
            }
            if (levelAmount > 0) {
                levelAmount--;
            }
            return parent.GetParent(levelAmount);
        }

        /// <summary>
        /// Returns the nearest strict ancestor whose runtime type is exactly type (subclasses do
        /// not match), or null if there is none; the card itself is never checked.
        /// </summary>
        public virtual Card GetParent(System.Type type) {
            if (parent == null) {
                return null;
            }
            if (parent.GetType() != type) {
                return parent.GetParent(type);
            }
            return parent;
        }

        /// <summary>
        /// Adds one per card on the way to the root, so a root yields 1 and its direct child 2.
        /// </summary>
        private int CountLevel_LL(ref int result) {
            result++;
            if (parent == null) {
                return result;
            }
            return parent.CountLevel_LL(ref result);
        }

        public virtual int CountLevel() {
            int result = 0;
            return CountLevel_LL(ref result);
        }

        public virtual bool IsAGroup() {
            return false;
        }

        public virtual void RemoveChild(Card card) {
        }

        public virtual void ReplaceChild(Card oldOne, Card newOne) {
        }

        public virtual Vector2 GetGlobalPos() {
            return new Vector2(globalRect.x, globalRect.y);
        }

        public virtual Vector2 GetGlobalSize() {
            return new Vector2(globalRect.width, globalRect.height);
        }

        /// <summary>
        /// Example: width 128, offsetX 56 and localScale.x 0.5 give (128 - 56) * 0.5 = 36.
        /// </summary>
        public virtual float GetLocalWidth() {
            return (localRect.width - offsetX) * localScale.x;
        }

        public virtual float GetLocalHeight() {
            return (localRect.height - offsetY) * localScale.y;
        }

        /// <summary>
        /// Offsets are scaled by globalScale because globalRect is already in zoomed units.
        /// </summary>
        public virtual Rect GetVisibleCardRect() {
            Rect result = globalRect;
            result.width -= offsetX * globalScale.x;
            result.height -= offsetY * globalScale.y;
            return result;
        }

        public virtual Vector2 GetEquationSize(SpriteFont spriteFont) {
            return new Vector2(equationRect.width, equationRect.height);
        }

        /// <summary>
        /// Centers the visible card on position by writing localRect, using the visible size taken
        /// from the last globalRect. Example: visible width 72 and position.x 100 give localRect.x
        /// 64.
        /// </summary>
        public void MoveToCoordinates(Vector2 position) {
            var visibleCardRect = GetVisibleCardRect();

            localRect.x = position.x - visibleCardRect.width / 2f;
            localRect.y = position.y - visibleCardRect.height / 2f;
        }

        public virtual Card FindCardAtPos(Vector2 position, float zoom) {
            var visibleCardRect = GetVisibleCardRect();

            // Scales the hit rect about its center. Example: width 72 at zoom 1.5 becomes 108, and
            // x moves 18 to the left.
            if (zoom != 1f) {
                float zoomedWidth = visibleCardRect.width * zoom;
                visibleCardRect.x = visibleCardRect.x + visibleCardRect.width / 2f - zoomedWidth / 2f;
                visibleCardRect.width = zoomedWidth;

                float zoomedHeight = visibleCardRect.height * zoom;
                visibleCardRect.y = visibleCardRect.y + visibleCardRect.height / 2f - zoomedHeight / 2f;
                visibleCardRect.height = zoomedHeight;
            }

            if (!visibleCardRect.Contains(position)) {
                return null;
            }
            return this;
        }

        /// <summary>
        /// Distance is the larger of the horizontal and vertical gaps to the visible rect, and 0
        /// when the point is inside. The caller seeds minDistance and passes it through a series of
        /// calls. A card wins when its distance is not greater, so on ties the later card replaces
        /// the earlier one. Example: a point 10 left of and 4 below the rect gives distance 10.
        /// </summary>
        public virtual Card FindNearestCardAtPos(ref float minDistance, Vector2 position) {
            Rect visibleCardRect = GetVisibleCardRect();
            float distanceX = 0f;
            if (position.x < visibleCardRect.x) {
                distanceX = visibleCardRect.x - position.x;
            }
            if (position.x > visibleCardRect.x + visibleCardRect.width) {
                distanceX = position.x - (visibleCardRect.x + visibleCardRect.width);
            }
            float distanceY = 0f;
            if (position.y < visibleCardRect.y) {
                distanceY = visibleCardRect.y - position.y;
            }
            if (position.y > visibleCardRect.y + visibleCardRect.height) {
                distanceY = position.y - (visibleCardRect.y + visibleCardRect.height);
            }
            float distance = Mathf.Max(distanceX, distanceY);
            if (distance > minDistance) {
                return null;
            }
            minDistance = distance;
            return this;
        }

        public virtual void Turn() {
            isRecto = !isRecto;
        }

        public virtual bool IsIdentical(Card card) {
            return false;
        }

        public virtual bool IsSameValue(Card card) {
            return false;
        }

        public virtual bool IsOppositeValue(Card card) {
            return false;
        }

        public virtual ComparedAbsoluteValue CompareAbsoluteValue(Card card) {
            return ComparedAbsoluteValue.DifferentValue;
        }

        public virtual bool MustChangeType() {
            return false;
        }

        public virtual Card ChangeType() {
            return null;
        }

        public virtual void SimplifyIdenticalNumbersInAdd() {
        }

        public virtual void SimplifyIdenticalNumbersInMult() {
        }

        public virtual void ComputeNumbers() {
        }

        public virtual void AddRemoveZero() {
        }

        /// <summary>
        /// Base negation returns the card unchanged; subclasses override it.
        /// </summary>
        public virtual Card Negate() {
            return this;
        }

        public virtual void MultRemoveOne() {
        }

        public virtual void Invert() {
        }

        public virtual void FindNumbers(ref List<float> _LNum) {
        }

        public virtual void CheckBrackets() {
        }

        public virtual int CountElt() {
            return 0;
        }

        public virtual void CountCard(ref int amount, CardElementString card) {
        }

        public virtual void CountCard(List<Card> cards, CardElementString card) {
        }

        public override string ToString() {
            // Format index 7, the runtime type name, comes first in the output.
            return string.Format("{7}: WG: {0} WL {1} recto:{2} show: {3} phantom: {4} snap: {6}/{5} ZG:{8} ZL:{9}", globalRect, localRect, isRecto, showCard, isPhantom, isSnapPossible, isSnapSelected, GetType().Name, globalScale, localScale);
        }

        /// <summary>
        /// Result of CompareAbsoluteValue: same magnitude with the same or opposite sign, or
        /// unrelated values.
        /// </summary>
        public enum ComparedAbsoluteValue {
            SameSign,
            OppositeSign,
            DifferentValue
        }
    }
}
