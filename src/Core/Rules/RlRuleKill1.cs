/*
 * Lets a click remove a factor 1 from a product, with a direction-dependent animation and a sound,
 * counting a move each time. CanExecute records the card and where it sits in the product in
 * m_Card, m_IsOnUpperSide and m_IsOnRightSide. ExecuteClick and ExecuteDragEnd read these fields,
 * so they always reflect the last card that CanExecute accepted. A 1 that is the only positive
 * element of its product is refused with a warning animation and sound instead of being removed.
 */
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleKill1 : RlRuleBase
    {
        public Card m_Card;

        /// <summary>
        /// True when the card is positive in its parent product.
        /// </summary>
        public bool m_IsOnUpperSide = true;

        /// <summary>
        /// True when an element of the same sign comes before the card in the product's element
        /// list, that is, when the card is not the first of its sign.
        /// </summary>
        public bool m_IsOnRightSide = true;

        public RlRuleKill1()
        {
            m_Name = "Kill1";
        }

        public override bool AcceptEvt(MouseController.Type _Type)
        {
            return _Type == MouseController.Type.Clic;
        }

        public override bool CanExecute(MouseController.Evt evt, Card card)
        {
            if (card == null)
            {
                return false;
            }
            if (card.GetType() != typeof(CardElementNumber))
            {
                return false;
            }
            if (((CardElementNumber)card).Value != 1f)
            {
                return false;
            }
            m_Card = card;
            Card parentCard = card.parent;
            bool posDone = false;
            bool negDone = false;
            if (parentCard != null && parentCard.GetType() == typeof(CardGroupMult))
            {
                CardGroupMult parentMult = (CardGroupMult)parentCard;
                if (parentMult.CardIsPositiv(card))
                {
                    m_IsOnUpperSide = true;
                }
                else
                {
                    m_IsOnUpperSide = false;
                }
                m_IsOnRightSide = true;
                // Walks the elements in order up to the card, with posDone and negDone recording
                // whether a positive or a negative element has already been passed. For [+a, +1,
                // -b] the 1 follows a and stays on the right side. For [+1, +a] the 1 is the first
                // positive and the flag becomes false.
                for (int i = 0; i < parentMult.Count(); i++)
                {
                    if (parentMult.elements[i].card == card)
                    {
                        if (parentMult.elements[i].positive && !posDone)
                        {
                            m_IsOnRightSide = false;
                        }
                        if (!parentMult.elements[i].positive && !negDone)
                        {
                            m_IsOnRightSide = false;
                        }
                        break;
                    }
                    if (parentMult.elements[i].positive)
                    {
                        posDone = true;
                    }
                    else
                    {
                        negDone = true;
                    }
                }
                // Any 1 inside a product is accepted here. The lone-positive case is rejected
                // later, in ExecuteClick.
                return true;
            }
            return false;
        }

        public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (_Card == null)
            {
                Debug.Log("Card Null in Kill1 DragEnd");
                return false;
            }
            Vector3 dist = _Evt.m_MousePos - _Evt.m_MouseStartPos;
            // A drag shorter than 300 by 150 still counts as a click. Above 1920×1080, both limits
            // scale by the larger of the two screen ratios. At 2560×1080 the ratios are 1.33 and
            // 1, which gives about 400 by 200.
            Vector2 maxDist = new Vector2(300f, 150f);
            Vector2 referenceScreenSize = new Vector2(1920f, 1080f);
            if (Screen.width > referenceScreenSize.x || Screen.height > referenceScreenSize.y)
            {
                float divWidth = (float)Screen.width / referenceScreenSize.x;
                float divHeight = (float)Screen.height / referenceScreenSize.y;
                float div = ((!(divWidth > divHeight)) ? divHeight : divWidth);
                maxDist *= div;
            }
            // The drop must also land on a sibling of the recorded card or on its product. The
            // click then acts on m_Card rather than on the dropped card.
            if (Mathf.Abs(dist.x) < maxDist.x && Mathf.Abs(dist.y) < maxDist.y && (_Card.parent == m_Card.parent || _Card == m_Card.parent))
            {
                ExecuteClick(_Evt, m_Card);
                return true;
            }
            return false;
        }

        public override void ExecuteClick(MouseController.Evt _Evt, Card _Card)
        {
            LevelController.Instance.AddAMove();
            Card parentCard = _Card.parent;
            // The move is counted before this check, so a refused click still adds a move.
            // Removing the only positive element would leave the product with no positive part.
            if (parentCard != null && parentCard.GetType() == typeof(CardGroupMult) && ((CardGroupMult)parentCard).CardIsPositiv(_Card) && ((CardGroupMult)parentCard).CountPositiv() == 1)
            {
                StartAction(new ActionAnimKill1Forbidden(_Card));
                StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_WrongSolution_tuer1"));
                return;
            }
            ActionSerie actionSerie = new ActionSerie();
            Vector2 pos;
            pos.x = _Card.globalRect.x;
            pos.y = _Card.globalRect.y;
            // A 1 that is not first of its sign slides Left, the first positive slides Right, and
            // the first negative slides Up.
            ActionAnimKill1.Direction dir = ActionAnimKill1.Direction.Up;
            if (m_IsOnRightSide)
            {
                dir = ActionAnimKill1.Direction.Left;
            }
            else if (m_IsOnUpperSide)
            {
                dir = ActionAnimKill1.Direction.Right;
            }
            ActionAnimKill1 anim = new ActionAnimKill1(_Card, dir);
            actionSerie.AddAction(anim);
            ActionCardDestroy cardDestroy = new ActionCardDestroy(_Card);
            CardGroup cardParent = (CardGroup)_Card.parent;
            // When a leading 1 is removed and positives outnumber negatives, the parent group is
            // moved right by the card's scaled width while the card is destroyed. The move is half
            // the width when positives exceed negatives by exactly one.
            if (!m_IsOnRightSide && cardParent.CountPositiv() > cardParent.CountNegativ())
            {
                float longueur = _Card.GetLocalWidth() * _Card.globalScale.x;
                if (cardParent.CountPositiv() == cardParent.CountNegativ() + 1)
                {
                    longueur /= 2f;
                }
                ActionParallel actionParallel = new ActionParallel();
                actionParallel.AddAction(cardDestroy);
                Vector2 position = new Vector2(_Card.globalRect.x + longueur, _Card.globalRect.y);
                ActionCardGoTo cardGoto = new ActionCardGoTo(cardParent, position, 1000000f);
                actionParallel.AddAction(cardGoto);
                actionSerie.AddAction(actionParallel);
            }
            else
            {
                actionSerie.AddAction(cardDestroy);
            }
            // The input block is appended to the same series after the destroy step, so it runs
            // once the animation and removal have finished.
            ActionBlockInput blockInput = new ActionBlockInput(m_Name);
            actionSerie.AddAction(blockInput);
            StartAction(actionSerie);
            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_Kill1"));
        }
    }
}
