using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	/// <summary>
	/// Blocks input from its creation until a series reaches it; the level waits for every block
	/// to be released before it commits a move.
	/// </summary>
	public class ActionBlockInput : ActionBase
	{
		private static readonly List<ActionBlockInput> s_Blocking = new List<ActionBlockInput>();

		private readonly string m_Id;

		public ActionBlockInput(string _Id)
		{
			m_Id = _Id;
			s_Blocking.Add(this);
			DebugManager.NotifyBlockInput(true, m_Id);
		}

		public static bool IsUnblockedInput()
		{
			return s_Blocking.Count == 0;
		}

		/// <summary>
		/// Safety net: releases every block, even those of series that were dropped.
		/// </summary>
		public static void ForceUnblockInput()
		{
			if (s_Blocking.Count > 0)
			{
				s_Blocking.Clear();
				DebugManager.NotifyBlockInput(false, "Force");
			}
		}

		public override bool DoAction()
		{
			if (s_Blocking.Remove(this))
			{
				DebugManager.NotifyBlockInput(false, m_Id);
			}
			return false;
		}
	}
}
