/*
 * A snap target ties together a ghost number card drawn at a rectangle, the rule that owns it, the
 * card it points at and an orientation. RlSnapMgr draws the ghosts. The private copy constructor
 * and CopyList make copies that share the same ghost and cards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
	
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.Equations;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlSnapTarget
	{
		//--------------------------
		
		public CardElementString	m_SnapToSee	;
		/// <summary>
		/// Starts equal to the constructor rectangle, and SetFinalTarget overwrites it.
		/// </summary>
		public Rect					m_FinalTarget;	// cette variable est gerer par le manager, position

		public readonly RlRuleBase				m_Rule;	

		public Card					m_AssociatedCard = null;
		public Card					m_MirrorCard = null;
		
		public Vector2				m_AssociatedCardPos = Vector2.zero;
		public readonly 
		RlSnapTarget.Orientation	m_Orientation;

		public enum Orientation 
		{Complete, Left, Right, Under, CancelLeft, CancelRight, CancelTop}
		
		public bool					m_IsGauffre 	= false;
		
		public bool					m_IsActive = true;
		
		//--------------------------
		
		public RlSnapTarget( Rect _Where, RlRuleBase _Rule, Card _Card, Orientation _Orientation = Orientation.Complete)
		{if 	( _Card == null) throw new ArgumentNullException ("null Card");

			m_Orientation = _Orientation;
		
			// The ghost is a 1 card of a fixed type, placed at _Where with unit scale, no offset
			// and no shadow.
			m_SnapToSee = new CardElementNumber( 1, CardPrototype.CardType.Pokemon );
			m_SnapToSee.localRect.x		= _Where.x;
			m_SnapToSee.localRect.y 	= _Where.y;
			m_SnapToSee.localRect.width	= _Where.width;
			m_SnapToSee.localRect.height= _Where.height;
			m_SnapToSee.localScale		= Vector2.one;
			m_SnapToSee.offsetX = m_SnapToSee.offsetY = 0;
			m_FinalTarget = _Where;
			m_SnapToSee.showShadow = false;	
			m_Rule = _Rule;
			m_AssociatedCard = _Card;
		}

		//---------------------------------------------------

		public void SetFinalTarget( Rect _FinalTarget )
		{
			m_FinalTarget = _FinalTarget;
		}
		
		//---------------------------------------------------
		//                 copy function
		//---------------------------------------------------

		private RlSnapTarget(RlSnapTarget _src)
		{
			// Only references are copied, so a copy shares its ghost card and cards with the
			// source. m_FinalTarget starts as an all-zero Rect, and m_AssociatedCardPos is not
			// carried over.
			m_SnapToSee = _src.m_SnapToSee;
			m_Rule = _src.m_Rule;
			m_AssociatedCard = _src.m_AssociatedCard;
			m_MirrorCard = _src.m_MirrorCard;
			m_Orientation = _src.m_Orientation;
			m_IsActive = _src.m_IsActive;
			m_IsGauffre = _src.m_IsGauffre;
		}
		public static void CopyList(ref List<RlSnapTarget> _Ldst, List<RlSnapTarget> _Lsrc)
		{
			// The destination is cleared first. If both arguments are the same list, the result is
			// empty.
			_Ldst.Clear();
			
			foreach(RlSnapTarget LSrc in _Lsrc)
			{
				RlSnapTarget	LR = new RlSnapTarget( LSrc);
				_Ldst.Add( LR );
			}
		}

		public override string ToString()
		{
			return string.Format("SnapTarget: Card: {0} m_SnapToSee {1} Rule: {2} Orientation {3}", m_AssociatedCard, m_SnapToSee, m_Rule, m_Orientation);
		}
	}
}
