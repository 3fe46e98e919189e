using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    /// <summary>
    /// Runs children one after another. When the last one finishes, the list is cleared, so the
    /// serie cannot be replayed without adding its actions again.
    /// </summary>
    public class ActionSerie : ActionBase
    {
        //********************************************************************************************************
        // Variables

        private List<ActionBase> AAction = new List<ActionBase>(16);		// Set of actions
        private int NbAction = 0;			                                // Number of Action
        /// <summary>
        /// -1 means not started or already finished. DoAction and OnGUI then return false at once.
        /// </summary>
        private int CurrentAction = -1;     			                    // Current action

        //********************************************************************************************************
        // Les Fonctions

        public virtual void AddAction(ActionBase AB)
        {
            AAction.Add(AB);                // Reference the actionClass
            NbAction++;						// One more actionClass to do
        }

        public override void StartAction()		// Force to restart the serie of action at 0
        {
            if (NbAction > 0)                            // at least one action
            {
                CurrentAction = 0;                       // Go back to the first action
                AAction[0].StartAction();                // Do the start action of the first action
            }
        }

        public override bool OnGUI()
        {
            if (CurrentAction == -1)				     // Check if there is
                return false;                            // No actionClass on drawing

            if (AAction[CurrentAction].OnGUI())		     // Begin to draw the @CurrentAction
                return true;                             // returned true if the current ation is not arrived last frame
            else                                         // The current action is over, go to the next action
            {
                CurrentAction++;					 // Mov to the next action
                if (CurrentAction >= NbAction)
                {
                    RemoveAllAction();		 // Need to Remove Drop Element
                    return false;            // no more actions
                }
                // The next child is started now but gets its first tick only on the next call.
                AAction[CurrentAction].StartAction(); // A jouer a la prochaine frame.			// Start the next action
            }
            return true;                                 // There is another modeStep
        }

        public void RemoveAllAction()
        {
            AAction.Clear();
            NbAction = 0;
            CurrentAction = -1;
        }

        public void RemoveLastAction()
        {
            if (NbAction > 0)
            {
                NbAction--;
                AAction.RemoveAt(NbAction);
            }

            // Stops the serie if the current action was the one removed.
            if (CurrentAction >= NbAction)
            {
                CurrentAction = -1;
            }
        }

        public override bool DoAction()
        {
            if (CurrentAction == -1)				 // Check if there is
                return false;                        // No actionClass on drawing

            if (AAction[CurrentAction].DoAction())	 // Begin to draw the @CurrentAction
                return true;                         // returned true if the current ation is not arrived last frame
            else                                     // The current action is over, go to the next action
            {
                CurrentAction++;                     // Mov to the next action
                if (CurrentAction >= NbAction)
                {
                    RemoveAllAction();               // Need to Remove Drop Element
                    return false;                    // no more actions
                }
                AAction[CurrentAction].StartAction(); // A jouer a la prochaine frame.
            }
            return true;                             // There is another Action
        }
    }
}
