/*
 * Tutorial step that shows a text and an arrow, then polls the face of the deck group's first card
 * and ends once that face has changed three times.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Tutorials
{
	public class MthTutoTurn : MthTutoTextArrow
	{
		private bool m_ActionDone;
		private bool m_DeckCardLastIsRecto;
		private int m_CountDeckCardNbTurns;

		public override void StartAction()
		{
			m_ActionDone = false;

			AddText(nameof(MthTutoTurn), new UnityEngine.Vector2(80,560), -6, FontManager.Type.Tutorial, 3);
			AddArrow(new UnityEngine.Vector2(412,650), "Images/Fx/Arrows/fl04");

			m_DeckCardLastIsRecto = IsCardOnDeckRecto();
			m_CountDeckCardNbTurns = 0;

			base.StartAction();
		}
		
		bool IsCardOnDeckRecto()
		{
			return LevelController.Instance.cardGroupDeck.Get(0).isRecto;
		}

		public override bool DoAction()
		{
			if(m_ActionDone == true)
			{
				return true;
			}

			bool DeckCardIsRecto = IsCardOnDeckRecto();

			//count number of turn
			if(DeckCardIsRecto != m_DeckCardLastIsRecto)
			{
				// Each change of face since the last poll counts as one turn. Only the state at
				// each call is seen, so two flips between calls cancel out and go uncounted.
				m_CountDeckCardNbTurns++;
				m_DeckCardLastIsRecto = DeckCardIsRecto;
			}
			
			//slurp the 3 first turns
			if(m_CountDeckCardNbTurns >= 3)
			{
				Clear();
				m_ActionDone = true;
			}

			return true;
		}
	}
}
