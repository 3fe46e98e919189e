/*
 * Keeps a static debug overlay. Input and rule code push recent mouse events, touch counts, rule
 * executions, the last exception, the blocked-input id and the last card position into bounded
 * queues and fields, and OnGUI draws them as immediate-mode labels. The display level cycles
 * through Nothing, All and LevelOnly via ToggleDebug. OnGUI triggers it from the D key, and a
 * caller can trigger it when CheckToggleDebug reports the four-corner tap gesture from the recent
 * mouse-up history. OnGUI has to be called on each GUI pass for keys and drawing to work.
 */
using System.Collections.Generic;
using System.Text;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using MouseController = TalreLin.Algebra.Utilities.MouseController;

namespace TalreLin.Algebra.App
{


	// Used to Debug
	public class DebugManager
	{
		/// <summary>
		/// Max is a count sentinel for the modulo in ToggleDebug, not a display mode, so any mode
		/// added before Max joins the cycle automatically.
		/// </summary>
		public enum ShowDebugStatus
		{
			Nothing,
			All,
			LevelOnly,
			Max
		}
		/// <summary>
		/// Nothing draws nothing, LevelOnly draws only the level name and card position, and All
		/// draws every section.
		/// </summary>
		public static ShowDebugStatus m_ShowDebug = ShowDebugStatus.Nothing;

		/// <summary>
		/// Snapshot of one rule execution; ToString formats it as "Rule: &lt;event time&gt;
		/// &lt;rule name&gt; &lt;click type&gt;".
		/// </summary>
		class RuleExecuteEvent
		{
			readonly RlRuleBase m_Rule;
			internal readonly MouseController.Evt m_Evt;
			readonly string m_ClicType;

			internal RuleExecuteEvent( RlRuleBase _Rule, MouseController.Evt _Evt, string _ClicType )
			{
				m_Rule = _Rule;
				m_Evt = _Evt;
				m_ClicType = _ClicType;
			}
			public override string ToString()
			{
				var lResult = new StringBuilder();

				lResult.Append( "Rule: " ).Append( m_Evt.m_Time ).Append( " " ).Append( m_Rule.m_Name ).Append(" ")
					.Append( m_ClicType );
				return lResult.ToString();
			}
		}

		/// <summary>
		/// Each of the four gesture taps must be younger than this many seconds, measured against
		/// Time.time.
		/// </summary>
		static readonly float DebugTriggerWithinSeconds = 10f;
		static readonly float CornerSize = 30;
		/// <summary>
		/// These corner rects are static readonly, so they are computed once when the class is
		/// first used and keep the screen size of that moment.
		/// </summary>
		static readonly Rect BottomLeft = new Rect( 0, Screen.height - CornerSize, CornerSize, CornerSize );
		static readonly Rect BottomRight = new Rect( Screen.width - CornerSize, Screen.height - CornerSize, CornerSize, CornerSize );

		static Vector2 m_LastCardPos;
		static string m_LastExceptionAsString;
		static string m_BlockedInputID;
		/// <summary>
		/// The last mouse events the controller registered, drawn by the overlay.
		/// </summary>
		static readonly Queue<MouseController.Evt> m_LastMouseEvents = new Queue<MouseController.Evt>();
		/// <summary>
		/// Holds only the last four AfterFirstUp events, the exact count CheckToggleDebug inspects;
		/// RecordClick passes the literal 4 as its cap.
		/// </summary>
		static readonly Queue<MouseController.Evt> m_LastMouseAfterFirstUpEvents = new Queue<MouseController.Evt>();
		static readonly int m_MaxMouseEvents = 20;

		/// <summary>
		/// Up to 40 touch counts, printed on a single line by GetTouchCountAsString.
		/// </summary>
		static readonly Queue<int> m_LastTouchCounts = new Queue<int>();
		static readonly int m_MaxTouchCounts = 40;

		static readonly Queue<RuleExecuteEvent> m_LastRuleExecutes = new Queue<RuleExecuteEvent>();
		static readonly int m_MaxRuleExecutes = 10;

		DebugManager()
		{
		}

		/// <summary>
		/// A null argument is ignored, so the last non-null exception text stays shown until Clear.
		/// </summary>
		public static void NotifyLastExceptionAsString( string _LastExceptionAsString )
		{
			if( _LastExceptionAsString != null )
			{
				m_LastExceptionAsString = _LastExceptionAsString;
			}
		}

