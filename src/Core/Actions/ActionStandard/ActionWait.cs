/*
 * Keeps running for m_WaitLength seconds of fixed time: DoAction and OnGUI return true while
 * fixedTime is at most start plus length.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionWait : ActionBase
	{
		public float m_StartTime;
		public float m_WaitLength;

		public ActionWait()
		{
			
		}

		public ActionWait(float _Length)
		{
			this.m_WaitLength = _Length;
		}

		public override void StartAction()
		{
			this.m_StartTime = Time.fixedTime;
		}

		public override bool DoAction()
		{
			return Time.fixedTime <= this.m_StartTime + this.m_WaitLength;
		}

		public override bool OnGUI()
		{
			return Time.fixedTime <= this.m_StartTime + this.m_WaitLength;
		}
	}
}
