using TalreLin.Algebra.Core.Actions.ActionCard;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	/// <summary>
	/// The animation between a won level and its score. Only OnGUI drives it, so it runs on time
	/// alone and returns false once m_HowLong seconds have passed.
	/// </summary>
	public abstract class ActionAnimWinSubLevel : ActionCardBase
	{
		protected float m_StartTime;
		protected float m_HowLong = 1f;

		public override void StartAction()
		{
			m_StartTime = Time.time;
		}

		protected float Progress()
		{
			return Mathf.Clamp01((Time.time - m_StartTime) / m_HowLong);
		}
	}
}
