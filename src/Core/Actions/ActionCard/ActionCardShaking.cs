using TalreLin.Algebra.Core.Equations;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
	/// <summary>
	/// A card just put down pops from m_Amount of its size back to full size, wobbling once every
	/// m_Period seconds, for m_HowLong seconds.
	/// </summary>
	public class ActionCardShaking : ActionCardBase
	{
		private readonly Vector2 m_Amount;
		private readonly float m_Period;
		private readonly float m_HowLong;
		private Vector2 m_BaseScale;
		private float m_StartTime;

		public ActionCardShaking(Card _Card, Vector2 _Amount, float _Period, float _HowLong)
		{
			SetCard(_Card);
			m_Amount = _Amount;
			m_Period = _Period;
			m_HowLong = _HowLong;
		}

		public override void StartAction()
		{
			m_BaseScale = m_Card.localScale;
			m_StartTime = Time.time;
		}

		public override bool DoAction()
		{
			float t = (Time.time - m_StartTime) / m_HowLong;
			if (t >= 1f)
			{
				m_Card.localScale = m_BaseScale;
				return false;
			}
			float lWobble = 0.1f * (1f - t) * Mathf.Sin(2f * Mathf.PI * (Time.time - m_StartTime) / m_Period);
			m_Card.localScale.x = m_BaseScale.x * (m_Amount.x + (1f - m_Amount.x) * t + lWobble);
			m_Card.localScale.y = m_BaseScale.y * (m_Amount.y + (1f - m_Amount.y) * t + lWobble);
			return true;
		}
	}
}
