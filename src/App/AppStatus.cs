using System;

namespace TalreLin.Algebra.App
{
	/// <summary>
	/// App-wide settings, saved under the key "AppStatus" of the app save file. The initial values
	/// are the defaults of a first start.
	/// </summary>
	[Serializable]
	public class AppStatus
	{
		public string levelDesign = "";
		public bool showTutorials = true;
		public float musicVol = 0.75f;
		public float soundEffectVol = 0.75f;
		/// <summary>
		/// -1 until a language is chosen; the device culture then gives the default.
		/// </summary>
		public int language = -1;
		public AppStatusManager.Screen screen = AppStatusManager.Screen.Window;
	}
}
