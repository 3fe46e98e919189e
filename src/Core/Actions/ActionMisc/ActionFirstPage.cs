/*
 * Drives the main menu screen. The flag-taking constructor finds the menu objects in the scene by
 * name, scales their GUI insets and 3D planes to the screen, and hides buttons the app context or
 * platform disallows. Update runs once per frame: it rescales the background, spins two planes and
 * drifts a third, and returns false once EndAction has cleared the spinning plane. OnGUI draws
 * localized labels over the shown buttons unless a popup ViewLayer is visible. DrawButtonText is
 * static, so any caller can use it.
 */
using System;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	public class ActionFirstPage
	{
		/// <summary>
		/// Centered keeps the caller's rotation, while Below and BelowRight force it to zero and
		/// hang the label under the button's bottom edge.
		/// </summary>
		public enum TextAlignment
		{
			Centered,
			Below,
			BelowRight
		}

		private readonly TextManager textManager;

		private readonly FontManager fontManager;

		private GameObject ThePlaneTourbillon;

		private readonly GameObject TheDeuxiemePlan;

		private readonly GameObject ThePlaneCache;

		public ViewLayer popupViewLayer;


		public GameObject m_ButQuit;

		public GameObject m_ButProfile;

		public GameObject m_ButHallOfFame;

		public GameObject m_ButPlay;

		public GameObject m_ButPractice;

		public GameObject m_ButOption;

		public GameObject m_ButWeb;

		public Rect m_RectQuit;

		public Rect m_RectWeb;

		/// <summary>
		/// Drift state used by MovePosition: the angle around the resting position, the current
		/// radius, and the last random radius step.
		/// </summary>
		private float m_Theta;

		private float m_Radius = 0.01f;

		private float m_VRadius = 0.00001f;

		private readonly Vector3 m_VDeuxiemePlan;

		private readonly GameObject m_Background;

		private readonly Rect m_OriginalBackgroundInset;

		private readonly int m_ForegroundLayer;

		private bool m_showPracticeButtonInMainMenu = true;

		/// <summary>
		/// Stores only the two managers and leaves every scene field null, so Update returns false
		/// at once for an instance built this way.
		/// </summary>
		public ActionFirstPage(TextManager textManager, FontManager fontManager)
		{
			this.textManager = textManager;
			this.fontManager = fontManager;
		}

		public ActionFirstPage(bool showPracticeButtonInMainMenu)
		{
			m_showPracticeButtonInMainMenu = showPracticeButtonInMainMenu;
			// OnGUI compares the current camera's layer with this index and skips drawing for
			// cameras on any other layer.
			m_ForegroundLayer = LayerMask.NameToLayer("ForGround");
			m_Background = GameObject.Find("Fond");
			// The unscaled inset is kept so that ResizeBackground always scales from it; scaling
			// the live inset each frame would compound.
			m_OriginalBackgroundInset = m_Background.GetComponent<GUITexture>().pixelInset;
			ResizeBackground();
			TheDeuxiemePlan = GameObject.Find("DeuxiemePlan");
			m_VDeuxiemePlan = TheDeuxiemePlan.transform.localPosition;
			popupViewLayer = UnityEngine.Object.FindObjectOfType<ViewLayer>();
			GameObject gameObject = GameObject.Find("LogoTitre");
			gameObject.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(gameObject.GetComponent<GUITexture>().pixelInset);
			m_ButQuit = GameObject.Find("ButQuit");
			m_ButQuit.GetComponent<GUITexture>().enabled = CanShowQuit();
			m_ButQuit.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(m_ButQuit.GetComponent<GUITexture>().pixelInset);
			m_RectQuit = GUIUtility.ExpandRectAtBottom(m_ButQuit.GetComponent<GUITexture>().GetScreenRect());
			m_ButPlay = GameObject.Find("ButPlay");
			m_ButPlay.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(m_ButPlay.GetComponent<GUITexture>().pixelInset);
			m_ButWeb = GameObject.Find("ButWeb");
			Rect pixelInset = m_ButWeb.GetComponent<GUITexture>().pixelInset;
			// Set on the unscaled inset, so the adaptation below scales this value like any other.
			if (ProfileContext.AppContextService.CanShowAppsHub())
			{
				pixelInset.y = -600f;
			}
			m_ButWeb.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(pixelInset);
			m_ButWeb.GetComponent<GUITexture>().UpdateQuad();
			m_RectWeb = GUIUtility.ExpandRectAtBottom(m_ButWeb.GetComponent<GUITexture>().GetScreenRect());
			// Deactivating the object matters because OnGUI checks activeSelf before drawing the
			// web label.
			if (!ProfileContext.AppContextService.CanShowParentArea())
			{
				m_ButWeb.GetComponent<GUITexture>().enabled = false;
				m_ButWeb.SetActive(false);
			}
			m_ButPractice = GameObject.Find("ButPractice");
			m_ButPractice.GetComponent<GUITexture>().enabled = m_showPracticeButtonInMainMenu;
			m_ButPractice.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(m_ButPractice.GetComponent<GUITexture>().pixelInset);
			// The shift is applied after adaptation, so it is scaled by hand: with a height factor
			// of 1.5, Practice moves 180 pixels right and Play 180 pixels left.
			if (m_showPracticeButtonInMainMenu)
			{
				m_ButPractice.GetComponent<GUITexture>().pixelInset.x += 120f * GUIUtility.AdaptScreenHeightFactor();
				m_ButPlay.GetComponent<GUITexture>().pixelInset.x -= 120f * GUIUtility.AdaptScreenHeightFactor();
			}
			else
			{
				m_ButPractice.SetActive(value: false);
			}
			m_ButOption = GameObject.Find("ButOptions");
			m_ButOption.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(m_ButOption.GetComponent<GUITexture>().pixelInset);
			if (!ProfileContext.AppContextService.CanShowOptionsMenu())
			{
				m_ButOption.GetComponent<GUITexture>().enabled = false;
				m_ButOption.SetActive(value: false);
			}
			m_ButProfile = GameObject.Find("ButProfile");
			// Profile and Hall of Fame buttons may be absent from the scene, so they are only
			// scaled when found.
			if (m_ButProfile != null)
			{
				m_ButProfile.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(m_ButProfile.GetComponent<GUITexture>().pixelInset);
			}
			m_ButHallOfFame = GameObject.Find("ButHallOfFame");
			if (m_ButHallOfFame != null)
			{
				m_ButHallOfFame.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(m_ButHallOfFame.GetComponent<GUITexture>().pixelInset);
			}
			ThePlaneTourbillon = GameObject.Find("PlaneTourbillon");
			Vector3 localPosition = ThePlaneTourbillon.transform.localPosition;
			localPosition.x *= GUIUtility.GetZoomScreen().x;
			localPosition.y *= GUIUtility.GetZoomScreen().y;
			ThePlaneTourbillon.transform.localPosition = localPosition;
			// Positions scale by zoom x and y separately, but scale uses zoom x on all three axes,
			// keeping the plane's proportions tied to width.
			localPosition = ThePlaneTourbillon.transform.localScale;
			localPosition.x *= GUIUtility.GetZoomScreen().x;
			localPosition.y *= GUIUtility.GetZoomScreen().x;
			localPosition.z *= GUIUtility.GetZoomScreen().x;
			ThePlaneTourbillon.transform.localScale = localPosition;
			ThePlaneCache = GameObject.Find("PlaneCacheY");
			localPosition = ThePlaneCache.transform.localPosition;
			localPosition.x *= GUIUtility.GetZoomScreen().x;
			localPosition.y *= GUIUtility.GetZoomScreen().y;
			ThePlaneCache.transform.localPosition = localPosition;
			localPosition = ThePlaneCache.transform.localScale;
			localPosition.x *= GUIUtility.GetZoomScreen().x;
			localPosition.y *= GUIUtility.GetZoomScreen().x;
			localPosition.z *= GUIUtility.GetZoomScreen().x;
			ThePlaneCache.transform.localScale = localPosition;
		}

		private void ResizeBackground()
		{
			m_Background.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenR(m_OriginalBackgroundInset);
		}

		/// <summary>
		/// Returns false when the spinning plane is null, which happens after EndAction or with the
		/// manager-only constructor. Angles are set from Time.time rather than added to, giving 100
		/// and 10 degrees per second.
		/// </summary>
		public bool Update()
		{
			if (ThePlaneTourbillon == null)
			{
				return false;
			}
			ResizeBackground();
			Vector3 localEulerAngles = ThePlaneTourbillon.transform.localEulerAngles;
			localEulerAngles.y = Time.time * 100f;
			ThePlaneTourbillon.transform.localEulerAngles = localEulerAngles;
			localEulerAngles = ThePlaneCache.transform.localEulerAngles;
			localEulerAngles.y = Time.time * 10f;
			ThePlaneCache.transform.localEulerAngles = localEulerAngles;
			MovePosition();
			return true;
		}

		/// <summary>
		/// Circles the second plane around its resting position at pi/3 radians per second, one
		/// turn every 6 seconds. The radius step update reduces to taking a fresh random value in
		/// plus or minus 0.000005, so the radius does a random walk from 0.01. The position uses
		/// the angle from before the increment.
		/// </summary>
		private void MovePosition()
		{
			float x = Mathf.Cos(m_Theta) * m_Radius;
			float y = Mathf.Sin(m_Theta) * m_Radius;
			m_Theta += (float)Math.PI / 3f * Time.deltaTime;
			m_VRadius += UnityEngine.Random.Range(-0.000005f, 0.000005f) - m_VRadius;
			m_Radius += m_VRadius;
			Vector3 localPosition = m_VDeuxiemePlan + new Vector3(x, y);
			TheDeuxiemePlan.transform.localPosition = localPosition;
		}

		/// <summary>
		/// True when the measured text reaches half the rect's width or five sixths of its height;
		/// for a 200 by 60 rect, text 100 wide or 50 tall makes it true.
		/// </summary>
		private static bool TextFitsInRectangle(Vector2 _TextSize, Rect _Rect)
		{
			return _TextSize.x >= _Rect.width * 1f / 2f || _TextSize.y >= _Rect.height * 5f / 6f;
		}

		/// <summary>
		/// Sets GUI.skin.font globally as a side effect, and that font stays in place for the label
		/// drawn afterwards.
		/// </summary>
		private static Vector2 PrepareSkinForSize(int fontSize, string _LocalizedText)
		{
			GUI.skin.font = FontManager.Instance.GetFontTitle(fontSize).font;
			return GUI.skin.label.CalcSize(new GUIContent(_LocalizedText));
		}

		public static void DrawButtonText(GameObject _Button, string _txt, TextAlignment _Align = TextAlignment.Centered, float _AngleRotation = 0f)
		{
			Rect screenRect = _Button.GetComponent<GUITexture>().GetScreenRect();
			// The string passed in is a key looked up in the text manager, not the text that is
			// shown.
			string text = TextManager.Instance.Get(_txt);
			DrawButtonText(screenRect, text, _Align, _AngleRotation);
		}

		/// <summary>
		/// Measures at font size 3 and drops to size 2 when the check returns true. Screen rects
		/// are bottom-up, so Centered with rect (100, 200, 80, 40), text 60 by 20 and screen height
		/// 768 gives x = 100 + 40 - 30 = 110 and y = 768 - (200 + 20 + 10) = 538.
		/// </summary>
		public static void DrawButtonText(Rect ROption, string strOption, TextAlignment _Align = TextAlignment.Centered, float _AngleRotation = 0f)
		{
			Vector2 actualRectSize = PrepareSkinForSize(3, strOption);
			if (TextFitsInRectangle(actualRectSize, ROption))
			{
				actualRectSize = PrepareSkinForSize(2, strOption);
			}
			Rect position;
			switch (_Align)
			{
			case TextAlignment.Centered:
				position = new Rect(ROption.x + ROption.width / 2f - actualRectSize.x / 2f, Screen.height - (ROption.y + ROption.height * 1f / 2f + actualRectSize.y / 2f), actualRectSize.x, actualRectSize.y);
				break;
			case TextAlignment.Below:
				_AngleRotation = 0f;
				position = new Rect(ROption.x + ROption.width / 2f - actualRectSize.x / 2f, Screen.height - ROption.y, actualRectSize.x, actualRectSize.y);
				break;
			case TextAlignment.BelowRight:
				_AngleRotation = 0f;
				position = new Rect(ROption.x + ROption.width - actualRectSize.x, Screen.height - ROption.y, actualRectSize.x, actualRectSize.y);
				break;
			default:
				throw new Exception("Invalid state: " + _Align);
			}
			Vector2 vector = new Vector2(position.x, position.y);
			// The rotation pivots on the label's top-left corner, and the saved matrix is restored
			// so later GUI calls are not rotated.
			Matrix4x4 matrix = GUI.matrix;
			UnityEngine.GUIUtility.RotateAroundPivot(_AngleRotation, vector);
			GUI.Label(position, strOption);
			GUI.matrix = matrix;
		}

		public void OnGUI()
		{
			// When there is no current camera, drawing goes ahead.
			if (Camera.current != null && Camera.current.gameObject.layer != m_ForegroundLayer)
			{
				return;
			}
			Font font = GUI.skin.font;
			GUI.skin.font = FontManager.Instance.GetFontTitle(2).font;
			// All labels are hidden while any element of the popup layer is visible, or always
			// drawn when no layer was found.
			if (popupViewLayer == null || !popupViewLayer.IsVisible)
			{
				DrawButtonText(m_ButPlay, "Play");
				if (m_showPracticeButtonInMainMenu)
				{
					DrawButtonText(m_ButPractice, "Practice");
				}
				if (m_ButOption.activeSelf)
				{
					DrawButtonText(m_ButOption, "Options");
				}
				if (CanShowQuit())
				{
					DrawButtonText(m_ButQuit, "Quit", TextAlignment.Below);
				}
				if (m_ButWeb.activeSelf)
				{
					DrawButtonText(m_ButWeb, "ForParents", TextAlignment.BelowRight);
				}
			}
			GUI.skin.font = font;
		}

		public void EndAction()
		{
			ThePlaneTourbillon = null;
		}

		/// <summary>
		/// Requires both the app context's permission and a platform of Android, macOS or Windows
		/// standalone, or the editor.
		/// </summary>
		public bool CanShowQuit()
		{
			if (!ProfileContext.AppContextService.CanShowQuitButton())
			{
				return false;
			}
			return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer || Application.isEditor;
		}
	}
}
