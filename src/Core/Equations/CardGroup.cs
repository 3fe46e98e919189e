/*
 * Holds an ordered list of child cards, each tagged with a sign, and passes drawing, texture
 * reloading, phantom state, parent links, counting and simplification passes down to each child.
 * List order matters: equality, drawing and the "last" lookups all follow position, and Add can
 * put a card at the end or at the front. Simplification passes first recurse into the children,
 * then repeat the group's own one-step rule until it reports no change; here those one-step rules
 * always return false. Subtypes override drawing, cloning and the one-step rules to give the group
 * a meaning such as a sum.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations
{
    public class CardGroup : Card
    {
        /// <summary>
        /// Each child's sign is stored here, beside the card, and IsIdentical compares this list
        /// position by position.
        /// </summary>
        public readonly List<EquationGroupElement> elements = new List<EquationGroupElement>();

        public CardGroup()
        {
            offsetX = 0;
            offsetY = 0;
        }

        /// <summary>
        /// Only forwards the flag: each child card gets it, and nested groups pass it on further
        /// down.
        /// </summary>
        public override void SetPhantom(bool phantom)
        {
            foreach (EquationGroupElement element in elements)
            {
                element.card.SetPhantom(phantom);
            }
        }

        public override void ReloadTex()
        {
            foreach (EquationGroupElement element in elements)
            {
                element.card.ReloadTex();
            }
        }

        /// <summary>
        /// Places the group at the caller's origin plus its own local offset scaled by the computed
        /// global scale, then draws each child from the group's global position so the children
        /// move with it.
        /// </summary>
        public override void DrawCard(Vector2 _where, Vector2 _zoom)
        {
            ComputeZoomGlobal(_zoom);
            globalRect.x = _where.x + localRect.x * globalScale.x;
            globalRect.y = _where.y + localRect.y * globalScale.y;
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].card.DrawCard(GetGlobalPos(), globalScale);
            }
        }

        public virtual void Add(Card _Card)
        {
            Add(_Card, true);
        }

        /// <summary>
        /// With _OnLeft the card is inserted at index 0 and becomes the first term. In both cases
        /// the card's parent is set to this group so the child points back to it.
        /// </summary>
        public virtual void Add(Card _Card, bool _Positiv, bool _OnLeft = false)
        {
            EquationGroupElement element = new EquationGroupElement(_Positiv, _Card);
            if (_OnLeft)
            {
                elements.Insert(0, element);
            }
            else
            {
                elements.Add(element);
            }

            element.card.parent = this;
        }

        public virtual void Clear()
        {
            elements.Clear();
        }

        public virtual int Count()
        {
            return elements.Count;
        }

        /// <summary>
        /// The list indexer throws when _which is outside 0 to Count()-1, and IsPositiv below does
        /// the same.
        /// </summary>
        public virtual Card Get(int _which)
        {
            return elements[_which].card;
        }

        public virtual bool IsPositiv(int _which)
        {
            return elements[_which].positive;
        }

        public virtual bool CardIsInGroup(Card _Card)
        {
            foreach (EquationGroupElement element in elements)
            {
                if (element.card == _Card)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only when the card is present with a positive sign; an absent card and a card
        /// present as negative both give false.
        /// </summary>
        public virtual bool CardIsPositiv(Card _Card)
        {
            foreach (EquationGroupElement element in elements)
            {
                if (element.card == _Card && element.positive)
                    return true;
            }
            return false;
        }

        public virtual int CountPositiv()
        {
            int ctr = 0;
            foreach (EquationGroupElement element in elements)
            {
                if (element.positive)
                    ctr++;
            }
            return ctr;
        }

        /// <summary>
        /// Every element is either positive or negative, so five elements with three positive give
        /// 5 - 3 = 2.
        /// </summary>
        public virtual int CountNegativ()
        {
            return Count() - CountPositiv();
        }

        /// <summary>
        /// Scans the whole list and keeps the last match, so with -a, +b, -c it returns c; null
        /// when no negative element exists.
        /// </summary>
        public virtual Card GetLastNegativ()
        {
            Card vCard = null;
            foreach (EquationGroupElement element in elements)
            {
                if (element.positive == false)
                    vCard = element.card;
            }
            return vCard;
        }

        /// <summary>
        /// Same scan as GetLastNegativ for positive elements; null for an empty group.
        /// </summary>
        public virtual Card GetLastPositiv()
        {
            Card vCard = null;
            foreach (EquationGroupElement element in elements)
            {
                if (element.positive)
                    vCard = element.card;
            }
            return vCard;
        }

        /// <summary>
        /// Each element clone calls Clone on its card rather than reusing the reference, and signs
        /// and order are copied as they are.
        /// </summary>
        public override Card Clone()
        {
            CardGroup result = new CardGroup();
            result.CopyGraphicInfo(this);

            foreach (EquationGroupElement element in this.elements)
            {
                result.elements.Add(element.Clone());
            }

            return result;
        }

        /// <summary>
        /// Sets this group's own parent through the base, then makes each child point to this
        /// group, which recurses through nested groups.
        /// </summary>
        public override void ComputeParenthood(Card parent)
        {
            base.ComputeParenthood(parent);
            foreach (EquationGroupElement element in elements)
            {
                element.card.ComputeParenthood(this);
            }
        }

        public override bool IsAGroup()
        {
            return true;
        }

        /// <summary>
        /// Removes only the first element holding that card. Returning right after Remove stops the
        /// foreach from continuing over a modified list. An absent card leaves the list unchanged.
        /// </summary>
        public override void RemoveChild(Card card)
        {
            foreach (EquationGroupElement element in elements)
            {
                if (element.card == card)
                {
                    elements.Remove(element);
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps the element's sign and position and swaps only the card, so a negative term stays
        /// negative; the new card's parent becomes this group.
        /// </summary>
        public override void ReplaceChild(Card oldOne, Card newOne)
        {
            foreach (EquationGroupElement element in elements)
            {
                if (element.card == oldOne)
                {
                    element.card = newOne;
                    newOne.parent = this;
                    return;
                }
            }
        }

        /// <summary>
        /// Needs the exact same runtime type, so a group never matches a subtype, then compares
        /// sign and card pair by pair in order; a+b and b+a are not identical.
        /// </summary>
        public override bool IsIdentical(Card card)
        {
            if (!card.GetType().Equals(GetType()))
                return false;
            CardGroup group = (CardGroup)card;
            if (group.elements.Count != elements.Count)
                return false;
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].positive != group.elements[i].positive)
                    return false;
                if (!elements[i].card.IsIdentical(group.elements[i].card))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A later hit overwrites an earlier one, so with overlapping children the last one in the
        /// list wins; the group itself is never returned.
        /// </summary>
        public override Card FindCardAtPos(Vector2 position, float zoom)
        {
            Card result = null;
            foreach (EquationGroupElement element in elements)
            {
                Card found = element.card.FindCardAtPos(position, zoom);
                if (found != null)
                    result = found;
            }
            return result;
        }

        /// <summary>
        /// Descends into the children only when the base check picks this group. minDistance is
        /// shared by ref, so each child sees the best distance found so far, and the last child
        /// that returns a card wins.
        /// </summary>
        public override Card FindNearestCardAtPos(ref float minDistance, Vector2 position)
        {
            Card result = base.FindNearestCardAtPos(ref minDistance, position);
            if (result == this)
            {
                foreach (EquationGroupElement element in elements)
                {
                    Card found = element.card.FindNearestCardAtPos(ref minDistance, position);
                    if (found != null)
                        result = found;
                }
            }
            return result;
        }

        public List<Rect> GetLRectVisible()
        {
            List<Rect> lrect = new List<Rect>();
            foreach (EquationGroupElement element in elements)
            {
                lrect.Add(element.card.GetVisibleCardRect());
            }
            return lrect;
        }

        /// <summary>
        /// Counts elements whose sign equals _IsPositiv; with true it gives the same result as the
        /// public CountPositiv().
        /// </summary>
        private int CountPositiv(bool _IsPositiv)
        {
            int result = 0;
            foreach (EquationGroupElement element in elements)
            {
                if (element.positive == _IsPositiv)
                    result++;
            }
            return result;
        }

        public override void AddRemoveZero()
        {
            int count = elements.Count;
            for (int i = 0; i < count; i++)
            {
                elements[i].card.AddRemoveZero();
            }
        }

        public override void MultRemoveOne()
        {
            int count = elements.Count;
            for (int i = 0; i < count; i++)
            {
                elements[i].card.MultRemoveOne();
            }
        }

        public virtual bool SimplifyOneIdenticNumberInAdd()
        {
            return false;
        }

        public virtual bool SimplifyOneIdenticNumberInMult()
        {
            return false;
        }

        /// <summary>
        /// Children are simplified first, bottom up, then the one-step rule repeats until it
        /// returns false; each step must change something or return false, otherwise the loop never
        /// ends.
        /// </summary>
        public override void SimplifyIdenticalNumbersInAdd()
        {
            int count = elements.Count;
            for (int i = 0; i < count; i++)
            {
                elements[i].card.SimplifyIdenticalNumbersInAdd();
            }
            while (SimplifyOneIdenticNumberInAdd()) { }
        }

        public override void SimplifyIdenticalNumbersInMult()
        {
            int count = elements.Count;
            for (int i = 0; i < count; i++)
            {
                elements[i].card.SimplifyIdenticalNumbersInMult();
            }
            while (SimplifyOneIdenticNumberInMult()) { }
        }

        public override void CheckBrackets()
        {
            foreach (EquationGroupElement element in elements)
            {
                element.card.CheckBrackets();
            }
        }

        /// <summary>
        /// Sums what each child reports; the group adds nothing for itself.
        /// </summary>
        public override int CountElt()
        {
            int count = 0;
            foreach (EquationGroupElement element in elements)
            {
                count += element.card.CountElt();
            }
            return count;
        }

        /// <summary>
        /// Adds to the caller's amount without resetting it, unlike the Type overload below.
        /// </summary>
        public override void CountCard(ref int amount, CardElementString card)
        {
            foreach (EquationGroupElement element in elements)
            {
                element.card.CountCard(ref amount, card);
            }
        }

        public override void CountCard(List<Card> cards, CardElementString card)
        {
            foreach (EquationGroupElement element in elements)
            {
                element.card.CountCard(cards, card);
            }
        }

        /// <summary>
        /// Resets amount to zero and counts only direct children whose runtime type equals _Type
        /// exactly; subclasses and grandchildren are not counted.
        /// </summary>
        public void CountCard(ref int amount, Type _Type)
        {
            amount = 0;
            foreach (EquationGroupElement element in elements)
            {
                if (element.card.GetType().Equals(_Type))
                    amount++;
            }
        }

        /// <summary>
        /// Pairs a child card with its sign within the group.
        /// </summary>
        public class EquationGroupElement
        {
            public bool positive;
            public Card card;

            /// <summary>
            /// Leaves card null, so callers must set it before use, as Clone and
            /// ComputeNumbers_NoRecursion do.
            /// </summary>
            public EquationGroupElement()
            {
                positive = true;
                card = null;
            }

            public EquationGroupElement Clone()
            {
                EquationGroupElement result = new EquationGroupElement();
                result.positive = positive;
                result.card = card.Clone();
                return result;
            }

            /// <summary>
            /// Rejects a null card, so elements built through this constructor always hold one.
            /// </summary>
            public EquationGroupElement(bool isPositive, Card card)
            {
                positive = isPositive;
                if (card is null)
                    throw new System.ArgumentNullException("Not allowed to build an EquationGroupElement with a null card");
                this.card = card;
            }
        }
    }
}
