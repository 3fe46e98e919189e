/*
 * A press-and-hold confirmation popup. Open stores an action and shows the popup. A press on its
 * collider starts a timer, and once the press has lasted 3 seconds, Update runs the action and
 * closes the popup. Releasing, or leaving the collider after pressing, resets and closes it first.
 * Awake chooses the Latin or non-Latin font, and its material, for both texts from the current
 * language.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Localization;
using UnityEngine;
using Zenject;

namespace TalreLin.Algebra.Menus.AgeGate
{
	public class AgeGatePopUp : MonoBehaviour
	{
		[Inject]
		private TextManager			textManager;
		[Inject]
		private AppStatusManager	appStatusManager;
		
		public Font				m_NonLatinFont;
		public Font				m_LatinFont;

		public TextMesh			m_Title;
		public TextMesh			m_Content;

		private const float		m_InputDuration = 3.0f;
		private float			m_StartInputTime;

		/// <summary>
		/// Cleared by Reset, so a later hold cannot run an older action.
		/// </summary>
		private event PassThroughAction m_Action;

		public bool IsOpened
		{
			get;
			private set;
		}

		private void Awake()
		{
			if ( textManager.IsLatinLanguage(appStatusManager.GetCurrentLanguage()) )
			{
				m_Title.font = m_LatinFont;
				m_Title.GetComponent<Renderer>().material = m_LatinFont.material;
				m_Content.font = m_LatinFont;
				m_Content.GetComponent<Renderer>().material = m_LatinFont.material;
			}
			else
			{
				m_Title.font = m_NonLatinFont;
				m_Title.GetComponent<Renderer>().material = m_NonLatinFont.material;
				m_Content.font = m_NonLatinFont;
				m_Content.GetComponent<Renderer>().material = m_NonLatinFont.material;
			}
		}

		public void Open(PassThroughAction _Action)
		{
			m_Action = _Action;
			IsOpened = true;
		}

		public void Update()
		{
			// Visibility is applied again every frame from IsOpened, to this object and to every
			// child renderer.
			GetComponent<Collider>().enabled = IsOpened;
			GetComponent<Renderer>().enabled = IsOpened;

			Renderer[] allRenderer = GetComponentsInChildren<Renderer>();
			foreach ( Renderer renderer in allRenderer )
			{
				renderer.enabled = IsOpened;
			}
			
			// A start time of 0 means no press is in progress. For example, after a press at 10.0
			// s, the action fires on the first frame after 13.0 s.
			if ( m_StartInputTime != 0 && m_StartInputTime + m_InputDuration < Time.time )
			{
				m_Action.Invoke();
				Reset();
			}
		}

		public void Reset()
		{
			IsOpened = false;
			m_StartInputTime = 0.0f;
			m_Action = null;
		}

		private void OnMouseUp()
		{
			Reset();
		}

		private void OnMouseExit()
		{
			if ( m_StartInputTime != 0.0f )
			{
				Reset();
			}
		}

		private void OnMouseDown()
		{
			// A press already in progress keeps its original start time.
			if ( m_StartInputTime == 0 )
			{
				m_StartInputTime = Time.time;
			}
		}


		public delegate void PassThroughAction();
	}
}
