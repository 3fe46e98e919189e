/*
 * Base tutorial action that runs a wrapped parallel action each frame while tracking a numbered
 * step and its timing. DoAction forwards to the parallel action and marks the tutorial finished
 * when it stops or once m_TimeEnd seconds pass since StartAction, and OnGUI forwards drawing to
 * it. StartAction resets the clocks, step and flag, so it should run before the others.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
namespace TalreLin.Algebra.Core.Tutorials
{
	public class MthTutoBase : ActionBase
	{
		public float m_StartTime = 0 ;
		public float m_StartStepTime = 0;
		public int m_Step=0;
		public float m_TimeEnd = 5f;
		public float m_TimeLength = 15f;
		public ActionParallel m_ActionParallel = null;
		public Vector2 m_Center;
		public bool	m_IsFinished = false;
		public string m_FondName = "";
		public Type	m_Type = Type.Movement;
		
		// Implements Methods -----------------------------------------------------
		public enum Type
		{
			GameRule,
			Movement,
			InGameInfo
		};
		public MthTutoBase()
		{
			// Centre point is half the IpadScreen width, and half its height less 100.
			m_Center.x = GUIUtility.IpadScreen.x/2;
			m_Center.y = GUIUtility.IpadScreen.y/2-100;
		}
		
		public override void StartAction()
		{
			m_StartTime = m_StartStepTime = Time.time;
			m_Step=0;
			m_IsFinished = false;
		}
		
		public override bool DoAction()
		{
			if (m_ActionParallel == null)
			{
				return false;
			}
			// When the inner action reports done it is dropped, so later DoAction and OnGUI calls
			// return false at once.
			if (!m_ActionParallel.DoAction())  
			{
				m_ActionParallel = null;
				m_IsFinished = true;
				return false;
			}
			// Passing the time limit only sets the flag: with the default 5 s, at 6 s the tutorial
			// is marked finished yet true is still returned.
			if (Time.time - m_StartTime > m_TimeEnd)
			{
				m_IsFinished = true;
			}
			return true;
		}
		
		public override bool OnGUI()
		{
			if (m_ActionParallel == null)
			{
				return false;
			}
			return m_ActionParallel.OnGUI();
		}
		
		public override void EndAction()
		{
			m_ActionParallel = null;
			m_IsFinished = true;
		}
		public virtual void DoUndo()
		{
			EndAction();
		}
		
		public virtual bool HasHint()
		{
			return false;
		}
		public virtual void DoHint()
		{
			
		}
		public bool IsFinished()
		{
			return m_IsFinished;
		}
		public void NextStep()
		{
			m_Step++;
			m_StartStepTime = Time.time;
		}
		public void GoToStep(int which)
		{
			m_Step = which;
			m_StartStepTime = Time.time;
		}
		/// <summary>
		/// Seconds since the last StartAction, NextStep or GoToStep.
		/// </summary>
		public float TimeInStep()
		{
			return Time.time-m_StartStepTime;
		}
		public virtual bool DrawBackground()
		{
			return true;
		}
		
	}
}
