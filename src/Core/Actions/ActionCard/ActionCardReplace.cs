/*
 * Swaps one card for another under the same parent in a single DoAction, giving the new card the
 * old one's position and scale.
 */
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    using TalreLin.Algebra.Core.Equations;
    using TalreLin.Algebra.Utilities.Log;
    using UnityEngine;
    using Logger = TalreLin.Algebra.Utilities.Log.Logger;

    public class ActionCardReplace : ActionCardBase
    {
        protected static Logger m_Logger = LogManager.getLogger(typeof(ActionCardReplace), Level.Error);

        private Card m_NewCard;

        public ActionCardReplace(Card _OldOne, Card _NewOne)
        {
            this.SetCard(_OldOne);
            this.m_NewCard = _NewOne;
        }

        public override bool DoAction()
        {
            Card parent = this.m_Card.parent;
            // A card with no parent has nothing to be replaced in, so the action logs and ends
            // without changing anything.
            if (parent == null)
            {
                m_Logger.Debug("Replace impossible");
                return false;
            }

            // Position and scale are copied before ReplaceChild so the new card appears exactly
            // where the old one was.
            this.m_NewCard.localRect.x = this.m_Card.localRect.x;
            this.m_NewCard.localRect.y = this.m_Card.localRect.y;

            this.m_NewCard.localScale.x = this.m_Card.localScale.x;
            this.m_NewCard.localScale.y = this.m_Card.localScale.y;

            parent.ReplaceChild(this.m_Card, this.m_NewCard);
            return false;
        }
    }
}
