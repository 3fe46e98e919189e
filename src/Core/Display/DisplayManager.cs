/*
 * Lays out the cards of a card group inside a board rectangle and queues the moves that take them
 * there. SetBoardAndEquation copies each card's visible rectangle, padded by a gap, into a
 * MovingRect. ComputeDisplay then handles the layout: on a normal board it runs a fixed number of
 * steps in which board edges and close neighbours push and shrink each rectangle, and on a board
 * of zero height it packs the cards in one row. CreateAction then adds a zoom action to the
 * ActionManager for each card whose target differs enough from its current state. Each call reads
 * what the previous one wrote, so the order matters.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Display
{
    public class DisplayManager
    {
        /// <summary>
        /// Holds one card's padded rectangle and the pressure on each of its sides for the current
        /// step. Pressure from the left moves the rect right, and pressure on two opposite sides
        /// shrinks it.
        /// </summary>
        private class MovingRect
        {
            public Rect rect;
            public Card card;
            public Vector2 originalSize;
            public float influenceLeft;
            public float influenceRight;
            public float influenceTop;
            public float influenceBottom;

            /// <summary>
            /// Must run before each step, because the Add methods only add to the influences.
            /// </summary>
            public void ResetInfluence()
            {
                influenceLeft = influenceRight = influenceTop = influenceBottom = 0.0f;
            }

            private void AddBoardInfluenceX(Rect board)
            {
                if (rect.x < board.x)
                {
                    // Adds the overhang past the board edge plus 5, tripled. A rect starting 10
                    // left of the board adds 3 · (10 + 5) = 45 to influenceLeft.
                    influenceLeft += 3f * (board.x + 5 - rect.x);
                }

                if (rect.x + rect.width > board.x + board.width)
                {
                    influenceRight += 3f * (rect.x + rect.width - board.x - board.width + 5);
                }
            }

            private void AddBoardInfluenceY(Rect board)
            {
                if (rect.y < board.y)
                {
                    influenceTop += 3f * (board.y + 5 - rect.y);
                }

                if (rect.y + rect.height > board.y + board.height)
                {
                    influenceBottom += 3f * (rect.y + rect.height - board.y - board.height + 5);
                }
            }

            public void AddBoardInfluence(Rect board)
            {
                AddBoardInfluenceX(board);
                AddBoardInfluenceY(board);
            }

            private void AddCardInfluenceX(ref float interLeft, ref float interRight, Rect neighbour, bool isAfterInList)
            {
                // The neighbour counts as being on the right when its center lies further right.
                // When the centers are equal, a neighbour later in the list counts as the right
                // one. The value kept is the overlap plus cardMinGap, so rects closer than 25 also
                // push: a rect at x 0 with width 100 and a neighbour at x 90 give 100 − 90 + 25 =
                // 35.
                if ((rect.x + rect.width / 2.0f < neighbour.x + neighbour.width / 2.0f) || ((rect.x + rect.width / 2.0f == neighbour.x + neighbour.width / 2.0f) && isAfterInList))
                {
                    float trueInter = (rect.x + rect.width) - (neighbour.x) + cardMinGap;
                    if (trueInter > 0.0f)
                        interRight = trueInter;
                }
                else
                {
                    float trueInter = (neighbour.x + neighbour.width) - (rect.x) + cardMinGap;
                    if (trueInter > 0.0f)
                        interLeft = trueInter;
                }
            }

            private void AddCardInfluenceY(ref float InterTop, ref float InterBottom, Rect _Neighbour, bool _IsAfterInList)
            {
                // The tie test inverts isAfterInList compared with the X version.
                if ((rect.y + rect.height / 2.0f < _Neighbour.y + _Neighbour.height / 2.0f) || ((rect.y + (rect.height / 2.0f) == _Neighbour.y + (_Neighbour.height / 2.0f)) && !_IsAfterInList))
                {
                    float trueInter = (rect.y + rect.height) - (_Neighbour.y) + cardMinGap;
                    if (trueInter > 0.0f)
                        InterBottom = trueInter;
                }
                else
                {
                    float trueInter = (_Neighbour.y + _Neighbour.height) - (rect.y) + cardMinGap;
                    if (trueInter > 0.0f)
                        InterTop = trueInter;
                }
            }

            public void AddCardInfluence(Rect neighbour, bool isAfterInList)
            {
                float interLeft = 0f;
                float interRight = 0f;
                float interTop = 0f;
                float interBottom = 0f;
                
                                AddCardInfluenceX(ref interLeft, ref interRight, neighbour, isAfterInList);
                AddCardInfluenceY(ref interTop, ref interBottom, neighbour, isAfterInList);

                // Each axis push is weighted by the overlap on the other axis, so rects that do
                // not meet vertically do not push sideways. For example, interRight 35 and
                // interBottom 50 on a 100 × 200 rect give yRatio 0.25 and xRatio 0.35, which add
                // 8.75 on the right and 17.5 at the bottom.
                float yRatio = (interTop + interBottom) / rect.height;
                float xRatio = (interRight + interLeft) / rect.width;

                influenceRight += interRight * yRatio;
                influenceLeft += interLeft * yRatio;
                influenceTop += interTop * xRatio;
                influenceBottom += interBottom * xRatio;
            }

            public void DoMove(float alphaMove, float alphaZoom, Rect board)
            {
                // A zero-height board is a row: y is reset to the board's y, and vertical
                // squeezing is turned off further down.
                bool IsLine = board.height == 0;
                float diffX = influenceLeft - influenceRight;
                rect.x += diffX * alphaMove;
                float diffY = influenceTop - influenceBottom;
                if (IsLine)
                    rect.y = board.y;
                rect.y += diffY * alphaMove;


                // Pressure on both opposite sides is a squeeze, and the weaker side sets its
                // strength.
                float zoomX = Mathf.Min(influenceLeft, influenceRight);
                float zoomY = Mathf.Min(influenceTop, influenceBottom);

                if (IsLine)
                    zoomY = 0;

                float Zoom = 0.0f;

                float OldWidth = rect.width;
                float OldHeight = rect.height;

                // With no squeeze, a rect narrower than its original width grows back by alphaZoom
                // of the remaining ratio. Width 100, original 200 and alphaZoom 0.01 give a factor
                // of 1 + 1 · 0.01 = 1.01. A rect already at full size takes the other branch with
                // Zoom 0 and keeps its size.
                if (zoomX == 0 && zoomY == 0 && rect.width < originalSize.x)
                {
                    Zoom = originalSize.x / rect.width;
                    rect.width *= ((Zoom - 1) * alphaZoom + 1);
                    rect.height *= ((Zoom - 1) * alphaZoom + 1);
                }
                else
                {
                    Zoom = Mathf.Max(zoomX, zoomY);
                    // Dividing by the smaller side gives the larger fraction. Both sides are
                    // scaled by that one fraction, so the aspect ratio holds.
                    float zoomW = (((Zoom * alphaZoom) / rect.width));
                    float zoomH = (((Zoom * alphaZoom) / rect.height));
                    float zoom = Mathf.Max(zoomH, zoomW);

                    rect.width *= (1 - zoom);
                    rect.height *= (1 - zoom);
                }
                // Recenters after the resize, so the rect grows or shrinks about its middle.
                rect.x -= (rect.width - OldWidth) / 2f;
                rect.y -= (rect.height - OldHeight) / 2f;
            }
        }

        //*******************************************************

        private readonly ActionManager actionManager;

        private Rect board;
        /// <summary>
        /// The start and end weights are equal, so every iteration uses alpha 0.1.
        /// </summary>
        private const float alphaStart = 0.1f;
        private const float alphaEnd = 0.1f;
        private const int iterations = 100;

        //********************************
        //  Le Déplacement

        private const float alphaMove = 1.0f;
        /// <summary>
        /// Zoom moves ten times slower than position: 0.01 against 0.1 in each step.
        /// </summary>
        private const float alphaZoom = 0.1f;

        private const float boardFact = 3.0f;

        //********************************
        // Debug

        private Texture2D debugTexture;

        //********************************
        // Parametres

        private const float boardMinGap = 5f;
        private const float cardMinGap = 25f;
        /// <summary>
        /// Static and rewritten by SetBoardAndEquation, so the latest call sets the padding for
        /// every instance. CreateAction and the row layout take the same padding off again.
        /// </summary>
        private static float minGap = 15f;
        
        private const float MaxLineY = 240f;

        /// <summary>
        /// Holds indices into movingRects sorted by center x. Line_ComputeOrder fills it.
        /// </summary>
        private int[] lineOrders;

        private readonly List<MovingRect> movingRects = new List<MovingRect>();

        //**************************************
        //   Les méthodes

        public DisplayManager(ActionManager actionManager)
        {
            this.actionManager = actionManager;
        }

        /// <summary>
        /// Gives the distance from a point to a rectangle as the larger of the two axis distances,
        /// and a negative value when the point is inside. For the point (0, 0) and a rect at x 10,
        /// y −5, size 20 by 10: x gives max(10, −30) = 10, y gives max(−5, −5) = −5, and the result
        /// is 10.
        /// </summary>
        public static float SquareDist(Vector2 position, Rect rect)
        {
            float distXleft = rect.x - position.x;
            float distXright = position.x - (rect.x + rect.width);
            float distX = Mathf.Max(distXleft, distXright);

            float distYup = rect.y - position.y;
            float distYdown = position.y - (rect.y + rect.height);
            float distY = Mathf.Max(distYup, distYdown);

            return Mathf.Max(distX, distY);
        }

        /// <summary>
        /// Samples points every 50 units, starting 25 inside rect, and returns the one whose
        /// nearest obstacle is furthest away; an obstacle is either an edge of rect or any rect in
        /// rects. A zero-height rect is treated as a row, so only x is sampled. If rect is no wider
        /// than 25, no point is sampled and the result lies one unit left of rect.x.
        /// </summary>
        public static Vector2 FindFurtherPosition(Rect rect, List<Rect> rects)
        {
            int pasCard = 50;
            float maxDist = -100000f;
            int bestX = -1;
            int bestY = 0;

            if (rect.height > 0f)
            {
                for (int x = pasCard / 2; x < rect.width; x += pasCard)
                {
                    for (int y = pasCard / 2; y < rect.height; y += pasCard)
                    {
                        float minDist = 1000000f;
                        if (x < minDist)
                            minDist = x;
                        if (rect.width - x < minDist)
                            minDist = rect.width - x;
                        if (y < minDist)
                            minDist = y;
                        if (rect.height - y < minDist)
                            minDist = rect.height - y;


                        foreach (var r in rects)
                        {
                            float dist = SquareDist(new Vector2(rect.x + x, rect.y + y), r);
                            if (dist < minDist)
                                minDist = dist;
                        }

                        if (minDist > maxDist)
                        {
                            bestX = x;
                            bestY = y;
                            maxDist = minDist;
                        }
                    }
                }
            }
            else
            {
                for (int x = pasCard / 2; x < rect.width; x += pasCard)
                {
                    float minDist = 1000000f;
                    if (x < minDist)
                        minDist = x;
                    if (rect.width - x < minDist)
                        minDist = rect.width - x;

                    foreach (var r in rects)
                    {
                        float dist = SquareDist(new Vector2(rect.x + x, rect.y), r);
                        if (dist < minDist)
                            minDist = dist;
                    }

                    if (minDist > maxDist)
                    {
                        bestX = x;
                        maxDist = minDist;
                    }
                }
            }



            return new Vector2(rect.x + bestX, rect.y + bestY);
        }

        public void SetBoardAndEquation(Rect rect, CardGroup cardGroup)
        {
            board = rect;
            movingRects.Clear();
            MovingRect l_MR = null;

            float totWidth = 0f;
            float nbCard = 0f;

            // This first pass only sums the card widths divided by their scale; the MovingRect
            // built here is thrown away.
            foreach (var v in cardGroup.elements)
            {
                l_MR = new MovingRect();
                l_MR.rect = v.card.GetVisibleCardRect();

                totWidth += l_MR.rect.width/v.card.globalScale.x;
                nbCard += 1.0f;
            }

            // Spreads the free width over both sides of every card, clamped to 15..30. A board of
            // 1000 with widths totalling 700 and 3 cards gives 50, which is held to 30. An empty
            // group divides by zero, and with a positive board width the resulting infinity clamps
            // to 30.
            minGap = (board.width - totWidth) / (nbCard * 2f);
            if (minGap > 30f)
                minGap = 30f;
            if (minGap < 15f)
                minGap = 15f;

            foreach (var v in cardGroup.elements)
            {
                l_MR = new MovingRect();
                l_MR.rect = v.card.GetVisibleCardRect();

                // originalSize is the padded size at scale 1, the size a rect grows back toward.
                l_MR.originalSize.x = (l_MR.rect.width + minGap * 2f) / v.card.globalScale.x;
                l_MR.originalSize.y = (l_MR.rect.height + minGap * 2f) / v.card.globalScale.y;

                l_MR.rect.x -= minGap;
                l_MR.rect.y -= minGap;
                l_MR.rect.width += minGap * 2f;
                l_MR.rect.height += minGap * 2f;

                l_MR.card = v.card;

                movingRects.Add(l_MR);
            }
        }


        public void ComputeOneDpl(float alpha)
        {
            bool isAfter;

            foreach (var v in movingRects)
            {
                // isAfter turns true once v itself has been passed, so AddCardInfluence can tell
                // which neighbours come later in the list.
                isAfter = false;

                // All influences are summed before any rect moves, so every rect in a step sees
                // the same positions.
                v.AddBoardInfluence(board);
                foreach (var other in movingRects)
                {
                    if (v != other)
                        v.AddCardInfluence(other.rect, isAfter);
                    else
                        isAfter = true;
                }
            }

            // Move
            foreach (var v in movingRects)
            {
                v.DoMove(alpha * alphaMove, alpha * alphaZoom, board);
            }
        }

        public void ComputeDisplay(bool leftSide)
        {
            if (board.height == 0)
            {
                ComputeDplForLine(leftSide);
                return;
            }

            for (int i = 0; i < iterations; ++i)
            {
                foreach (var v in movingRects)
                {
                    // Cleared on every pass, since ComputeOneDpl only adds to the influences.
                    v.ResetInfluence();
                }

                float alphaIt = (i / (float)iterations);
                float alpha = alphaStart * (1 - alphaIt) + alphaEnd * alphaIt;
                ComputeOneDpl(alpha);
            }
        }

        public void CreateAction()
        {
            foreach (var rect in movingRects)
            {
                Vector2 pos;
                // Adding minGap back gives the card's own top-left corner inside the padding.
                pos.x = rect.rect.x + minGap;
                pos.y = rect.rect.y + minGap;

                Vector2 zoom;
                // Scale relative to the padded size at scale 1; a rect left unchanged gives the
                // card's current scale.
                zoom.x = rect.rect.width / rect.originalSize.x;
                zoom.y = rect.rect.height / rect.originalSize.y;

                Rect cardRect = rect.card.globalRect;
                Vector2 cardScale = rect.card.globalScale;

                // The change is the largest of three values: the x offset and the y offset, each
                // measured in card sizes, and the target zoom over the current scale. The 0.001
                // keeps every divisor above zero, and only a change above 0.1 queues a zoom
                // action.
                float diff = Mathf.Max(Mathf.Max(Mathf.Max(Mathf.Abs(cardRect.x - pos.x) / (cardRect.width + 0.001f), Mathf.Abs(cardRect.y - pos.y) / (cardRect.height + 0.001f)), zoom.x / (cardScale.x + 0.001f)), zoom.y / (cardScale.y + 0.001f));

                if (diff > 0.1f)
                {
                    ActionCardZoom newAction = new ActionCardZoom(rect.card, pos, zoom, 0.3f);
                    actionManager.Add(newAction);
                }
            }
        }

        public void OnGUIDebug()
        {
            if (debugTexture == null)
            {
                // Loaded on the first debug draw and kept afterwards.
                debugTexture = (Texture2D)Resources.Load("Images/Fx/EffetSnap");
            }

            foreach (var importedRect in movingRects)
            {
                // Draws the padded layout rectangles, not the card rectangles themselves.
                GUI.DrawTexture(GUIUtility.AdaptToScreenR(importedRect.rect), debugTexture);
            }
        }


        //**************************************
        //  
        //   Version d'affichage alternative

        public void Line_RestrainOnY()
        {
            foreach (var rect in movingRects)
            {
                // Rects taller than 240 shrink to that height about their horizontal center, and y
                // is not changed. Height 480 and width 200 give a factor of 0.5, so the width
                // becomes 100 and x moves 50 to the right.
                if (rect.rect.height > MaxLineY)
                {
                    float fact = MaxLineY / rect.rect.height;
                    rect.rect.x += (rect.rect.width - rect.rect.width * fact) / 2.0f;
                    rect.rect.width *= fact;
                    rect.rect.height *= fact;
                }
            }
        }

        public void Line_RestrainOnX()
        {
            float totalWidth = 0f;
            foreach (var rect in movingRects)
            {
                totalWidth += rect.rect.width;
            }

            // One factor fits the summed widths into the board width. If they already fit, nothing
            // changes; this includes a sum of zero, where the factor is infinite.
            float fact = board.width / totalWidth;

            if (fact >= 1f)
                return;

            foreach (var rect in movingRects)
            {
                rect.rect.x += (rect.rect.width - rect.rect.width * fact) / 2.0f;
                rect.rect.width *= fact;
                rect.rect.height *= fact;
            }
        }

        public void Line_ComputeOrder()
        {
            lineOrders = new int[movingRects.Count];

            // En apparance bizarre, mais nécessaire : Les operations '=' sur des Rect ne sont pas durable. Une modif de X suivi de Y ne change que Y ( WOUAIS !!!)

            for (int i = 0; i < lineOrders.Length; i++)
            {
                lineOrders[i] = i;
            }

            bool doTiny = true;
            // A bubble sort on center x, repeated until a pass swaps nothing. Equal centers keep
            // their order.
            while (doTiny)
            {
                doTiny = false;
                for (int i = 0; i < lineOrders.Length - 1; ++i)
                {
                    var id1 = lineOrders[i];
                    var id2 = lineOrders[i + 1];
                    float x1 = movingRects[id1].rect.x + movingRects[id1].rect.width / 2;
                    float x2 = movingRects[id2].rect.x + movingRects[id2].rect.width / 2;

                    if (x1 > x2)
                    {
                        lineOrders[i] = id2;
                        lineOrders[i + 1] = id1;
                        doTiny = true;
                    }
                }
            }
        }

        public void Line_PutFinalPos(bool leftFirst)
        {
            if (leftFirst)
            {
                // Packs the rects edge to edge from the board's left edge in sorted order. The
                // else branch packs from the right edge and walks the order backwards, so the
                // sorted order is kept.
                float curX = board.x;
                for (int i = 0; i < lineOrders.Length; i++)
                {
                    var cur = movingRects[lineOrders[i]].rect;
                    cur.x = curX;
                    curX += cur.width;
                    // Sets the padded top so that a card of height AppStatusManager.CardSize,
                    // sitting minGap inside, is centered on the board's middle.
                    cur.y = (board.yMax + board.yMin) / 2.0f - minGap - AppStatusManager.CardSize / 2.0f;
                    movingRects[lineOrders[i]].rect = cur;
                }
            }
            else
            {
                float curX = board.x + board.width;
                for (int i = lineOrders.Length - 1; i >= 0; --i)
                {
                    var cur = movingRects[lineOrders[i]].rect;
                    cur.x = curX - cur.width;
                    curX -= cur.width;
                    cur.y = (board.yMax + board.yMin) / 2.0f - minGap - AppStatusManager.CardSize / 2.0f;
                    movingRects[lineOrders[i]].rect = cur;
                }
            }
        }

        public void ComputeDplForLine(bool leftSide)
        {
            if (movingRects.Count == 0)
                return;

            // The height limit comes first, so the width fit works on the reduced widths. The
            // placement is mirrored: leftSide true packs against the right edge.
            Line_RestrainOnY();
            Line_RestrainOnX();
            Line_ComputeOrder();
            Line_PutFinalPos(!leftSide);
        }
        //*****************************************************************
    }
}
