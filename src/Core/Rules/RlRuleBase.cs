/*
 * Defines the base for rules driven by mouse events. Every hook is virtual, and by default each
 * one accepts nothing, does nothing or returns false, so a subclass overrides only the events it
 * handles. The non-auto finished flag is shared by IsNonAutoFinished and Abort. StartAction passes
 * actions on to the play controller's action manager.
 */
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleBase
    {
        // Nom
        public string m_Name;
        public bool m_IsActive = true;
        public bool m_IsAutomatic = true;
        /// <summary>
        /// Starts true, and Abort sets it back to true. IsNonAutoFinished reads it unless that
        /// method is overridden.
        /// </summary>
        public bool m_IsNonAutoFinished = true;
        
        public RlRuleBase()
        {
            // Drops the first six characters of the runtime type name, so this class itself yields
            // "Base". A type name shorter than six characters makes Substring throw.
            m_Name = GetType().Name.Substring(6);
        }

        public virtual bool AcceptEvt(MouseController.Type _Type)
        {
            return false;
        }

        public virtual bool CanExecute( MouseController.Evt evt, Card card)
        {
            return false;
        }

        public virtual void ExecuteClick(MouseController.Evt _Evt, Card _Card)
        {
        }

        public virtual void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
        {
        }

        /// <summary>
        /// Unlike the other drag hooks, this one gets no card and takes a priority by reference, so
        /// an override can read it and update it for the caller.
        /// </summary>
        public virtual void ExecuteDragMove(MouseController.Evt _Evt, ref int PriorityFound)
        {
        }

        public virtual bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            return false;
        }
        
        public virtual void ExecuteSnappingDragMove(MouseController.Evt _Evt)
        {
        }
        
        public virtual bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            return false;
        }

        public virtual bool ExecuteNonAutoDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            return false;
        }
        
        public virtual bool ExecuteNonAutoSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            return false;
        }

        public virtual bool IsNonAutoFinished()
        {
            return m_IsNonAutoFinished;
        }

        public virtual void NonAutoAbortDrag()
        {
        }

        public virtual void ShowSolution()
        {
        }
        
        public virtual void GUIDrawGauffre()
        {
        }
        
        public virtual void GUIDrawSnap()
        {
        }

        public virtual void Abort()
        {
            m_IsNonAutoFinished = true;
        }
        
        public void StartAction(ActionBase _Action)
        {
            PlayController.instance.actionManager.Add(_Action);
        }

        /// <summary>
        /// For click, the card flies to this place
        /// </summary>
        /// <param name="_Card"></param>
        /// <returns></returns>
        public static Vector2 OverWantsToGo(Card _Card)
        {
            Rect visibleRect = _Card.GetVisibleCardRect();
            // Moves the visible rect up by half its height and returns its corner. For y 200 and
            // height 100, the returned y is 150.
            visibleRect.y -= visibleRect.height / 2;
            return new Vector2(visibleRect.x, visibleRect.y);
        }
    }
}
