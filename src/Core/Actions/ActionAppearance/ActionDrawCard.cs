using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Equations;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionAppearance
{
	/// <summary>
	/// Draws a card that is on no board, moving and scaling it in m_HowLong seconds from where it
	/// was last drawn to a reference position and scale; the end values stay on the card, so a
	/// next one starts there.
	/// </summary>
	public class ActionDrawCard : ActionCardBase
	{
		private readonly Vector2 m_Pos;
		private readonly Vector2 m_Scale;
		private readonly float m_HowLong;
		private float m_StartTime;
		private Vector2 m_StartPos;
		private Vector2 m_StartScale;

		public ActionDrawCard(Card _Card, Vector2 _Pos, Vector2 _Scale, float _HowLong)
		{
			SetCard(_Card);
			m_Pos = _Pos;
			m_Scale = _Scale;
			m_HowLong = _HowLong;
		}

		public override void StartAction()
		{
			m_StartTime = Time.time;
			m_StartPos = m_Card.GetGlobalPos();
			m_StartScale = m_Card.globalScale;
		}

		private float Progress()
		{
			return Mathf.Clamp01((Time.time - m_StartTime) / m_HowLong);
		}

		public override bool DoAction()
		{
			if (Progress() < 1f)
			{
				return true;
			}
			m_Card.globalRect.x = m_Pos.x;
			m_Card.globalRect.y = m_Pos.y;
			m_Card.globalScale = m_Scale;
			return false;
		}

		public override bool OnGUI()
		{
			float t = Progress();
			m_Card.localRect.x = 0f;
			m_Card.localRect.y = 0f;
			m_Card.localScale = Vector2.one;
			m_Card.DrawCard(m_StartPos + (m_Pos - m_StartPos) * t, m_StartScale + (m_Scale - m_StartScale) * t);
			return DoAction();
		}
	}
}
