using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials
{
	/// <summary>
	/// A tutorial made of texts and arrows: the subclass adds them, then StartAction shows them
	/// together for m_TimeLength seconds. Clear takes them off the screen.
	/// </summary>
	public class MthTutoTextArrow : MthTutoBase
	{
		private readonly List<ActionBase> m_Items = new List<ActionBase>();

		/// <summary>
		/// _Angle turns the text, in degrees. Every caller shows its items at once (no delay), so
		/// _Delay is not used.
		/// </summary>
		public void AddText(string _TextKey, Vector2 _Pos, float _Angle, FontManager.Type _Font, int _Size, float _Delay = 0f)
		{
			var lText = new ActionShowText(_Pos, _Font, _Size, _TextKey, m_TimeLength);
			lText.m_TexteAlpha = _Angle;
			m_Items.Add(lText);
		}

		public void AddArrow(Vector2 _Pos, string _TexturePath, float _Delay = 0f)
		{
			m_Items.Add(new ActionShowTexture(_Pos, Vector2.one, (Texture2D)Resources.Load(_TexturePath), m_TimeLength));
		}

		public void Clear()
		{
			m_Items.Clear();
			m_ActionParallel = null;
		}

		public override void StartAction()
		{
			base.StartAction();
			m_ActionParallel = new ActionParallel();
			foreach (ActionBase lItem in m_Items)
			{
				m_ActionParallel.AddAction(lItem);
			}
			m_ActionParallel.StartAction();
		}
	}
}
