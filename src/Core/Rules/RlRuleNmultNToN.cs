/*
 * Lets the player multiply two numbers of the same product by dragging one onto another.
 * CanExecute first finds on which side of the CardGroupMult, numerator or denominator, the dragged
 * number sits. It then registers a snap target on each other number on that same side. On a
 * snapped drop, the dragged number is destroyed and the target is replaced by the product of both
 * values.
 */
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleNmultNToN : RlRuleSnapTargetBase
    {
        /// <summary>
        /// Side of the dragged number, taken from its element's positive flag; set by each
        /// CanExecute that reaches a product.
        /// </summary>
        private bool m_StartCardIsAbove = true;

        public override bool CanExecute(MouseController.Evt evt, Card card)
        {
            m_CardStart = null;

            //Si on reoit un nouveau drag :  MaJ de la liste des targets 
            StartSnapTarget();

            if (card is null)
                return false;
            if (!card.GetType().Equals(typeof(CardElementNumber)))
                return false;
            if (LevelController.Instance.CardIsOnDeck(card))
                return false;

            Card CP = card.parent;
            if (CP is null || !CP.GetType().Equals(typeof(CardGroupMult)))
                return false;

            // (++++++) debut algo HT
            var cgMult = (CardGroupMult)CP;
            
            // cherche le SENS des elements
            foreach (var C in cgMult.elements)
            {
                if (C.card == card)
                {
                    // Only the first element holding the dragged card decides the side.
                    m_StartCardIsAbove= C.positive;
                    break;
                }
            }
            
            // Trouve tous les element sans la carte
            var Trouve = false;

            foreach (var C in cgMult.elements)
            {
                var ce = C.card;
                // Only numbers on the same side are offered: in 2·3/4, dragging 2 targets 3 but
                // not 4.
                if (ce != card && C.positive==m_StartCardIsAbove && ce.GetType().Equals(typeof(CardElementNumber)))
                {
                    RegisterSnapTarget(new RlSnapTarget(On(ce), this, C.card, RlSnapTarget.Orientation.Complete));
                    Trouve = true;
                }
            }
            // (++++++) fin algo HT
            
            return Trouve;
        }

        public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            m_CardStart.SetPhantom(false);

            // Réalisation des actions nécessaires pour enlever la carte + la bonne action suivant le type de card concernée 
            var action = new ActionSerie();

            var AD = new ActionCardDestroy(m_CardStart);
            action.AddAction(AD);

            // Start action
            StartAction(action);

            action = new ActionSerie();


            var num1 = (CardElementNumber)m_CardStart;
            var num2 = (CardElementNumber)m_RSTFound.m_AssociatedCard;
            // The replacement value is the product of the two card values, e.g. 2 dropped on 3
            // gives 6.
            var NewNumber = new CardElementNumber(num1.Value * num2.Value,RlRuleMgr.GetPreferredCardType());

            var AR = new ActionCardReplace(m_RSTFound.m_AssociatedCard, NewNumber);
            action.AddAction(AR);
            StartAction(action);
            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_NmultN"));

            return true;
        }
    }
}
