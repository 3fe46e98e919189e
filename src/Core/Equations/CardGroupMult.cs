/*
 * Holds a product or quotient of cards. Elements flagged positive form the numerator row and the
 * others form the denominator row. DrawCard first sorts the elements into m_LNumDen, then lays out
 * and paints both rows, and finally refills m_LRect, m_LShowButton, m_RNum and m_RDen.
 * ComputeLRectInter and FindRectInter read those cached rects, so their results match the most
 * recent draw. DrawEquation and GetEquationSize give a text-style layout that stacks the numerator
 * over the denominator. The comparison and simplification methods work on the elements list
 * directly and change it in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Equations
{
    public class CardGroupMult : CardGroup
    {
        /// <summary>
        /// Screen rect of the numerator row, set in DrawCard; the division bar and
        /// ComputeLRectInter read it.
        /// </summary>
        public Rect m_RNum;
        /// <summary>
        /// Screen rect of the denominator row; it starts below the numerator height plus the
        /// InterBarre gap.
        /// </summary>
        public Rect m_RDen;

        /// <summary>
        /// Index 0 holds the numerator (positive elements) and index 1 the denominator, in element
        /// order; ComputeLNumDen rebuilds it.
        /// </summary>
        public List<Card>[] m_LNumDen = new List<Card>[2];                         //Access to the numerator and denominator
        private readonly CardMultiplicationDivisionUtility m_MultDivResources = new CardMultiplicationDivisionUtility();

        /// <summary>
        /// Visible rect of each card as drawn, split by row; it is cleared and refilled at the end
        /// of every DrawCard.
        /// </summary>
        private readonly List<Rect>[] m_LRect = new List<Rect>[2];          //Card rectangle in the group
        /// <summary>
        /// Parallel to m_LRect: false for a card with a nonzero percentageBehindX, which suppresses
        /// the multiply button to its left.
        /// </summary>
        private readonly List<bool>[] m_LShowButton = new List<bool>[2];
        /// <summary>
        /// Filled by ComputeLRectInter: a row of n cards gives n+1 rects centred on the card edges,
        /// and an empty denominator gives a single rect under the numerator.
        /// </summary>
        public List<Rect>[] m_LRInter = new List<Rect>[2];                  //the 2*(n+1) rect of beggining and end

        public static string m_MultSign = "x";
        public static string m_DivSign = "_";
        /// <summary>
        /// Every per-side list is created here, so the Clear and Add calls in the drawing code
        /// never meet a null list.
        /// </summary>
        public CardGroupMult()
        {
            texture = CardPrototypeBank.FindTexture("mult");
            m_LNumDen[0] = new List<Card>();
            m_LNumDen[1] = new List<Card>();
            m_LRect[0] = new List<Rect>();
            m_LRect[1] = new List<Rect>();
            m_LShowButton[0] = new List<bool>();
            m_LShowButton[1] = new List<bool>();
            m_LRInter[0] = new List<Rect>();
            m_LRInter[1] = new List<Rect>();


        }

        /// <summary>
        /// Only the graphic info and clones of the elements are carried over; the cached row lists
        /// in the copy start empty until it is drawn.
        /// </summary>
        public override Card Clone()
        {
            CardGroupMult l_group = new CardGroupMult();
            l_group.CopyGraphicInfo(this);
            foreach (EquationGroupElement item in elements)
            {
				l_group.elements.Add(item.Clone());
            }
            return l_group;
        }

        /// <summary>
        /// Checks direct elements only and needs the exact type CardElementString, so number cards
        /// (a subtype, see CompareAbsoluteValue) and nested groups are never tested.
        /// </summary>
        public bool HasGauffre()
        {
            foreach (EquationGroupElement item in elements)
            {
                if (item.card.GetType().Equals(typeof(CardElementString)))
                {
                    if(((CardElementString)item.card).IsGauffre())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Draws one row from left to right, putting m_MultSign 5 px lower between neighbours; x
        /// advances by each card's equation width plus the sign width.
        /// </summary>
        public void DrawALineOfNumber(bool _IsPositiv, Vector2 _Where, SpriteFont _Font, Color _Col, float _Depth)
        {
            Vector2 l_NewWhere = _Where;
            bool l_First = true;
            foreach (EquationGroupElement item in elements)
            {
                if (item.positive == _IsPositiv)
                {
                    if (!l_First)
                    {
                        Vector2 l_MulPos = l_NewWhere;
                        l_MulPos.y += 5;
                        GUI.Label(new Rect(l_MulPos.x, l_MulPos.y, 100, 100), m_MultSign);
                        l_NewWhere.x += _Font.MeasureString(m_MultSign).x;
                    }
                    l_First = false;
                    item.card.DrawEquation(l_NewWhere, _Font, _Col, _Depth);
                    l_NewWhere.x += item.card.GetEquationSize(_Font).x;
                }
            }
        }
        /// <summary>
        /// Builds the rects between and around the cards of each row from m_LRect, m_RNum and
        /// m_RDen as left by DrawCard; it reads m_LRect[0][0], so it expects at least one numerator
        /// card.
        /// </summary>
        public void ComputeLRectInter()
        {
            //Compute height of the division bar.
            float l_HeightDivBar = 0.0f;
            for (int l_SideNumber = 0; l_SideNumber < 2; l_SideNumber++)
            {
                if (l_SideNumber == 0 && m_LRect[1].Count > 0)
                {
                    // Gap between the two rows: denominator top minus numerator bottom. Example:
                    // numerator y=100, h=50 and denominator y=170 give 20.
                    l_HeightDivBar = (m_LRect[1][0].y - m_LRect[0][0].y);
                    l_HeightDivBar -= m_LRect[0][0].height;
                }
                else
                {
                    // Denominator rects are not stretched; numerator rects grow by the gap only
                    // when a denominator exists.
                    l_HeightDivBar = 0.0f;
                }

                //Clear
                m_LRInter[l_SideNumber].Clear();

                //Full
                Rect l_R;
                int l_Count = m_LRect[l_SideNumber].Count;
                if (l_Count > 0)
                {
                    l_R = m_LRect[l_SideNumber][0];
                    // Moving left by half the width centres the rect on the card's left edge.
                    // Example: cards at x=0 and x=40, each 40 wide, give rects at -20 and 20, and
                    // the closing rect below gives 60.
                    l_R.x -= l_R.width / 2;
                    l_R.height += l_HeightDivBar;   //To merge with the den / num of an other node of brothood, wherever it works : that is where the true trick lies
                    m_LRInter[l_SideNumber].Add(l_R);
                    for (int l_I = 1; l_I < l_Count; l_I++)
                    {
                        l_R = m_LRect[l_SideNumber][l_I];
                        l_R.x -= l_R.width / 2;
                        l_R.height += l_HeightDivBar;   //To merge with the den / num of an other node of brothood, wherever it works : that is where the true trick lies
                        m_LRInter[l_SideNumber].Add(l_R);
                    }
                    // An extra rect centred on the right edge of the last card; it gets no height
                    // extension.
                    l_R = m_LRect[l_SideNumber][l_Count - 1];
                    l_R.x += l_R.width / 2;
                    m_LRInter[l_SideNumber].Add(l_R);
                }
                //If no card, its the end or the beggining of the sub fraction
                else if (l_SideNumber == 1)
                {
                    // With no denominator, a single rect sits just under the first numerator card
                    // and spans to the last card's right edge. Example: first x=10, last x=90 with
                    // w=30 gives width 110.
                    l_R = m_LRect[0][0];
                    l_R.y += l_R.height;

                    int l_SizeDen = m_LRect[0].Count;
                    l_R.width = m_LRect[0][l_SizeDen - 1].x - l_R.x + m_LRect[0][l_SizeDen - 1].width;
                    m_LRInter[l_SideNumber].Add(l_R);
                }
            }

            //Patching the stem fraction.
            if (m_RNum.width > m_RDen.width)
            {
                //The begining
                if (m_LRInter[1][0].x > m_RNum.x)
                {
                    // The right edge stays fixed and the left edge moves out to the numerator's
                    // start. Example: x=50, w=20 with m_RNum.x=30 becomes x=30, w=40.
                    Rect l_R1 = m_LRInter[1][0];
                    l_R1.width = (l_R1.x + l_R1.width) - m_RNum.x;
                    l_R1.x = m_RNum.x;
                    m_LRInter[1][0] = l_R1;
                }
                //The end
                int l_I1 = m_LRInter[1].Count - 1;
                // The last rect is stretched so its right edge reaches the wider row's right edge;
                // rows of equal width skip both patches.
                Rect l_R2 = m_LRInter[1][l_I1];
                if (l_R2.x + l_R2.width < m_RNum.x + m_RNum.width)
                {
                    l_R2.width = m_RNum.x + m_RNum.width - l_R2.x;
                    m_LRInter[1][l_I1] = l_R2;
                }
            }
            if (m_RNum.width < m_RDen.width)
            {
                //The begining
                if (m_LRInter[0][0].x > m_RDen.x)
                {
                    Rect l_R1 = m_LRInter[0][0];
                    l_R1.width = (l_R1.x + l_R1.width) - m_RDen.x;
                    l_R1.x = m_RDen.x;
                    m_LRInter[0][0] = l_R1;
                }
                //The end
                int l_I1 = m_LRInter[0].Count - 1;
                Rect l_R2 = m_LRInter[0][l_I1];
                if (l_R2.x + l_R2.width < m_RDen.x + m_RDen.width)
                {
                    l_R2.width = m_RDen.x + m_RDen.width - l_R2.x;
                    m_LRInter[0][l_I1] = l_R2;
                }
            }
        }
        /// <summary>
        /// Matches by exact Rect equality. Returns a flat index where denominator index i maps to
        /// numerator count minus 1 plus i. Example: 3 numerator rects put denominator rect 0 at 2
        /// and rect 1 at 3. Returns -1 when there is no match.
        /// </summary>
        public int FindRectInter(int _whichSide, Rect _R)
        {
            for (int i = 0, l_I = m_LRInter[_whichSide].Count; i < l_I; i++)
            {
                if (_R == m_LRInter[_whichSide][i])
                {
                    if (_whichSide == 0)
                    {
                        return i;
                    }
                    else
                    {
                        return (m_LRInter[0].Count - 1) + i;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// True when the row has no rects, or when _R equals its first or last rect.
        /// </summary>
        public bool InterIsOnBorder(int _whichSide, Rect _R)
        {
            int l_Count = m_LRInter[_whichSide].Count;
            if (l_Count == 0)
            {
                return true;
            }
            if (_R == m_LRInter[_whichSide][0])
            {
                return true;
            }
            if (_R == m_LRInter[_whichSide][l_Count - 1])
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Must run before CardIsOnTheLeft or ToString can reflect the current elements; DrawCard
        /// calls it first.
        /// </summary>
        public void ComputeLNumDen()
        {
            m_LNumDen[0].Clear();
            m_LNumDen[1].Clear();
            for (int i = 0; i < elements.Count; i++)
            {
                int l_side = elements[i].positive ? 0 : 1;
                m_LNumDen[l_side].Add(elements[i].card);
            }
        }
        /// <summary>
        /// Uses reference equality with the first card of either row. DrawCard uses it to give
        /// those cards full width, while every later card counts only its unhidden fraction.
        /// </summary>
        public bool CardIsOnTheLeft(Card _Card)
        {
            if(m_LNumDen[0].Count > 0)
            {
                if(_Card == m_LNumDen[0][0])
                {
                    return true;
                }
            }
            if (m_LNumDen[1].Count > 0)
            {
                if (_Card == m_LNumDen[1][0])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Works in five passes: sizing, cards marked isBehind drawn left to right, shadows and
        /// faces drawn right to left, then the cached rects, the multiply buttons and the division
        /// bar. The reverse passes paint earlier cards last, so they appear over the right-hand
        /// neighbours they overlap.
        /// </summary>
        public override void DrawCard(Vector2 _where, Vector2 _zoom)
        {
            ComputeLNumDen();

            ComputeZoomGlobal(_zoom);

            float l_Width, l_Height;
            int l_side, l_i;

            float l_separator = 0;
            float l_OffsetForMidFraction = 0;
            float l_InterBarre = CardMultiplicationDivisionUtility.InterBarre * GUIUtility.GetScreenRefRatio();

            float[] l_DenNumFull = new float[2];
            l_DenNumFull[0] = l_DenNumFull[1] = l_separator;

            float[] l_maxheight = new float[2];
            l_maxheight[0] = l_maxheight[1] = 0;


            // Row width adds each card at full width if it is first in its row, otherwise at (1 -
            // |percentageBehindX|) of its width. Example: 40 and 40 with the second at 0.25 give
            // 70. The tallest card sets the row height.
            for (l_i = 0; l_i < elements.Count; l_i++)
            {
                l_side = elements[l_i].positive ? 0 : 1;

                l_Width = elements[l_i].card.GetLocalWidth();
                if (!CardIsOnTheLeft(elements[l_i].card))
                {
                    l_Width *= (1 - Math.Abs(elements[l_i].card.percentageBehindX));
                }
                l_DenNumFull[l_side] += l_Width;

                if (l_maxheight[l_side] < elements[l_i].card.GetLocalHeight())
                {
                    l_maxheight[l_side] = elements[l_i].card.GetLocalHeight();
                }
            }


            // The local box is as wide as the wider row and as tall as both rows plus the
            // InterBarre gap.
            localRect.width = Mathf.Max(l_DenNumFull[0], l_DenNumFull[1]) + l_separator + l_OffsetForMidFraction;
            localRect.height = l_maxheight[0] + l_maxheight[1] + l_separator * 2 + l_InterBarre;

            globalRect = new Rect(_where.x + localRect.x * _zoom.x, _where.y + localRect.y * _zoom.y, localRect.width * globalScale.x, localRect.height * globalScale.y);

            float l_NumW = l_DenNumFull[0];
            float l_DenW = l_DenNumFull[1];

            float l_OffsetX0 = 0;
            float l_OffsetX1 = 0;
            // The narrower row is centred by half the difference. Example: numerator 100 and
            // denominator 60 give the denominator an offset of 20.
            if (l_NumW > l_DenW)
            {
                l_OffsetX1 = (l_NumW - l_DenW) / 2;
            }
            else
            {
                l_OffsetX0 = (l_DenW - l_NumW) / 2;
            }



            //m_RNum
            m_RNum.x = globalRect.x + (l_separator + l_OffsetX0) * globalScale.x;
            m_RNum.width = l_DenNumFull[0] * globalScale.x;
            m_RNum.height = l_maxheight[0] * globalScale.y;
            // Moves the numerator down by half the height lost to the screen ratio. Example:
            // height 50 with ratio 0.8 gives y + 5.
            float l_redHeight = m_RNum.height * GUIUtility.GetScreenRefRatio();
            m_RNum.y = globalRect.y + (m_RNum.height - l_redHeight) / 2.0f;


            //m_RDen
            m_RDen.x = globalRect.x + (l_separator + l_OffsetX1) * globalScale.x;
            m_RDen.y = globalRect.y + (l_maxheight[0] + l_InterBarre) * globalScale.y;
            m_RDen.width = l_DenNumFull[1] * globalScale.x;
            m_RDen.height = l_maxheight[1] * globalScale.y;



            // From here on the numerator height is divided by the screen ratio, and l_Top[1] below
            // uses this divided value.
            l_maxheight[0] /= GUIUtility.GetScreenRefRatio();

            // Cursors restart at each row's centring offset, in local units.
            l_DenNumFull[0] = l_separator + l_OffsetX0;
            l_DenNumFull[1] = l_separator + l_OffsetX1;
            float[] l_Top = new float[2];
            l_Top[0] = l_separator;
            l_Top[1] = l_maxheight[0] + l_InterBarre;

            // Second pass: only cards marked isBehind are drawn, moved by their
            // percentageBehindX/Y share of their own size. The cursor still advances for every
            // card, using the same widths as the first pass.
            for (l_i = 0; l_i < elements.Count; l_i++)
            {
                l_side = elements[l_i].positive ? 0 : 1;

                l_Width = elements[l_i].card.GetLocalWidth();
                l_Width *= elements[l_i].card.percentageBehindX * globalScale.x;

                l_Height = elements[l_i].card.GetLocalHeight();
                l_Height *= elements[l_i].card.percentageBehindY * globalScale.y;

                Vector2 l_Where = new Vector2(globalRect.x + l_DenNumFull[l_side] * globalScale.x + l_Width, globalRect.y + l_Top[l_side] * globalScale.y + l_Height);

                if (elements[l_i].card.isBehind)
                {
                    elements[l_i].card.DrawCard(l_Where, globalScale);
                }

                if (!CardIsOnTheLeft(elements[l_i].card))
                {
                    l_DenNumFull[l_side] += elements[l_i].card.GetLocalWidth() * (1 - Math.Abs(elements[l_i].card.percentageBehindX));
                }
                else
                {
                    l_DenNumFull[l_side] += elements[l_i].card.GetLocalWidth();
                }
            }



            l_Top = new float[2];
            l_Top[0] = l_separator;
            l_Top[1] = l_maxheight[0] + l_InterBarre;

            // The cursors now sit at each row's right end; they are saved so the face pass can
            // walk back from the same point.
            float l_backupnum = l_DenNumFull[0];
            float l_backupden = l_DenNumFull[1];
            // Walking backwards and subtracting each width recovers every card's left x, so the
            // shadows line up with the faces drawn next.
            for (l_i = elements.Count - 1; l_i >= 0; l_i--)
            {
                l_side = elements[l_i].positive ? 0 : 1;

                l_Width = elements[l_i].card.GetLocalWidth();
                if (!CardIsOnTheLeft(elements[l_i].card))
                {
                    l_Width *= (1 - Math.Abs(elements[l_i].card.percentageBehindX));
                }
                l_DenNumFull[l_side] -= l_Width;

                if (!elements[l_i].card.isBehind)
                {
                    elements[l_i].card.DrawShadow(new Vector2(globalRect.x + l_DenNumFull[l_side] * globalScale.x, globalRect.y + l_Top[l_side] * globalScale.y), globalScale);
                }
            }

            l_DenNumFull[0] = l_backupnum;
            l_DenNumFull[1] = l_backupden;
            // Faces use exactly the shadow positions; cards marked isBehind were already drawn in
            // the second pass.
            for (l_i = elements.Count - 1; l_i >= 0; l_i--)
            {
                l_side = elements[l_i].positive ? 0 : 1;


                l_Width = elements[l_i].card.GetLocalWidth();
                if (!CardIsOnTheLeft(elements[l_i].card))
                {
                    l_Width *= (1 - Math.Abs(elements[l_i].card.percentageBehindX));
                }
                l_DenNumFull[l_side] -= l_Width;

                if (!elements[l_i].card.isBehind)
                {
                    elements[l_i].card.DrawCardOnly(new Vector2(globalRect.x + l_DenNumFull[l_side] * globalScale.x, globalRect.y + l_Top[l_side] * globalScale.y), globalScale);
                }
            }

            m_LRect[0].Clear();
            m_LRect[1].Clear();
            m_LShowButton[0].Clear();
            m_LShowButton[1].Clear();


            for (l_i = 0; l_i < elements.Count; l_i++)
            {
                l_side = elements[l_i].positive ? 0 : 1;

                // Rects come from each card's visible rect after this frame's draw, so
                // ComputeLRectInter sees the current positions.
                Rect LRectChild = elements[l_i].card.GetVisibleCardRect();
                m_LRect[l_side].Add(LRectChild);

                bool l_show = true;
                if (elements[l_i].card.percentageBehindX != 0)
                {
                    l_show = false;
                }

                m_LShowButton[l_side].Add(l_show);
            }

            //Draw multiply buttons
            for (int twice = 0; twice < 2; twice++)
            {
                for (l_i = 0; l_i < m_LRect[twice].Count - 1; l_i++)
                {
                    bool l_False = m_LShowButton[twice][l_i + 1];
                    if (l_i == 0)
                    {
                        if (!m_LShowButton[twice][0])
                        {
                            l_False = false;
                        }
                    }

                    if (l_False && CardMultiplicationDivisionUtility.CanDrawMultiplyButton())
                    {
                        DrawMultiplyBoutonBetween(m_LRect[twice][l_i], m_LRect[twice][l_i + 1]);
                    }
                }
            }

            // The bar is drawn only when the denominator has cards.
            if (m_LRect[1].Count > 0)
            {
                if (CardMultiplicationDivisionUtility.CanDrawDivisionBar())
                {
                    DrawDivisionBarBetween(m_RNum, m_RDen);
                }
            }
        }

        private Rect DrawMultiplyBoutonBetween(Rect _RLeft, Rect _RRight)
        {
            return CardMultiplicationDivisionUtility.DrawMultiplyButtonBetween(_RLeft, _RRight, globalScale);
        }

        private void DrawDivisionBarBetween(Rect _RNum, Rect _RDen)
        {
            m_MultDivResources.DrawDivisionBarBetween(_RNum, _RDen, globalScale);
        }

        /// <summary>
        /// A missing numerator is shown as "1" centred over the denominator. The bar is a 2 px line
        /// texture placed 5 px above the denominator row and spans the wider row; its coordinates
        /// are cut to whole numbers.
        /// </summary>
        public override void DrawEquation(Vector2 position, SpriteFont font, Color color, float depth)
        {
            base.DrawEquation(position, font, color, depth);

            Vector2 l_PosNum = GetOneSideSize(font, true);
            Vector2 l_PosDen = GetOneSideSize(font, false);
            Vector2 l_Full;
            l_Full.x = Mathf.Max(l_PosNum.x, l_PosDen.x);
            l_Full.y = l_PosNum.y + l_PosDen.y + 5;

            Vector2 l_Where = position;

            if (l_PosNum.x != 0)
            {
                // Centres the numerator over the wider row. Example: numerator 60 and denominator
                // 100 give an offset of 20.
                l_Where.x += (l_Full.x - l_PosNum.x) / 2;
                DrawALineOfNumber(true, l_Where, font, color, depth);
            }
            else
            {
                string l_StringNUm = "1";
                Vector2 l_SizeNumI = font.MeasureString(l_StringNUm);
                l_Where.x += (l_Full.x - l_SizeNumI.x) / 2;
                GUI.Label(new Rect(l_Where.x, l_Where.y, 100, 50), l_StringNUm);
            }

            if (l_PosDen.x != 0)
            {
                l_Where = position;
                l_Where.x += (l_Full.x - l_PosDen.x) / 2;
                l_Where.y += l_PosNum.y + 5;
                DrawALineOfNumber(false, l_Where, font, color, depth);
                GUI.DrawTexture(new Rect { x = (int)position.x,
                                    y = (int)l_Where.y - 5,
                                    width = (int)l_Full.x,
                                    height = 2}, GetLineTexture());
            }

        }
        /// <summary>
        /// Width adds each card's equation width plus one sign width between neighbours; height is
        /// the tallest card. Example: widths 10, 20, 10 with sign width 8 give 56. An empty row
        /// gives (0, 0).
        /// </summary>
        public Vector2 GetOneSideSize(SpriteFont _f, bool _IsPositiv)
        {
            Vector2 l_SizeMult = _f.MeasureString(m_MultSign);

            Vector2 l_OneSideSize = new Vector2();
            bool l_First = true;
            foreach (EquationGroupElement item in elements)
            {
                if (item.positive == _IsPositiv)
                {
                    if (!l_First)
                    {
                        l_OneSideSize.x += l_SizeMult.x;
                    }
                    l_First = false;
                    Vector2 l_SizeNow = item.card.GetEquationSize(_f);
                    l_OneSideSize.x += l_SizeNow.x;
                    l_OneSideSize.y = Mathf.Max(l_OneSideSize.y, l_SizeNow.y);
                }
            }
            return l_OneSideSize;
        }
        /// <summary>
        /// Uses the same formula as l_Full in DrawEquation, including the 5 px gap even when one
        /// row is empty.
        /// </summary>
        public override Vector2 GetEquationSize(SpriteFont spriteFont)
        {
            Vector2 l_PosNum = GetOneSideSize(spriteFont, true);
            Vector2 l_PosDen = GetOneSideSize(spriteFont, false);
            return new Vector2
            {
                x = Mathf.Max(l_PosNum.x, l_PosDen.x),
                y = l_PosNum.y + l_PosDen.y + 5
            };
        }
        /// <summary>
        /// Counts elements IsIdentical to _Card in both rows, and also searches nested
        /// CardGroupMult elements recursively. A nested group that matches is counted and also
        /// searched.
        /// </summary>
        public int CountCard(Card _Card)
        {
            int l_count = 0;
            foreach (EquationGroupElement item in elements)
            {
                if (item.card.IsIdentical(_Card))
                {
                    l_count++;
                }
                if (item.card.GetType().Equals(typeof(CardGroupMult)))
                {
                    l_count += ((CardGroupMult)item.card).CountCard(_Card);
                }
            }
            return l_count;
        }

        /// <summary>
        /// Returns true only when IsIdentical holds; every other path ends in false.
        /// </summary>
        public override bool IsSameValue(Card card)
        {
            if (IsIdentical(card))
            {
                return true;
            }
            CardGroupMult l_cgm = card as CardGroupMult;

            if (l_cgm == null || l_cgm.CountPositiv() != this.CountPositiv())
            {
                return false;
            }
            int child = l_cgm.CountNegativ();
            int parent = this.CountNegativ();
            return false;
        }

        /// <summary>
        /// Compares the group with one card. Number cards equal to 1 are skipped and each -1 flips
        /// the parity. Every other card must sit in the numerator and match _src. Example: [-1, a]
        /// compared with a gives one flip, so OppositeSign. An empty group gives SameSign.
        /// </summary>
        public Card.ComparedAbsoluteValue CompareAbsoluteValue_LL(CardElementString _src)
        {
            //One over under that counter algo
            //Annoying case : : (d*f/(d*e) ==_fe
            int l_count = 0;

            foreach (EquationGroupElement item in elements)
            {
                //To avoid the gauffre problem
                if (item.card.GetType().Equals(typeof(CardElementNumber)))
                {
                    if (((CardElementNumber)item.card).Value == 1)
                        continue;
                    if (((CardElementNumber)item.card).Value == -1)
                    {
                        ++l_count;
                        continue;
                    }
                }



                // Any non-unit card in the denominator makes the quotient differ from a single
                // card.
                if (item.positive == false)
                {
                    return Card.ComparedAbsoluteValue.DifferentValue;
                }
                Card.ComparedAbsoluteValue l_res = item.card.CompareAbsoluteValue(_src);
                if (l_res == Card.ComparedAbsoluteValue.DifferentValue)
                {
                    return Card.ComparedAbsoluteValue.DifferentValue;
                }
                if (l_res == Card.ComparedAbsoluteValue.OppositeSign)
                {
                    ++l_count;
                }
            }

            if (l_count % 2 == 0)
            {
                return Card.ComparedAbsoluteValue.SameSign;
            }
            else
            {
                return Card.ComparedAbsoluteValue.OppositeSign;
            }
        }
        /// <summary>
        /// Pairs each element of _src with a different, not yet used element of this in the same
        /// row. The result is DifferentValue if any element of _src finds no partner. Elements of
        /// this that stay unpaired do not cause a failure here.
        /// </summary>
        public Card.ComparedAbsoluteValue CompareAbsoluteValue_LL(CardGroupMult _src)
        {
            //One over under that counter algo
            int l_count = 0;

            //Init m_LIdenticTrue
            List<bool> m_LIdenticTrue = new List<bool>();
            foreach (EquationGroupElement item in elements)
            {
                m_LIdenticTrue.Add(false);
            }

            //Count -1 in LL
            foreach (EquationGroupElement item in elements)
            {
                if (item.card.GetType().Equals(typeof(CardElementNumber)))
                {
                    if (((CardElementNumber)item.card).Value == -1)
                    {
                        ++l_count;
                        continue;
                    }
                }
            }

            bool l_trueFound = false;


            // A -1 in _src also flips the parity. Example: with one -1 in this, a match that
            // reports OppositeSign brings the count to 2, so the result is SameSign.
            foreach (EquationGroupElement item in _src.elements)
            {
                if (item.card.GetType().Equals(typeof(CardElementNumber)))
                {
                    if (((CardElementNumber)item.card).Value == 1)  //To avoid the gauffre problem
                        continue;
                    if (((CardElementNumber)item.card).Value == -1)
                    {
                        ++l_count;
                        continue;
                    }
                }

                l_trueFound = false;
                // The loop stops at the first match, so each element of _src marks one element of
                // this.
                for (int i = 0; i < elements.Count; i++)
                {

                    if (m_LIdenticTrue[i] == false)
                    {
                        EquationGroupElement l_eElem = this.elements[i];
                        if (item.positive == l_eElem.positive)
                        {
                            Card.ComparedAbsoluteValue l_cav = item.card.CompareAbsoluteValue(l_eElem.card);
                            if (l_cav != Card.ComparedAbsoluteValue.DifferentValue)
                            {
                                l_trueFound = true;
                                if (l_cav == Card.ComparedAbsoluteValue.OppositeSign)
                                {
                                    l_count++;
                                }
                                m_LIdenticTrue[i] = true;
                                break;
                            }
                        }
                    }
                }
                if (l_trueFound == false)
                {
                    return Card.ComparedAbsoluteValue.DifferentValue;
                }
            }

            if (l_count % 2 == 0)
            {
                return Card.ComparedAbsoluteValue.SameSign;
            }
            else
            {
                return Card.ComparedAbsoluteValue.OppositeSign;
            }
        }
        /// <summary>
        /// Number cards are sent to the single-card overload as CardElementString, which relies on
        /// that inheritance. For groups, both directions must succeed and agree, so elements left
        /// unpaired on one side are caught by the reverse check.
        /// </summary>
        public override Card.ComparedAbsoluteValue CompareAbsoluteValue(Card card)
        {
            if (card.GetType().Equals(typeof(CardElementString)) || card.GetType().Equals(typeof(CardElementNumber)))
            {
                return CompareAbsoluteValue_LL((CardElementString)card);
            }

            if (!card.GetType().Equals(typeof(CardGroupMult)))
            {
                return Card.ComparedAbsoluteValue.DifferentValue;
            }
            CardGroupMult l_eSrc = (CardGroupMult)card;
            Card.ComparedAbsoluteValue l_Forward = CompareAbsoluteValue_LL(l_eSrc);
            if (l_Forward == Card.ComparedAbsoluteValue.DifferentValue)
            {
                return Card.ComparedAbsoluteValue.DifferentValue;
            }
            Card.ComparedAbsoluteValue l_Backward = l_eSrc.CompareAbsoluteValue_LL(this);
            if (l_Backward == Card.ComparedAbsoluteValue.DifferentValue || l_Forward != l_Backward)
            {
                return Card.ComparedAbsoluteValue.DifferentValue;
            }
            return l_Forward;
        }
        /// <summary>
        /// For a group target, it compares element counts after subtracting the -1 cards that
        /// CountCard finds, including those inside nested groups. Example: 3 elements with one -1
        /// against 2 with none gives 2 == 2, so true. Any other target passes only if this has
        /// exactly two elements, one of which is identical to CardMinusOne, and the target has
        /// isRecto false.
        /// </summary>
        public bool VerifyGoodSolution(Card _BestSolution)
        {
            if (_BestSolution.GetType().Equals(typeof(CardGroupMult)))
            {
                CardElementNumber l_CEN = new CardElementNumber(-1, CardPrototype.CardType.Letter);
                int l_TC = elements.Count - CountCard(l_CEN);
                CardGroupMult l_CGM = (CardGroupMult)_BestSolution;
                int l_BC = l_CGM.elements.Count - l_CGM.CountCard(l_CEN);
                return l_TC == l_BC;
            }
            else
            {
                if (elements.Count == 2 && _BestSolution.isRecto == false)
                {
                    if (CountCard(CardPrototypeBank.CardMinusOne) == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Folds all number factors into one: numerator values multiply and denominator values
        /// divide, e.g. 6 over 3 gives 2. The result is stored with its sign in the numerator, e.g.
        /// 2 times -3 gives -6. A folded value of exactly 1 adds no card. A
        /// 0 in the denominator divides by zero and yields an infinite float with no error.
        /// </summary>
        public override void ComputeNumbers()
        {
            Type type = typeof(CardElementNumber);
            List<int> l_IndexToRemove = new List<int>();
            float l_nbMul = 1.0f;
            // The folded card takes the type of the last number card met; this default takes
            // effect only when no number card is present, and then nothing is added.
            CardPrototype.CardType l_cardtype = CardPrototype.CardType.Pokemon;
            int l_elementsCount = elements.Count();
            for (int i = 0; i < l_elementsCount; i++)
            {
                EquationGroupElement element = elements[i];
                // Exact type match, so only plain CardElementNumber cards are folded.
                if (element.card.GetType().Equals(type))
                {
                    l_cardtype = ((CardElementNumber)element.card).type;
                    l_IndexToRemove.Add(i);
                    float l_v = ((CardElementNumber)element.card).Value;
                    if (!element.positive)
                    {
                        l_nbMul /= l_v;
                    }
                    else
                    {
                        l_nbMul *= l_v;
                    }
                }
            }
            // Removing from the highest index down keeps the stored lower indices valid.
            for (int i = l_IndexToRemove.Count() - 1; i >= 0; i--)
            {
                elements.RemoveAt(l_IndexToRemove[i]);
            }
            if (l_nbMul != 1)
            {
                EquationGroupElement l_eToga = new EquationGroupElement();
                l_eToga.card = new CardElementNumber(l_nbMul, l_cardtype);
                l_eToga.positive = true;
                elements.Add(l_eToga);
            }
        }
        /// <summary>
        /// Swaps numerator and denominator by flipping each flag, turning a/b into b/a; the order
        /// of the elements is unchanged.
        /// </summary>
        public override void Invert()
        {
            int l_elementsCount = elements.Count();
            for (int i = 0; i < l_elementsCount; i++)
            {
                EquationGroupElement element = elements[i];
                element.positive = !element.positive;
            }
        }

        /// <summary>
        /// Negating one factor negates the whole product, so only the first element changes. This
        /// group is changed and returned, and an empty group is returned unchanged.
        /// </summary>
        public override Card Negate()
        {
            if (elements.Count() > 0)
            {
                EquationGroupElement l_FirstElement = elements[0];
                l_FirstElement.card = l_FirstElement.card.Negate();
            }
            return this;
        }
        /// <summary>
        /// An additive child is bracketed when it has more than one term or a single negative term.
        /// This method only ever sets the flag; it never clears it.
        /// </summary>
        public override void CheckBrackets()
        {
            base.CheckBrackets();
            foreach (EquationGroupElement item in elements)
            {
                if (item.card.GetType().Equals(typeof(CardGroupAdd)))
                {
                    CardGroupAdd l_CardGroupAdd = (CardGroupAdd)item.card;
                    if (l_CardGroupAdd.elements.Count() > 1)
                    {
                        item.card.showBracket = true;
                    }
                    else if (l_CardGroupAdd.elements.Count() == 1 && !(l_CardGroupAdd.elements[0].positive))
                    {
                        item.card.showBracket = true;
                    }
                }
            }
        }

        /// <summary>
        /// Cancels one pair per call: the first two equal number values found in opposite rows. The
        /// second card is removed and the first becomes 1 in the numerator. Example: 6 over 6
        /// becomes 1. Returning right after the removal means the cached l_Count is never used on
        /// the shortened list.
        /// </summary>
        public override bool SimplifyOneIdenticNumberInMult()
        {
            Type type = typeof(CardElementNumber);
            int l_Count = elements.Count;
            for (int i = 0; i < l_Count; i++)
            {
                EquationGroupElement l_Item1 = elements[i];
                for (int j = i + 1; j < l_Count; j++)
                {
                    EquationGroupElement l_Item2 = elements[j];
                    if (l_Item1.card.GetType().Equals(type) && l_Item2.card.GetType().Equals(type) && ((CardElementNumber)l_Item1.card).Value == ((CardElementNumber)l_Item2.card).Value && l_Item1.positive != l_Item2.positive)
                    {
                        elements.Remove(l_Item2);
                        ((CardElementNumber)l_Item1.card).Value = 1;
                        l_Item1.positive = true;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Drops number cards of value 1 from either row, since multiplying or dividing by 1
        /// changes nothing; removal runs from the end so the stored indices stay valid.
        /// </summary>
        public override void MultRemoveOne()
        {
            base.MultRemoveOne();
            Type type = typeof(CardElementNumber);
            List<int> l_IndexToRemove = new List<int>();
            int l_elementsCount = elements.Count();
            for (int i = 0; i < l_elementsCount; i++)
            {
                EquationGroupElement element = elements[i];
                if (element.card.GetType().Equals(type) && ((CardElementNumber)element.card).Value == 1)
                {
                    l_IndexToRemove.Add(i);
                }
            }

            for (int i = l_IndexToRemove.Count() - 1; i >= 0; i--)
            {
                elements.RemoveAt(l_IndexToRemove[i]);
            }
        }
        /// <summary>
        /// Splices a nested group's elements in its place, keeping their order. Example: [x, G]
        /// with G = [b, /c]: inserting c and then b at index 2 gives [x, G, b, c], and removing G
        /// leaves [x, b, c].
        /// </summary>
        private void RemoveMultChild(int ChildNumber)
        {
            EquationGroupElement eChild = elements[ChildNumber];
            CardGroupMult cgmToRemove = (CardGroupMult)eChild.card;
            bool l_Pos = eChild.positive;
            for (int j = cgmToRemove.elements.Count - 1; j >= 0; j--)
            {
                EquationGroupElement l_eElem = cgmToRemove.elements[j];
                // A nested group in the denominator flips each spliced element, so a/(b/c) becomes
                // a*c/b. The element objects are moved and their flags changed, not copied.
                if (l_Pos == false)
                {
                    l_eElem.positive = !l_eElem.positive;
                }
                this.elements.Insert(ChildNumber + 1, l_eElem);
            }
            this.elements.RemoveAt(ChildNumber);
        }
        /// <summary>
        /// The scan restarts after every splice because the list has shifted. Groups brought up by
        /// a splice are flattened on later rounds, until no direct CardGroupMult element is left.
        /// </summary>
        public void MultRemoveChildMult()
        {
            Type type = typeof(CardGroupMult);
            bool l_Found = true;
            while (l_Found)
            {
                l_Found = false;
                for (int i = 0; i < elements.Count; i++)
                {
                    if (elements[i].card.GetType().Equals(type))
                    {
                        RemoveMultChild(i);
                        l_Found = true;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Prints m_LNumDen as of the last ComputeLNumDen, which can differ from elements changed
        /// since then.
        /// </summary>
        public override string ToString()
        {
            StringBuilder l_SB = new StringBuilder("CardGroup: ");
            l_SB.Append(base.ToString());
            ToStringNumDem(l_SB, "Num:", m_LNumDen[0]);
            ToStringNumDem(l_SB, "Den:", m_LNumDen[1]);

            return l_SB.ToString();
        }

        /// <summary>
        /// Appends the label followed by the cards separated by commas; a null list adds only the
        /// label.
        /// </summary>
        private void ToStringNumDem(StringBuilder _Builder, string _Text, List<Card> _Expression)
        {
            _Builder.Append(" ").Append(_Text).Append(" ");
            bool l_First = true;
            if (_Expression != null)
            {
                foreach (Card l_Item in _Expression)
                {
                    if (!l_First)
                    {
                        _Builder.Append(", ");
                    }
                    l_First = false;
                    _Builder.Append(l_Item);
                }
            }
        }
    }
}
