/*
 * Rectangle helpers: a hit test with a margin, the bounding union of two rects, and scaling a rect
 * about its centre.
 */
using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	public class GeometryUtility {
		// ========================================================================
		public static bool RectContainsPnt( Rect _R, Vector2 _Pos , float _Dist ) {
			Rect tR=_R;
			// Grows the rect by _Dist on every side, so (0,0,10,10) with 2 becomes (-2,-2,14,14);
			// a negative _Dist shrinks it.
			tR.x-=_Dist; tR.y-=_Dist; 
			tR.width+=2.0f*_Dist; tR.height+=2.0f*_Dist; 
			return tR.Contains(_Pos);
			
		}
		// ========================================================================
		public static Rect Union( Rect _R1 ,Rect _R2 ) {
			Rect tR=new Rect();
			tR.x=Mathf.Min(_R1.x,_R2.x);
			tR.y=Mathf.Min(_R1.y,_R2.y);
			// The width spans to the farther right edge. For example, (0,0,2,2) and (5,5,1,1) give
			// (0,0,6,6).
			tR.width=Mathf.Max(_R1.x+_R1.width  , _R2.x+_R2.width)-tR.x;
			tR.height=Mathf.Max(_R1.y+_R1.height, _R2.y+_R2.height)-tR.y;
			return tR;
		}
		// ========================================================================
		public static Rect ZoomRect( Rect _Src , float _Fact ) {
            Rect r = _Src;
            r.width *= _Fact;
            r.height *= _Fact;
            // Shifting by half the size change keeps the centre fixed. For example, width 100 with
            // factor 0.5 becomes 50 with x moved 25 to the right.
            r.x += (_Src.width - r.width) / 2;
            r.y += (_Src.height - r.height) / 2;
			return r;
		}
		// ========================================================================
		public static Rect ZoomRect( Rect _Src , float _FactW, float _FactH ) {
            Rect r = _Src;
            r.width *= _FactW;
            r.height *= _FactH;
            // Same centring as above, but each axis scales by its own factor.
            r.x += (_Src.width - r.width) / 2;
            r.y += (_Src.height - r.height) / 2;
			return r;
		}
		// ========================================================================
	}
}
