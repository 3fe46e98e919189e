/*
 * A drag rule that cancels a card against its opposite within the same sum, as in x + -x → 0. On
 * drag start, CanExecute finds opposites of a top-level card in its side's addition group and
 * registers them with RlSnapMgr. While dragging, ExecuteDragMove marks a target near the pointer
 * as snapped, and ExecuteSnappingDragMove eases the dragged card toward it. On drop, either end
 * method checks the target, and ShowSolution removes both cards and adds a 0 card in the target's
 * place. State is shared through m_CardStart, m_CardSnapped and the static fields of RlSnapMgr and
 * RlRuleMgr.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TalreLin.Algebra;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionAppearance;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Audio;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleXmXTo0 : RlRuleBase
	{
		//---------------------------------------------------
			
		public Card			m_CardStart = null;
		public Card			m_CardSnapped = null;
		
		public RlRuleXmXTo0()
			: base()
		{ 
			m_Name = "XmXTo0"; 
		}

		//---------------------------------------------------

		public override bool AcceptEvt(MouseController.Type _Type)
		{
 			return _Type == MouseController.Type.DragStart;
		}

		//---------------------------------------------------
		// Fonction a appeler sur le drag start afin de savoir si il fait le snapping utile		

		private List<Card> SideContainsInverse(Card _Card, Card _Side)
		{
			List<Card> LResult = new List<Card>();
			
			// chercher si on a un inverse parmis nos fils
			
			if (_Side.GetType().Equals(typeof( CardGroupAdd )))
			{
				CardGroupAdd	LAdd = (CardGroupAdd)_Side;
				int				LNb  =  LAdd.Count();
				
				for(int i=0; i < LNb; i++)
				   if (_Card.IsOppositeValue( LAdd.Get(i) ) )
						LResult.Add( LAdd.Get(i) );
			}

			// les cards obtenues pourront etre des target pour le snapping
			foreach(Card LCard in LResult )
			{
				// Registered targets stay in RlSnapMgr until its StopSnap clears them.
				RlSnapMgr.AddCardTarget( LCard );	// maintenant c'est a partir d'une card que l'on aura accès aux targets	
			}
			return LResult;
		}

		//---------------------------------------------------

		public override bool CanExecute(MouseController.Evt evt, Card card)
		{
			if (card == null) return false;

			LevelController LC = LevelController.Instance;

			// Only a card on top of the left or right board is considered, and any other card
			// fails.
			if (LC.CardIsOnTopOfLeftBoard(card))
			{			
				List<Card> LResult = SideContainsInverse(card, LC.GetEquationLine().m_LeftSide);

				return LResult.Count > 0;
			}
			else if (LC.CardIsOnTopOfRightBoard(card))
			{
				List<Card> LResult = SideContainsInverse(card, LC.GetEquationLine().m_RightSide);

				return LResult.Count > 0;
			}

			return false;
		}

		//---------------------------------------------------

		public override void ExecuteDragStart (MouseController.Evt _Evt, Card _Card )
		{ 
			// The start card is shown as a phantom while it moves, and both end methods clear the
			// flag.
			m_CardStart = _Card;		// la card qui va se deplacer
			m_CardStart.isPhantom = true;
			m_CardSnapped = null;
		}

		//---------------------------------------------------

		public override void ExecuteDragMove( MouseController.Evt _Evt, ref int PriorityFound)
		{ 
			//-------- regarder si destination actuelle est good target
			
			Vector2		LPos	= _Evt.m_Pos;
			// Looks for the card nearest the pointer, within half a card size of it.
			Card		LCard	= LevelController.Instance.FindNearestCardAtPos( LPos, AppStatusManager.CardSize / 2);

			bool LFound = false;
			// The card under the pointer must be a registered target. It must also pass the side
			// rule, which any card dragged from the deck passes.
			foreach(Card LE in RlSnapMgr.m_LCardTarget)
			if (LE == LCard && CardStartFromDeckOrEndOnSameSide(LE))
				LFound = true;

			if (!LFound) return;
			
			
			// A sum group cannot be snapped onto, and the target must be the opposite of the card
			// RlRuleMgr reports as dragged.
			if (LCard != null				
			&&	!LCard.GetType().Equals(typeof( CardGroupAdd ))
 			&&  LCard.IsOppositeValue(RlRuleMgr.instance.dragCard))
			{  
				m_CardSnapped = LCard;
				m_CardSnapped.isSnapSelected = true;

				// Records this rule as the snapped one for RlRuleMgr.
				RlRuleMgr.instance.SnappedRule = this;
				AudioManager.PlayClip2D("Sons/SndEff_A_SnapDetected_snap", 1.0f);
			}
		}

		//---------------------------------------------------

		public override void ExecuteSnappingDragMove(MouseController.Evt _Evt)
		{ 
			Vector2		LPos	= _Evt.m_Pos;
			Card		LCardSnap = LevelController.Instance.FindNearestCardAtPos( LPos, AppStatusManager.CardSize / 2);

			if (LCardSnap == m_CardSnapped)
			{
				Vector2		LSnapPos;
				LSnapPos.x = m_CardSnapped.globalRect.x;
				LSnapPos.y = m_CardSnapped.globalRect.y;

				const float LOWER	= 10.0f;

				// LLambda is deltaTime × 10. At 60 fps it is about 0.167, so each frame closes
				// about a sixth of the remaining gap. From deltaTime 0.1 upward, the card lands on
				// or past the target.
				float	LLambda	= Time.deltaTime * LOWER;

				RlRuleMgr.instance.dragCard.localRect.x = (RlRuleMgr.instance.dragCard.localRect.x * (1.0f-LLambda)) + (LSnapPos.x * LLambda);	// lerp
				RlRuleMgr.instance.dragCard.localRect.y = (RlRuleMgr.instance.dragCard.localRect.y * (1.0f-LLambda)) + (LSnapPos.y * LLambda);		// lerp

			}
			else
			{
				// Moving off the snapped card clears its highlight and the recorded rule.
				m_CardSnapped.isSnapSelected = false;
				RlRuleMgr.instance.SnappedRule = null;
			}
		}
		
		//---------------------------------------------------
		
		public override bool ExecuteDragEnd (MouseController.Evt _Evt, Card _Card)
		{ 
			// The phantom flag is cleared before the checks, so a refused drop still shows the
			// card normally again.
			m_CardStart.isPhantom = false;

			if (!CardCanAcceptDraggedCard(_Card))
				return false;

			LevelController.Instance.AddAMove();
		
			ShowSolution(_Card);

			return true;

		}		

		//---------------------------------------------------

		public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
		{ 
			m_CardStart.isPhantom = false;
			
			if(!CardCanAcceptDraggedCard(_Card))
				return false;
			
			LevelController.Instance.AddAMove();

			ShowSolution(_Card);

			return true;
		}

		//---------------------------------------------------

		private bool CardCanAcceptDraggedCard(Card _CardEnd)
		{
			// The drop card must exist and pass the side rule. Its parent must not be exactly a
			// CardGroupMult, so a factor inside a product does not cancel. Its value must also be
			// the opposite of the dragged card's.
			return (_CardEnd != null)
				&& (CardStartFromDeckOrEndOnSameSide(_CardEnd))
				&& !(_CardEnd.parent.GetType().Equals(typeof(CardGroupMult)))
				&& (_CardEnd.IsOppositeValue( RlRuleMgr.instance.dragCard ));
		}

		//---------------------------------------------------

		private bool CardStartFromDeckOrEndOnSameSide(Card _CardEnd)
		{
			// A card dragged from the deck may cancel on either side, and a board card only on its
			// own side.
			return LevelController.Instance.CardIsOnDeck(m_CardStart) 
				|| LevelController.Instance.CardsAreOnSameSide(m_CardStart, _CardEnd);
		}

		//---------------------------------------------------

		public void ShowSolution(Card _Card)
		{
			// --------------- retour visuel
			
			ActionSerie		LAS;
			ActionCardDestroy		LACD;
			ActionAnimPouf			LAAP;
			
			// The target's series destroys it, blocks input and plays a puff. The start card gets
			// its own destroy-and-puff series, started beside it.
			LAS = new ActionSerie();
			
			LACD = new ActionCardDestroy( _Card);
			LAAP = new ActionAnimPouf (_Card.GetGlobalPos(), _Card.globalScale, 0.5f);
			
			LAS.AddAction(LACD);
			LAS.AddAction(new ActionBlockInput(m_Name) );
			LAS.AddAction(LAAP);
			
			StartAction(LAS);
			
			LAS = new ActionSerie();
			LACD = new ActionCardDestroy( m_CardStart );
			
			LAAP = new ActionAnimPouf (m_CardStart.GetGlobalPos(), m_CardStart.globalScale, 0.5f);
			
			LAS.AddAction(LACD);
			LAS.AddAction(LAAP);
			
			StartAction(LAS);
			
			Vector2		LPos	= _Card.GetGlobalPos();
			
			CardElementNumber LCard = new CardElementNumber(0, RlRuleMgr.GetPreferredCardType());
			// The 0 card goes at the target's position, on the left board when the target is on it
			// and on the right board otherwise.
			ActionCardAddToBoard LACB = new ActionCardAddToBoard(LCard, LPos, LevelController.Instance.CardIsOnLeftBoard(_Card), false );
			StartAction(LACB);
			
			ActionPlaySound		LAPS = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_XmXTo0");
			StartAction( LAPS );
		}

		//---------------------------------------------------
	}

}
