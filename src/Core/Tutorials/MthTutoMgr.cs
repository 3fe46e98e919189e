using System;
using System.Collections.Generic;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials
{
	/// <summary>
	/// Runs a level's tutorials. A level names them by class name (with or without the MthTuto
	/// prefix), several separated by commas, shown one after another. A game rule blocks play
	/// until the player taps it away.
	/// </summary>
	public class MthTutoMgr
	{
		private readonly Queue<MthTutoBase> m_Next = new Queue<MthTutoBase>();
		private MthTutoBase m_Current;
		private string m_IntroName;

		public void StartTuto(string _Name)
		{
			EndTuto();
			m_IntroName = _Name;
			if (string.IsNullOrEmpty(_Name))
			{
				return;
			}
			foreach (string lPart in _Name.Split(','))
			{
				MthTutoBase lTuto = Create(lPart.Trim());
				if (lTuto != null)
				{
					m_Next.Enqueue(lTuto);
				}
			}
			Next();
		}

		private static MthTutoBase Create(string _Name)
		{
			string lClass = _Name.StartsWith("MthTuto") ? _Name : "MthTuto" + _Name;
			System.Type lType = typeof(MthTutoBase).Assembly.GetType(typeof(MthTutoBase).Namespace + "." + lClass);
			if (lType == null || !typeof(MthTutoBase).IsAssignableFrom(lType))
			{
				Debug.LogError("Unknown tutorial " + _Name);
				return null;
			}
			return (MthTutoBase)Activator.CreateInstance(lType);
		}

		private void Next()
		{
			m_Current = m_Next.Count > 0 ? m_Next.Dequeue() : null;
			m_Current?.StartAction();
		}

		public bool IsBlocking()
		{
			return m_Current != null && m_Current.m_Type == MthTutoBase.Type.GameRule;
		}

		/// <summary>
		/// A tap dismisses a game rule; a tutorial that is over gives way to the next.
		/// </summary>
		public void Update()
		{
			if (IsBlocking())
			{
				if (MouseFinger.TestButtonUp(new Rect(0, 0, Screen.width, Screen.height)))
				{
					m_Current.EndAction();
					Next();
				}
				return;
			}
			if (m_Current != null && m_Current.IsFinished())
			{
				Next();
			}
		}

		public void FixedUpdate()
		{
			if (m_Current != null && !m_Current.DoAction() && !IsBlocking())
			{
				Next();
			}
		}

		public void OnGUI()
		{
			m_Current?.OnGUI();
		}

		public void EndTuto()
		{
			m_Current?.EndAction();
			m_Current = null;
			m_Next.Clear();
		}

		public void DoUndoTuto()
		{
			m_Current?.DoUndo();
		}

		/// <summary>
		/// Starts the level's tutorials afresh, as new objects, so nothing they added is shown
		/// twice.
		/// </summary>
		public void RestartTuto()
		{
			StartTuto(m_IntroName);
		}

		public bool HasHintTuto()
		{
			return m_Current != null && m_Current.HasHint();
		}

		public void DoHintTuto()
		{
			m_Current.DoHint();
		}
	}
}
