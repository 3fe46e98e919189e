/*
 * A snap rule that cancels a card below the line of a multiplication group against an equal card
 * above it. CanExecute resets the snap state and accepts only a card whose parent is exactly
 * CardGroupMult and whose element is not flagged positive. It registers a snap target on each
 * equal card in the group that is flagged positive. ExecuteSnappingDragEnd counts a move, destroys
 * the lower card and replaces the upper one with a number card. It then plays a sound and a short
 * flash.
 */
using System;
using UnityEngine;

using TalreLin.Algebra;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionAppearance;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleXdivXTo1 : RlRuleSnapTargetBase
	{
		//---------------------------------------------------

		static readonly Color INVISIBLE = new Color(0,0,0,0);
		
		bool m_StartCardIsAbove = true;

		public RlRuleXdivXTo1() : base() 
		{ }
		
		//---------------------------------------------------
		
		public override bool CanExecute ( MouseController.Evt evt, Card card )
		{	
			// The start card and the snap targets from RlRuleSnapTargetBase are reset on every
			// check, so a failed check leaves no stale target.
			m_CardStart = null;
			StartSnapTarget();

			if (card == null) return false;
			if (LevelController.Instance.CardIsOnDeck(card)) return false;
			
			Card	LParent = card.parent;
			if (LParent == null)			return false;
			// The type must match exactly, so a card whose parent derives from CardGroupMult is
			// rejected.
			if (!LParent.GetType().Equals(typeof(CardGroupMult))) return false;
			CardGroupMult	LGroupParent = (CardGroupMult)LParent;
		
			//---------------

			foreach (CardGroup.EquationGroupElement LCardS in LGroupParent.elements )
			if (LCardS.card == card) 
			{
				// If the card is not found among the elements, the flag keeps its value from the
				// previous call. That value starts as true.
				m_StartCardIsAbove = LCardS.positive;
				break;
			}

			// Only a card not flagged positive may start this rule.
			if (m_StartCardIsAbove) return false;

			//---------------

			bool	LFound = false;

			// trouver une card de la meme valeur et mettre en target dessus
			foreach (CardGroup.EquationGroupElement LCardS in LGroupParent.elements )
			{
				Card	LCard = LCardS.card;
				// A target must be a different card, on the opposite line of the same group, with
				// the same value.
				if (LCard != card && LCardS.positive != m_StartCardIsAbove && LCard.IsSameValue(card))
				{
					RegisterSnapTarget( new RlSnapTarget(On(LCard), this, LCard, RlSnapTarget.Orientation.Complete)); 
					LFound = true;
				}
			}

			return LFound;
		}
		
		static bool IsSameOrOppositeValue(Card egeValue, Card _Card )
		{
			return (egeValue.IsSameValue( _Card ) || egeValue.IsOppositeValue( _Card ));
		}
		
		//---------------------------------------------------
		
		public override bool ExecuteSnappingDragEnd( MouseController.Evt _Evt, Card _Card )		
		{
			LevelController.Instance.AddAMove();

			Card	LCardNeg = null;
			Card	LCardPos = null;
			
			// After a successful CanExecute the flag is false, so the start card is the one
			// destroyed and the snapped card is replaced.
			if (m_StartCardIsAbove )
			{
				LCardNeg = m_RSTFound.m_AssociatedCard;
				LCardPos = m_CardStart;
			}
			else
			{
				LCardNeg = m_CardStart;
				LCardPos = m_RSTFound.m_AssociatedCard;
			} 

			m_CardStart.isPhantom = false;			
			
			ActionSerie LAS = new ActionSerie();
			
			ActionCardDestroy LACD1 = new ActionCardDestroy(LCardNeg);
			LAS.AddAction( LACD1 );
		
			// Gives 1 when the two cards have the same value, as x/x does, and -1 otherwise.
			// Targets are registered only for same-value cards, so the usual result is 1.
			CardElementNumber LNumber = new CardElementNumber( LCardNeg.IsSameValue(LCardPos) ? 1 : -1, RlRuleMgr.GetPreferredCardType() );
			ActionCardReplace LACR = new ActionCardReplace(LCardPos, LNumber);
			LAS.AddAction( LACR ); 

			LAS.AddAction(new ActionBlockInput(m_Name));
			
			StartAction( LAS );
			
			ActionPlaySound		LAPS = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_XdivXTo1");
			StartAction( LAPS );
						
			//--------------- retour visuel
	
			Card	LCardNeg2 = LCardPos.Clone();

			Vector2	LP= LCardNeg2.GetGlobalPos();
			Vector2	LS = LCardNeg2.GetGlobalSize();
			Vector2	LDelta = LCardNeg2.globalScale * 1.2f;

			LAS = new ActionSerie();
			LAS.AddAction( new ActionDrawCard( LCardNeg2, LP - LS * 0.1f, LDelta, 0.1f) );
			LAS.AddAction( new ActionDrawCard( LCardNeg2, LP + (LS / 2), Vector2.zero, 0.3f) );
				
			StartAction(LAS);

			return true;
		}
	}
}
