/*
 * Implements the rules for dragging a card from the deck onto the equation board. RlRuleDeckToAdd
 * handles the drag in steps. CanExecute starts a card-motion action. The drag-move methods look
 * for a snap target, which is either an opposite-valued card of the same type or the rectangle
 * built by ComputeRectGauffre, and pull the dragged card toward it. A drop places the card on one
 * side. The same card must then reach the other side, either animated by ShowSolution in automatic
 * mode or placed by the player in non-auto mode. m_NonAutoTargetIsOnLeftSide, m_NonAutoCard,
 * m_NonAutoEvtPos and m_IsNonAutoFinished carry state between the first drop and that second
 * placement. RlRuleDeckToDiv and RlRuleDeckToMult only set base-class parameters and draw a
 * division bar or multiply button while snapped.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using ActionCard = TalreLin.Algebra.Core.Actions.ActionCard;
using ActionMisc = TalreLin.Algebra.Core.Actions.ActionMisc;
using ActionStandard = TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Rules
{
	/// <summary>
	/// Each accepted drag places a deck card on one side of the board and then requires the
	/// mirrored placement on the opposite side.
	/// </summary>
	public class RlRuleDeckToAdd : RlRuleBase
	{
		/// <summary>
		/// Receives a copy of the graphic info of the card accepted in CanExecute.
		/// </summary>
		public Card m_NonAutoCardStart = new Card();

		public Card m_CardStart;

		public Card m_CardSnapped;

		/// <summary>
		/// Used both as the search radius for the nearest card and as the margin for hit tests
		/// against the target rectangle.
		/// </summary>
		private readonly float m_SnappingRadius = AppStatusManager.CardSize / 2f;

		private Vector2 m_NonAutoEvtPos;

		private Card m_NonAutoCard;

		/// <summary>
		/// The side where the second placement must land, always set to the opposite of the side
		/// chosen by the first drop.
		/// </summary>
		private bool m_NonAutoTargetIsOnLeftSide;

		private Texture2D m_TexGauffre;

		/// <summary>
		/// Set in ComputeRectGauffre; GUIDrawGauffre passes the elapsed time since then to the zoom
		/// animation.
		/// </summary>
		public float m_TimeStartDrawingTarget;

		public float m_TimeStartLastDrawTarget;

		public Rect m_RectGauffre;

		public bool m_ShowGauffre;

		public bool m_SnapGauffre;

		/// <summary>
		/// Created and started in CanExecute, stepped by UpdateDeckCardWantsToGo, and ended when
		/// the second placement completes or on Abort.
		/// </summary>
		private ActionCard.ActionCardWantsToGo m_DeckCardWantsToGo;

		public override bool AcceptEvt(MouseController.Type _Type)
		{
			return _Type == MouseController.Type.DragStart;
		}

		/// <summary>
		/// While a non-auto placement is pending, only the card that started the current motion
		/// action is accepted; otherwise the graphic info is copied and a new motion action is
		/// started before the deck check runs.
		/// </summary>
		public override bool CanExecute(MouseController.Evt evt, Card card)
		{
			if (card == null)
			{
				return false;
			}
			// Exact runtime type comparison, so only CardCapsule itself is rejected, not types
			// derived from it.
			if (card.GetType() == typeof(CardCapsule))
			{
				return false;
			}
			if (!m_IsNonAutoFinished)
			{
				return card == m_DeckCardWantsToGo.m_Card;
			}
			m_NonAutoCardStart.CopyGraphicInfo(card);
			m_DeckCardWantsToGo = new ActionCard.ActionCardWantsToGo(card, OverWantsToGo(card));
			m_DeckCardWantsToGo.StartAction();
			if (LevelController.Instance.CardIsOnDeck(card))
			{
				// A deck card may go to either side, so snapping is opened on both.
				Board.m_SnapPossibleLeft = true;
				Board.m_SnapPossibleRight = true;
				return true;
			}
			return false;
		}

		public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
		{
			m_CardStart = _Card;
			// The source card is drawn as a phantom for the length of the drag; every drag-end
			// path resets it.
			m_CardStart.isPhantom = true;
			m_CardSnapped = null;
		}

		public override void ExecuteDragMove(MouseController.Evt _Evt, ref int PriorityFound)
		{
			Vector2 pos = _Evt.m_Pos;
			m_SnapGauffre = false;
			// A card snaps only if it is within the radius, on top of the board, of the same
			// runtime type and opposite value as the dragged card, and, in non-auto state, on the
			// required side.
			Card card = LevelController.Instance.FindNearestCardAtPos(pos, m_SnappingRadius);
			if (card != null && LevelController.Instance.CardIsOnTopOfBoard(card) && card.GetType().Equals(RlRuleMgr.instance.dragCard.GetType()) && card.IsOppositeValue(RlRuleMgr.instance.dragCard) && (!RlRuleMgr.instance.IsInsideNonAutoState() || LevelController.Instance.CardIsOnLeftBoard(card) == m_NonAutoTargetIsOnLeftSide))
			{
				m_CardSnapped = card;
				m_CardSnapped.isSnapSelected = true;
				RlRuleMgr.instance.SnappedRule = this;
				PriorityFound = 10;
				AudioManager.PlayClip2D("Sons/SndEff_A_SnapDetected_snap", 1f);
			}
			// This check runs after the card check, so the target rect wins when both match and
			// the card snap and its highlight are cleared.
			if (m_ShowGauffre && GeometryUtility.RectContainsPnt(m_RectGauffre, pos, m_SnappingRadius))
			{
				m_SnapGauffre = true;
				if (m_CardSnapped != null)
				{
					m_CardSnapped.isSnapSelected = false;
				}
				m_CardSnapped = null;
				RlRuleMgr.instance.SnappedRule = this;
				PriorityFound = 10;
			}
		}

		public override void ExecuteSnappingDragMove(MouseController.Evt _Evt)
		{
			// With blend b the dragged card moves a fraction b of the remaining distance each
			// frame; at 60 fps b is about 0.167, giving an easing approach toward the target.
			float blend = Time.deltaTime * 10f;
			Vector2 pos = _Evt.m_Pos;
			if (m_SnapGauffre)
			{
				if (GeometryUtility.RectContainsPnt(m_RectGauffre, pos, m_SnappingRadius))
				{
					RlRuleMgr.instance.dragCard.localRect.x = RlRuleMgr.instance.dragCard.localRect.x * (1f - blend) + m_RectGauffre.x * blend;
					RlRuleMgr.instance.dragCard.localRect.y = RlRuleMgr.instance.dragCard.localRect.y * (1f - blend) + m_RectGauffre.y * blend;
					return;
				}
			}
			else if (LevelController.Instance.FindNearestCardAtPos(pos, m_SnappingRadius) == m_CardSnapped)
			{
				RlRuleMgr.instance.dragCard.localRect.x = RlRuleMgr.instance.dragCard.localRect.x * (1f - blend) + m_CardSnapped.globalRect.x * blend;
				RlRuleMgr.instance.dragCard.localRect.y = RlRuleMgr.instance.dragCard.localRect.y * (1f - blend) + m_CardSnapped.globalRect.y * blend;
				return;
			}
			// The pointer has left the snap target, so the highlight is removed and the manager is
			// told no rule is snapped.
			if (m_CardSnapped != null)
			{
				m_CardSnapped.isSnapSelected = false;
			}
			RlRuleMgr.instance.SnappedRule = null;
		}

		/// <summary>
		/// Shared placement step for first and second drops. It fails with an abort sound only when
		/// the drop is neither on the target rectangle nor on the board. On success it queues a
		/// sound and then an add-to-board action for a clone of the dragged card.
		/// </summary>
		private bool ExecuteDragEnd_LL(MouseController.Evt _Evt, Card _Card)
		{
			m_ShowGauffre = false;
			m_CardStart.isPhantom = false;
			if (!m_SnapGauffre && !LevelController.Instance.Board.IsInBoard(_Evt.m_Pos))
			{
				AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/SndEff_Abort"), 1f);
				return false;
			}
			Vector2 dropPos = _Evt.m_Pos;
			Card card = RlRuleMgr.instance.dragCard.Clone();
			// Converts the pointer position to the card's top-left corner: with width 100 and
			// offsetX 10, x moves left by 45.
			dropPos.x -= card.globalRect.width / 2f - card.offsetX / 2;
			dropPos.y -= card.globalRect.height / 2f - card.offsetY / 2;
			ActionStandard.ActionSerie actionSerie = new ActionStandard.ActionSerie();
			ActionStandard.ActionPlaySound action = ActionStandard.ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToAdd");
			bool isOnLeftSide;
			if (m_SnapGauffre)
			{
				isOnLeftSide = m_NonAutoTargetIsOnLeftSide;
			}
			else
			{
				isOnLeftSide = Board.instance.IsInBoardLeft(_Evt.m_Pos);
			}
			ActionCard.ActionCardAddToBoard action2 = new ActionCard.ActionCardAddToBoard(card, dropPos, isOnLeftSide, false);
			actionSerie.AddAction(action);
			actionSerie.AddAction(action2);
			StartAction(actionSerie);
			return true;
		}

		/// <summary>
		/// First drop on the board. The mirrored side is stored before ComputeRectGauffre, which
		/// reads it to choose where to place the target rectangle.
		/// </summary>
		public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			if (!ExecuteDragEnd_LL(_Evt, _Card))
			{
				return false;
			}
			Card dragCard = RlRuleMgr.instance.dragCard;
			bool dropIsOnLeft = Board.instance.IsInBoardLeft(_Evt.m_Pos);
			m_NonAutoEvtPos = _Evt.m_Pos;
			m_NonAutoCard = dragCard.Clone();
			m_NonAutoTargetIsOnLeftSide = !dropIsOnLeft;
			if (m_IsAutomatic)
			{
				ShowSolution();
			}
			else
			{
				RlRuleMgr.instance.SetNonAutoMode(this);
				ComputeRectGauffre();
			}
			return true;
		}

		/// <summary>
		/// Second placement in non-auto mode. A drop on the target rectangle finishes at once. A
		/// drop off the board fails without counting a move. A drop on the board counts a move
		/// first, so a drop on the wrong side is counted but refused.
		/// </summary>
		public override bool ExecuteNonAutoDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			m_CardStart.isPhantom = false;
			if (m_SnapGauffre)
			{
				ExecuteDragEnd_LL(_Evt, null);
				m_DeckCardWantsToGo.EndAction();
				m_IsNonAutoFinished = true;
				m_ShowGauffre = false;
				LevelController.Instance.AddAMove();
				return true;
			}
			if (!LevelController.Instance.Board.IsInBoard(_Evt.m_Pos))
			{
				return false;
			}
			LevelController.Instance.AddAMove();
			if (Board.instance.IsInBoardLeft(_Evt.m_Pos) == m_NonAutoTargetIsOnLeftSide)
			{
				ExecuteDragEnd_LL(_Evt, _Card);
				m_DeckCardWantsToGo.EndAction();
				m_IsNonAutoFinished = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The dragged card cancels against an opposite-valued card. The target is destroyed
		/// immediately, a puff animation plays at its position, and a zero-valued number card of
		/// the preferred type is added in its place on the same side.
		/// </summary>
		private void CreateFinalAction(Card _Card)
		{
			new ActionCard.ActionCardDestroy(_Card).DoAction();
			ActionStandard.ActionSerie actionSerie = new ActionStandard.ActionSerie();
			actionSerie.AddAction(new ActionCard.ActionAnimPouf(_Card.GetGlobalPos(), _Card.globalScale, 0.5f));
			StartAction(actionSerie);
			bool isOnLeftSide = LevelController.Instance.CardIsOnLeftBoard(_Card);
			Vector2 pos = _Card.GetGlobalPos();
			ActionCard.ActionCardAddToBoard action = new ActionCard.ActionCardAddToBoard(new CardElementNumber(0f, RlRuleMgr.GetPreferredCardType()), pos, isOnLeftSide, false);
			StartAction(action);
			StartAction(ActionStandard.ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_XmXTo0"));
		}

		/// <summary>
		/// First drop while snapped. On the target rectangle, the mirrored side comes from the drop
		/// position and the card is placed normally. On an opposite-valued card, a move is counted
		/// and the two cards cancel, with the mirrored side taken from that card's side. Automatic
		/// mode counts one more move for the shown solution.
		/// </summary>
		public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			if (m_CardSnapped != null)
			{
				m_CardSnapped.isSnapSelected = false;
			}
			RlRuleMgr.instance.SnappedRule = null;
			m_ShowGauffre = false;
			m_CardStart.isPhantom = false;
			if (m_SnapGauffre || (_Card != null && _Card.IsOppositeValue(RlRuleMgr.instance.dragCard)))
			{
				m_NonAutoEvtPos = _Evt.m_Pos;
				m_NonAutoCard = RlRuleMgr.instance.dragCard.Clone();
				if (m_SnapGauffre)
				{
					m_NonAutoTargetIsOnLeftSide = !Board.instance.IsInBoardLeft(_Evt.m_Pos);
					ExecuteDragEnd_LL(_Evt, null);
				}
				else
				{
					LevelController.Instance.AddAMove();
					m_NonAutoTargetIsOnLeftSide = !LevelController.Instance.CardIsOnLeftBoard(_Card);
					CreateFinalAction(_Card);
				}
				if (m_IsAutomatic)
				{
					ShowSolution();
					LevelController.Instance.AddAMove();
				}
				else
				{
					RlRuleMgr.instance.SetNonAutoMode(this);
					ComputeRectGauffre();
				}
				return true;
			}
			return false;
		}

		public override bool ExecuteNonAutoSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			// The move is counted before any checks, so a snap that is refused still counts; an
			// accepted one counts once.
			LevelController.Instance.AddAMove();
			m_CardStart.isPhantom = false;
			if (m_SnapGauffre)
			{
				m_ShowGauffre = false;
				ExecuteDragEnd_LL(_Evt, null);
				m_DeckCardWantsToGo.EndAction();
				m_IsNonAutoFinished = true;
				return true;
			}
			// Snapping onto an opposite-valued card completes the second step by cancellation
			// instead of by adding a card.
			if (_Card.IsOppositeValue(RlRuleMgr.instance.dragCard))
			{
				m_ShowGauffre = false;
				CreateFinalAction(_Card);
				m_DeckCardWantsToGo.EndAction();
				m_IsNonAutoFinished = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Animates the second placement for the player. The card is added at the start card's
		/// position, and the target is the mirror of the first drop position, shifted to the
		/// top-left as in ExecuteDragEnd_LL. The queued series plays a sound, raises the hand
		/// counter, shows the hand, and moves card and hand together. It then lowers the counter
		/// and blocks input under this rule's name.
		/// </summary>
		public override void ShowSolution()
		{
			m_IsNonAutoFinished = true;
			if (m_CardStart != null)
			{
				m_CardStart.isPhantom = false;
			}
			ActionStandard.ActionSerie actionSerie = new ActionStandard.ActionSerie();
			ActionStandard.ActionPlaySound action = ActionStandard.ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToAdd");
			Vector2 targetPos = LevelController.Instance.Board.GetMirrorPos(m_NonAutoEvtPos);
			targetPos.x -= m_NonAutoCard.globalRect.width / 2f - m_NonAutoCard.offsetX / 2;
			targetPos.y -= m_NonAutoCard.globalRect.height / 2f - m_NonAutoCard.offsetY / 2;
			Vector2 startPos;
			startPos.x = m_CardStart.globalRect.x;
			startPos.y = m_CardStart.globalRect.y;
			ActionCard.ActionCardAddToBoard action2 = new ActionCard.ActionCardAddToBoard(m_NonAutoCard, startPos, m_NonAutoTargetIsOnLeftSide, false);
			ActionStandard.ActionShowTexture action3 = new ActionStandard.ActionShowTexture(startPos + new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f), AppStatusManager.GetCardZoomVector(), RlRuleMgr.instance.nonAutoHand, 0.1f);
			action3.SetStartingPos(RlRuleMgr.instance.posHandWaiting);
			ActionStandard.ActionParallel actionParallel = new ActionStandard.ActionParallel();
			ActionCard.ActionCardGoTo actionCardGoTo = new ActionCard.ActionCardGoTo(m_NonAutoCard, targetPos, 1000f);
			actionParallel.AddAction(actionCardGoTo);
			// The hand texture takes the card's travel time, so both arrive together: 500 units at
			// speed 1000 give 0.5 s.
			float waitTime = Vector2.Distance(targetPos, startPos) / actionCardGoTo.m_Speed;
			ActionStandard.ActionShowTexture actionShowTexture = new ActionStandard.ActionShowTexture(targetPos + new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f), AppStatusManager.GetCardZoomVector(), RlRuleMgr.instance.nonAutoHand, waitTime);
			actionShowTexture.SetStartingPos(startPos + new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f));
			actionParallel.AddAction(actionShowTexture);
			ActionStandard.ActionShowTexture action4 = new ActionStandard.ActionShowTexture(targetPos + new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f), AppStatusManager.GetCardZoomVector(), RlRuleMgr.instance.nonAutoHand, 0.1f);
			ActionStandard.ActionCounter action5 = new ActionStandard.ActionCounter(true, RlRuleMgr.instance.showHandCounter);
			ActionStandard.ActionCounter action6 = new ActionStandard.ActionCounter(false, RlRuleMgr.instance.showHandCounter);
			actionSerie.AddAction(action);
			actionSerie.AddAction(action5);
			actionSerie.AddAction(action2);
			actionSerie.AddAction(action3);
			actionSerie.AddAction(actionParallel);
			actionSerie.AddAction(action4);
			actionSerie.AddAction(action6);
			actionSerie.AddAction(new ActionMisc.ActionBlockInput(m_Name));
			StartAction(actionSerie);
		}

		/// <summary>
		/// Loads the texture once and sizes the rectangle to it times the card zoom factor. In line
		/// layout, the rectangle sits below board1 with a gap equal to its own height, centred on
		/// the target side's board. Otherwise, DisplayManager picks a position on that board away
		/// from the visible card rectangles.
		/// </summary>
		public void ComputeRectGauffre()
		{
			if (m_TexGauffre == null)
			{
				m_TexGauffre = (Texture2D)Resources.Load("Images/Fx/gauffre");
			}
			m_ShowGauffre = true;
			m_TimeStartDrawingTarget = Time.time;
			m_RectGauffre.width = ((Texture)m_TexGauffre).width * AppStatusManager.CardZoomFactor;
			m_RectGauffre.height = ((Texture)m_TexGauffre).height * AppStatusManager.CardZoomFactor;
			Vector2 vector2;
			List<Rect> lRectRef = new List<Rect>();
			if (m_NonAutoTargetIsOnLeftSide)
			{
				lRectRef = LevelController.Instance.GetEquationLine().m_LeftSide.GetLRectVisible();
				vector2 = DisplayManager.FindFurtherPosition(Board.instance.board1, lRectRef);
			}
			else
			{
				lRectRef = LevelController.Instance.GetEquationLine().m_RightSide.GetLRectVisible();
				vector2 = DisplayManager.FindFurtherPosition(Board.instance.board2, lRectRef);
			}
			if (Board.instance.isInLine)
			{
				m_RectGauffre.y = Board.instance.board1.y + Board.instance.board1.height + m_RectGauffre.height;
				if (m_NonAutoTargetIsOnLeftSide)
				{
					m_RectGauffre.x = Board.instance.board1.x + Board.instance.board1.width / 2f - m_RectGauffre.width / 2f;
				}
				else
				{
					m_RectGauffre.x = Board.instance.board2.x + Board.instance.board2.width / 2f - m_RectGauffre.width / 2f;
				}
			}
			else
			{
				m_RectGauffre.y = vector2.y;
				m_RectGauffre.x = vector2.x;
			}
		}

		public override void GUIDrawGauffre()
		{
			if (m_ShowGauffre)
			{
				// The drawn rectangle is shifted 9 zoomed units up and left of the hit-test
				// rectangle, then zoom-animated by the elapsed time and converted to screen space.
				Rect _SrcRect = m_RectGauffre;
				_SrcRect.x -= 9f * AppStatusManager.CardZoomFactor;
				_SrcRect.y -= 9f * AppStatusManager.CardZoomFactor;
				_SrcRect = RlRuleSnapTargetBase.DoZoomTarget(_SrcRect, Time.time - m_TimeStartDrawingTarget);
				_SrcRect = GUIUtility.AdaptToScreenR(_SrcRect);
				GUI.DrawTexture(_SrcRect, m_TexGauffre);
			}
		}

		/// <summary>
		/// Called repeatedly; it steps the motion action only while the second placement is
		/// pending.
		/// </summary>
		public void UpdateDeckCardWantsToGo()
		{
			if (!m_IsNonAutoFinished && m_DeckCardWantsToGo != null)
			{
				m_DeckCardWantsToGo.DoAction();
			}
		}

		/// <summary>
		/// Ends the pending motion action only if it is unfinished, so a completed one is not ended
		/// again.
		/// </summary>
		public override void Abort()
		{
			if (!m_IsNonAutoFinished && m_DeckCardWantsToGo != null)
			{
				m_DeckCardWantsToGo.EndAction();
			}
			m_ShowGauffre = false;
			base.Abort();
		}
	}
	/// <summary>
	/// Configures the shared multiply/divide base with name "DeckToDiv", m_KSide 1 and m_IsPositiv
	/// false.
	/// </summary>
	public class RlRuleDeckToDiv : RlRuleDeckToMultOrDiv
	{
		public RlRuleDeckToDiv()
		{
			m_Name = "DeckToDiv";
			m_KSide = 1;
			m_IsPositiv = false;
		}

		public override void GUIDrawSnap()
		{
			if (IsSnapOnAloneCardOnDeck() && CardMultiplicationDivisionUtility.CanDrawDivisionBar())
			{
				Rect visibleCardRect = m_RSTFound.m_AssociatedCard.GetVisibleCardRect();
				Rect visibleCardRect2 = m_RSTFound.m_SnapToSee.GetVisibleCardRect();
				// Vertically centres a height scaled by the screen ratio: height 100 with ratio
				// 0.8 gives 80, so y moves down by 10; the height itself stays unchanged.
				float reducedHeight = visibleCardRect.height * GUIUtility.GetScreenRefRatio();
				visibleCardRect.y += (visibleCardRect.height - reducedHeight) / 2f;
				float reducedHeight2 = visibleCardRect2.height * GUIUtility.GetScreenRefRatio();
				visibleCardRect2.y += (visibleCardRect2.height - reducedHeight2) / 2f;
				m_MultDivResources.DrawDivisionBarBetween(visibleCardRect, visibleCardRect2, m_RSTFound.m_AssociatedCard.globalScale);
				m_Logger.Debug("DrawDivisionBar {0} == {1} == {2}", m_RSTFound, visibleCardRect, visibleCardRect2);
			}
		}
	}
	/// <summary>
	/// Configures the shared multiply/divide base with name "DeckToMult", m_KSide 0 and m_IsPositiv
	/// true.
	/// </summary>
	public class RlRuleDeckToMult : RlRuleDeckToMultOrDiv
	{
		public RlRuleDeckToMult()
		{
			m_Name = "DeckToMult";
			m_KSide = 0;
			m_IsPositiv = true;
		}

		public override void GUIDrawSnap()
		{
			if (IsSnapOnAloneCardOnDeck() && CardMultiplicationDivisionUtility.CanDrawMultiplyButton())
			{
				Rect _RectLeft;
				Rect _RectRight;
				// Orders the two rectangles by x, so the associated card's visible rectangle and
				// m_FinalTarget are passed left-then-right whichever side the card is on.
				if (m_RSTFound.m_AssociatedCard.GetVisibleCardRect().x < m_RSTFound.m_SnapToSee.GetVisibleCardRect().x)
				{
					_RectLeft = m_RSTFound.m_AssociatedCard.GetVisibleCardRect();
					_RectRight = m_RSTFound.m_FinalTarget;
				}
				else
				{
					_RectRight = m_RSTFound.m_AssociatedCard.GetVisibleCardRect();
					_RectLeft = m_RSTFound.m_FinalTarget;
				}
				Rect buttonRect = CardMultiplicationDivisionUtility.DrawMultiplyButtonBetween(_RectLeft, _RectRight, m_RSTFound.m_AssociatedCard.globalScale);
				m_Logger.Debug("DrawMultiplyBouton {0} == {1} == {2} == {3}", m_RSTFound, _RectLeft, _RectRight, buttonRect);
			}
		}
	}
}
