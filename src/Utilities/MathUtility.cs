/*
 * Small numeric helpers: the position of a rect and clamping of floats and ints into a range.
 */
using UnityEngine;

namespace TalreLin.Algebra.Utilities {
	public class MathUtility {
		// =================================================================
		public static Vector2 PosFromRect(Rect R) {
			return new Vector2( R.x , R.y );
		}
		// =================================================================
		public static float AsPercent(float _Val)
		{
			// Clamps into 0 to 1, so 1.3 becomes 1 and -0.2 becomes 0.
			return Within( _Val , 0.0f , 1.0f );
		}
		// =================================================================
		public static float Within(float _Val, float _Min, float _Max)
		{
			// The max check runs second, so when _Min exceeds _Max the result is always _Max.
			if (_Val<=_Min) { _Val=_Min; }
			if (_Val>=_Max) { _Val=_Max; }
			return _Val;
		}
		// =================================================================
		public static int Within(int _Val, int _Min, int _Max)
		{
			if (_Val<=_Min) { _Val=_Min; }
			if (_Val>=_Max) { _Val=_Max; }
			return _Val;
		}
	}
}
