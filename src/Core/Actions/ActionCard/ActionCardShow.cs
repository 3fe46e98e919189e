using TalreLin.Algebra.Core.Equations;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
	/// <summary>
	/// Shows a hidden card, once.
	/// </summary>
	public class ActionCardShow : ActionCardBase
	{
		public ActionCardShow(Card _Card)
		{
			SetCard(_Card);
		}

		public override bool DoAction()
		{
			m_Card.showCard = true;
			return false;
		}
	}
}
