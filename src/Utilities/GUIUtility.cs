using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	/// <summary>
	/// Layout against the 1024x768 reference screen. The factors come from VisibleScreenFullScreen,
	/// which ScreenManager refreshes every frame from the device screen.
	/// </summary>
	public static class GUIUtility
	{
		public static Vector2 IpadScreen = new Vector2(1024, 768);
		public static Rect VisibleScreenFullScreen = new Rect(0, 0, 1024, 768);

		public static float AdaptScreenWidthFactor()
		{
			return VisibleScreenFullScreen.width / IpadScreen.x;
		}

		public static float AdaptScreenHeightFactor()
		{
			return VisibleScreenFullScreen.height / IpadScreen.y;
		}

		/// <summary>
		/// 1 on a 4:3 screen, below 1 on wider ones: 0.75 on 16:9.
		/// </summary>
		public static float GetScreenRefRatio()
		{
			return AdaptScreenHeightFactor() / AdaptScreenWidthFactor();
		}

		public static Vector2 GetZoomScreen()
		{
			return new Vector2(AdaptScreenWidthFactor(), AdaptScreenHeightFactor());
		}

		/// <summary>
		/// Screen pixels (y down) to reference units; the inverse of AdaptToScreenR.
		/// </summary>
		public static Vector2 AdaptScreenToIpad(Vector2 _Pos)
		{
			return new Vector2(_Pos.x / AdaptScreenWidthFactor(), _Pos.y / AdaptScreenHeightFactor());
		}

		public static Rect AdaptToScreenR(this Rect _R)
		{
			float w = AdaptScreenWidthFactor();
			float h = AdaptScreenHeightFactor();
			return new Rect(_R.x * w, _R.y * h, _R.width * w, _R.height * h);
		}

		public static Rect AdaptToScreenResolutionBasedOnHeight(this Rect _R)
		{
			float h = AdaptScreenHeightFactor();
			return new Rect(_R.x * h, _R.y * h, _R.width * h, _R.height * h);
		}

		public static Rect AdaptToScreenResolutionBasedOnWidth(this Rect _R)
		{
			float w = AdaptScreenWidthFactor();
			return new Rect(_R.x * w, _R.y * w, _R.width * w, _R.height * w);
		}

		/// <summary>
		/// A screen rect with its origin at the bottom left (GUITexture.GetScreenRect) becomes a
		/// rect with y down, grown downward by half its height to take in the caption under it.
		/// </summary>
		public static Rect ExpandRectAtBottom(Rect _R)
		{
			return new Rect(_R.x, Screen.height - _R.yMax, _R.width, _R.height * 1.5f);
		}

		/// <summary>
		/// A rect adapted per axis keeps its reference aspect by narrowing its width by the screen
		/// ratio; when _Centered, it stays centred on the same point.
		/// </summary>
		public static Rect ResizeRectToKeepRatio(Rect _R, bool _Centered)
		{
			float lWidth = _R.width * GetScreenRefRatio();
			if (_Centered)
			{
				_R.x += (_R.width - lWidth) / 2f;
			}
			_R.width = lWidth;
			return _R;
		}

		/// <summary>
		/// Size of the text in the current GUI skin's label; valid inside OnGUI.
		/// </summary>
		public static Vector2 MeasureString(string _S)
		{
			return GUI.skin.label.CalcSize(new GUIContent(_S));
		}

		public static void DrawTextXCentered(float _Y, string _Text)
		{
			Vector2 lSize = MeasureString(_Text);
			GUI.Label(new Rect((Screen.width - lSize.x) / 2f, _Y, lSize.x, lSize.y), _Text);
		}
	}
}
