/*
 * Moves the card linearly from its starting local position and scale toward end values fixed once
 * in StartAction, so its global rect and scale arrive at the targets when t reaches 1.
 */
using TalreLin.Algebra.Core.Equations;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
	/// <summary>
	/// Moves a card in m_HowLong seconds until its visible rect starts at a reference position and
	/// its global scale is the given zoom; the card's local values are worked out through its
	/// parent's frame.
	/// </summary>
	public class ActionCardZoom : ActionCardBase
	{
		private readonly Vector2 m_Pos;
		private readonly Vector2 m_Zoom;
		private readonly float m_HowLong;
		private float m_StartTime;
		private Vector2 m_StartLocalPos;
		private Vector2 m_StartLocalScale;
		private Vector2 m_EndLocalPos;
		private Vector2 m_EndLocalScale;

		public ActionCardZoom(Card _Card, Vector2 _Pos, Vector2 _Zoom, float _HowLong)
		{
			SetCard(_Card);
			m_Pos = _Pos;
			m_Zoom = _Zoom;
			m_HowLong = _HowLong;
		}

		/// <summary>
		/// A zero local scale counts as a parent scale of 1 instead of dividing by zero.
		/// </summary>
		private static float Ratio(float _Global, float _Local)
		{
			return _Local != 0f ? _Global / _Local : 1f;
		}

		public override void StartAction()
		{
			m_StartTime = Time.time;
			m_StartLocalPos = new Vector2(m_Card.localRect.x, m_Card.localRect.y);
			m_StartLocalScale = m_Card.localScale;
			// The parent's frame is taken from the card's global and local values. For example,
			// global x 300, local x 100 and global scale 2 over local scale 1 give a parent scale
			// of 2 and a parent origin of 300 - 100*2 = 100. A target x of 500 then ends at local
			// x (500 - 100)/2 = 200, and a zoom of 1 ends at local scale 0.5.
			Vector2 lParentScale = new Vector2(Ratio(m_Card.globalScale.x, m_Card.localScale.x), Ratio(m_Card.globalScale.y, m_Card.localScale.y));
			Vector2 lParentOrigin = new Vector2(m_Card.globalRect.x - m_Card.localRect.x * lParentScale.x, m_Card.globalRect.y - m_Card.localRect.y * lParentScale.y);
			m_EndLocalPos = new Vector2((m_Pos.x - lParentOrigin.x) / lParentScale.x, (m_Pos.y - lParentOrigin.y) / lParentScale.y);
			m_EndLocalScale = new Vector2(m_Zoom.x / lParentScale.x, m_Zoom.y / lParentScale.y);
		}

		public override bool DoAction()
		{
			float t = Mathf.Clamp01((Time.time - m_StartTime) / m_HowLong);
			Vector2 lPos = m_StartLocalPos + (m_EndLocalPos - m_StartLocalPos) * t;
			m_Card.localRect.x = lPos.x;
			m_Card.localRect.y = lPos.y;
			m_Card.localScale = m_StartLocalScale + (m_EndLocalScale - m_StartLocalScale) * t;
			// Returns false on the first frame where the clamped progress reaches 1, after the end
			// values have been written.
			return t < 1f;
		}
	}
}
