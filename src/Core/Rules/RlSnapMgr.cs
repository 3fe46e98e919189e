/*
 * A static registry of the current snap state, shared by every rule. It holds the cards
 * highlighted as possible drop targets and the RlSnapTarget ghosts drawn in OnGUI. StopSnap clears
 * the highlight flags on each registered card, empties both lists and resets the two board snap
 * flags.
 */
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
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Utilities;


namespace TalreLin.Algebra.Core.Rules
{	// cette classe va gérér les snaps
	public class RlSnapMgr
	{
		public static List<Card>		m_LCardTarget = new List<Card>();
		public static List<RlSnapTarget>	m_LSnapTarget = new List<RlSnapTarget>();
		
		//-------------------------
		public static void AddCardTarget( Card card)
		{
			// The flag set here is cleared again for every listed card in StopSnap.
			card.isSnapPossible = true;	// afin d'avoir un affichage avec des couleurs
			
			// There is no duplicate check, so one card can be listed twice. StopSnap copes, since
			// it only clears flags.
			m_LCardTarget.Add(card);					
		}
		
		//-------------------------
		
		public static void AddSnapTarget( RlSnapTarget  _rst)
		{
			m_LSnapTarget.Add( _rst );
		}
		
		//-------------------------
		
		public static void OnGUI()
		{		
			foreach(RlSnapTarget LS in m_LSnapTarget )
			{
				// Each ghost is drawn at zero offset and unit scale, so its own rectangle sets
				// where it appears. Its mirror card is drawn too when it has one.
				LS.m_SnapToSee.DrawCard( new Vector2(0,0), new Vector2(1,1));
				if (LS.m_MirrorCard != null)
					LS.m_MirrorCard.DrawCard( new Vector2(0,0), new Vector2(1,1));
			}
		}

		//-------------------------

		public static void StopSnap()
		{
			//-------------
			// remettre les cards en etat normales
			
			foreach(Card LS in m_LCardTarget )
			{
				LS.isSnapPossible = false;		
				LS.isSnapSelected = false;
			}
			m_LCardTarget.Clear();

			// Board-level snap flags are reset together with the card flags, so no side stays
			// marked after a snap ends.
			Board.m_SnapPossibleLeft = false;
			Board.m_SnapPossibleRight = false;

			// The ghost targets are dropped last, so OnGUI draws nothing until new targets are
			// added.
			m_LSnapTarget.Clear();
		}
	}
}
