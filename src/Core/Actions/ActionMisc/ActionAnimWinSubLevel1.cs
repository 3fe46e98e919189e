/*
 * Each GUI pass until one second has gone draws a halo texture centred on the card's visible rect,
 * growing and fading as progress rises.
 */
using TalreLin.Algebra.Core.Levels;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	/// <summary>
	/// The plain win: a halo grows around the solved card and fades.
	/// </summary>
	public class ActionAnimWinSubLevel1 : ActionAnimWinSubLevel
	{
		private readonly LevelController m_LevelController;
		private readonly Texture2D m_Halo;

		public ActionAnimWinSubLevel1(LevelController _LevelController)
		{
			m_LevelController = _LevelController;
			m_Halo = (Texture2D)Resources.Load("Images/Fx/halo2");
		}

		public override bool OnGUI()
		{
			float t = Progress();
			if (t >= 1f)
			{
				return false;
			}
			Rect lRect = m_Card.GetVisibleCardRect();
			// At t = 0.5, a card 100 wide gets lGrow 100, so the halo is 200 wide; half the growth
			// on each side keeps it centred.
			float lGrow = lRect.width * 2f * t;
			Color lColor = GUI.color;
			GUI.color = new Color(1f, 1f, 1f, 1f - t);
			GUI.DrawTexture(GUIUtility.AdaptToScreenR(new Rect(lRect.x - lGrow / 2f, lRect.y - lGrow / 2f, lRect.width + lGrow, lRect.height + lGrow)), m_Halo);
			// Restores the earlier colour, so the fading alpha does not reach later GUI drawing.
			GUI.color = lColor;
			m_LevelController.XParticleHide();
			return true;
		}
	}
}
