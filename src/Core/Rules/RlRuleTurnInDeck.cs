/*
 * Turns a card that is still on the deck when the player double-clicks it or ends a drag on it
 * within a small distance. The turn runs as a half-second ActionCardTurn together with an input
 * block, then a sound is started.
 */
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleTurnInDeck : RlRuleBase
    {
        public RlRuleTurnInDeck()
        {
            m_Name = "TurnInDeck";
        }


        public override bool AcceptEvt(MouseController.Type _Type)
        {
            return _Type == MouseController.Type.DoubleClic;
        }


        public override bool CanExecute(MouseController.Evt evt, Card card)
        {
            if (card is null)
                return false;

            // Capsule cards are never turned by this rule.
            if (card.GetType().Equals(typeof(CardCapsule)))
                return false;

            // Only deck cards qualify; cards in the equation are left to other rules.
            if (!LevelController.Instance.CardIsOnDeck(card))
                return false;

            return true;
        }

        public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (_Card == null)
            {
                Debug.Log("Card Null in TurnInDeck DragEnd");
                return false;
            }

            var delta = (Vector3)(_Evt.m_MousePos - _Evt.m_MouseStartPos);
            // Movement under 30 on both axes counts as a click: a delta of (20, −25) turns the
            // card, while (35, 0) does not.
            if (Mathf.Abs(delta.x) < 30 && Mathf.Abs(delta.y) < 30)
            {
                ExecuteClick(_Evt, _Card);
                // Clears the phantom flag here, since this drop is handled as a click.
                _Card.isPhantom = false;
                return true;
            }

            return false;
        }

        public override void ExecuteClick(MouseController.Evt _Evt, Card _Card)
        {
            TurnCard(_Card);
        }

        void TurnCard(Card _Card)
        {
            var action = new ActionSerie();
                
            var ACTurn = new ActionCardTurn(_Card, 0.5f);
            action.AddAction(ACTurn);

            // Blocks input under this rule's name alongside the turn.
            var blockInput = new ActionBlockInput(m_Name);
            action.AddAction(blockInput);
                
            StartAction(action);
            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_T_TurnInDeck"));
        }
    }
}
