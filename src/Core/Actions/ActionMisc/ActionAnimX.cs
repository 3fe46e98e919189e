using TalreLin.Algebra.Core.Actions.ActionCard;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	/// <summary>
	/// Once the unknown stands alone, a tap sign shows on it again and again until the player taps
	/// it; nothing happens before the start or after the end.
	/// </summary>
	public class ActionAnimX : ActionCardBase
	{
		private bool m_Running;
		private ActionShowTap m_Tap;

		public override void StartAction()
		{
			m_Running = true;
			m_Tap = null;
		}

		public override bool DoAction()
		{
			if (!m_Running || m_Card == null)
			{
				return false;
			}
			if (m_Tap == null || !m_Tap.DoAction())
			{
				m_Tap = new ActionShowTap(m_Card.GetVisibleCardRect().center, ActionShowTap.TapType.SingleTap, 1f);
				m_Tap.StartAction();
			}
			return true;
		}

		public override bool OnGUI()
		{
			if (!m_Running || m_Tap == null)
			{
				return false;
			}
			m_Tap.OnGUI();
			return true;
		}

		public override void EndAction()
		{
			m_Running = false;
			m_Tap = null;
		}
	}
}
