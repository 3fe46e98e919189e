/*
 * Lets a click remove a zero that is a term of a sum or a factor of a product, playing a kill
 * animation and counting a move. When the zero sits inside a product, the whole product is
 * destroyed. When the removal would leave its board side empty, a hidden zero is first added at
 * the same spot and is only revealed after the animations.
 */
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleKill0 : RlRuleBase
    {
        public RlRuleKill0()
        {
            m_Name = "Kill0";
        }

        public override bool AcceptEvt(MouseController.Type _Type)
        {
            return _Type == MouseController.Type.Clic;
        }

        /// <summary>
        /// Only an exact CardElementNumber with value 0 qualifies, and its parent must be exactly a
        /// CardGroupAdd or a CardGroupMult.
        /// </summary>
        public override bool CanExecute(MouseController.Evt evt, Card card)
        {
            if (card == null)
            {
                return false;
            }
            if (!card.GetType().Equals(typeof(CardElementNumber)))
            {
                return false;
            }
            if (((CardElementNumber)card).Value != 0f)
            {
                return false;
            }
            Card parentCard = card.parent;
            if (parentCard != null)
            {
                System.Type cardparentType = parentCard.GetType();
                if (cardparentType.Equals(typeof(CardGroupAdd)) || cardparentType.Equals(typeof(CardGroupMult)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks only at the side's top-level group. If that group holds a single element, removing
        /// it would empty the side. The casts expect both sides to be CardGroups.
        /// </summary>
        private bool ShouldRespawnZero(Card _Card)
        {
            LevelController levelController = LevelController.Instance;
            CardLine line = levelController.GetEquationLine();
            if (levelController.CardIsOnLeftBoard(_Card) && ((CardGroup)line.m_LeftSide).elements.Count == 1)
            {
                return true;
            }
            if (levelController.CardIsOnRightBoard(_Card) && ((CardGroup)line.m_RightSide).elements.Count == 1)
            {
                return true;
            }
            return false;
        }

        public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
        {
            DestroyOrRespawn(_Card);
        }

        public override void ExecuteClick(MouseController.Evt _Evt, Card _Card)
        {
            DestroyOrRespawn(_Card);
        }

        private void DestroyOrRespawn(Card _Card)
        {
            LevelController.Instance.AddAMove();
            // This is decided before any action is built, while the card is still on the board.
            bool shouldRespawnZero = ShouldRespawnZero(_Card);
            Card card = _Card;
            Card parentCard = _Card.parent;
            // A product containing 0 equals 0, so the whole product is destroyed rather than just
            // the zero.
            if (parentCard != null && parentCard.GetType().Equals(typeof(CardGroupMult)))
            {
                card = parentCard;
            }
            Vector2 pos;
            // The zero's own position anchors the kill animation and the respawned card, even when
            // its product is the card that gets destroyed.
            pos.x = _Card.globalRect.x;
            pos.y = _Card.globalRect.y;
            ActionAnimKill0 action = new ActionAnimKill0(pos, App.AppStatusManager.GetCardZoomVector());
            ActionCardDestroy destroy = new ActionCardDestroy(card);
            ActionParallel parallel = new ActionParallel();
            parallel.AddAction(destroy);
            parallel.AddAction(action);
            ActionBase actionMain;
            if (shouldRespawnZero)
            {
                CardElementNumber c = new CardElementNumber(0f, RlRuleMgr.GetPreferredCardType());
                c.showCard = false;
                bool onLeftBoard = LevelController.Instance.CardIsOnLeftBoard(_Card);
                ActionCardAddToBoard respawnZero = new ActionCardAddToBoard(c, pos, onLeftBoard);
                // The replacement zero is added hidden before the destroy, so the side is never
                // empty. It is shown only after the respawn animation has run.
                ActionSerie serie = new ActionSerie();
                serie.AddAction(respawnZero);
                serie.AddAction(parallel);
                serie.AddAction(new ActionAnimRespawn0(pos, Vector2.one));
                serie.AddAction(new ActionCardShow(c));
                actionMain = serie;
            }
            else
            {
                actionMain = parallel;
            }
            StartAction(actionMain);
        }
    }
}
