/*
 * Offers a distribution move for one factor of a product. When the same product also holds a sum,
 * each term of that sum becomes a snap target, and dropping the factor on one multiplies every
 * term of the sum by it. CanExecute rebuilds the target list on every call. ExecuteSnappingDragEnd
 * reads m_CardStart and m_RSTFound, which this class only reads and never sets, so it depends on
 * the snap-target base having recorded the drag and the chosen target.
 */
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using static TalreLin.Algebra.Core.Equations.CardPrototype;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleDistribute : RlRuleSnapTargetBase
    {
        public CardGroupAdd m_ParentAdd;

        /// <summary>
        /// Only a non-group card whose parent is exactly a CardGroupMult qualifies, and subclasses
        /// fail these exact type checks. For a·(b+c), dragging a places targets to the right of b
        /// and of c.
        /// </summary>
        public void FindSnapTargetForDistribution(Card card)
        {
            if (card.parent == null)
            {
                return;
            }
            if (!card.parent.GetType().Equals(typeof(CardGroupMult)))
            {
                return;
            }
            if (card.IsAGroup())
            {
                return;
            }
            CardGroupMult parentAsMult = (CardGroupMult)card.parent;
            for (int i = 0; i < parentAsMult.Count(); i++)
            {
                Card c = parentAsMult.Get(i);
                // The card itself is skipped, but every other sum among the factors contributes
                // targets, so a product holding two sums gets targets on both.
                if (c != card && c.GetType().Equals(typeof(CardGroupAdd)))
                {
                    CardGroupAdd candidate = (CardGroupAdd)c;
                    for (int j = 0; j < candidate.Count(); j++)
                    {
                        Card addCard = candidate.Get(j);
                        RegisterSnapTarget(new RlSnapTarget(RlRuleSnapTargetBase.RightOf(addCard), (RlRuleBase)this, addCard, RlSnapTarget.Orientation.Complete));
                    }
                }
            }
        }

        public override bool CanExecute(MouseController.Evt evt, Card card)
        {
            m_CardStart = null;
            StartSnapTarget();
            if (card == null)
            {
                return false;
            }
            FindSnapTargetForDistribution(card);
            return m_LSnapTarget.Count > 0;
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
            CardGroup parentMult = (CardGroup)m_CardStart.parent;
            // Targets are only ever registered on terms of a CardGroupAdd, so the associated
            // card's parent can be cast to the sum here.
            CardGroupAdd parentAdd = (CardGroupAdd)m_RSTFound.m_AssociatedCard.parent;
            parentAdd.localRect.x = parentMult.localRect.x;
            parentAdd.localRect.y = parentMult.localRect.y;
            // The factor's positive or negative placement is read before the factor is removed, so
            // each copy keeps that same placement.
            bool isPositiv = parentMult.CardIsPositiv(m_CardStart);
            parentMult.RemoveChild(m_CardStart);
            // Each term is replaced in place by a new product of two clones, so a·(b+c) becomes
            // b·a + c·a. The removed factor card is not reused itself.
            foreach (CardGroup.EquationGroupElement element in parentAdd.elements)
            {
                CardGroupMult newParent = new CardGroupMult();
                newParent.Add(element.card.Clone());
                newParent.Add(m_CardStart.Clone(), isPositiv);
                element.card = newParent;
            }
            // The reduced product is simplified first and then the sum, after the sum has taken
            // over the product's position.
            CardFunc.SimplifyOnlyMult(parentMult);
            CardFunc.DoAllSimplification(parentMult);
            CardFunc.DoAllSimplification(parentAdd);
            StartAction(new ActionWait());
            return true;
        }
    }
}
