/*
 * Shows a texture for a fixed time at a top-left position and zoom, moving it and blending its
 * alpha between keyframes. Create seeds a start and an end keyframe at the same position, and
 * constructors may then move the end or set the alphas. DoAction interpolates every frame through
 * ComputeInter and ComputePos, and OnGUI draws with the result. Both return false after m_HowLong.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionShowTexture : ActionBase
	{
		// Parameters
		public Texture2D m_Tex;
		public Vector2 m_Pos;
		public Vector2 m_Zoom;
		public Color m_TextColor;
		public float m_Alpha;
		public float m_HowLong;
		public float m_StartTime;
		public List<PosTarget> m_LPosTarget = new List<PosTarget>();

		public ActionShowTexture(Vector2 _Pos, Vector2 _Zoom, Texture2D _Tex, float _HowLong)
		{
			this.Create(_Pos, _Zoom, _Tex, _HowLong, Color.clear);
		}

		public ActionShowTexture(Vector2 _Pos, Vector2 _Zoom, Texture2D _Tex, float _HowLong, Color _TextColor)
		{
			this.Create(_Pos, _Zoom, _Tex, _HowLong, _TextColor);
		}

		public ActionShowTexture(Rect _Where, Texture2D _Tex, float _HowLong, Color _TextColor)
		{
			Vector2 l_Pos = new Vector2(_Where.x, _Where.y);
			// The rectangle is turned into scale factors: for example, a 256-pixel-wide texture in
			// a 128-wide rectangle gives a zoom x of 0.5.
			Vector2 l_Zoom = new Vector2(_Where.width / (float)_Tex.width, _Where.height / (float)_Tex.height);
			Create(l_Pos,l_Zoom,_Tex,_HowLong,_TextColor); 
		}

		public ActionShowTexture(Vector2 _StartPos, Vector2 _EndPos, Vector2 _Zoom, Texture2D _Tex, float _HowLong)
		{
			this.Create(_StartPos, _Zoom, _Tex, _HowLong, Color.clear);
			// Replacing the end keyframe makes the texture slide from _StartPos to _EndPos over
			// _HowLong.
			this.m_LPosTarget[1] = new PosTarget(_EndPos, _HowLong, 1.0f);
		}

		public ActionShowTexture(Vector2 _Pos, Vector2 _Zoom, float _StartAlpha, float _EndAlpha, Texture2D _Tex, float _HowLong)
		{
			this.Create(_Pos, _Zoom, _Tex, _HowLong, Color.clear);
			this.m_LPosTarget[0].m_Alpha = _StartAlpha;
			this.m_Alpha = _StartAlpha;
			this.m_LPosTarget[1].m_Alpha = _EndAlpha;
		}

		protected void Create(Vector2 _Pos, Vector2 _Zoom, Texture2D _Tex, float _HowLong, Color _TextColor)
		{
			this.m_Pos = _Pos;
			this.m_Zoom = _Zoom;
			this.m_Alpha = 1.0f;
			this.m_Tex = _Tex;
			this.m_HowLong = _HowLong;
			this.m_TextColor = _TextColor;
			this.m_LPosTarget.Clear();
			// The start keyframe is at time 0 and the end one at _HowLong. ComputeInter needs at
			// least these two.
			this.m_LPosTarget.Add(new PosTarget(_Pos, 0.0f, 1.0f));
			this.m_LPosTarget.Add(new PosTarget(_Pos, _HowLong, 1.0f));
		}

		public void SetStartingPos(Vector2 _P)
		{
			PosTarget item = new PosTarget(_P, 0.0f, 1.0f);
			this.m_LPosTarget[0] = item;
			this.m_Pos = _P;
		}

		/// <summary>
		/// The segment search matches ActionShowText: the last keyframe among indices 1 to Count-2
		/// that is earlier than elapsed time starts the segment, and the fraction through it goes
		/// through MathUtility.AsPercent.
		/// </summary>
		public void ComputeInter(ref int _iSeg, ref float _InterT, float _T)
		{
			float elapsed = _T - this.m_StartTime;
			_iSeg = 0;
			for (int i = 1; i < this.m_LPosTarget.Count - 1; i++)
			{
				if (this.m_LPosTarget[i].m_Time < elapsed)
				{
					_iSeg = i;
				}
			}
			_InterT = (elapsed - this.m_LPosTarget[_iSeg].m_Time) / (this.m_LPosTarget[_iSeg + 1].m_Time - this.m_LPosTarget[_iSeg].m_Time);
			_InterT = MathUtility.AsPercent(_InterT);
		}

		public void ComputePos(float _T)
		{
			int _iSeg = 0;
			float _InterT = 0f;
			this.ComputeInter(ref _iSeg, ref _InterT, _T);
			this.m_Pos = this.m_LPosTarget[_iSeg].m_P * (1f - _InterT) + this.m_LPosTarget[_iSeg + 1].m_P * _InterT;
			this.m_Alpha = this.m_LPosTarget[_iSeg].m_Alpha * (1f - _InterT) + this.m_LPosTarget[_iSeg + 1].m_Alpha * _InterT;
		}

		public override void StartAction()
		{
			this.m_StartTime = Time.time;
		}

		public override bool DoAction()
		{
			if (Time.time - this.m_StartTime >= this.m_HowLong)
			{
				return false;
			}
			this.ComputePos(Time.time);
			return true;
		}

		public override bool OnGUI()
		{
			if (Time.time - this.m_StartTime >= this.m_HowLong)
			{
				return false;
			}
			// The rectangle's top-left is m_Pos and its size is the texture's pixel size times the
			// zoom, before adaptation to the screen.
			Rect position = default (Rect);
			position.x = this.m_Pos.x;
			position.y = this.m_Pos.y;
			position.width = (float)this.m_Tex.width * this.m_Zoom.x;
			position.height = (float)this.m_Tex.height * this.m_Zoom.y;
			Color color = GUI.color;
			Color color2 = GUI.color;
			// Color.clear means the current GUI colour is kept. Only its alpha is overridden, and
			// the colour is restored after drawing.
			if (this.m_TextColor != Color.clear)
			{
				color2 = this.m_TextColor;
			}
			color2.a = this.m_Alpha;
			GUI.color = color2;
			GUI.DrawTexture(GUIUtility.AdaptToScreenR(position), this.m_Tex);
			GUI.color = color;
			return true;
		}
	}
}
