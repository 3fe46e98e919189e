/*
 * Wraps a card, a sign flag and a target group so that running the action adds the card to that
 * group; StartAction does nothing, and DoAction finishes in a single call by returning false.
 */
using TalreLin.Algebra.Core.Equations;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
	public class ActionAddToGroup : ActionCardBase
	{
		public CardGroup m_Group;

		public bool m_IsPositiv = true;

		public ActionAddToGroup(Card _Card, bool _IsPositiv, CardGroup _Group)
		{
			SetCard(_Card);
			m_IsPositiv = _IsPositiv;
			m_Group = _Group;
		}

		public override void StartAction()
		{
		}

		private void AddToSide(Card _Card, Card _Side)
		{
			if (_Side.GetType().Equals(typeof(CardGroupAdd)))
			{
				((CardGroupAdd)_Side).Add(_Card);
				_Card.globalRect = _Card.localRect;
			}
		}

		public override bool DoAction()
		{
			// The third argument is passed as false, and the sign flag set at construction is
			// forwarded unchanged.
			m_Group.Add(m_Card, m_IsPositiv, false);
			return false;
		}
	}
}
