/*
 * Draws a ring whose radius grows linearly from the centre given to SetCenter. It also draws a
 * highlight over each block rect that the ring has reached. OnGUI keeps drawing only while
 * DoAction reports that the second has not yet passed.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	/// <summary>
	/// A hint: a ring spreads from the unknown for m_HowLong seconds and lights each card on its
	/// side (a block) as it passes over it.
	/// </summary>
	public class ActionRadar : ActionBase
	{
		private const float m_HowLong = 1f;
		private const float m_MaxRadius = 600f;
		/// <summary>
		/// Static, so they are loaded on the first start and then shared by every radar.
		/// </summary>
		private static Texture2D m_TexRing;
		private static Texture2D m_TexBlock;
		private Vector2 m_Center;
		private List<Rect> m_LBlock = new List<Rect>();
		private float m_StartTime;

		public void SetCenter(Vector2 _Center)
		{
			m_Center = _Center;
		}

		public void SetLBlock(List<Rect> _LBlock)
		{
			m_LBlock = _LBlock;
		}

		public override void StartAction()
		{
			m_StartTime = Time.time;
			if (m_TexRing == null)
			{
				m_TexRing = (Texture2D)Resources.Load("Images/Fx/halo");
				m_TexBlock = (Texture2D)Resources.Load("Images/Fx/halo2");
			}
		}

		private float Radius()
		{
			// Not clamped: at 0.5 s the radius is 300, and a frame drawn just past the second goes
			// slightly beyond 600.
			return m_MaxRadius * (Time.time - m_StartTime) / m_HowLong;
		}

		public override bool DoAction()
		{
			return Time.time - m_StartTime < m_HowLong;
		}

		public override bool OnGUI()
		{
			float lRadius = Radius();
			GUI.DrawTexture(GUIUtility.AdaptToScreenR(new Rect(m_Center.x - lRadius, m_Center.y - lRadius, 2 * lRadius, 2 * lRadius)), m_TexRing);
			foreach (Rect lBlock in m_LBlock)
			{
				// A block lights once the radius passes the distance to its centre, and stays lit
				// after that.
				if (Vector2.Distance(lBlock.center, m_Center) < lRadius)
				{
					GUI.DrawTexture(GUIUtility.AdaptToScreenR(lBlock), m_TexBlock);
				}
			}
			return DoAction();
		}
	}
}
