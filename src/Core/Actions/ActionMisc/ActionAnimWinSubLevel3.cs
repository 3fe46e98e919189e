using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	/// <summary>
	/// The win that shows the result: under a title, the terms of the best solution in a row, each
	/// with a tick when the player's answer holds it and a cross when it does not.
	/// </summary>
	public class ActionAnimWinSubLevel3 : ActionAnimWinSubLevel
	{
		private readonly TextManager m_TextManager;
		private readonly LevelResult m_LevelResult;
		private readonly Texture2D m_Tick;
		private readonly Texture2D m_Cross;

		public ActionAnimWinSubLevel3(TextManager _TextManager, LevelResult _LevelResult)
		{
			m_TextManager = _TextManager;
			m_LevelResult = _LevelResult;
			m_HowLong = 2.5f;
			m_Tick = (Texture2D)Resources.Load("Images/Fx/Tick64");
			m_Cross = (Texture2D)Resources.Load("Images/Fx/Cross64");
		}

		public override bool OnGUI()
		{
			if (Progress() >= 1f || m_LevelResult.bestSolution == null)
			{
				return false;
			}
			GUISkin lSkin = GUI.skin;
			GUI.skin = FontManager.Instance.GetFontTuto(3);
			GUIUtility.DrawTextXCentered(GUIUtility.AdaptToScreenR(new Rect(0, 470, 0, 0)).y, m_TextManager.Get("BestSolution"));
			GUI.skin = lSkin;

			int lCount = m_LevelResult.bestSolution.elements.Count;
			float lStep = AppStatusManager.CardSize + 20;
			float x = GUIUtility.IpadScreen.x / 2f - lCount * lStep / 2f;
			for (int i = 0; i < lCount; i++, x += lStep)
			{
				var lCard = m_LevelResult.bestSolution.elements[i].card;
				lCard.localRect.x = 0f;
				lCard.localRect.y = 0f;
				lCard.DrawCard(new Vector2(x, 520), Vector2.one);
				Texture2D lMark = m_LevelResult.founds[i] != null ? m_Tick : m_Cross;
				if (lMark != null)
				{
					GUI.DrawTexture(GUIUtility.AdaptToScreenR(new Rect(x + 4, 610, 64, 64)), lMark);
				}
			}
			return true;
		}
	}
}
