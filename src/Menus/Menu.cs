using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;

namespace TalreLin.Algebra.Menus
{
	/// <summary>
	/// Base of the screens: the shared services, the back button and leaving the scene. It uses no
	/// engine message, since the screens declare their own.
	/// </summary>
	public class Menu : MonoBehaviour
	{
		[Inject]
		protected AppStatusManager appStatusManager;
		[Inject]
		protected GamingStatsManager gamingStatsManager;
		[Inject]
		protected TextManager textManager;

		/// <summary>
		/// The camera that draws the popup views over the menu, when the scene has one.
		/// </summary>
		public Camera popupCamera;

		protected readonly Logger logger;
		protected Rect backButtonRect;

		private string backScene;
		private Texture2D backTexture;
		private bool hasBackButton;
		private bool leavingScene;

		protected Menu()
		{
			logger = LogManager.getLogger(GetType());
		}

		protected FontManager fontManager => FontManager.Instance;

		/// <summary>
		/// A null scene draws the button but leaves the back action to the caller.
		/// </summary>
		protected void CreateBackButton(string _Scene)
		{
			backScene = _Scene;
			hasBackButton = true;
			backTexture = (Texture2D)Resources.Load("Images/Fx/BTNBack");
			backButtonRect = new Rect(10, 10, 90, 90).AdaptToScreenResolutionBasedOnHeight();
		}

		protected void DrawBackButton()
		{
			if (backTexture != null)
			{
				GUI.DrawTexture(backButtonRect, backTexture);
			}
		}

		/// <summary>
		/// The back key (Escape), or a release over the back button when there is one.
		/// </summary>
		protected bool HasUserTriggeredBackButton()
		{
			return Input.GetKeyDown(KeyCode.Escape) || (hasBackButton && MouseFinger.TestButtonUp(backButtonRect));
		}

		protected bool HandleBackButton()
		{
			if (backScene == null || !HasUserTriggeredBackButton())
			{
				return false;
			}
			AudioManager.PlayClip2D("Sons/click_sound", 1f);
			LoadScene(backScene);
			return true;
		}

		protected void LoadScene(string _Scene)
		{
			leavingScene = true;
			SceneManager.LoadScene(_Scene);
		}

		protected bool LeavingScene()
		{
			return leavingScene;
		}

		protected GameObject FindAndAdaptToScreenRect(string _Name)
		{
			GameObject lGo = GameObject.Find(_Name);
			GUITexture lTexture = lGo.GetComponent<GUITexture>();
			lTexture.pixelInset = lTexture.pixelInset.AdaptToScreenR();
			return lGo;
		}
	}
}
