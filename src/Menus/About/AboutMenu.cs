/*
 * Runs the About screen. It rescales the named GUITexture buttons to the screen at Start, opens an
 * external web page when either link button is pressed, and draws button labels and privacy policy
 * text in OnGUI. Awake lays out the policy rectangles in the reference iPad coordinates from
 * GUIUtility, and OnGUI converts them to the real screen every frame.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.About
{
	public class AboutMenu : Menu
	{
		[FormerlySerializedAs("m_Privacy")]
		public GameObject		privacy;
		
		[FormerlySerializedAs("m_DBA")]
		public GameObject		talreLinAccount;
		
		[FormerlySerializedAs("m_Version")]
		public GameObject		version;

		private Rect			privacyPolicyTitle;
		private Rect			privacyPolicyRect;

		/// <summary>
		/// Returns null when nothing has that name. Otherwise it rescales the object's GUITexture
		/// inset by screen height before returning it.
		/// </summary>
		private static GameObject FindObject(string name)
		{
			GameObject obj = GameObject.Find(name);
			if(null != obj)
			{
				obj.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenResolutionBasedOnHeight(obj.GetComponent<GUITexture>().pixelInset);
			}
			return obj;
		}

		private void Awake()
		{
			CreateBackButton("Intro");
			// The title box starts at one third of the reference width and 24% of the reference
			// height. Its height is then cut to a fifth, giving 10% of the height. The policy body
			// starts 10 units below the title's top.
			privacyPolicyTitle			= new Rect(GUIUtility.IpadScreen.x*0.333f, (GUIUtility.IpadScreen.y*0.24f), GUIUtility.IpadScreen.x*0.666f, GUIUtility.IpadScreen.y*0.5f);
			privacyPolicyTitle.height	*= 0.2f;
			privacyPolicyRect			= new Rect(GUIUtility.IpadScreen.x*0.333f, (privacyPolicyTitle.y + 10), GUIUtility.IpadScreen.x*0.666f, GUIUtility.IpadScreen.y*0.5f);
		}

		private void Start()
		{
			FindAndAdaptToScreenRect("Background");
			privacy			= FindObject("Privacy");
			
			// EULA and WWTK are only rescaled; no reference to them is kept.
			FindObject("EULA");

			talreLinAccount = FindObject("DBA");
			FindObject("WWTK");
			version			= FindObject("Version");
		}

		private void Update()
		{
			if ( HandleBackButton() )
			{
				return;
			}

			// privacy and talreLinAccount come from Start, which runs before Update.
			if(MouseFinger.TestButtonDown(privacy.GetComponent<GUITexture>()))
			{
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
				// A tap on either link button plays the click sound first, then opens the page.
				UrlUtility.OpenUrl( "https://talrelin.com/privacy-policy", "TalreLin", true);
			}
			
			if(MouseFinger.TestButtonDown(talreLinAccount.GetComponent<GUITexture>()))
			{
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
				UrlUtility.OpenUrl("https://www.talrelin.com/", "TalreLin", true);
			}
		}

		/// <summary>
		/// The label is centred in the button's screen rect. When localized is set, text is treated
		/// as a TextManager key. The version label passes false because its text is already
		/// complete.
		/// </summary>
		public void DrawButtonText(GameObject button, string text, float angle = -3f, bool localized = true)
		{
			Rect area		= button.GetComponent<GUITexture>().GetScreenRect();
			string label	= text;
			if (localized)
				label		= textManager.Get(text);
			ActionFirstPage.DrawButtonText(area, label, ActionFirstPage.TextAlignment.Centered, angle);
		}

		private void DrawPrivacyPolicy()
		{
			// GUI.color is restored afterwards so that the white text colour does not carry over
			// into later GUI calls.
			Color oldColor		= GUI.color;
			GUI.color			= Color.white;
			fontManager.GUILabelCenteredInRect(GUIUtility.AdaptToScreenR(privacyPolicyTitle), "About.PrivacyPolicyTitle", FontManager.Type.Tutorial, 3, true);
			fontManager.GUILabelCenteredInRect(GUIUtility.AdaptToScreenR(privacyPolicyRect), "About.PrivacyPolicy", FontManager.Type.Tutorial, 2, true);
			GUI.color			= oldColor;
		}
			
		private void OnGUI()
		{
			// Nothing is drawn once the scene is being left.
			if( LeavingScene() )
			{
				return;
			}
			DrawBackButton();

			// Save font.
			Font myfont			= GUI.skin.font;
			// The skin font is swapped only around the button labels and put back before the
			// policy text is drawn.
			GUI.skin.font		= fontManager.GetFontTitle(2).font;

			// Buttons
			DrawButtonText(privacy, "About.Privacy", 0f);
			DrawButtonText(talreLinAccount, "About.dbacom");

			// Built each frame from the app's full display version, with no translation.
			DrawButtonText(version, "Version: " + appStatusManager.GetFullDisplayVersionNumber(),0,false);
			
			// Restore font.
			GUI.skin.font		= myfont;

			DrawPrivacyPolicy();
		}
	}
}
