using System.Collections.Generic;
using System.Linq;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Rules
{
	/// <summary>
	/// Holds one instance of each rule and hands them the player's clicks and drags. The list
	/// order is the priority order: DeckToAdd must come before DeckToMult and DeckToDiv, which
	/// step aside when it has snapped.
	/// </summary>
	public class RlRuleMgr
	{
		/// <summary>
		/// A level's rule: text is the rule's m_Name, used whether it is on, auto whether its
		/// move completes itself.
		/// </summary>
		public class RuleInfo
		{
			public string text;
			public bool used;
			public bool auto;
		}

		public static RlRuleMgr instance;
		public static CardPrototype.CardType PreferedCardType = CardPrototype.CardType.Transparent;

		public Card dragCard;
		public RlRuleBase SnappedRule;
		public RlRuleBase nonAutoRule;
		public Texture2D nonAutoHand;
		public Vector2 posHandWaiting;
		public ActionCounter.Counter showHandCounter = new ActionCounter.Counter();

		private readonly List<RlRuleBase> m_Rules;
		private readonly List<RlRuleBase> m_Candidates = new List<RlRuleBase>();
		private Card m_DragSource;
		private Vector2 m_DragOffset;

		public RlRuleMgr(LevelController _LevelController)
		{
			instance = this;
			nonAutoHand = (Texture2D)Resources.Load("Images/Fx/Hand");
			m_Rules = new List<RlRuleBase>
			{
				new RlRuleDeckToAdd(), new RlRuleDeckToMult(), new RlRuleDeckToDiv(), new RlRuleXmXTo0(), new RlRuleXdivXTo1(),
				new RlRuleNaddNToN(), new RlRuleNmultNToN(), new RlRuleNAaddNAToNA(), new RlRuleDistribute(), new RlRuleFactorize(),
				new RlRuleKill0(), new RlRuleKill1(), new RlRuleTurnInMult(), new RlRuleTurnOnlyCard(), new RlRuleTurnInDeck()
			};
		}

		public static CardPrototype.CardType GetPreferredCardType()
		{
			return PreferedCardType;
		}

		private IEnumerable<RlRuleBase> ActiveRules()
		{
			return m_Rules.Where(r => r.m_IsActive);
		}

		/// <summary>
		/// Every rule off and automatic, with no drag or snap left over.
		/// </summary>
		public void SetDefaultRuleInfo()
		{
			foreach (RlRuleBase lRule in m_Rules)
			{
				lRule.Abort();
				lRule.m_IsAutomatic = true;
				lRule.m_IsActive = false;
			}
			ClearDrag();
			showHandCounter.m_Value = 0;
		}

		public void ApplyRules(List<RuleInfo> _Rules)
		{
			foreach (RuleInfo lInfo in _Rules)
			{
				foreach (RlRuleBase lRule in m_Rules.Where(r => r.m_Name == lInfo.text))
				{
					lRule.m_IsActive = lInfo.used;
					lRule.m_IsAutomatic = lInfo.auto;
				}
			}
		}

		public bool IsTurnInDeckActive()
		{
			return m_Rules.OfType<RlRuleTurnInDeck>().First().m_IsActive;
		}

		/// <summary>
		/// A rule that waits for the second step of its move; null (an undo) aborts the one
		/// pending.
		/// </summary>
		public void SetNonAutoMode(RlRuleBase _Rule)
		{
			if (_Rule != null)
			{
				nonAutoRule = _Rule;
				_Rule.m_IsNonAutoFinished = false;
				return;
			}
			nonAutoRule?.Abort();
			nonAutoRule = null;
			ClearDrag();
		}

		public bool IsInsideNonAutoState()
		{
			return nonAutoRule != null && !nonAutoRule.IsNonAutoFinished();
		}

		public void UpdateWaiting()
		{
			(nonAutoRule as RlRuleDeckToAdd)?.UpdateDeckCardWantsToGo();
			(nonAutoRule as RlRuleDeckToMultOrDiv)?.UpdateDeckCardWantsToGo();
			if (nonAutoRule != null && nonAutoRule.IsNonAutoFinished())
			{
				nonAutoRule = null;
			}
		}

		private void Click(MouseController.Evt _Evt, Card _Card, MouseController.Type _Type, string _ClicType)
		{
			if (IsInsideNonAutoState())
			{
				return;
			}
			foreach (RlRuleBase lRule in ActiveRules())
			{
				if (lRule.AcceptEvt(_Type) && lRule.CanExecute(_Evt, _Card))
				{
					lRule.ExecuteClick(_Evt, _Card);
					DebugManager.RegisterRuleExecute(lRule, _Evt.Clone(), _ClicType);
					return;
				}
			}
		}

		public void ReceiveClick(MouseController.Evt _Evt, Card _Card)
		{
			Click(_Evt, _Card, MouseController.Type.Clic, "Clic");
		}

		public void ReceiveDoubleClick(MouseController.Evt _Evt, Card _Card)
		{
			Click(_Evt, _Card, MouseController.Type.DoubleClic, "DoubleClic");
		}

		/// <summary>
		/// Every active rule that can take the card becomes a candidate of the gesture (the snap
		/// rules register their targets while they are asked); the dragged copy is made first,
		/// since some rules read or replace it while they are asked.
		/// </summary>
		public void ReceiveDragStart(MouseController.Evt _Evt, Card _Card)
		{
			ClearDrag();
			if (_Card == null)
			{
				return;
			}
			m_DragSource = _Card;
			dragCard = _Card.Clone();
			dragCard.parent = null;
			dragCard.localRect.x = _Card.globalRect.x;
			dragCard.localRect.y = _Card.globalRect.y;
			dragCard.localScale = _Card.globalScale;
			m_DragOffset = new Vector2(_Card.globalRect.x, _Card.globalRect.y) - _Evt.m_StartPos;

			if (IsInsideNonAutoState())
			{
				if (nonAutoRule.CanExecute(_Evt, _Card))
				{
					m_Candidates.Add(nonAutoRule);
				}
			}
			else
			{
				m_Candidates.AddRange(ActiveRules().Where(r => r.CanExecute(_Evt, _Card)).ToList());
			}
			foreach (RlRuleBase lRule in m_Candidates)
			{
				lRule.ExecuteDragStart(_Evt, _Card);
			}
			if (m_Candidates.Count == 0)
			{
				dragCard = null;
			}
		}

		public void ReceiveDragMove(MouseController.Evt _Evt)
		{
			if (dragCard == null)
			{
				return;
			}
			if (SnappedRule != null)
			{
				SnappedRule.ExecuteSnappingDragMove(_Evt);
				return;
			}
			dragCard.localRect.x = _Evt.m_Pos.x + m_DragOffset.x;
			dragCard.localRect.y = _Evt.m_Pos.y + m_DragOffset.y;
			int lPriority = 0;
			foreach (RlRuleBase lRule in m_Candidates.Where(r => r.AcceptEvt(MouseController.Type.DragStart)))
			{
				lRule.ExecuteDragMove(_Evt, ref lPriority);
			}
		}

		public void ReceiveDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			if (dragCard == null)
			{
				ClearDrag();
				return;
			}
			RlRuleBase lActed = null;
			if (IsInsideNonAutoState() && m_Candidates.Contains(nonAutoRule))
			{
				RlRuleBase lRule = nonAutoRule;
				bool lDone = SnappedRule == lRule ? lRule.ExecuteNonAutoSnappingDragEnd(_Evt, _Card) : lRule.ExecuteNonAutoDragEnd(_Evt, _Card);
				if (!lDone)
				{
					lRule.NonAutoAbortDrag();
				}
				else
				{
					lActed = lRule;
				}
				// Cleared here, so the level stores the finished two-step move in its history.
				if (lRule.IsNonAutoFinished())
				{
					nonAutoRule = null;
				}
			}
			else if (SnappedRule != null)
			{
				if (SnappedRule.ExecuteSnappingDragEnd(_Evt, _Card))
				{
					lActed = SnappedRule;
				}
			}
			else
			{
				lActed = m_Candidates.FirstOrDefault(r => r.ExecuteDragEnd(_Evt, _Card));
			}

			if (lActed != null)
			{
				DebugManager.RegisterRuleExecute(lActed, _Evt.Clone(), "Drag");
				DebugManager.RecordLastMovedCardPosition(dragCard);
			}
			else
			{
				m_DragSource.SetPhantom(false);
			}
			ClearDrag();
		}

		public void ReceiveNoEvent()
		{
		}

		private void ClearDrag()
		{
			RlSnapMgr.StopSnap();
			RlSnapMgr.m_LCardTarget.Clear();
			SnappedRule = null;
			dragCard = null;
			m_DragSource = null;
			m_Candidates.Clear();
		}

		/// <summary>
		/// The second-step targets, the snap sign, the dragged card on top, and the hand that
		/// waits by the deck while a move waits for its second step and no hand is being shown.
		/// </summary>
		public void GUIShow()
		{
			foreach (RlRuleBase lRule in ActiveRules())
			{
				lRule.GUIDrawGauffre();
			}
			SnappedRule?.GUIDrawSnap();
			dragCard?.DrawCard(Vector2.zero, Vector2.one);
			if (IsInsideNonAutoState() && showHandCounter.m_Value == 0 && nonAutoHand != null)
			{
				Rect lHand = new Rect(posHandWaiting.x, posHandWaiting.y, nonAutoHand.width * AppStatusManager.CardZoomFactor, nonAutoHand.height * AppStatusManager.CardZoomFactor);
				GUI.DrawTexture(GUIUtility.AdaptToScreenR(lHand), nonAutoHand);
			}
		}
	}
}
