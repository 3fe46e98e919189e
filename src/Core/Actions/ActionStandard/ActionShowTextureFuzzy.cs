/*
 * Draws the texture through a blending material that also takes a mask texture and an elliptical
 * spot, falling back to the plain texture draw when no mask is set. The timing and keyframe motion
 * come from the base class, and the spot values reach the material as they stand.
 */
using System;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionShowTextureFuzzy : ActionShowTexture
	{
		public Texture2D m_TexFuzzy;
		private Material m_MaterialFuzzy;
		/// <summary>
		/// These defaults go to the material's _CenterX, _CenterY, _RadiusX and _RadiusY unless
		/// SetClearSpot replaces them.
		/// </summary>
		private float m_CenterX = 0.3f;
		private float m_CenterY = 0.7f;
		private float m_RadiusX = 0.25f;
		private float m_RadiusY = 0.35f;

		public ActionShowTextureFuzzy(Rect _Where, Texture2D _Tex, Texture2D _TexFuzzy, float _HowLong, Color _TextColor) : base(_Where, _Tex, _HowLong, _TextColor)
		{
			this.SetTextureFuzzy(_TexFuzzy);
		}

		public void SetTextureFuzzy(Texture2D _TexFuzzy)
		{
			// The material is loaded from resources on every call, not only from the constructor.
			this.m_MaterialFuzzy = (Material)Resources.Load("Anims/TutoGoal/MatFuzzyBlend");
			this.m_TexFuzzy = _TexFuzzy;
		}

		public void SetClearSpot(float _CenterX, float _CenterY, float _RadiusX, float _RadiusY)
		{
			this.m_CenterX = _CenterX;
			this.m_CenterY = _CenterY;
			this.m_RadiusX = _RadiusX;
			this.m_RadiusY = _RadiusY;
		}

		public override bool OnGUI()
		{
			if (Time.time - this.m_StartTime >= this.m_HowLong)
			{
				return false;
			}
			// Without a mask texture, the plain base-class draw is used instead.
			if (this.m_TexFuzzy == null)
			{
				return base.OnGUI();
			}
			this.m_MaterialFuzzy.SetTexture("_MainTex", this.m_Tex);
			this.m_MaterialFuzzy.SetTexture("_MaskTex", this.m_TexFuzzy);
			this.m_MaterialFuzzy.SetFloat("_CenterX", this.m_CenterX);
			this.m_MaterialFuzzy.SetFloat("_CenterY", this.m_CenterY);
			this.m_MaterialFuzzy.SetFloat("_RadiusX", this.m_RadiusX);
			this.m_MaterialFuzzy.SetFloat("_RadiusY", this.m_RadiusY);
			Rect position = default (Rect);
			position.x = this.m_Pos.x;
			position.y = this.m_Pos.y;
			position.width = (float)this.m_Tex.width * this.m_Zoom.x;
			position.height = (float)this.m_Tex.height * this.m_Zoom.y;
			Color color = GUI.color;
			Color color2 = GUI.color;
			if (this.m_TextColor != Color.clear)
			{
				color2 = this.m_TextColor;
			}
			color2.a = this.m_Alpha;
			GUI.color = color2;
			// Graphics.DrawTexture is only issued during the Repaint event, as Unity requires
			// inside OnGUI. Other events still set and restore GUI.color but draw nothing.
			if (Event.current.type.Equals(EventType.Repaint))
			{
				Graphics.DrawTexture(GUIUtility.AdaptToScreenR(position), this.m_Tex, this.m_MaterialFuzzy);
			}
			GUI.color = color;
			return true;
		}
	}
}
