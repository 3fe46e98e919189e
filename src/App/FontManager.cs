/*
 * Picks GUI skins from size-indexed inspector arrays and draws labels centered in a rect,
 * shrinking the text until it fits. Awake publishes the static Instance and builds the shared
 * static paragraph and title styles. Skin lookup scales the requested size by screen height
 * against the iPad reference height and clamps it to the array. It then steps down past null slots
 * and swaps in the Korean array for non-Latin languages.
 */
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.App
{
	public class FontManager : MonoBehaviour
	{
		public enum Type
		{
			Title,
			Tutorial
		}

		public static FontManager Instance;
		[Inject]
		private AppStatusManager appStatusManager;
		[Inject]
		private TextManager textManager;
		public GUISkin[] m_SkinTuto = new GUISkin[5];
		public GUISkin[] m_SkinTitle = new GUISkin[5];
		public GUISkin[] m_SkinKorean = new GUISkin[5];
		public Font m_FontTile;
		public Font m_FontPara;
		public static GUIStyle m_StylePara;
		public static GUIStyle m_StyleTitle;

		private void Awake()
		{
			Instance = this;

			// The styles are static, so only the first instance to wake builds them; fonts on
			// later instances are not used for them.
			if ( m_StylePara == null )
			{
				m_StyleTitle = new GUIStyle();
				m_StyleTitle.font = m_FontTile;
				m_StyleTitle.wordWrap = true;

				m_StylePara = new GUIStyle();
				m_StylePara.font = m_FontPara;
				m_StylePara.wordWrap = true;
			}
		}

		public GUISkin GetFont( GUISkin[] _ASkin, int size )
		{
			GUISkin	lResult = GetFontInternal( _ASkin, size );

			if( lResult == null )
			{
				throw new System.InvalidOperationException( "FontMgr : Askin contains null instance " + size );
			}

			return lResult;
		}

		private GUISkin GetFontInternal( GUISkin[] _ASkin, int size )
		{
			GUISkin[] aSkin = _ASkin;
			if ( !TextManager.Instance.IsLatinLanguage( appStatusManager.GetCurrentLanguage() ) )
			{
				aSkin = m_SkinKorean;
			}

			int lSkinIndex  = Mathf.Max( 0, size - 3 );

			// Example: size 4 with Screen.height half of GUIUtility.IpadScreen.y gives rapport 0.5
			// and index 2; taller screens are capped at the last slot.
			float rapport = 1.0f * Screen.height / GUIUtility.IpadScreen.y;
			lSkinIndex = Mathf.Min( aSkin.Length - 1, Mathf.RoundToInt( size * rapport ) );

			// Steps down to the nearest non-null skin and throws if there is none at or below the
			// index.
			while( aSkin[ lSkinIndex ] == null )
			{
				string lStr = "size=" + size + ", SkinIndex=" + lSkinIndex + ", rapport=" + rapport + ", Language=" + appStatusManager.GetCurrentLanguage();
				lSkinIndex--;
				if( lSkinIndex < 0 )
				{
					throw new System.InvalidOperationException( "SkinIndex < 0: " + lStr );
				}
			}

			return aSkin[ lSkinIndex ];
		}

		public GUISkin GetFontTuto( int size )
		{
			// The size is clamped to the array's index range before GetFont scales it.
			return GetFont( m_SkinTuto, Mathf.Min( m_SkinTuto.Length - 1, Mathf.Max( size, 0 ) ) );
		}

		public GUISkin GetFontTitle( int size )
		{
			return GetFont( m_SkinTitle, Mathf.Min( m_SkinTitle.Length - 1, Mathf.Max( size, 0 ) ) );
		}

		public GUISkin GetFont( Type _Type, int size )
		{
			if( _Type == Type.Tutorial )
			{
				return GetFont( m_SkinTuto, size );
			}

			return GetFont(m_SkinTitle, size);
		}

		public void GUILabelCenteredInRect( Rect ROption, string _txt, Type _Type, int size, bool _txtMustBeLocalised = true )
		{
			string txt;
			if (_txtMustBeLocalised)
				txt = textManager.Get(_txt);
			else
				txt = _txt;
			
			// GUI.skin is global GUI state and stays set for GUI calls made after this one.
			GUI.skin = GetFont(_Type, size);

			Vector2 v = GUI.skin.label.CalcSize(new GUIContent(txt));

			// Example: text too large at size 3 is retried at 2, 1 and 0, re-localizing _txt each
			// time; at size 0 it is drawn even if it overflows.
			if (size > 0)
			{
				if (v.x >= ROption.width || v.y >= ROption.height)
				{
					GUILabelCenteredInRect(ROption, _txt, _Type, size - 1, _txtMustBeLocalised);
					return;
				}
			}

			// The label is centered on ROption using its measured size, so overflowing text
			// extends past the rect on both sides.
			GUI.Label(new Rect(ROption.x + ROption.width / 2f - v.x / 2f, ROption.y + ROption.height * 1f / 2f - v.y / 2f, v.x, v.y), txt);
		}
	}
}
