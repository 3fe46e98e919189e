using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials
{
	/// <summary>
	/// A game rule shown over the whole screen: an image and its text, over a dimmed screen when
	/// DrawBackground allows, until the player dismisses it.
	/// </summary>
	public class MthTutoFadeScreen : MthTutoBase
	{
		private const float m_UntilDismissed = 3600f;

		public Texture2D m_Tex;
		public string m_Texte;
		public Vector2 m_TextePos;
		public float m_TexteAlpha;

		private Texture2D m_Fade;

		public override void StartAction()
		{
			base.StartAction();
			m_ActionParallel = new ActionParallel();
			if (m_Tex != null)
			{
				m_ActionParallel.AddAction(new ActionShowTexture(new Vector2(m_Center.x - m_Tex.width / 2f, m_Center.y - m_Tex.height / 2f), Vector2.one, m_Tex, m_UntilDismissed));
			}
			var lText = new ActionShowText(m_TextePos, FontManager.Type.Tutorial, 3, m_Texte, m_UntilDismissed);
			lText.m_TexteAlpha = m_TexteAlpha;
			m_ActionParallel.AddAction(lText);
			m_ActionParallel.StartAction();
			m_Fade = (Texture2D)Resources.Load("Images/Fx/black64");
		}

		/// <summary>
		/// The rule stays until dismissed: time does not end it.
		/// </summary>
		public override bool DoAction()
		{
			m_ActionParallel?.DoAction();
			return true;
		}

		public override bool OnGUI()
		{
			if (m_ActionParallel != null && DrawBackground() && m_Fade != null)
			{
				Color lColor = GUI.color;
				GUI.color = new Color(1f, 1f, 1f, 0.5f);
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_Fade);
				GUI.color = lColor;
			}
			return base.OnGUI();
		}
	}
}
