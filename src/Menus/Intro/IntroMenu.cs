/*
 * Runs the title screen menu. Start saves app status, switches to an expired scene once a fixed
 * stop date is reached, builds the first-page action, starts the music and stretches a backdrop
 * plane on screens wider than 4:3. Update sends button presses to scene loads, level bundle
 * switches, the parent area or the age gate, and the back button closes the gate or quits. Menu
 * clicks are ignored while the age gate is open, while DisableGUI is set, or while the popup layer
 * is visible. OnGUI draws the first page and then renders the popup camera.
 */
using System;
using TalreLin.Algebra.App;
using static TalreLin.Algebra.App.ProfileContext;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Menus.AgeGate;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;

namespace TalreLin.Algebra.Menus.Intro
{
	public class IntroMenu : Menu
	{
		[Inject]
		private ProgressionManager				progressionManager;
		[Inject]
		private LevelBundleManager				levelBundleManager;
		
		[SerializeField]
		private ViewLayer 						popupViewLayer;
		
		[FormerlySerializedAs("m_AgeGatePopUp")]
		public AgeGatePopUp						ageGate;

		public bool						MouseWasUp = true;

		/// <summary>
		/// Set while an outside modal screen is shown over the menu, whose clicks then do nothing.
		/// </summary>
		public static bool						DisableGUI;

		private ActionFirstPage					firstPageAction;

		public void Start()
		{
			this.appStatusManager.Save();
			// At or after the stop date the expired scene is requested, but the rest of Start
			// still runs.
			if ( DateTime.Now.CompareTo(AppStatusManager.StopDate) >= 0 )
			{
				this.LoadScene("ScGameExpired");
			}
			firstPageAction	= new ActionFirstPage(progressionManager.Progression.practiceUnlocked);

			AudioManager.PlayMusic(Resources.Load("Sons/SndLoop_Game_WhilePlaying") as AudioClip, 1);

			// 1.33 is 4:3. A 16:9 screen gives 1.778 / 1.33 ≈ 1.34, so the plane's x and z scales
			// grow by about 34%.
			float fAspect = (float) Screen.width / (float) Screen.height;
			if (fAspect > 1.33f)
			{
				GameObject obj = GameObject.Find("PlaneCacheY");
				Vector3 vNewSize = obj.transform.localScale;
				vNewSize.x *= (fAspect / 1.33f);
				vNewSize.z *= (fAspect / 1.33f);
				obj.transform.localScale = vNewSize;
			}
		}

		private void Update()
		{
			if( LeavingScene() )
			{
				return;
			}

			// While the gate is open, only the gate handles presses.
			if ( !ageGate.IsOpened )
			{
				HandleClicks();
			}

			// The first-page action updates every frame, whether or not clicks are handled.
			firstPageAction.Update();
			
			if ( HasUserTriggeredBackButton() )
			{
				// The back button first closes an open age gate, and only quits when the gate is
				// closed.
				if ( ageGate.IsOpened )
				{
					ageGate.Reset();
				}
				else
				{
					OnApplicationQuit();
				}
			}
		}
		
		private void HandleClicks()
		{
			// An outside modal screen or a visible popup layer takes all input, so no menu button
			// reacts under it.
			if ( DisableGUI || popupViewLayer != null 
			     && popupViewLayer.IsVisible )
			{
				return;
			}
			
			//----------------------------
			// Web site
			//----------------------------
			if (firstPageAction.m_ButWeb.activeSelf && MouseFinger.TestButtonDown(firstPageAction.m_RectWeb) )
			{
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
				// Without a direct parent area, the About scene loads only after the age gate hold
				// completes.
				if ( AppContextService.CanShowParentArea() )
				{
					AppContextService.GoToParentArea();
				}
				else
				{
					OpenAgeGatePopUp("ScAbout");
				}
			}

			if (MouseFinger.TestButtonDown(firstPageAction.m_ButPlay.GetComponent<GUITexture>()))
			{
				// Play uses the default bundle and Practice the practice bundle. Both load the
				// chapter menu and end the first-page action.
				levelBundleManager.SwitchToDefault();
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
				gamingStatsManager.NotifyGamePlay();
				LoadScene("ScMenuChap");
				firstPageAction.EndAction();
				// Returning here stops any further button from being tested in the same frame.
				return;
			}

			if (firstPageAction.m_ButPractice.activeSelf && MouseFinger.TestButtonDown(firstPageAction.m_ButPractice.GetComponent<GUITexture>()))
			{
				levelBundleManager.SwitchToPractice();
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
				gamingStatsManager.NotifyGamePlay();
				LoadScene("ScMenuChap");
				firstPageAction.EndAction();
				return;
			}

			//----------------------------
			// Quit
			//----------------------------
			if (firstPageAction.m_ButQuit != null && firstPageAction.m_ButQuit.GetComponent<GUITexture>().enabled && MouseFinger.TestButtonDown(firstPageAction.m_RectQuit))
			{
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
				OnApplicationQuit();
			}

			//----------------------------
			// Hall of fame
			//----------------------------
			if (firstPageAction.m_ButHallOfFame != null && MouseFinger.TestButtonDown(firstPageAction.m_ButHallOfFame.GetComponent<GUITexture>()))
			{
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
				LoadScene("ScHallOfFame");
			}

			//----------------------------
			// Option
			//----------------------------
			if (firstPageAction.m_ButOption != null && firstPageAction.m_ButOption.activeSelf && MouseFinger.TestButtonDown(firstPageAction.m_ButOption.GetComponent<GUITexture>()))
			{
				AudioManager.PlayClip2D("Sons/click_sound", 1f);
				LoadScene("ScOption");
			}
		}

		private void OpenAgeGatePopUp(string _ScToLoad)
		{
			// The lambda captures the scene name, and the gate runs it only after a completed
			// hold.
			ageGate.Open(() => LoadScene(_ScToLoad) );
		}

		private void OnGUI()
		{
			if( LeavingScene() )
			{
				return;
			}
			firstPageAction.OnGUI();

			if ( popupCamera != null )
				popupCamera.Render();
		}

		/// <summary>
		/// Reports the quit and ends the first-page action before asking Unity to quit. It is
		/// reached from the back button and from the Quit button.
		/// </summary>
		private void OnApplicationQuit()
		{
			gamingStatsManager.NotifyGameQuit();
			firstPageAction.EndAction();
			Application.Quit();
		}
	}
}
