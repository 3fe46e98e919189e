/*
 * Offers a factorization move inside a sum. A card that sits directly in the sum, or in a product
 * that is a term of the sum, can be dropped on an equal-valued card elsewhere in that sum, and
 * both occurrences are pulled out as one common factor. CanExecute finds the enclosing sum and the
 * matching cards, and stores the sum and the dragged card's side in m_ParentAdd and m_IsAbove.
 * ExecuteSnappingDragEnd then rebuilds the sum from that stored state, so it must follow a
 * CanExecute on the same card.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleFactorize : RlRuleSnapTargetBase
    {
        public CardGroupAdd m_ParentAdd;

        private bool m_IsAbove = true;

        public RlRuleFactorize()
        {
            m_Name = "Factorize";
        }

        /// <summary>
        /// Looks at most two levels up. It returns the parent if it is exactly a sum, or the
        /// grandparent if the parent is exactly a product inside a sum, and null in every other
        /// case.
        /// </summary>
        private CardGroupAdd FindParentAdd(Card _Card)
        {
            CardGroupAdd parentAdd = null;
            if (_Card.parent == null)
            {
                return null;
            }
            Card parentCard = _Card.parent;
            if (parentCard.GetType().Equals(typeof(CardGroupAdd)))
            {
                parentAdd = (CardGroupAdd)parentCard;
            }
            else if (parentCard.GetType().Equals(typeof(CardGroupMult)) && parentCard.parent != null && parentCard.parent.GetType().Equals(typeof(CardGroupAdd)))
            {
                parentAdd = (CardGroupAdd)parentCard.parent;
            }
            return parentAdd;
        }

        /// <summary>
        /// A card whose parent is not a product counts as above, while a card inside a product is
        /// above only when the product marks it positive. The cast expects a non-null CardGroup
        /// parent.
        /// </summary>
        private bool CardIsAbove(Card _Card)
        {
            CardGroup parent = (CardGroup)_Card.parent;
            return !parent.GetType().Equals(typeof(CardGroupMult)) || parent.CardIsPositiv(_Card);
        }

        private List<Card> ParentAddContainsSameCard(Card _Card)
        {
            List<Card> sameCards = new List<Card>();
            m_ParentAdd = FindParentAdd(_Card);
            if (m_ParentAdd == null)
            {
                return sameCards;
            }
            m_IsAbove = CardIsAbove(_Card);
            foreach (CardGroup.EquationGroupElement element in m_ParentAdd.elements)
            {
                Card elementCard = element.card;
                if (_Card != elementCard)
                {
                    // A bare term of the sum only matches when the dragged card is above, because
                    // such a term is itself always above.
                    if (m_IsAbove && _Card.IsSameValue(elementCard))
                    {
                        sameCards.Add(elementCard);
                    }
                    // Skipping the dragged card's own product keeps it from matching its own
                    // co-factors, and factors in other products must be on the same side. For a·b
                    // + a·c, dragging the first a returns the a in a·c.
                    if (elementCard.GetType().Equals(typeof(CardGroupMult)) && _Card.parent != elementCard)
                    {
                        foreach (CardGroup.EquationGroupElement element2 in ((CardGroupMult)elementCard).elements)
                        {
                            Card elementCard2 = element2.card;
                            if (_Card != elementCard2 && _Card.IsSameValue(elementCard2) && m_IsAbove == CardIsAbove(elementCard2))
                            {
                                sameCards.Add(elementCard2);
                            }
                        }
                    }
                }
            }
            return sameCards;
        }

        public override bool CanExecute(MouseController.Evt evt, Card card)
        {
            m_CardStart = null;
            StartSnapTarget();
            if (card == null)
            {
                return false;
            }
            List<Card> sameCards = ParentAddContainsSameCard(card);
            if (sameCards.Count > 0)
            {
                foreach (Card sameCard in sameCards)
                {
                    RegisterSnapTarget(new RlSnapTarget(RlRuleSnapTargetBase.On(sameCard), (RlRuleBase)this, sameCard, RlSnapTarget.Orientation.Complete));
                }
            }
            return sameCards.Count > 0;
        }

        public void SetCardPosToNull(Card _Card)
        {
            _Card.localRect.x = 0f;
            _Card.localRect.y = 0f;
        }

        public void SetChildPosToNull(CardGroup _mcgb)
        {
            foreach (CardGroup.EquationGroupElement element in _mcgb.elements)
            {
                SetCardPosToNull(element.card);
            }
        }

        public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            m_CardStart.isPhantom = false;
            // newParent becomes the common factor times newAdd, where newAdd is the sum of
            // whatever is left of each occurrence once the factor is taken out.
            CardGroupMult newParent = new CardGroupMult();
            SetCardPosToNull(m_CardStart);
            CardGroupAdd newAdd = new CardGroupAdd();
            // The product is removed from the sum before the card is removed from the product, so
            // the remaining co-factors become one term of newAdd. A bare card leaves 1 instead, so
            // a + a·c becomes a·(1+c).
            if (m_CardStart.parent.GetType().Equals(typeof(CardGroupMult)))
            {
                CardGroupMult parentOfStart = (CardGroupMult)m_CardStart.parent;
                m_ParentAdd.RemoveChild(parentOfStart);
                parentOfStart.RemoveChild(m_CardStart);
                SetChildPosToNull(parentOfStart);
                SetCardPosToNull(parentOfStart);
                newAdd.Add((Card)parentOfStart);
            }
            else
            {
                m_ParentAdd.RemoveChild(m_CardStart);
                newAdd.Add((Card)new CardElementNumber(1f, RlRuleMgr.GetPreferredCardType()));
            }
            // The target is handled the same way, except that newParent takes over the position of
            // the target or of its product.
            if (m_RSTFound.m_AssociatedCard.parent.GetType().Equals(typeof(CardGroupMult)))
            {
                CardGroupMult parentOfAssociated = (CardGroupMult)m_RSTFound.m_AssociatedCard.parent;
                m_ParentAdd.RemoveChild(parentOfAssociated);
                parentOfAssociated.RemoveChild(m_RSTFound.m_AssociatedCard);
                newParent.localRect.x = parentOfAssociated.localRect.x;
                newParent.localRect.y = parentOfAssociated.localRect.y;
                SetChildPosToNull(parentOfAssociated);
                SetCardPosToNull(parentOfAssociated);
                newAdd.Add((Card)parentOfAssociated);
            }
            else
            {
                newParent.localRect.x = m_RSTFound.m_AssociatedCard.localRect.x;
                newParent.localRect.y = m_RSTFound.m_AssociatedCard.localRect.y;
                m_ParentAdd.RemoveChild(m_RSTFound.m_AssociatedCard);
                newAdd.Add((Card)new CardElementNumber(1f, RlRuleMgr.GetPreferredCardType()));
            }
            // Only m_CardStart is kept as the factor, while the target card leaves with its
            // removed product. So a·b + a·c ends as a·(b+c), with the factor on the dragged card's
            // side.
            newParent.Add(m_CardStart, m_IsAbove);
            newParent.Add((Card)newAdd);
            m_ParentAdd.Add((Card)newParent);
            StartAction(new ActionWait());
            return true;
        }
    }
}
