/*
 * Holds a W by H image as a flat row-major Color array, where column i of row j sits at index i +
 * j * W. It paints the image in place with fills, rectangles, a gradient, thick segments, a
 * rounded border and flips. TextureFromImage copies the buffer into a new texture; Unity reads
 * SetPixels data from the bottom row up, so row 0 ends up at the bottom.
 */
using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
    public class WImColor
    {
        public Color[] m_Map;

        /// <summary>
        /// The constructor overwrites the 512 default, so W always equals _W.
        /// </summary>
        public int W = 512, H;

        public WImColor(int _W, int _H)
        {
            W = _W;
            H = _H;
            m_Map = new Color[W * H];
        }

        public void SetColor(Color _col)
        {
            for (int i = 0; i < m_Map.Length; i++)
                m_Map[i] = _col;
        }

        public void SetColorRect(Color _col, Rect _where)
        {
            // Rounds edges to whole pixels and clips them to the buffer, with the far edges
            // excluded. Example: x 2.4 and width 3 give columns 2 to 4. A rectangle entirely
            // outside paints nothing.
            int StartPix = Mathf.RoundToInt(_where.x);
            int EndPix = Mathf.RoundToInt(_where.x + _where.width);

            StartPix = StartPix < 0 ? 0 : StartPix;
            EndPix = EndPix > W ? W : EndPix;

            int StartLine = Mathf.RoundToInt(_where.y);
            int EndLine = Mathf.RoundToInt(_where.y + _where.height);

            StartLine = StartLine < 0 ? 0 : StartLine;
            EndLine = EndLine > H ? H : EndLine;


            for (int i = StartPix; i < EndPix; i++)
                for (int j = StartLine; j < EndLine; j++)
                    m_Map[i + j * W] = _col;
        }

        public void DoDegrade()
        {
            for (int i = 0; i < W * H; i++)
            {
                // Blue rises from 0 at column 0 to (W-1)/W at the last column, so each row runs
                // from opaque yellow toward white.
                float val = i % W;
                val /= W;
                m_Map[i] = new Color(1, 1, val, 1);
            }
        }

        public void DrawSeg(Vector2 P0, Vector2 P1, Color val)
        {
            float mag = (P1 - P0).magnitude;
            for (float S = 0; S <= mag; S += 0.25f)
            {
                // P starts at P1 and moves toward P0 in quarter-pixel steps, so the final sample
                // may stop just short of P0.
                Vector2 P = (P0 * S + P1 * (mag - S)) / mag;
                int i = (int)(P.x + 0.5f);
                int j = (int)(P.y + 0.5f);

                // Each sample paints the 2 by 2 block at (i,j), (i+1,j), (i,j+1) and (i+1,j+1).
                // Samples in the last column or last row are dropped entirely.
                if (i >= 0 && i < W-1 && j >= 0 && j < H-1)
                {
                m_Map[i + j * W+0] = val;
                m_Map[i+1 + j * W] = val;
                m_Map[i + (j+1) * W] = val;
                m_Map[(i+1) + (j + 1) * W] = val;
                }
            }
        }

        private void DrawCorner(Color colIn, Color colOut, int i, int j, int di, int dj, int CornerRadius)
        {
            // Beyond the radius only alpha is zeroed and the colour is kept. The next one-pixel
            // ring gets colOut, the ring inside it gets colIn, and nearer pixels are left
            // unchanged.
            float val = Mathf.Sqrt(di * di + dj * dj);
            if (val > CornerRadius) m_Map[i + j * W].a = 0;
            else if (val > CornerRadius - 1) m_Map[i + j * W] = colOut;
            else if (val > CornerRadius - 2) m_Map[i + j * W] = colIn;
        }
        public void AddBorder(Color colIn, Color colOut, int CornerRadius)
        {
            // Outer rows and columns get colOut and those just inside get colIn; W and H must each
            // be at least 2 to stay inside the array.
            for (int i = 0; i < W; i++)
            {
                m_Map[i + 0 * W] = colOut;
                m_Map[i + 1 * W] = colIn;
                m_Map[i + (H - 1) * W] = colOut;
                m_Map[i + (H - 2) * W] = colIn;
            }

            for (int j = 0; j < H; j++)
            {
                m_Map[j * W] = colOut;
                m_Map[1 + j * W] = colIn;
                m_Map[W - 1 + j * W] = colOut;
                m_Map[W - 2 + j * W] = colIn;
            }

            for (int i = 0; i < CornerRadius; i++)
                for (int j = 0; j < CornerRadius; j++)
                {
                    // Offsets (i - r, j - r) place the circle centre r pixels in from the corner,
                    // and the three mirrored calls reuse them. Example with r 4: pixel (0,0) lies
                    // about 5.66 from the centre, so it becomes transparent.
                    DrawCorner(colIn, colOut, i, j, i - CornerRadius, j - CornerRadius, CornerRadius);
                    DrawCorner(colIn, colOut, W - 1 - i, j, i - CornerRadius, j - CornerRadius, CornerRadius);
                    DrawCorner(colIn, colOut, W - 1 - i, H - 1 - j, i - CornerRadius, j - CornerRadius, CornerRadius);
                    DrawCorner(colIn, colOut, i, H - 1 - j, i - CornerRadius, j - CornerRadius, CornerRadius);
                }
        }



        public void Flip(bool _vertic, bool _horiz)
        {//flip up down
            // Swaps whole rows top with bottom; the horizontal pass swaps columns within each row.
            // For odd sizes the middle row or column stays in place.
            if (_vertic)
            {
                for (int j = 0; j < H / 2; j++)
                {
                    int jbegin = j * W;
                    int jend = (H - 1 - j) * W;
                    for (int i = 0; i < W; i++)
                    {
                        Color tmp = m_Map[i + jbegin];
                        m_Map[i + jbegin] = m_Map[i + jend];
                        m_Map[i + jend] = tmp;
                    }
                }
            }

            if (_horiz)
                for (int j = 0; j < H; j++)
                {
                    int V = j * W;
                    for (int i = 0; i < W / 2; i++)
                    {
                        Color tmp = m_Map[i + V];
                        m_Map[i + V] = m_Map[W - 1 - i + V];
                        m_Map[W - 1 - i + V] = tmp;
                    }
                }
        }


        /// <summary>
        /// Rotates _P about the origin by angle in radians; for example, (1,0) by pi/2 gives about
        /// (0,1). The buffer is not touched.
        /// </summary>
        public Vector2 TurnPoint(float angle, Vector2 _P)
        {
            Vector2 ret = new Vector2();
            float c = Mathf.Cos(angle);
            float s = Mathf.Sin(angle);

            ret.x = _P.x * c - _P.y * s;
            ret.y = _P.x * s + _P.y * c;
            return ret;
        }

        public Texture2D TextureFromImage()
        {
            // Creates a new ARGB32 texture without mipmaps on each call; Apply uploads the pixels.
            Texture2D ret = new Texture2D(W, H, TextureFormat.ARGB32, false);
            ret.SetPixels(m_Map);
            ret.Apply();
            return ret;
        }
    }
}
