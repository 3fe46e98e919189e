/*
 * Wraps GUIUtility.MeasureString so callers can measure a string's size, returned as a Vector2,
 * through an instance.
 */
using TalreLin.Algebra.App;
using UnityEngine;

namespace TalreLin.Algebra.Utilities {
	public class SpriteFont {
		// ========================================================================
		public Vector2 MeasureString( string _S ) { // Need to be in GUIText onGUI callback
			return GUIUtility.MeasureString( _S ); 
		}
		// ========================================================================
	}
}
