/*
 * A click rule that turns a single card on either side of the equation into -1 × card. CanExecute
 * accepts a non-group card sitting on top of the left or right board and remembers that side.
 * ExecuteClick counts a move and wraps the card in a multiplication group with a new -1 card. It
 * swaps that group into the side's element list, then queues the turn animation, an input block
 * and a sound.
 */
using System;
using UnityEngine;

using TalreLin.Algebra;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleTurnOnlyCard : RlRuleBase
	{
		/// <summary>
		/// Set by CanExecute to the side holding the clicked card, and read by ExecuteClick.
		/// </summary>
		CardGroupAdd		m_Board = null;
	
		public RlRuleTurnOnlyCard()
			: base()
		{ 
			m_Name = "TurnOnlyCard"; 
		}

		//---------------------------------------------------

		public override bool AcceptEvt(MouseController.Type _Type)
		{
 			return _Type == MouseController.Type.Clic;
		}

		//---------------------------------------------------
		
		public override bool CanExecute(MouseController.Evt evt, Card card)
		{	
			if (card == null)			return false;	
			if (card.IsAGroup())		return false;
			if (LevelController.Instance.CardIsOnTopOfLeftBoard(card ))
			{
				// The chosen side is kept for ExecuteClick, so CanExecute must run first on the
				// same card.
				m_Board = LevelController.Instance.GetEquationLine().m_LeftSide;
				return true;
			}
			if (LevelController.Instance.CardIsOnTopOfRightBoard( card ))
			{
				m_Board = LevelController.Instance.GetEquationLine().m_RightSide;
				return true;
			}	

			return false;
		}

		//---------------------------------------------------

		public override void ExecuteClick( MouseController.Evt _Evt, Card _Card )
		{
			LevelController.Instance.AddAMove();

			CardGroupMult		LGM = new CardGroupMult();

			// The -1 card copies the clicked card's scales so both cards in the group draw at the
			// same size.
			CardElementNumber moins = new CardElementNumber(-1f, RlRuleMgr.GetPreferredCardType());
			moins.localScale = _Card.localScale;
			moins.globalScale = _Card.globalScale;
			LGM.Add(moins);
			LGM.Add( _Card );

			// The group takes the card's rectangle, shifted left by one card width at group scale.
			// If CardSize were 100 at scale 0.5, it would move 50 left. The card then sits at 0,0
			// inside the group, and the -1 sits to its left.
			LGM.localRect = _Card.localRect;
			LGM.localRect.x -= (AppStatusManager.CardSize * LGM.globalScale.x);
			_Card.localRect.x = 0;
			_Card.localRect.y = 0;
		
			// Only the entry holding the clicked card is replaced by the group, and the rest of
			// that entry is kept. If no entry holds the card, the side is left unchanged.
			foreach(CardGroup.EquationGroupElement LCard in m_Board.elements )
			if (LCard.card == _Card)
				LCard.card = LGM;
	
			// The turn animation runs first, then the input block, in one series. The sound starts
			// as a separate action.
			ActionSerie LAS = new ActionSerie();
			LAS.AddAction(new ActionCardTurn(_Card, 0.5f));
			LAS.AddAction(new ActionBlockInput(m_Name));
			
			StartAction(LAS);
			StartAction( ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_T_TurnInMult"));
		}
	}
}
