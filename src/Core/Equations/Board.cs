/*
 * Tests whether screen points, squares and rectangles lie inside a left or right play area, and
 * mirrors positions across a 1024-wide screen. Start sets the static instance, the layout mode and
 * the area rectangles. Every containment query reads those rectangles and isInLine, so Start must
 * run before any query. The point tests are the base case: the square and rectangle overloads test
 * four corners through them, and IsInBoard accepts a shape that lies wholly within either side.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations
{
    public class Board
    {
        public static bool m_SnapPossibleLeft;
        public static bool m_SnapPossibleRight;

        /// <summary>
        /// Vertical reach of a side in line mode: a point counts as inside when it lies within half
        /// of this (250) above or below the side's y.
        /// </summary>
        private const float lineHeight = 500f;
        public Rect board1, board2;
        public Rect deck;
        public bool isInLine = false;

        public static Board instance;

        /// <summary>
        /// Each call replaces the static instance. With edge 20 the deck becomes x 20, y 640, width
        /// 984 (1024 - 40) and height 88 (768 - 640 - 40).
        /// </summary>
        public void Start(bool isInLine)
        {
            instance = this;
            this.isInLine = isInLine;

            int edge = 20;
            SetBoardSize(isInLine, edge);

            deck.x = (float)edge;
            deck.y = 640;
            deck.width = 1024 - 2 * edge;
            deck.height = 768 - deck.y - 2 * edge;
        }

        /// <summary>
        /// Both sides are first reset to fixed rectangles. In line mode each then collapses to
        /// height 0 at y = edge + 250 + 50, which is 320 for edge 20, and the line-mode tests use
        /// that y as a centre line.
        /// </summary>
        public void SetBoardSize(bool _IsInLine, int _edge)
        {
            board1 = new Rect(39, 40, 445, 552);
            board2 = new Rect(541, 36, 446, 553);

            if (_IsInLine)
            {
                board1.y = _edge + lineHeight / 2f + 50f;
                board1.height = 0;
                board2.y = _edge + lineHeight / 2f + 50f;
                board2.height = 0f;
            }
        }

        public bool IsInBoard(Vector2 _p)
        {
            return IsInBoardLeft(_p) || IsInBoardRight(_p);
        }

        public bool IsInBoardLeft(Vector2 _p)
        {
            // In line mode the zero height is ignored and both bounds are inclusive, so with y 320
            // any y from 70 to 570 within the x span counts. Otherwise Rect.Contains is used,
            // which excludes the right and bottom edges.
            if (isInLine)
            {
                if (_p.x < board1.x || _p.x > board1.x+board1.width)
                    return false;
                return (_p.y >= board1.y - lineHeight / 2f && _p.y <= board1.y + lineHeight / 2f);
            } else {
                return board1.Contains(_p);
            }
        }

        public bool IsInBoardRight(Vector2 _p)
        {
            if (isInLine)
            {
                if (_p.x < board2.x || _p.x > board2.x + board2.width)
                    return false;
                return (_p.y >= board2.y - lineHeight / 2f && _p.y <= board2.y + lineHeight / 2f);
            }
            else
            {
                return board2.Contains(_p);
            }
        }

        /// <summary>
        /// Square overload: _p is the square's centre and _size its side length. The whole square
        /// must fit within one side, so a square that straddles the two sides gives false.
        /// </summary>
        public bool IsInBoard(Vector2 _p,float _size)
        {
            return IsInBoardLeft(_p, _size) || IsInBoardRight(_p, _size);
        }

        public bool IsInBoardRight(Vector2 _p, float _size)
        {
            // The four corners are enough because each side's area is an axis-aligned rectangle.
            bool topLeftIn = IsInBoardRight( new Vector2( _p.x - _size / 2f , _p.y - _size / 2f ) );
            bool topRightIn = IsInBoardRight( new Vector2( _p.x + _size / 2f , _p.y - _size / 2f ) );
            bool bottomRightIn = IsInBoardRight( new Vector2( _p.x + _size / 2f , _p.y + _size / 2f ) );
            bool bottomLeftIn = IsInBoardRight( new Vector2( _p.x - _size / 2f , _p.y + _size / 2f ) );
            return topLeftIn && topRightIn && bottomRightIn && bottomLeftIn;
        }

        public bool IsInBoardLeft(Vector2 _p, float _size)
        {
            bool topLeftIn = IsInBoardLeft( new Vector2( _p.x - _size / 2f, _p.y - _size / 2f ) );
            bool topRightIn = IsInBoardLeft( new Vector2( _p.x + _size / 2f, _p.y - _size / 2f ) );
            bool bottomRightIn = IsInBoardLeft( new Vector2( _p.x + _size / 2f, _p.y + _size / 2f ) );
            bool bottomLeftIn = IsInBoardLeft( new Vector2( _p.x - _size / 2f, _p.y + _size / 2f ) );
            return topLeftIn && topRightIn && bottomRightIn && bottomLeftIn;
        }

        public bool IsInBoard(Rect _R)
        {
            return IsInBoardLeft(_R) || IsInBoardRight(_R);
        }

        /// <summary>
        /// _R.x and _R.y are taken as the top-left corner, and all four corners must be on the left
        /// side.
        /// </summary>
        public bool IsInBoardLeft(Rect _R)
        {
            bool topLeftIn = IsInBoardLeft( new Vector2( _R.x, _R.y ) );
            bool topRightIn = IsInBoardLeft( new Vector2( _R.x + _R.width, _R.y ) );
            bool bottomRightIn = IsInBoardLeft( new Vector2( _R.x + _R.width, _R.y + _R.height ) );
            bool bottomLeftIn = IsInBoardLeft( new Vector2( _R.x, _R.y + _R.height ) );
            return topLeftIn && topRightIn && bottomRightIn && bottomLeftIn;
        }

        public bool IsInBoardRight(Rect _R)
        {
            bool topLeftIn = IsInBoardRight( new Vector2( _R.x, _R.y ) );
            bool topRightIn = IsInBoardRight( new Vector2( _R.x + _R.width, _R.y ) );
            bool bottomRightIn = IsInBoardRight( new Vector2( _R.x + _R.width, _R.y + _R.height ) );
            bool bottomLeftIn = IsInBoardRight( new Vector2( _R.x, _R.y + _R.height ) );
            return topLeftIn && topRightIn && bottomRightIn && bottomLeftIn;
        }

        /// <summary>
        /// Reflects x about the screen's vertical centre line and keeps y, e.g. x 100 becomes 924.
        /// </summary>
        public Vector2 GetMirrorPos(Vector2 Pos)
        {
            Vector2 mirror = Pos;
            mirror.x = 1024 - mirror.x;
            return mirror;
        }

        /// <summary>
        /// The two steps reduce to x = 1024 - x - width + decalX, which mirrors the rectangle's
        /// span rather than its corner. For example, x 100 and width 50 (span 100 to 150) give 874
        /// (span 874 to 924), and a decalX of 10 shifts that to 884.
        /// </summary>
        public Rect GetMirrorRect(Rect rect, float decalX)
        {
            Rect mirror = rect;
            mirror.x = rect.x + rect.width / 2 - decalX / 2;
            mirror.x = 1024 - mirror.x - rect.width / 2 + decalX / 2;
            return mirror;
        }

        public void OnGUI()
        {    
        }
    }
}
