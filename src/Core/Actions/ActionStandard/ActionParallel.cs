/*
 * Runs several actions side by side. Each step calls every unfinished action, marks an action
 * finished the first time it returns false, and reports the end once all actions are marked.
 * DoAction and OnGUI share the same flags and count, so an action ended through either call is
 * skipped by both.
 */
using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    public class ActionParallel : ActionBase
    {
        //********************************************************************************************************
        // Les Membres

        private List<ActionBase> AAction = new List<ActionBase>(16);		// Set of actions
        private List<bool> FinishedAction = new List<bool>(16);
        private int NbAction = 0;	// Number of Action
        private int NbFinishedAction = 0;

        //********************************************************************************************************
        // Les Fonctions

        public override void StartAction()		// Start every action
        {
            // Only actions added before this call are started.
            for (int i = 0; i < NbAction; ++i)
                AAction[i].StartAction();
        }

        public void AddAction(ActionBase AB)
        {
            AAction.Add(AB);                // Reference the actionClass
            FinishedAction.Add(false);
            NbAction++;						// One more actionClass to do
        }

        public override bool DoAction()			// Return true while an action is not over		
        {
            for (int i = 0; i < NbAction; ++i)
            {
                if (!FinishedAction[i])
                {
                    if (!AAction[i].DoAction())
                    {
                        FinishedAction[i] = true;
                        ++NbFinishedAction;
                    }
                }
            }
            // With no actions the test 0 >= 0 holds, so an empty set ends on its first step.
            if (NbFinishedAction >= NbAction)
                return false;
            return true;
        }

        public override bool OnGUI()
        {
            for (int i = 0; i < NbAction; ++i)
            {
                if (!FinishedAction[i])
                {
                    if (!AAction[i].OnGUI())
                    {
                        FinishedAction[i] = true;
                        ++NbFinishedAction;
                    }
                }
            }
            if (NbFinishedAction >= NbAction)
                return false;
            return true;
        }
    }
}
