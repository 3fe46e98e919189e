/*
 * Gives screen rects to GUI code through Zenject. Initialize fills two parallel lists of supported
 * ratios and 1024-wide reference rects, and both Initialize and every Tick copy the current Screen
 * size into GUIUtility.VisibleScreenFullScreen. ScreenStandard returns the reference rect for the
 * fixed ratio constant. ScreenDevice returns the live pixel size.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.App
{
	public class ScreenManager : IInitializable, ITickable
	{
		public Rect ScreenStandard { get { return GetScreenStandard(); }}
		public Rect ScreenDevice { get { return GetScreenDevice(); } }

		private const Ratio ratio = Ratio.W4H3;

		public enum Ratio
		{
			W4H3,
			W16H9,
			W16H10,
			Unknown
		}

		/// <summary>
		/// Parallel to screenRects: index i of one matches index i of the other, so both must be
		/// filled in the same order.
		/// </summary>
		private readonly List<Ratio> ratios = new List<Ratio>();
		private readonly List<Rect> screenRects = new List<Rect>();

		/// <summary>
		/// Reference heights are 768, 576 and 640 for 4:3, 16:9 and 16:10.
		/// </summary>
		private static readonly Rect screenRect_4_3		= new Rect( 0 , 0 , 1024 , 1024.0f / 4 * 3 );
		private static readonly Rect screenRect_16_9    = new Rect( 0 , 0 , 1024 , 1024.0f / 16 * 9 );
		private static readonly Rect screenRect_16_10   = new Rect( 0 , 0 , 1024 , 1024.0f / 16 * 10 );

		private static Rect realScreen = new Rect( 0 , 0 , 0 , 0 );
		private static Rect deviceScreen = new Rect( 0 , 0 , 0 , 0 );

		public void Initialize()
		{
			this.ratios.Add(Ratio.W4H3);
			this.ratios.Add(Ratio.W16H9);
			this.ratios.Add(Ratio.W16H10);

			this.screenRects.Add(ScreenManager.screenRect_4_3);
			this.screenRects.Add(ScreenManager.screenRect_16_9);
			this.screenRects.Add(ScreenManager.screenRect_16_10);

			this.DetectResolution();
		}

		public void Tick()
		{
			this.DetectResolution();
		}

		public void DetectResolution()
		{
			GUIUtility.VisibleScreenFullScreen.width = UnityEngine.Screen.width;
			GUIUtility.VisibleScreenFullScreen.height = UnityEngine.Screen.height;
		}

		public Rect GetScreenStandard()
		{
			for (int i = 0; i < this.ratios.Count; i++)
			{
				if( this.ratios[i] == ScreenManager.ratio )
				{
					return this.screenRects[i];
				}
			}

			// Reached only if the ratio is not in the list, for example before Initialize runs;
			// 1920x1080 gives 1024 by 576.
			return new Rect(0 , 0 , 1024 , 1024.0f / UnityEngine.Screen.width * UnityEngine.Screen.height);
		}

		public Rect GetScreenDevice()
		{
			// deviceScreen is one static Rect shared by all callers; Rect is a struct, so each
			// caller receives its own copy.
			deviceScreen.x = deviceScreen.y = 0.0f;
			deviceScreen.width = Screen.width;
			deviceScreen.height = Screen.height;

			return deviceScreen;
		}
	}
}
