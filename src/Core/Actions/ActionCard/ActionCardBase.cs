/*
 * Base for actions that work on one card. SetCard stores the target, and the default overrides do
 * nothing. Its DoAction returns true on every call, which the subclasses here use to mean "still
 * running".
 */
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    using TalreLin.Algebra.Core.Actions.ActionStandard;
    using TalreLin.Algebra.Core.Equations;
    using TalreLin.Algebra.Utilities.Log;

    public class ActionCardBase : ActionBase
    {
        public Card m_Card;

        public virtual void SetCard(Card _Card)
        {
            this.m_Card = _Card;
        }

        public override void StartAction()
        {
        }

        public override bool DoAction()
        {
            return true;
        }

        public override bool OnGUI()
        {
            return true;
        }
    }
}
