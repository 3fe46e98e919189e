/*
 * Shows a tap or double-tap hint image centred on a point for a set time. An inner
 * ActionShowTexture does the drawing and timing, and a tick sound plays on start.
 */
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	public class ActionShowTap : ActionBase
	{
		public enum TapType
		{
			SingleTap,
			DoubleTap
		}

		private ActionShowTexture m_ActionShowTexture;
		public static Texture2D m_TexTap;
		public static Texture2D m_Tex2Tap;
		public Vector2 m_Zoom = new Vector2(2f / 3f, 2f / 3f);

		public ActionShowTap(Vector2 _Pos, TapType _Type, float _HowLong)
		{
			// Both textures are static, so they load on first use and every later instance shares
			// them.
			if (m_TexTap == null)
			{
				m_TexTap = (Texture2D)Resources.Load("Images/Fx/Tap");
			}
			if (m_Tex2Tap == null)
			{
				m_Tex2Tap = (Texture2D)Resources.Load("Images/Fx/DoubleTap");
			}
			Texture2D image = m_TexTap;
			switch (_Type)
			{
			case TapType.SingleTap:
				image = m_TexTap;
				break;
			case TapType.DoubleTap:
				image = m_Tex2Tap;
				break;
			}
			// Shifts the given centre by half the scaled image size so the image is centred on it;
			// a 96-pixel-wide image moves left by 48 * 2/3 = 32. The halving is integer, so an odd
			// width loses half a pixel.
			Vector2 pos = _Pos;
			pos.x -= image.width / 2 * m_Zoom.x;
			pos.y -= image.height / 2 * m_Zoom.y;
			m_ActionShowTexture = new ActionShowTexture(pos, m_Zoom, image, _HowLong);
		}

		public override void StartAction()
		{
			m_ActionShowTexture.StartAction();
			AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/SndTic2"), 1f);
		}

		public override bool DoAction()
		{
			return m_ActionShowTexture.DoAction();
		}

		public override bool OnGUI()
		{
			return m_ActionShowTexture.OnGUI();
		}
	}
}
