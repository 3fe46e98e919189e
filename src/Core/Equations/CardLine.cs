/*
 * Represents an equation whose two sides are additive groups, each with this line set as its
 * parent. Clone copies both sides and points their parent back at the new line. DrawEquation
 * centres the equal sign on the given x and places each side 15 px away from it, which matches the
 * 30 px that GetEquationSize adds. The query helpers look only at the direct elements of one side,
 * counting or finding multiplication groups, zero numbers or groups that report HasGauffre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TalreLin.Algebra.Utilities;
namespace TalreLin.Algebra.Core.Equations
{
    public class CardLine : Card
    {
        public CardGroupAdd m_LeftSide = new CardGroupAdd();
        public CardGroupAdd m_RightSide = new CardGroupAdd();
        public string m_EqualSign = " = ";

        public CardLine()
        {
            m_LeftSide.parent = this;
            m_RightSide.parent = this;
        }

        /// <summary>
        /// Each cloned side gets its parent set to the new line rather than this one.
        /// </summary>
        public override Card Clone()
        {
            CardLine l_toga = new CardLine();
            l_toga.m_LeftSide = (CardGroupAdd)m_LeftSide.Clone();
            l_toga.m_LeftSide.parent = l_toga;
            l_toga.m_RightSide = (CardGroupAdd)this.m_RightSide.Clone();
            l_toga.m_RightSide.parent = l_toga;
            return l_toga;
        }

        public override void ComputeParenthood(Card parent)
        {
            base.ComputeParenthood(parent);
            m_LeftSide.ComputeParenthood(this);
            m_RightSide.ComputeParenthood(this);
        }
        /// <summary>
        /// Adds the two 15 px gaps used in DrawEquation; the height is that of the taller side.
        /// </summary>
        public override Vector2 GetEquationSize(SpriteFont spriteFont)
        {
            Vector2 l_Left = m_LeftSide.GetEquationSize(spriteFont);
            Vector2 l_Right = m_RightSide.GetEquationSize(spriteFont);
            Vector2 l_Sign = spriteFont.MeasureString(m_EqualSign);
            return new Vector2
            {
                x = l_Left.x + l_Sign.x + l_Right.x + 30,
                y = Math.Max(l_Left.y, l_Right.y)
            };
        }
        public override void SetPhantom(bool phantom)
        {
            base.SetPhantom(phantom);
            m_LeftSide.SetPhantom(phantom);
            m_RightSide.SetPhantom(phantom);
        }
        public override void DrawEquation(Vector2 position, SpriteFont font, Color color, float depth)
        {
            base.DrawEquation(position, font, color, depth);

            PointSize l_StringSize = new PointSize();
            l_StringSize.m_Size = font.MeasureString(m_EqualSign);
            // The sign is centred on position.x. Example: sign width 20 at x=100 puts the sign at
            // 90, the left side ending at 75 and the right side starting at 125.
            l_StringSize.m_Pos.x = -l_StringSize.m_Size.x * 0.5f;

            Vector2 l_Where;
            l_Where.x = position.x + l_StringSize.m_Pos.x;
            l_Where.y = position.y;
            GUI.Label(new Rect(l_Where.x, l_Where.y, 100, 50), m_EqualSign);

            Vector2 l_Left = m_LeftSide.GetEquationSize(font);
            l_Where.x = position.x + l_StringSize.m_Pos.x - l_Left.x - 15;
            m_LeftSide.DrawEquation(l_Where, font, color, depth);

            l_Where.x = position.x + l_StringSize.m_Pos.x + l_StringSize.m_Size.x + 15;
            m_RightSide.DrawEquation(l_Where, font, color, depth);
        }
        /// <summary>
        /// Clears only this line's own bracket flag; the sides are not visited here.
        /// </summary>
        public override void CheckBrackets()
        {
            if (showBracket)
            {
                showBracket = false;
            }
        }

        /// <summary>
        /// Requires the exact type CardLine and compares the sides in the same position, so a line
        /// with its sides swapped does not count as identical.
        /// </summary>
        public override bool IsIdentical(Card card)
        {
            CardLine l_Card;
            if (!card.GetType().Equals(typeof(CardLine)))
                return false;

            l_Card = (CardLine)card;
            if (!l_Card.m_RightSide.IsIdentical(m_RightSide))
                return false;
            return l_Card.m_LeftSide.IsIdentical(m_LeftSide);
        }

        /// <summary>
        /// True when any direct multiplication group on the left side has at least one denominator
        /// element.
        /// </summary>
        public bool HasGroupOnLeftSideOneUnder()
        {
            return (CountNbOverUnderInGroupOnLeftSide(false) > 0);
        }

        /// <summary>
        /// Adds up the matching flags over every direct CardGroupMult on the left side; deeper
        /// nesting is not searched.
        /// </summary>
        public int CountNbOverUnderInGroupOnLeftSide(bool _Positiv)
        {
            CardGroupAdd l_cga = m_LeftSide;
            int l_Num = 0;
            foreach (var item in l_cga.elements)
            {
                if (item.card.GetType().Equals(typeof(CardGroupMult)))
                {

                    foreach (var item2 in ((CardGroupMult)item.card).elements)
                    {
                        if (item2.positive == _Positiv)
                            l_Num++;
                    }

                }
            }
            return l_Num;
        }

        /// <summary>
        /// Returns the first direct multiplication group on the left side, or null if there is
        /// none.
        /// </summary>
        public CardGroupMult FindGroupMultOnLeftSide()
        {
            CardGroupAdd l_cga = m_LeftSide;
            foreach (var item in l_cga.elements)
            {
                if (item.card.GetType().Equals(typeof(CardGroupMult)))
                {
                    return (CardGroupMult)item.card;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects, by reference, the direct left-side number cards whose value is exactly 0.
        /// </summary>
        public List<CardElementNumber> FindZeroesOnLeftSide()
        {
            List<CardElementNumber> l_Num = new List<CardElementNumber>();
            CardGroupAdd l_cga = m_LeftSide;
            foreach (var item in l_cga.elements)
            {
                if (item.card.GetType().Equals(typeof(CardElementNumber)))
                {
                    CardElementNumber l_Elem = (CardElementNumber)item.card;
                    if (l_Elem.Value == 0)
                    {
                        l_Num.Add(l_Elem);
                    }
                }
            }
            return l_Num;
        }

        public int CountGroupMultOnRightSide()
        {
            CardGroupAdd l_cga = m_RightSide;
            int l_Num = 0;
            l_cga.CountCard(ref l_Num, typeof(CardGroupMult));

            return l_Num;
        }
        /// <summary>
        /// Counts only direct right-side groups for which HasGauffre returns true.
        /// </summary>
        public int CountGroupMultWithGauffreOnRightSide()
        {
            CardGroupAdd l_cga = m_RightSide;
            int l_Num = 0;
            foreach (var item in l_cga.elements)
            {
                if (item.card.GetType().Equals(typeof(CardGroupMult)))
                {
                    if (((CardGroupMult)(item.card)).HasGauffre() == true)
                    {
                        l_Num++;
                    }
                }
            }
            return l_Num;
        }


        public override string ToString()
        {
            return string.Format("MthCardLine: Left: {0} Right {1}", m_LeftSide, m_RightSide);
        }
    }
}
