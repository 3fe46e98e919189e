using TalreLin.Algebra.App;
using UnityEngine;
using Zenject;

namespace TalreLin.Algebra.Localization
{
	/// <summary>
	/// Debug helper that cycles the language with the L key. It disables itself in Awake, so it
	/// only acts if enabled again later.
	/// </summary>
	public class EditorLanguageSwitcher : MonoBehaviour
	{
		[Inject]
		private AppStatusManager	appStatusManager;
		
		private void Awake()
		{
			enabled = false;
		}

		private void OnGUI()
		{
			// OnGUI can run several times per frame, but GetKeyDown is true for the whole frame,
			// so only the frame's one repaint advances the language.
			if ( Event.current.type == EventType.Repaint && UnityEngine.Input.GetKeyDown(KeyCode.L) )
			{
				appStatusManager.NextLanguage();
			}

		}
	}
}
