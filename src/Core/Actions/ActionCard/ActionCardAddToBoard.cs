/*
 * Places a card at a given position on the left or right side of the current equation line, and
 * can add a mirrored clone to the other side. StartAction starts a short shake on the card.
 * DoAction then does the placement in a single call and returns false.
 */
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
	public class ActionCardAddToBoard : ActionCardBase
	{
		private readonly ActionCardShaking m_Shaking;

		private readonly Vector2 m_Where;

		private readonly bool m_DoMirror;

		private readonly bool m_IsLeftBoard = true;

		public ActionCardAddToBoard(Card _Card, Vector2 _Where, bool _OnLeftSide, bool _DoMirror = false)
		{
			SetCard(_Card);
			m_Where = _Where;
			m_DoMirror = _DoMirror;
			m_Shaking = new ActionCardShaking(_Card, new Vector2(0.6f, 0.6f), 0.1f, 0.3f);
			m_IsLeftBoard = _OnLeftSide;
		}

		public override void StartAction()
		{
			m_Shaking.StartAction();
		}

		private void AddToSide(Card card, Card side)
		{
			// Only a side whose exact runtime type is CardGroupAdd takes the card, so any other
			// type, including subclasses, is skipped; after adding, globalRect is set equal to
			// localRect.
			if (side.GetType() == typeof(CardGroupAdd))
			{
				((CardGroupAdd)side).Add(card);
				card.globalRect = card.localRect;
			}
		}

		public override bool DoAction()
		{
			Board board = LevelController.Instance.Board;
			CardLine equationLine = LevelController.Instance.GetEquationLine();
			Card card = m_Card.Clone();
			m_Card.localRect.x = m_Where.x;
			m_Card.localRect.y = m_Where.y;
			// The clone is taken before the position is written, then its rect is replaced by the
			// board's mirror of the moved rect, computed from the new position and offsetX.
			card.localRect = board.GetMirrorRect(m_Card.localRect, m_Card.offsetX);
			if (m_IsLeftBoard)
			{
				AddToSide(m_Card, equationLine.m_LeftSide);
				if (m_DoMirror)
				{
					AddToSide(card, equationLine.m_RightSide);
				}
			}
			else
			{
				AddToSide(m_Card, equationLine.m_RightSide);
				if (m_DoMirror)
				{
					AddToSide(card, equationLine.m_LeftSide);
				}
			}
			return false;
		}
	}
}
