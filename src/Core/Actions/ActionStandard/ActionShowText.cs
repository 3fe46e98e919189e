/*
 * Shows a text label for a fixed time, optionally typed out letter by letter, while moving it and
 * blending its alpha between keyframes. Create seeds m_LPosTarget with a start and an end keyframe
 * at the same position, and some constructors then replace the end position or set the alphas.
 * StartAction records the start time. DoAction interpolates position and alpha every frame through
 * ComputeInter and ComputePos, and OnGUI draws the result. Both return false once m_HowLong has
 * elapsed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionShowText : ActionBase
	{
		// Params
		public String m_Text;
		public Vector2 m_Pos;
		public FontManager.Type m_SkinType;
		public int m_SkinSize;
		public Color m_TextColor;
		public float m_Alpha;
		public float m_HowLong;
		public float m_StartTime;
		public List<PosTarget> m_LPosTarget = new List<PosTarget>();
		/// <summary>
		/// When true, m_Text is treated as a key and looked up in TextManager; otherwise it is
		/// drawn as is.
		/// </summary>
		public bool m_UseTextMgr = true;
		public bool m_LetterByLetter = true;
		public float m_NbLetterPerSec = 30.0f;
		private readonly bool m_DisplayLeftToRight = true; // Sometimes text have to be read from right to left so this is where it is defined
		/// <summary>
		/// OnGUI passes this as a rotation angle in degrees, pivoting around the label's adapted
		/// top-left corner.
		/// </summary>
		public float m_TexteAlpha=0;

		public ActionShowText(Vector2 _Pos, FontManager.Type _SkinType, int _SkinSize, String _Text, float _HowLong)
		{
			// Color.clear serves as "no colour", which makes OnGUI keep the current GUI colour
			// instead.
			Create(_Pos, _SkinType, _SkinSize, _Text, _HowLong, Color.clear); 
		}

		public ActionShowText(Vector2 _Pos, FontManager.Type _SkinType, int _SkinSize, String _Text, float _HowLong, Color _TextColor)
		{
			Create(_Pos, _SkinType, _SkinSize, _Text, _HowLong, _TextColor); 
		}

		public ActionShowText(Vector2 _StartPos, Vector2 _EndPos, FontManager.Type _SkinType, int _SkinSize, String _Text, float _HowLong)
		{
			Create(_StartPos, _SkinType, _SkinSize, _Text, _HowLong, Color.clear); 
			PosTarget l_PosTarget = new PosTarget(_EndPos, _HowLong, 1.0f);
			// Index 1 is the end keyframe made by Create. Moving it to _EndPos makes the text
			// slide there over _HowLong.
			m_LPosTarget[1] = l_PosTarget; 
		}

		public ActionShowText(Vector2 _Pos, FontManager.Type _SkinType, int _SkinSize, float _StartAlpha, float _EndAlpha, String _Text, float _HowLong)
		{
			Create(_Pos, _SkinType, _SkinSize, _Text, _HowLong ,Color.clear); 
			// Index 0 is the start keyframe and index 1 the end one, so alpha blends from
			// _StartAlpha to _EndAlpha over _HowLong.
			m_LPosTarget[0].m_Alpha = _StartAlpha;
			m_Alpha = _StartAlpha;
			m_LPosTarget[1].m_Alpha = _EndAlpha;
		}

		private void Create(Vector2 _Pos, FontManager.Type _SkinType, int _SkinSize, String _Text, float _HowLong, Color _TextColor)
		{
			m_Pos = _Pos;
			m_SkinSize = _SkinSize;
			m_SkinType = _SkinType;
			m_Alpha = 1.0f;
			m_Text = _Text;
			m_HowLong = _HowLong;
			m_TextColor = _TextColor;
			m_LPosTarget.Clear();

			// Both keyframes share the position and an alpha of 1, so by default the text stays
			// still. ComputeInter relies on at least these two entries.
			PosTarget l_PosTarget = new PosTarget(_Pos, 0.0f, 1.0f);
			m_LPosTarget.Add(l_PosTarget);
			l_PosTarget = new PosTarget(_Pos, _HowLong, 1.0f);
			m_LPosTarget.Add(l_PosTarget); 
		}

		public void SetStartingPos(Vector2 _P)
		{
			PosTarget l_PosTarget = new PosTarget(_P, 0.0f, 1.0f);
			m_LPosTarget[0] = l_PosTarget;
			m_Pos = _P;
		}

		/// <summary>
		/// Picks the last keyframe among indices 1 to Count-2 whose time is earlier than the
		/// elapsed time, so the final keyframe never starts a segment. It then computes the
		/// fraction through that segment and passes it through MathUtility.AsPercent. For example,
		/// with keyframes at 0, 1 and 3 s and 2 s elapsed, segment 1 is chosen and the fraction is
		/// (2-1)/(3-1) = 0.5.
		/// </summary>
		public void ComputeInter(ref int _iSeg, ref float _InterT, float _T)
		{
			float l_Time = _T - m_StartTime;
			_iSeg = 0;
			for (int i = 1; i < m_LPosTarget.Count - 1; i++)
			{
				if (m_LPosTarget[i].m_Time < l_Time)
				{
					_iSeg = i;
				}
			}
			_InterT = (l_Time - m_LPosTarget[_iSeg].m_Time) / (m_LPosTarget[_iSeg + 1].m_Time - m_LPosTarget[_iSeg].m_Time);
			_InterT = MathUtility.AsPercent(_InterT);
		}

		public void ComputePos(float _T)
		{
			// Get seg
			int l_iSeg = 0;
			float l_InterT = 0.0f;

			ComputeInter(ref l_iSeg, ref l_InterT, _T);

			// Linear blend between the two ends of the segment, applied to both position and
			// alpha.
			m_Pos = m_LPosTarget[l_iSeg].m_P * (1.0f - l_InterT) + m_LPosTarget[l_iSeg + 1].m_P * l_InterT;
			m_Alpha = m_LPosTarget[l_iSeg].m_Alpha * (1.0f - l_InterT) + m_LPosTarget[l_iSeg + 1].m_Alpha * l_InterT;
		}

		public override void StartAction()
		{
			m_StartTime = UnityEngine.Time.time;
			if (m_LetterByLetter)
			{
				// The sound plays once at the start, and only when the text is typed letter by
				// letter.
				AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/tutorial_scribble"), 1f);
			}
		}

		public override bool DoAction()
		{
			// Once m_HowLong has elapsed, position is no longer updated and the action reports it
			// is done.
			if (Time.time - m_StartTime >= m_HowLong)
			{
				return false;
			}
			ComputePos(Time.time);
			return true;
		}

		public override bool OnGUI()
		{
			
			if (Time.time - m_StartTime >= m_HowLong)
			{
				return false;
			}

			Rect rectAbs = new Rect();
			rectAbs.x = m_Pos.x;
			rectAbs.y = m_Pos.y;
			if (m_DisplayLeftToRight)
                rectAbs.width = 500;
            else
                rectAbs.width = 350; 
			rectAbs.height = 300;
			Color l_TmpCol = GUI.color;
			Color l_TmpCol2 = GUI.color;
			if (m_TextColor != Color.clear)
			{
				l_TmpCol2 = m_TextColor;
			}
			var l_TmpSkin = GUI.skin;
			l_TmpCol2.a = m_Alpha;
			GUI.color = l_TmpCol2;
			GUI.skin = FontManager.Instance.GetFont(m_SkinType, m_SkinSize);
			
			string l_Txt;
			if (m_UseTextMgr)
			{
				l_Txt = TextManager.Instance.Get(m_Text);
			}
			else
			{
				l_Txt = m_Text;
			}
			
			int l_NbLetter = 0;
			if (m_LetterByLetter)
			{
				// At 30 letters per second, 0.5 s in shows the first 15 characters. Once the count
				// reaches the text length, the full text is left untouched.
				l_NbLetter = (int)(m_NbLetterPerSec * (Time.time - m_StartTime));
				if (l_NbLetter >= 0 && l_NbLetter < l_Txt.Length)
				{
                    if (m_DisplayLeftToRight)
                        l_Txt = l_Txt.Substring(0, l_NbLetter);
                    else
                    {
                        // Right-to-left display keeps the last l_NbLetter+1 characters and
                        // right-aligns them with the skin's first custom style.
                        l_Txt = l_Txt.Substring(l_Txt.Length - 1 - l_NbLetter, l_NbLetter + 1);
                        GUI.skin.customStyles[0].alignment = TextAnchor.MiddleRight;
                    }
				}
			}
			
			// Adapt
			Rect l_RectAdapted = GUIUtility.AdaptToScreenR(rectAbs);
			Vector2 tmpPiv = new Vector2(l_RectAdapted.x, l_RectAdapted.y);
			// The rotation is undone straight after the label, and the colour and skin are put
			// back, so later GUI drawing is not rotated or recoloured.
			UnityEngine.GUIUtility.RotateAroundPivot(m_TexteAlpha, tmpPiv);
            if (m_DisplayLeftToRight)
                GUI.Label(l_RectAdapted, l_Txt);
            else
                GUI.Label(l_RectAdapted, l_Txt, GUI.skin.customStyles[0]);
			UnityEngine.GUIUtility.RotateAroundPivot(-m_TexteAlpha, tmpPiv);
			GUI.color = l_TmpCol;
			GUI.skin = l_TmpSkin; 
			return true;
		}
	}
}
