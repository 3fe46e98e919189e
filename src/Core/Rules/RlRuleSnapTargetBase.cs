/*
 * Shared drag-and-snap behaviour for rules that combine a dragged card with a target. A subclass's
 * CanExecute calls StartSnapTarget, then registers targets with RegisterSnapTarget, and
 * ExecuteDragStart marks the start card phantom. ExecuteDragMove picks the target under the
 * pointer, stores it in m_RSTFound and makes this rule the manager's SnappedRule.
 * ExecuteSnappingDragMove then eases the drag card toward that target or drops the selection. The
 * subclass's ExecuteSnappingDragEnd acts on m_CardStart and m_RSTFound, while ExecuteDragEnd and
 * Abort restore or clear this state.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using UnityEngine;
using App = TalreLin.Algebra.App;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleSnapTargetBase : RlRuleBase
    {
        #region Protected
        /// <summary>
        /// Built in the constructor from GetType(), so log output names the concrete rule.
        /// </summary>
        private readonly Logger m_Logger;
        internal Card m_CardStart;
        /// <summary>
        /// Target chosen during the drag; subclasses read it at the drop.
        /// </summary>
        internal RlSnapTarget m_RSTFound;
        private Texture2D m_TexGauffre;
        #endregion

        #region internal
        /// <summary>
        /// Targets of the current drag; each was also handed to RlSnapMgr by RegisterSnapTarget.
        /// </summary>
        internal readonly List<RlSnapTarget> m_LSnapTarget = new();
        #endregion

        #region Public
        public bool m_GauffreFromLeft;
        #endregion

        #region Private
        private float m_TimeStartDrawingTarget;
        private float m_TimeStartLastDrawTarget;
        #endregion


        public RlRuleSnapTargetBase()
        {
            m_Logger = LogManager.getLogger(GetType(), Level.Error);
        }

        /// <summary>
        /// These rules only start on a drag start event.
        /// </summary>
        public override bool AcceptEvt(MouseController.Type _Type)
        {
            return _Type == MouseController.Type.DragStart;
        }
        /// <summary>
        /// Keeps the target locally for hit-testing and hands it to RlSnapMgr.
        /// </summary>
        internal void RegisterSnapTarget(RlSnapTarget _Rst)
        {
            m_LSnapTarget.Add(_Rst);
            RlSnapMgr.AddSnapTarget(_Rst);
        }
        #region RectFunction
        /// <summary>
        /// A rect to the right of the card, widened by _decal halves. With _decal 0 it is the next
        /// card slot; with 1, x moves half a width and the width is 1.5 times; with 2, x stays and
        /// the width doubles, covering the card and the slot after it.
        /// </summary>
        public static Rect RightOf(Card _Card, int _decal = 0)
        {
            var R = On(_Card);
            R.x += R.width * (1 - _decal / 2.0f);
            R.width *= (1 + 0.5f * _decal);
            return R;
        }
        /// <summary>
        /// Starts one width to the left; with _decal 2 the width doubles, spanning the left slot
        /// and the card itself.
        /// </summary>
        public static Rect LeftOf(Card _Card,int _decal = 0)
        {
            var R = On(_Card);
            R.x -= R.width;
            R.width *= (1+0.5f*_decal); 
            return R;
        }
        /// <summary>
        /// Moves down by the card's height plus the InterBarre gap scaled by the card's vertical
        /// scale.
        /// </summary>
        public static Rect Under(Card _Card)
        {
            var R = On(_Card);
            float h = CardMultiplicationDivisionUtility.InterBarre * _Card.globalScale.y;
            R.y += h + R.height;
            return R;
        }
        public static Rect On(Card _Card)
        {
            return _Card.GetVisibleCardRect();
        }
        #endregion

        /// <summary>
        /// Called at the start of each CanExecute so targets from a previous drag are not
        /// hit-tested.
        /// </summary>
        public void StartSnapTarget()
        {
            m_RSTFound = null;
            m_LSnapTarget.Clear();
        }
        public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
        {
            m_CardStart = _Card;
            m_CardStart.isPhantom = true;
        }
        /// <summary>
        /// Each active target's rect is grown by half a CardSize on every side; in snap mode,
        /// directional targets are then cut to the three quarters on their side. Among rects
        /// containing P, the one whose center is nearest wins, and ties keep the earlier target.
        /// With a 100-wide rect and CardSize 40, the hit area is 140 wide and starts 20 left of the
        /// card; a Right target in snap mode then starts 15 right of the card's x and is 105 wide.
        /// </summary>
        public RlSnapTarget FindSnapTargetAtPos(Vector2 P, bool _InSnapMode)
        {
            float lastDist = -1f;
            RlSnapTarget result = null;

            foreach (RlSnapTarget T in m_LSnapTarget)
            {
                if (T.m_IsActive)
                {
                    Rect r = T.m_SnapToSee.globalRect;
                    r.x -= App.AppStatusManager.CardSize / 2;
                    r.y -= App.AppStatusManager.CardSize / 2;
                    r.width += App.AppStatusManager.CardSize;
                    r.height += App.AppStatusManager.CardSize;

                    if (_InSnapMode)
                    {

                        // Complete and any other orientation keep the full enlarged rect.
                        switch (T.m_Orientation)
                        {
                            case RlSnapTarget.Orientation.Left:
                            case RlSnapTarget.Orientation.CancelLeft:
                                r.width *= 0.75f;
                                break;
                            case RlSnapTarget.Orientation.Right:
                            case RlSnapTarget.Orientation.CancelRight:
                                r.x += r.width / 4;
                                r.width *= 0.75f;
                                break;
                            case RlSnapTarget.Orientation.Under:
                            case RlSnapTarget.Orientation.CancelTop:
                                r.y += r.height / 4;
                                r.height *= 0.75f;
                                break;
                        }
                    }

                    if (r.Contains(P))
                    {
                        float dist = Vector2.Distance(P, r.center);

                        if (result == null || dist < lastDist)
                        {
                            result = T;
                            lastDist = dist;

                        }
                    }
                }
            }
            return result;
        }
        public override void ExecuteDragMove(MouseController.Evt _Evt, ref int PriorityFound)
        {
            var P = _Evt.m_Pos;
            // Test si il y a un target proche
            var RST = FindSnapTargetAtPos(P, false);


            // Checks that the hit target belongs to this rule's list; if so, it becomes the
            // selected target and the snap sound plays. A null hit leaves m_RSTFound as it was.
            foreach (RlSnapTarget T in m_LSnapTarget)
            {
                if (T == RST)
                {
                    m_RSTFound = RST;
                    m_RSTFound.m_SnapToSee.isSnapSelected = true;
                    RlRuleMgr.instance.SnappedRule = this;
                    AudioManager.PlayClip2D("Sons/SndEff_A_SnapDetected_snap");
                    break;
                }
            }

        }

        public override void ExecuteSnappingDragMove(MouseController.Evt _Evt)
        {
            var P = _Evt.m_Pos;
            var RST = FindSnapTargetAtPos(P, true);

            // verifie si il est bien utilisable
            if (RST is not null && RST == m_RSTFound)
            {
                // si oui P indique la 'position' ou a calculé la super position
                Vector2 P2 = new Vector2(m_RSTFound.m_SnapToSee.globalRect.x,
                    m_RSTFound.m_SnapToSee.globalRect.y);

                // Exponential easing: each call moves the drag card the fraction t of the
                // remaining gap, about one sixth at 60 frames per second.
                float t = Time.deltaTime * 10;

                RlRuleMgr.instance.dragCard.localRect.x = RlRuleMgr.instance.dragCard.localRect.x * (1f - t) + P2.x * t;
                RlRuleMgr.instance.dragCard.localRect.y = RlRuleMgr.instance.dragCard.localRect.y * (1f - t) + P2.y * t;
            }
            else
            {
                // si pas utilisable, on reset l'envaissisement de la carte
                m_RSTFound.m_SnapToSee.isSnapSelected = false;
                // Leaving the selected target clears its highlight and the manager's SnappedRule.
                RlRuleMgr.instance.SnappedRule = null;
            }
        }

        public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (m_CardStart is not null)
            {
                m_CardStart.SetPhantom(false);
            }
            else
            {
                m_Logger.Error("ExecuteDragEnd: null CardStart");
            }
            // Always false: a drop without a snap changes nothing beyond restoring the start card.
            return false;
        }

        public override void NonAutoAbortDrag()
        {
            m_RSTFound = null;
        }

        /// <summary>
        /// Scale factor f = 1 + 10·e^(−t/0.12), applied about the rect's center. At t = 0 the rect
        /// is 11 times larger, at 0.12 about 4.7 times, and near 0.5 about 1.16 times; past 0.5 the
        /// rect is returned unchanged.
        /// </summary>
        public static Rect DoZoomTarget(Rect _R, float _t)
        {
            if (_t > 0.5f)
                return _R;


            Rect R = _R;
            float f = 1f + 10f * Mathf.Exp(-_t / 0.12f);
            R.width = _R.width * f;
            R.x += (_R.width - R.width) / 2;
            R.height = _R.height * f;
            R.y += (_R.height - R.height) / 2;                
            
            return R;
        }

        /// <summary>
        /// Clears the drag state before the base abort.
        /// </summary>
        public override void Abort()
        {
            m_LSnapTarget.Clear();
            m_RSTFound = null;
            m_CardStart = null;
            
            base.Abort();
            return;
        }

        /// <summary>
        /// True when any registered target is active; false for an empty list.
        /// </summary>
        public bool IsOneActivTarget()
        {
            foreach (var T in m_LSnapTarget)
            {
                if (T.m_IsActive)
                    return true;
            }
            return false;
        }
    }
}
