/*
 * Stores an axis-aligned rectangle as position and size vectors and converts it to and from
 * Unity's Rect. It offers point tests, a bounding union, wrap-around and clamping. Every method
 * treats m_Pos as the minimum corner and m_Pos + m_Size as the maximum, so sizes are expected to
 * be non-negative.
 */
using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
    public class PointSize
    {
        public Vector2 m_Pos;
        public Vector2 m_Size;

        public PointSize()
        {
            m_Pos = new Vector2(0, 0);
            m_Size = new Vector2(0, 0);
        }

        public PointSize(Vector2 pos, Vector2 size)
        {
            m_Pos = pos;
            m_Size = size;
        }

        /// <summary>
        /// Vector2 fields of a class start zeroed, so setting their components one by one is
        /// enough.
        /// </summary>
        public PointSize(float X, float Y, float W, float H)
        {
            m_Pos.x = X;
            m_Pos.y = Y;
            m_Size.x = W;
            m_Size.y = H;
        }

        public PointSize(Rect R)
        {
            m_Pos.x = R.x;
            m_Pos.y = R.y;
            m_Size.x = R.width;
            m_Size.y = R.height;
        }

        public override string ToString()
        {
            return "{X: " + m_Pos.x + " Y: " + m_Pos.y + " W: " + m_Size.x + " H: " + m_Size.y + " }";
        }

        /// <summary>
        /// Rounds each component to a whole number; Mathf.Round sends halves to the even value, so
        /// 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public Rect ToRectangle()
        {
            return new Rect
            {
                x = (int)Mathf.Round(m_Pos.x),
                y = (int)Mathf.Round(m_Pos.y),
                width = (int)Mathf.Round(m_Size.x),
                height = (int)Mathf.Round(m_Size.y)
            };
        }

        public Vector2 GetEnd()
        {
            return m_Pos + m_Size;
        }


        /// <summary>
        /// This test includes all four edges.
        /// </summary>
        public bool Contains(Vector2 P)
        {
            return P.x >= m_Pos.x && P.x <= (m_Pos.x + m_Size.x) && P.y >= m_Pos.y && P.y <= (m_Pos.y + m_Size.y);
        }

        /// <summary>
        /// Unlike the Vector2 overload, the lower edges are excluded here: m_Pos itself tests
        /// false, while the far edges still count.
        /// </summary>
        public bool Contains(int X, int Y)
        {
            return X > m_Pos.x && X <= (m_Pos.x + m_Size.x) && Y > m_Pos.y && Y <= (m_Pos.y + m_Size.y);
        }

        ////////////////
        //KEEP INSIDE//
        //////////////

        //smallest PointSize containing both src and this
        public PointSize Union(PointSize src)
        {
            PointSize R = new PointSize();
            R.m_Pos.x = Mathf.Min(m_Pos.x, src.m_Pos.x);
            R.m_Pos.y = Mathf.Min(m_Pos.y, src.m_Pos.y);

            Vector2 end0 = GetEnd();
            Vector2 end1 = src.GetEnd();

            // Example: (0,0,2,2) with (1,1,3,3) gives start (0,0) and ends (2,2) and (4,4), so the
            // size is (4,4).
            R.m_Size.x = Mathf.Max(end0.x, end1.x) - R.m_Pos.x;
            R.m_Size.y = Mathf.Max(end0.y, end1.y) - R.m_Pos.y;
            return R;
        }

        //returns a point taking it's value module the rectangle to keep it inside
        public Vector2 Modulo(Vector2 src)
        {
            Vector2 dst = new Vector2();
            // Example with x 10, width 5: src 8 gives 15 - 2 % 5 = 13, and src 17 gives 10 + 7 % 5
            // = 12. Src 5 lands on the far edge 15 rather than on 10. A zero width makes % return
            // NaN.
            if (src.x < m_Pos.x)//inferior to the xMin, we "cycle" it to the end of the rect
                dst.x = (m_Pos.x + m_Size.x) - ((m_Pos.x - src.x) % m_Size.x);
            else
                dst.x = m_Pos.x + ((src.x - m_Pos.x) % m_Size.x);

            if (src.y < m_Pos.y)
                dst.y = (m_Pos.y + m_Size.y) - ((m_Pos.y - src.y) % m_Size.y);
            else
                dst.y = m_Pos.y + ((src.y - m_Pos.y) % m_Size.y);

            return dst;
        }

        // returns the nearest point in the rect to point src
        public Vector2 Restrain(Vector2 src)
        {
            // Each axis is clamped on its own; for example, (-3, 20) in (0,0,10,10) becomes
            // (0,10).
            Vector2 dst = src;
            if (src.x < m_Pos.x)
                dst.x = m_Pos.x;

            if (src.x > m_Pos.x + m_Size.x)
                dst.x = m_Pos.x + m_Size.x;


            if (src.y < m_Pos.y)
                dst.y = m_Pos.y;

            if (src.y > m_Pos.y + m_Size.y)
                dst.y = m_Pos.y + m_Size.y;

            return dst;
        }
    }
}