		public static void RegisterRuleExecute( RlRuleBase _Rule, MouseController.Evt _Evt, string _ClicType )
		{
			// The event is cloned for the same reason as in RegisterTouch; past ten entries the
			// oldest is dropped.
			QueueWithMax( m_LastRuleExecutes, new RuleExecuteEvent( _Rule, _Evt.Clone(), _ClicType ), m_MaxRuleExecutes );
		}

		public static void RegisterTouch( MouseController.Evt _Evt )
		{
			// The controller reuses its event every frame, so a copy is kept.
			MouseController.Evt lEvt = _Evt.Clone();
			// The same copy goes into this queue and, through RecordClick, into the mouse-up
			// queue.
			QueueWithMax( m_LastMouseEvents, lEvt, m_MaxMouseEvents );
			RecordClick( lEvt );
		}

		/// <summary>
		/// Only x and y are kept; a card at exactly (0,0) looks unset to OnGUI, which then hides
		/// the label.
		/// </summary>
		public static void RecordLastMovedCardPosition( Card _Card )
		{
			m_LastCardPos.x = _Card.localRect.x;
			m_LastCardPos.y = _Card.localRect.y;
		}

		private static void RecordClick( MouseController.Evt _Evt )
		{
			if( _Evt.m_State == MouseController.State.AfterFirstUp )
			{
				QueueWithMax( m_LastMouseAfterFirstUpEvents, _Evt, 4 );
			}
		}

		public static bool CheckToggleDebug()
		{
			MouseController.Evt[] lMouseUp = m_LastMouseAfterFirstUpEvents.ToArray();

			// Fewer than four recorded mouse-ups means the gesture cannot be complete yet.
			if( lMouseUp.Length < 4 )
			{
				return false;
			}

			// Walking back from the newest event (indices 3,2,1,0), the taps must be right, left,
			// right, left; chronologically that is left, right, left, right. The && short-circuits
			// at the first failure. Example: taps at times 1,2,3,4 checked at Time.time 12 fail on
			// the oldest, whose age 11 exceeds 10.
			bool lResult = true;
			int last = lMouseUp.Length;
			lResult = lResult && IsWithinAreaAndLessOldThan( lMouseUp[ --last ], BottomRight, DebugTriggerWithinSeconds );
			lResult = lResult && IsWithinAreaAndLessOldThan( lMouseUp[ --last ], BottomLeft, DebugTriggerWithinSeconds );
			lResult = lResult && IsWithinAreaAndLessOldThan( lMouseUp[ --last ], BottomRight, DebugTriggerWithinSeconds );
			lResult = lResult && IsWithinAreaAndLessOldThan( lMouseUp[ --last ], BottomLeft, DebugTriggerWithinSeconds );

			return lResult;
		}

		public static void ToggleDebug()
		{
			// Example: All (1) becomes 2, LevelOnly; LevelOnly (2) becomes 3 % 3 = 0, Nothing.
			m_ShowDebug = ( ShowDebugStatus ) (( ( int ) m_ShowDebug + 1 ) % ( int ) ( ShowDebugStatus.Max ));
		}

		internal static bool IsLessOldThan( MouseController.Evt _Evt, float _seconds )
		{
			// The comparison is strict, so an event exactly _seconds old no longer counts.
			return Time.time - _Evt.m_Time < _seconds;
		}

		internal static bool Within( MouseController.Evt _Evt, Rect _Rect )
		{
			return _Rect.Contains( new Vector3( _Evt.m_MousePos.x, _Evt.m_MousePos.y ) );
		}

		internal static bool IsWithinAreaAndLessOldThan( MouseController.Evt _Evt, Rect _Area, float _Seconds )
		{
			return Within( _Evt, _Area ) && IsLessOldThan( _Evt, _Seconds );
		}

		public static void RegisterIPhoneTouch( int count )
		{
			QueueWithMax( m_LastTouchCounts, count, m_MaxTouchCounts );
		}

		/// <summary>
		/// Each call removes at most one item, so the cap holds only while all enqueues go through
		/// this method.
		/// </summary>
		static void QueueWithMax<T>( Queue<T> _Queue, T elt, int max )
		{
			_Queue.Enqueue( elt );

			if( _Queue.Count > max )
			{
				_Queue.Dequeue();
			}
		}

