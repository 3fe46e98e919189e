/*
 * Tutorial step that shows a text and an arrow when a card that does not belong appears on the
 * right side of the equation line and stays there for more than a second. StartAction takes two
 * snapshots: the right side's string cards, and the negations of the right-side terms that do not
 * cancel out. HasBadCardOnRightSide reports any present card that is not in those lists, not "x"
 * and not one of up to two "0". DoAction runs the detection each step until the message has been
 * shown. DoUndo clears the message and arms the detection again.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials
{
	public class MthTutoAddOnWrongSide : MthTutoTextArrow
	{	
		//------------------------------------------------------------
		bool									m_HasDoneTheClassicError;
		List<string>							m_LClassicErrorCardName;
		/// <summary>
		/// Right-side string values at the last snapshot, signs included.
		/// </summary>
		List<string>							LLastStepCard;
		/// <summary>
		/// Negations of the right-side terms left after opposite pairs cancel; these count as
		/// acceptable new cards.
		/// </summary>
		List<string>							LPossibleCard;
		/// <summary>
		/// Side sizes recorded by DetectClassicErrorCard at StartAction. A difference from these
		/// triggers a fresh snapshot.
		/// </summary>
		int										m_NbCardOnRight;
		int										m_NbCardOnLeft;
		private float 							m_ClassicErrorStartTime = -1.0f;	// The time when it has been detected for the first time. Then, if 1 second after there is no change. We print the message.
		//------------------------------------------------------------
		public override void StartAction()
		{
			// The text is cleared and the flags reset before the snapshots are taken;
			// base.StartAction runs last.
			Clear();
			m_HasDoneTheClassicError = false;
			m_ClassicErrorStartTime = -1.0f;
			m_LClassicErrorCardName = DetectClassicErrorCard();
			LLastStepCard = StorePresentCard();
			LPossibleCard = DetectAllPossibleCard();
			base.StartAction();
		}
		//------------------------------------------------------------
		public List<string> StorePresentCard()
		{
			// Keeps only CardElementString cards, in order, with duplicates and signs.
			List<string> LRes = new List<string>();
			CardGroupAdd LcRightSide = LevelController.Instance.GetEquationLine().m_RightSide;

			for(int i = 0; i < LcRightSide.elements.Count; i++)
			{
				Card LcCurCard = LcRightSide.elements[i].card;
				
				if( LcCurCard is CardElementString )
				{
					string LcElement = ((CardElementString)LcCurCard).value;
					LRes.Add(LcElement);
				}
			}
			return LRes;
		}
		//------------------------------------------------------------
		public List<string> DetectAllPossibleCard()
		{
			List<string> LDefine = new List<string>();
			List<string> LRes 	 = new List<string>();
			CardGroupAdd LcRightSide = LevelController.Instance.GetEquationLine().m_RightSide;
			
			for(int i = 0; i < LcRightSide.elements.Count; i++)
			{
				Card LcCurCard = LcRightSide.elements[i].card;
				
				if( LcCurCard is CardElementString )
				{
					string LcCurCardStr = ((CardElementString)LcCurCard).value;
					bool LcCombine = false;
					// Cancels against the first stored opposite. For the right side "a", "b",
					// "-a": "-a" removes "a", which leaves ["b"].
					for(int j = 0; j < LDefine.Count; j++)
					{
						if(LDefine[j] == "-"+LcCurCardStr || LcCurCardStr == "-"+LDefine[j])
						{
							LDefine.RemoveAt(j);
							LcCombine = true;
							break;
						}
						
					}
					
					if(!LcCombine)
						LDefine.Add(LcCurCardStr);
				}
			}
			
			// Negates each survivor, so ["b"] gives ["-b"] and ["-c"] gives ["c"].
			for(int i = 0; i < LDefine.Count; i++)
			{
				string LcCurCardStr = LDefine[i];
				if(LcCurCardStr[0] =='-')
					LRes.Add(LcCurCardStr.Substring(1));
				else
					LRes.Add("-"+LcCurCardStr);
			}			
			
			return LRes;
		}
		//------------------------------------------------------------
		public List<string> DetectClassicErrorCard()
		{
			// Collects left-side names with the leading '-' stripped, then removes one occurrence
			// for each right-side name. Left "x", "-3" and right "3" give ["x"].
			List<string> LRes = new List<string>();
			CardGroupAdd LcRightSide = LevelController.Instance.GetEquationLine().m_RightSide;
			CardGroupAdd LcLeftSide  = LevelController.Instance.GetEquationLine().m_LeftSide;

			m_NbCardOnRight	= LcRightSide.elements.Count;
			m_NbCardOnLeft	= LcLeftSide.elements.Count;

			for(int i = 0; i < LcLeftSide.elements.Count; i++)
			{
				Card LcCurCard = LcLeftSide.elements[i].card;
				
				if( LcCurCard is CardElementString )
				{
					string LcElement = ((CardElementString)LcCurCard).value;
					if(LcElement[0] == '-')
						LcElement = LcElement.Substring(1);
					LRes.Add(LcElement);
				}
			}

			for(int i = 0; i < LcRightSide.elements.Count; i++)
			{
				Card LcCurCard = LcRightSide.elements[i].card;
				
				if( LcCurCard is CardElementString )
				{
					string LcElement = ((CardElementString)LcCurCard).value;
					if(LcElement[0] == '-')
						LcElement = LcElement.Substring(1);
					LRes.Remove(LcElement);
				}
			}
			
			return LRes;
		}
		//************************************************************
		public bool HasBadCardOnRightSide()
		{
			bool LRes;
			List<string> LcPresentCard 	= StorePresentCard();
			
			// List.Remove drops only the first match, so a duplicated card still counts as new.
			for(int i = 0; i < LLastStepCard.Count; i++)
			{
				LcPresentCard.Remove(LLastStepCard[i]);
			}
			
			// "x" and at most two "0" cards are allowed.
			LcPresentCard.Remove("x");
			LcPresentCard.Remove("0");
			LcPresentCard.Remove("0");
			
			for(int i = 0; i < LPossibleCard.Count; i++)
			{
				LcPresentCard.Remove(LPossibleCard[i]);
			}
			
			// With the snapshot ["3"] and the acceptable list ["-3"], adding "-3" leaves nothing
			// and gives false, while adding "7" leaves ["7"] and gives true.
			LRes = LcPresentCard.Count > 0;
			
			return LRes;
		}
		//************************************************************
		public void DetectClassicError()
		{
			// Detection is skipped while a non-automatic rule is active.
			if( RlRuleMgr.instance.nonAutoRule == null )
			{
				if( HasBadCardOnRightSide() )
				{
					// The first detection only records the time; the message shows once the bad
					// card persists past one second. Detected at 10.0, it shows after 11.0.
					if(m_ClassicErrorStartTime >= 0.0f && Time.time > m_ClassicErrorStartTime + 1.0f)
					{
						AddText("MthTutoAddOnWrongSide", new Vector2(400, 70), -6.0f, FontManager.Type.Tutorial, 3, 0.0f);
						AddArrow( new Vector2(724, 70), "Images/Fx/Arrows/fl01NE", 0.0f );
						
						// Restarts the base action so the newly added text and arrow play.
						base.StartAction();
						
						// Stops further checks until StartAction or DoUndo.
						m_HasDoneTheClassicError = true;
					}
					else if(m_ClassicErrorStartTime < 0.0f)
					{
						m_ClassicErrorStartTime = Time.time;
					}
				}
				else
				{
					// A clean right side resets the timer.
					m_ClassicErrorStartTime = -1.0f;
					CardGroupAdd LcRightSide 	= LevelController.Instance.GetEquationLine().m_RightSide;
					CardGroupAdd LcLeftSide 	= LevelController.Instance.GetEquationLine().m_LeftSide;
					
					// Refreshes the snapshots whenever a side's size differs from the one recorded
					// at StartAction.
					if(m_NbCardOnRight != LcRightSide.elements.Count || m_NbCardOnLeft != LcLeftSide.elements.Count)
					{
						LLastStepCard 		= StorePresentCard();
						LPossibleCard		= DetectAllPossibleCard();
						
					}
				}
			}
		}
		//------------------------------------------------------------
		public override void DoUndo()
		{
			Clear();
			// Only the text and the flag are reset; the timer and the snapshots keep their values.
			m_HasDoneTheClassicError = false;
		}
		//------------------------------------------------------------
		public override bool DoAction()
		{
			if( !m_HasDoneTheClassicError )
			{
				DetectClassicError();
			}
			// Returns true in every case.
			return true;
		}
	}
}
