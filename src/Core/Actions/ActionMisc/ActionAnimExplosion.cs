/*
 * Plays a timed animation that swaps one dragon picture for the next, or simply shows the current
 * one. StartAction clamps m_KneuStep, sets the drawing anchor and loads the textures for step
 * m_KneuStep and the step after it. OnGUI turns elapsed time into a frame number and draws that
 * frame through DrawCentered. The flash texture is loaded separately through DoLoad, and EndAction
 * frees the two dragon textures.
 */
using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	public class ActionAnimExplosion : ActionCardBase
	{
		private readonly AppStatusManager appStatusManager;

		private float m_TimeStart;
		private readonly float m_HowLongStep = 0.085f;
		public int m_KneuStep = 1;
		private int m_CurrentImage;
		/// <summary>
		/// Static, so every instance shares it, and the zoom set by the most recent LoadTextures
		/// call applies to all of them.
		/// </summary>
		private static float m_DragonZoom = 1.0f;

		Vector2 m_MiddleScreen; 
		public bool m_DoTransform;

		Texture2D m_Tex;
		Texture2D m_Tex3;
		Texture2D m_TexEclair;

		public ActionAnimExplosion(AppStatusManager appStatusManager)
		{
			this.appStatusManager = appStatusManager;
		}

		/// <summary>
		/// Only step 4 loads anything: the flash texture drawn on frame 12. Any other step value
		/// does nothing.
		/// </summary>
		public void DoLoad(int step)
		{
			switch (step)
			{
				case 4:
					m_TexEclair = (Texture2D)Resources.Load("Anims/Explosion/eclair");
					break;
			}
		}

		/// <summary>
		/// Any screen other than Big gets zoom 2, but only Small reads from the "Demi" folder on
		/// the first attempt.
		/// </summary>
		private void LoadTextures()
		{
			if (appStatusManager.screen == AppStatusManager.Screen.Big)
			{
				m_DragonZoom = 1.0f;
			}
			else
			{
				m_DragonZoom = 2.0f;
			}

			string folder = "Dragons";

			if (appStatusManager.screen == AppStatusManager.Screen.Small)
			{
				folder += "Demi";
			}

			TextureUtility.LoadFromBytes(ref m_Tex, folder + "/" + DragonTextureUtility.dragonTextureNames[m_KneuStep - 1]);
			TextureUtility.LoadFromBytes(ref m_Tex3, folder + "/" + DragonTextureUtility.dragonTextureNames[m_KneuStep]);

			// Fallback to half size if we can't find full size and we're not low res
			if (m_Tex == null && appStatusManager.screen != AppStatusManager.Screen.Small)
			{
				// Only m_Tex is tested here, but m_Tex3 is reloaded from the same Demi folder as
				// well.
				folder += "Demi";
				TextureUtility.LoadFromBytes(ref m_Tex, folder + "/" + DragonTextureUtility.dragonTextureNames[m_KneuStep - 1]);
				TextureUtility.LoadFromBytes(ref m_Tex3, folder + "/" + DragonTextureUtility.dragonTextureNames[m_KneuStep]);
				m_DragonZoom = 2.0f;
			}
		}

		/// <summary>
		/// Scales grow by about 10% per step (1.1, 1.1 squared, then roughly 1.1 cubed). Frames 4
		/// to 10 use them for a pulse.
		/// </summary>
		static readonly Vector2 Vector100 = new Vector2(1.0f, 1.0f);
		static readonly Vector2 Vector110 = new Vector2(1.1f, 1.1f);
		static readonly Vector2 Vector121 = new Vector2(1.21f, 1.21f);
		static readonly Vector2 Vector132 = new Vector2(1.32f, 1.32f);

		public override void StartAction()
		{
			m_TimeStart = Time.time;
			m_CurrentImage = 0;
			m_MiddleScreen.x = GUIUtility.IpadScreen.x / 2f;
			// The anchor sits 15% of the reference height above the vertical middle.
			m_MiddleScreen.y = GUIUtility.IpadScreen.y / 2f - 0.15f * GUIUtility.IpadScreen.y;

			// Clamping to 1..7 keeps the indices m_KneuStep-1 and m_KneuStep used by LoadTextures
			// between 0 and 7.
			if (m_KneuStep >= 8)
			{
				m_KneuStep = 7;
			}
			if (m_KneuStep < 1)
			{
				m_KneuStep = 1;
			}

			LoadTextures();
		}

		public void DrawCentered(Texture _Tex, Vector2 _scale, float _alpha)
		{
			Rect l_RectPos = new Rect();
			// The horizontal anchor is 1.5 times the middle x, so the image is centred at three
			// quarters of the reference width.
			l_RectPos.x = m_MiddleScreen.x * 3f/2f - _Tex.width / 2 * _scale.x;
			l_RectPos.width = _Tex.width * _scale.x;
			l_RectPos.y = m_MiddleScreen.y - _Tex.height / 2 * _scale.y;
			l_RectPos.height = _Tex.height * _scale.y;

			// Only the width is scaled by the screen ratio, and x moves by half the width lost so
			// the centre stays put. For example, a width of 200 at ratio 0.75 becomes 150, and x
			// moves right by 25.
			var l_NewWidth = l_RectPos.width * GUIUtility.GetScreenRefRatio();
			var l_WidthDiff = l_RectPos.width - l_NewWidth;
			l_RectPos.x += l_WidthDiff / 2;
			l_RectPos.width = l_NewWidth;

			// Store previous color
			Color l_CTmp = GUI.color;
			// Only the alpha is overridden. The previous colour is restored after drawing so later
			// GUI calls are unaffected.
			Color l_TmpCol2 = l_CTmp;
			l_TmpCol2.a = _alpha;
			GUI.color = l_TmpCol2;
			GUI.DrawTexture(GUIUtility.AdaptToScreenR(l_RectPos), _Tex);
			GUI.color = l_CTmp;
		}

		public bool IsFinished()
		{
			float l_TUntilNow = Time.time - m_TimeStart;
			// The frame is floor(elapsed / 0.085). At 1.02 s that gives frame 12; frame 15,
			// reached after about 1.275 s, ends the animation.
			m_CurrentImage = Mathf.FloorToInt(l_TUntilNow / m_HowLongStep);
			return m_CurrentImage >= 15;
		}

		public override bool OnGUI()
		{
			float l_TUntilNow = Time.time - m_TimeStart;
			m_CurrentImage = Mathf.FloorToInt(l_TUntilNow / m_HowLongStep);

			// Without the transform, the current dragon is drawn at full alpha for the whole run.
			if (!m_DoTransform)
			{
				DrawCentered(m_Tex, Vector2.one * m_DragonZoom, 1.0f);
				return m_CurrentImage < 15;
			}

			// Frames 0 to 2 draw nothing and frame 3 shows the old dragon faintly. Frames 4 to 10
			// pulse it, frame 11 blows it up, frame 12 adds the flash over the new dragon, frame
			// 13 shows the new one large, and from frame 14 the new one is shown at normal size.
			switch (m_CurrentImage)
			{
				case 3:
					DrawCentered(m_Tex, Vector100 * m_DragonZoom, 0.35f);
					break;
				case 4:
					DrawCentered(m_Tex, Vector100 * m_DragonZoom, 1.0f);
					break;
				case 5:
					DrawCentered(m_Tex, Vector110 * m_DragonZoom, 1.0f);
					break;
				case 6:
					DrawCentered(m_Tex, Vector121 * m_DragonZoom, 1.0f);
					break;
				case 7:
					DrawCentered(m_Tex, Vector132 * m_DragonZoom, 1.0f);
					break;
				case 8:
					DrawCentered(m_Tex, Vector121 * m_DragonZoom, 1.0f);
					break;
				case 9:
					DrawCentered(m_Tex, Vector110 * m_DragonZoom, 1.0f);
					break;
				case 10:
					DrawCentered(m_Tex, Vector100 * m_DragonZoom, 1.0f);
					break;
				case 11:
					DrawCentered(m_Tex, new Vector2(2.67f, 2.67f) * m_DragonZoom, 1.0f);
					break;
				case 12:
					DrawCentered(m_TexEclair, Vector100, 1.0f);
					DrawCentered(m_Tex3, new Vector2(1.6f, 1.6f) * m_DragonZoom, 1.0f);
					break;
				case 13:
					DrawCentered(m_Tex3, new Vector2(2.5f, 2.5f) * m_DragonZoom, 1.0f);
					break;
				default:
					break;
			}
			if (m_CurrentImage >= 14)
			{
				DrawCentered(m_Tex3, Vector100 * m_DragonZoom, 1.0f);
			}
			return m_CurrentImage < 15;
		}
		/// <summary>
		/// Releases the two dragon textures that LoadTextures created.
		/// </summary>
		public override void EndAction()
		{
			TextureUtility.DestroyTexture(ref m_Tex);
			TextureUtility.DestroyTexture(ref m_Tex3);
		}
	}
}