		public static void NotifyBlockInput( bool _BlockedInput, string _ID )
		{
			// An unblock stores "", so the label then shows an empty id; a blocked call stores _ID
			// as given, even null.
			if( _BlockedInput )
			{
				m_BlockedInputID = _ID;
			}
			else
			{
				m_BlockedInputID = "";
			}
		}

		static void HandleKeyPresses()
		{
			if( Input.GetKeyDown( KeyCode.D ) )
			{
				ToggleDebug();
			}
		}

		public static void OnGUI(PlayController playController)
		{
			// Keys are handled before the Nothing check so that D can switch the overlay on from
			// the hidden state.
			HandleKeyPresses();
			if( m_ShowDebug == ShowDebugStatus.Nothing )
			{
				return ;
			}

			if (playController != null)
			{
				if (playController.LevelBank?.levelDebug != null)
				{
					GUI.Label( new Rect( 5, Screen.height - 30, 200, 25 ), (playController.LevelBank.levelDebug.FullLevelName()));
				}
			}

			if( m_LastCardPos != Vector2.zero )
			{
				GUI.Label( new Rect( 5, Screen.height - 60, 200, 25 ), "Card Pos = " + m_LastCardPos );
			}

			// LevelOnly stops after the level name and card position.
			if( m_ShowDebug == ShowDebugStatus.LevelOnly )
				return;

			GUI.Label( new Rect( 5, Screen.height - 90, 300, 25 ), "BlockedInput = " + m_BlockedInputID );

			if( m_LastExceptionAsString != null )
			{
				GUI.Label( new Rect( 250, Screen.height - 300, 600, 300 ), "Error=" + m_LastExceptionAsString );
			}

			// ToArray gives a snapshot, oldest first, in 12-pixel rows; 20 events reach y = 20 +
			// 19*12 = 248, above the mouse-up block at 388.
			MouseController.Evt[] lMouseEvts = m_LastMouseEvents.ToArray();
			GUI.Label( new Rect( 80, 8, 300, 20 ), "Last Mouse events:" );
			for( int i = 0; i < lMouseEvts.Length; i++ )
			{
				GUI.Label( new Rect( 80, 20 + i * 12, 300, 20 ), lMouseEvts[ i ].ToString() );
			}

			lMouseEvts = m_LastMouseAfterFirstUpEvents.ToArray();
			GUI.Label( new Rect( 80, 388, 300, 20 ), "Last mouse up:" );
			for( int i = 0; i < lMouseEvts.Length; i++ )
			{
				GUI.Label( new Rect( 80, 400 + i * 12, 300, 20 ), lMouseEvts[ i ].ToString() );
			}

			// ======================================
			GUI.Label( new Rect( Screen.width / 2 + 80, 388, 300, 60 ),
					   "Sound:" + AudioManager.Instance );

			// ======================================
			RuleExecuteEvent[] lRuleExecutes = m_LastRuleExecutes.ToArray();
			GUI.Label( new Rect( Screen.width / 2 + 80, 8, 300, 20 ), "Last rules:" );
			for( int i = 0; i < lRuleExecutes.Length; i++ )
			{
				// At most ten rule rows, oldest first, in the right half of the screen.
				GUI.Label( new Rect( Screen.width / 2 + 80, 20 + i * 12, 400, 20 ), lRuleExecutes[ i ].ToString() );
			}
			// ======================================
			if( m_LastTouchCounts.Count > 0 )
			{
				GUI.Label( new Rect( 400, Screen.height - 30, Screen.width - 210, 30 ), "TouchCounts=" + GetTouchCountAsString() );
			}
		}

		/// <summary>
		/// The mouse-up history and the blocked-input id are not reset, so a corner gesture in
		/// progress survives a Clear.
		/// </summary>
		public static void Clear()
		{
			m_LastTouchCounts.Clear();
			m_LastExceptionAsString = null;
			m_LastCardPos = Vector2.zero;
			m_LastMouseEvents.Clear();
			m_LastRuleExecutes.Clear();
		}

		/// <summary>
		/// Each count is preceded by a space, e.g. counts 1 and 2 give " 1 2".
		/// </summary>
		static string GetTouchCountAsString()
		{
			var lResult = new StringBuilder();
			foreach( var count in m_LastTouchCounts.ToArray() )
			{
				lResult.Append( " " ).Append( count );
			}
			return lResult.ToString();
		}
	}
}
