using TalreLin.Algebra.Core.Equations;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
	/// <summary>
	/// Flips a card over in m_HowLong seconds: it narrows to nothing, turns, and widens back. Each
	/// start flips it again, so one instance can run twice.
	/// </summary>
	public class ActionCardTurn : ActionCardBase
	{
		private readonly float m_HowLong;
		private float m_StartTime;
		private float m_BaseScaleX;
		private bool m_Turned;

		public ActionCardTurn(Card _Card, float _HowLong)
		{
			SetCard(_Card);
			m_HowLong = _HowLong;
		}

		public override void StartAction()
		{
			m_StartTime = Time.time;
			m_BaseScaleX = m_Card.localScale.x;
			m_Turned = false;
		}

		public override bool DoAction()
		{
			float t = (Time.time - m_StartTime) / m_HowLong;
			if (t >= 0.5f && !m_Turned)
			{
				m_Card.Turn();
				m_Turned = true;
			}
			if (t >= 1f)
			{
				m_Card.localScale.x = m_BaseScaleX;
				return false;
			}
			m_Card.localScale.x = m_BaseScaleX * Mathf.Abs(1f - 2f * t);
			return true;
		}
	}
}
