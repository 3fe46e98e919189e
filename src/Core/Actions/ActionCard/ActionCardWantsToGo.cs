using TalreLin.Algebra.Core.Equations;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
	/// <summary>
	/// While a card waits to be played, it bobs from its place toward where it wants to go; the
	/// end puts it back.
	/// </summary>
	public class ActionCardWantsToGo : ActionCardBase
	{
		private readonly Vector2 m_Target;
		private Vector2 m_Start;
		private float m_StartTime;

		public ActionCardWantsToGo(Card _Card, Vector2 _Target)
		{
			SetCard(_Card);
			m_Target = _Target;
		}

		public override void StartAction()
		{
			m_Start = new Vector2(m_Card.localRect.x, m_Card.localRect.y);
			m_StartTime = Time.time;
		}

		/// <summary>
		/// One bob a second, reaching a quarter of the way to the target.
		/// </summary>
		public override bool DoAction()
		{
			float lReach = 0.125f * (1f - Mathf.Cos(2f * Mathf.PI * (Time.time - m_StartTime)));
			m_Card.localRect.x = m_Start.x + (m_Target.x - m_Start.x) * lReach;
			m_Card.localRect.y = m_Start.y + (m_Target.y - m_Start.y) * lReach;
			return true;
		}

		public override void EndAction()
		{
			m_Card.localRect.x = m_Start.x;
			m_Card.localRect.y = m_Start.y;
		}
	}
}
