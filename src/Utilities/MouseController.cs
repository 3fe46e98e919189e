/*
 * Turns Unity button and touch input into gesture events (click, double click, long click, drag
 * start, move and end) with a per-frame state machine on a shared Evt. Update clones the current
 * event, runs UpdateMouse to refresh the position and step the state, and then reports to
 * DebugManager. A step that finishes a gesture sets m_DoEmit and the Type on m_CurrentEvt, and
 * m_DoEmit is cleared at the start of the next update. Callers must therefore read both after
 * Update in the same frame. UpdateFingers runs the same idea per touch, keeping one Evt per finger
 * in m_LEvt and at most one of them live.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using UnityEngine;

namespace TalreLin.Algebra.Utilities {
    public class MouseController {
        // =========================================================================================
        public class Evt {
            // =================================================================
            public State m_State;
            /// <summary>
            /// Last gesture reported, valid for the frame in which m_DoEmit is set.
            /// </summary>
            public Type m_Type;
            /// <summary>
            /// Screen pixels with y measured from the top of the screen.
            /// </summary>
            public Vector2 m_MousePos;
            public Vector2 m_MouseStartPos;
            public Vector2 m_Pos; // Position with 100 as base
            public Vector2 m_StartPos; // Position with 100 as base
            /// <summary>
            /// Time of the press or release that the state's delays are measured from.
            /// </summary>
            public float m_Time;
            public int m_FingerID;
            /// <summary>
            /// In touch mode, a cancelled event no longer receives updates.
            /// </summary>
            public bool m_IsCancelled;
            // =================================================================
            public Evt Clone() {
                // Field-by-field copy, so Update can keep the previous state while m_CurrentEvt
                // changes in place.
                Evt e = new Evt();
                e.m_State = m_State;
                e.m_Type = m_Type;
                e.m_MousePos = m_MousePos;
                e.m_MouseStartPos = m_MouseStartPos;
                e.m_Pos = m_Pos;
                e.m_StartPos = m_StartPos;
                e.m_Time = m_Time;
                e.m_FingerID = m_FingerID;
                e.m_IsCancelled = m_IsCancelled;
                return e;
            }
            
            public override string ToString()
            {
                return "Evt: "+m_Time+" "+m_FingerID+" "+m_State+" "+m_Type+" "+m_MousePos;
            }
            // =================================================================
        }
        // =========================================================================================
        // =========================================================================================
        public enum Type {
            Clic,
            DoubleClic,
            LongClic,
            DragStart,
            DragMove,
            DragEnd
        };
        // =========================================================================================
        public enum State {
            /// <summary>
            /// Idle until Fire1 is pressed.
            /// </summary>
            Waiting,
            /// <summary>
            /// Held down after the first press, not yet moved or held long enough.
            /// </summary>
            AfterClic,
            /// <summary>
            /// Released once, waiting to see if a second press makes a double click.
            /// </summary>
            AfterFirstUp,
            Draging,
            DuringLongClic
        };
        // =========================================================================================
        public Evt m_CurrentEvt = new Evt();
        /// <summary>
        /// True only in the update that completed or continued a gesture.
        /// </summary>
        public bool m_DoEmit;
        /// <summary>
        /// One event per finger id seen in touch mode.
        /// </summary>
        public List<Evt> m_LEvt = new List<Evt>();

        private readonly AppStatusManager appStatusManager;
        /// <summary>
        /// Seconds after a release during which a new press counts as a double click.
        /// </summary>
        private readonly float m_DelayBefore2Clic = 0.25f;
        /// <summary>
        /// Seconds a press must be held without moving to become a long click.
        /// </summary>
        private readonly float m_DelayStartLong = 0.35f;
        /// <summary>
        /// Pixel distance that starts a drag; AdaptToScreen rescales it.
        /// </summary>
        private float m_ThresholdMovement = 12.0f;

        public MouseController(AppStatusManager appStatusManager) {
            this.appStatusManager = appStatusManager;
        }

        // ========================================================================================    
        public void AdaptToScreen() {
            // Window mode uses a 12-pixel base and other modes 32, both scaled by the screen width
            // factor. For example, a factor of 1.5 gives 18 or 48.
            if (appStatusManager.screen == AppStatusManager.Screen.Window) {
                m_ThresholdMovement = 12.0f * GUIUtility.AdaptScreenWidthFactor();
            }
            else {
                m_ThresholdMovement = 32.0f * GUIUtility.AdaptScreenWidthFactor();
            }
        }
        // =================================================================
        bool HasMovedEnough(Evt _Evt) {
            Vector2 Vec;
            Vec.x = _Evt.m_MousePos.x - _Evt.m_MouseStartPos.x;
            Vec.y = _Evt.m_MousePos.y - _Evt.m_MouseStartPos.y;
            // Straight-line distance from the press point, in screen pixels.
            return (Vec.magnitude > m_ThresholdMovement);
        }
        // =================================================================
        void UpdateWaiting(Evt _Evt) {
            if (Input.GetButtonDown("Fire1")) {
                // Records where and when the press began, for the movement and delay checks.
                _Evt.m_MouseStartPos = _Evt.m_MousePos;
                _Evt.m_StartPos = GUIUtility.AdaptScreenToIpad(_Evt.m_MouseStartPos);
                _Evt.m_Time = Time.time;
                _Evt.m_State = State.AfterClic;
            }
        }
        // =================================================================
        void UpdateAfterClic(Evt _Evt) {
            // Measured from the press before a release in this frame resets m_Time.
            float tDly = Time.time - _Evt.m_Time;
            // The checks below still run in this frame, so enough movement or an elapsed hold
            // overrides this release.
            if (Input.GetButtonUp("Fire1")) {
                _Evt.m_Time = Time.time;
                _Evt.m_State = State.AfterFirstUp;
            }
            if (HasMovedEnough(_Evt)) {
                _Evt.m_Type = Type.DragStart;
                _Evt.m_State = State.Draging;
                m_DoEmit = true;
            }
            else if (tDly > m_DelayStartLong) {
                _Evt.m_Type = Type.LongClic;
                _Evt.m_State = State.DuringLongClic;
                m_DoEmit = true;
            }
        }
        // =================================================================
        void UpdateAfterFirstUp(Evt _Evt) {
            float tDly = Time.time - _Evt.m_Time;
            // A second press within 0.25 s of the release: emits DoubleClic and returns to
            // Waiting. That press starts no new gesture.
            if (Input.GetButtonDown("Fire1")) {
                _Evt.m_Type = Type.DoubleClic;
                m_DoEmit = true;
                _Evt.m_State = State.Waiting;
            }
            else if (tDly > m_DelayBefore2Clic) {
                _Evt.m_Type = Type.Clic;
                m_DoEmit = true;
                _Evt.m_State = State.Waiting;
            }
        }
        // =================================================================
        void UpdateDraging(Evt e) {
            // Emits on every dragging update, so listeners receive each DragMove.
            m_DoEmit = true;
            e.m_MousePos = Input.mousePosition;
            // Besides flipping y to top-down, this shifts the point CardFingerDistanceY pixels
            // toward the top of the screen.
            e.m_MousePos.y = Screen.height - Input.mousePosition.y - AppStatusManager.CardFingerDistanceY;
            e.m_Pos = GUIUtility.AdaptScreenToIpad(e.m_MousePos);
            e.m_Type = Type.DragMove;
            if (IsButtonReleased()) {
                // The last dragging update reports DragEnd with the final position instead of
                // DragMove.
                e.m_Type = Type.DragEnd;
                e.m_State = State.Waiting;
            }
        }

        private bool IsButtonReleased()
        {
            // && binds tighter than ||, so on iPhone and Android having no touches also counts as
            // a release.
            return Input.GetButtonUp("Fire1") ||
                   (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android) &&
                   Input.touches.Length == 0;
        }
        // =================================================================
        void UpdateLongClick(Evt e) {
            if (IsButtonReleased()) {
                // A long click already emitted LongClic on entry; releasing it emits Clic as well.
                e.m_Type = Type.Clic;
                m_DoEmit = true;
                e.m_State = State.Waiting;
            }
            else if (HasMovedEnough(e)) {
                e.m_Type = Type.DragStart;
                e.m_State = State.Draging;
                m_DoEmit = true;
            }
        }
        // =================================================================
        public void UpdateMouse() {
            m_DoEmit = false;
            m_CurrentEvt.m_MousePos = Input.mousePosition;
            // Flips y so the origin is the top-left. For example, height 768 and mouse y 100 give
            // 668.
            m_CurrentEvt.m_MousePos.y = Screen.height - Input.mousePosition.y;
            m_CurrentEvt.m_Pos = GUIUtility.AdaptScreenToIpad(m_CurrentEvt.m_MousePos);
            // Steps only the current state, so each update moves at most one transition.
            switch (m_CurrentEvt.m_State) {
                case State.Waiting:
                    UpdateWaiting(m_CurrentEvt);
                    break;
                case State.AfterClic:
                    UpdateAfterClic(m_CurrentEvt);
                    break;
                case State.AfterFirstUp:
                    UpdateAfterFirstUp(m_CurrentEvt);
                    break;
                case State.Draging:
                    UpdateDraging(m_CurrentEvt);
                    break;
                case State.DuringLongClic:
                    UpdateLongClick(m_CurrentEvt);
                    break;
            }
        }
        // =================================================================
        void UpdateCurrentEvtFingers(Evt _Evt, Touch touch) {
            _Evt.m_MousePos = touch.position;
            _Evt.m_MousePos.y = Screen.height - touch.position.y;
            _Evt.m_Pos = GUIUtility.AdaptScreenToIpad(m_CurrentEvt.m_MousePos);
            _Evt.m_Time = Time.time;
            switch (_Evt.m_State) {
                case State.Waiting:
                    // A touch that begins and ends within one frame skips straight back to Waiting
                    // with a Clic.
                    if (touch.phase == TouchPhase.Began) {
                        _Evt.m_MouseStartPos = _Evt.m_MousePos;
                        _Evt.m_StartPos = GUIUtility.AdaptScreenToIpad(_Evt.m_MouseStartPos);
                        _Evt.m_Time = Time.time;
                        _Evt.m_State = State.AfterClic;
                    }
                    if (touch.phase == TouchPhase.Ended) {
                        _Evt.m_State = State.Waiting;
                        _Evt.m_Type = Type.Clic;
                        m_DoEmit = true;
                    }
                    break;
                case State.AfterClic:
                    // Any reported move starts a drag; unlike the mouse path there is no distance
                    // threshold here.
                    if (touch.phase == TouchPhase.Moved) {
                        _Evt.m_State = State.Draging;
                        _Evt.m_Type = Type.DragStart;
                        m_DoEmit = true;
                    }
                    if (touch.phase == TouchPhase.Ended) {
                        _Evt.m_State = State.Waiting;
                        _Evt.m_Type = Type.Clic;
                        m_DoEmit = true;
                    }
                    break;
                case State.Draging:
                    // Emits DragMove on every update for this finger, or DragEnd when it lifts.
                    // Events in AfterFirstUp or DuringLongClic fall through this switch unchanged.
                    _Evt.m_State = State.Draging;
                    _Evt.m_Type = Type.DragMove;
                    m_DoEmit = true;
                    if (touch.phase == TouchPhase.Ended) {
                        _Evt.m_State = State.Waiting;
                        _Evt.m_Type = Type.DragEnd;
                        m_DoEmit = true;
                    }
                    break;
            }
        }
        // =================================================================
        void UpdateFingers()
        {
            m_DoEmit = false;
            if (m_CurrentEvt != null) {
                // An event that already finished a gesture is cancelled, so it stops taking
                // updates and a new finger can become current.
                if ( (m_CurrentEvt.m_Type == Type.Clic) || 
                     (m_CurrentEvt.m_Type == Type.DoubleClic) || 
                     (m_CurrentEvt.m_Type == Type.LongClic) || 
                     (m_CurrentEvt.m_Type == Type.DragEnd) ) {
                    m_CurrentEvt.m_IsCancelled = true;
                }
            }
            // Feeds each touch to the live event with the same finger id.
            foreach (Touch touch in Input.touches) {
                foreach (Evt Evt in m_LEvt) {
                    if (Evt.m_FingerID == touch.fingerId) {
                        if (!Evt.m_IsCancelled) {
                            UpdateCurrentEvtFingers(Evt, touch);
                        }
                    }
                }
            }
            // Standardize
            var tFound = false;
            // Keeps the first live event in list order as current and cancels every later one, so
            // at most one stays live.
            foreach (Evt Evt in m_LEvt) {
                if (tFound) {
                    Evt.m_IsCancelled = true;
                }
                if (!Evt.m_IsCancelled) {
                    m_CurrentEvt = Evt;
                    tFound = true;
                }
            }
            // New fingers ?
            foreach (Touch touch in Input.touches) {
                // A finger id with no event yet is new.
                var tFoundTouch = false;
                foreach (Evt Evt in m_LEvt) {
                    if (Evt.m_FingerID == touch.fingerId) {
                        tFoundTouch = true;
                    }
                }
                if (!tFoundTouch) {
                    Debug.Log("New Event found : "+touch.phase);
                    Evt e = new Evt();
                    e.m_FingerID = touch.fingerId;
                    // The first new finger becomes the live current event, starting in AfterClic.
                    // Any further new finger is added already cancelled, so it is not treated as
                    // new again.
                    if (!tFound) {
                        e.m_IsCancelled = false;
                        tFound = true;
                        e.m_MousePos = touch.position;
                        e.m_MousePos.y = Screen.height - Input.mousePosition.y;
                        e.m_Pos = GUIUtility.AdaptScreenToIpad(m_CurrentEvt.m_MousePos);
                        e.m_StartPos = e.m_Pos;
                        e.m_MouseStartPos = e.m_MousePos;
                        e.m_Time = Time.time;
                        e.m_Type = Type.Clic;
                        e.m_State = State.AfterClic;
                        m_DoEmit = false;
                        m_CurrentEvt = e;                            
                    }
                    else {
                        e.m_IsCancelled = true;
                        m_DoEmit = false;
                    }
                    m_LEvt.Add(e);
                }
            }
        }
        // =================================================================
        public void Update() {
            // Cloned before the update, so RegisterTouch can see the state from before this frame.
            Evt LastEvent=m_CurrentEvt.Clone();
            UpdateMouse();
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                DebugManager.RegisterIPhoneTouch(Input.touches.Length);
            }
            RegisterTouch( LastEvent , m_CurrentEvt );
        }

        // =================================================================
        void RegisterTouch(Evt LastEvent , Evt evt) {
            // Reports unless the controller was idle both before and after this update.
            if (evt.m_State != State.Waiting || LastEvent.m_State!=State.Waiting)
            {
                DebugManager.RegisterTouch(evt);
            }
        }
        // =================================================================
        // =================================================================
    }
}
