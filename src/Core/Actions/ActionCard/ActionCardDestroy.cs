namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    using TalreLin.Algebra.Core.Equations;
    using TalreLin.Algebra.Utilities.Log;
    using UnityEngine;
    using Logger = TalreLin.Algebra.Utilities.Log.Logger;

    /// <summary>
    /// Removes the card from its parent in one tick, then ends.
    /// </summary>
    public class ActionCardDestroy : ActionCardBase
    {
        private Logger m_Logger = LogManager.getLogger(typeof(ActionCardDestroy), Level.Error);

        public ActionCardDestroy(Card _Card)
        {
            this.SetCard(_Card);
        }

        /// <summary>
        /// When the removal leaves a group deeper than two levels with a single child, that child
        /// takes the group's place in the grandparent, keeping the group's local position.
        /// </summary>
        internal void RemoveFromParent(Card _Parent, Card _Child)
        {
            _Parent.RemoveChild(_Child);
            // if count() == 1 we need to remove the CardGroup
            if (_Parent.CountLevel() > 2)
            {
                CardGroup parCast = (CardGroup)_Parent;
                if (parCast.Count() == 1)
                {
                    CardGroup parParCast = (CardGroup)_Parent.parent;
                    Card cToReplace = parCast.Get(0);
                    cToReplace.localRect.x = parCast.localRect.x;

                    // The rules move the removed child onto the survivor first, so a removed child
                    // away from the group's left edge marks a survivor right of the group's start,
                    // which moves right by that child's width to stay in place.
                    if (_Child.globalRect.x != _Parent.globalRect.x)
                    {
                        cToReplace.localRect.x += _Child.GetLocalWidth();
                    }

                    cToReplace.localRect.y = parCast.localRect.y;
                    parParCast.ReplaceChild(parCast, cToReplace);
                }
            }
        }

        /// <summary>
        /// Always returns false, so the action finishes after one call whether or not it succeeded.
        /// </summary>
        public override bool DoAction()
        {
            Card parent = this.m_Card.parent;
            if (parent == null)
            {
                this.m_Logger.Debug("Destroy impossible");
                return false;
            }

            this.RemoveFromParent(parent, this.m_Card);
            return false;
        }
    }
}
