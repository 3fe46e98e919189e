/*
 * Lets the player add two plain numbers of the same sum by dragging one onto another. CanExecute
 * registers a snap target on each other number directly in the sum whose total with the dragged
 * one stays small. On a snapped drop, the dragged number is destroyed and the target is replaced
 * by the sum of both values.
 */
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using static TalreLin.Algebra.Core.Equations.CardGroup;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleNaddNToN : RlRuleSnapTargetBase
    {
        #region Overides
        // NAddNtoN
        public override bool CanExecute(MouseController.Evt evt, Card card)
        {
            m_CardStart = null;

            //Si on reoit un nouveau drag :  MaJ de la liste des targets 
            StartSnapTarget();

            if (card is null)
                return false;
            // Only a bare CardElementNumber qualifies, and only when its direct parent is a
            // CardGroupAdd.
            if (!card.GetType().Equals(typeof(CardElementNumber)))
                return false;
            if (LevelController.Instance.CardIsOnDeck(card))
                return false;

            Card CP = card.parent;
            if (CP is null || !CP.GetType().Equals(typeof(CardGroupAdd)))
                return false;

            var num1 = (CardElementNumber)card;

            // (++++++) début algo HT
            var cgAdd = (CardGroupAdd)CP;
            var Trouve = false;

            foreach (EquationGroupElement C in cgAdd.elements)
            {
                Card ce = C.card;
                if (ce != card && ce.GetType().Equals(typeof(CardElementNumber)))
                {
                    var num2 = (CardElementNumber)ce;
                    // Limits pairs to totals with absolute value below 10: 4 and 7 (11) get no
                    // target, while -3 and 8 (5) do. The sign held in the EquationGroupElement is
                    // not read here.
                    if (Mathf.Abs(num2.Value + num1.Value) < 10)
                    {
                        RegisterSnapTarget(new RlSnapTarget(On(ce), this, C.card, RlSnapTarget.Orientation.Complete));
                        Trouve = true;
                    }
                }
            }
            // (++++++) fin algo HT

            
            return Trouve;
        }

        public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            LevelController.Instance.AddAMove();

            // m_CardStart was set and made phantom by the base ExecuteDragStart.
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
            // The replacement value is the plain sum of the two card values, e.g. 3 dropped on 4
            // gives 7.
            var NewNumber = new CardElementNumber(num1.Value + num2.Value,RlRuleMgr.GetPreferredCardType());

            var AR = new ActionCardReplace(m_RSTFound.m_AssociatedCard, NewNumber);
            action.AddAction(AR);
            StartAction(action);
            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_NaddN"));

            return true;
        }
        #endregion
    }
}
