/*
 * Keeps a list of running actions. Add starts an action at once, FixedUpdate steps each one
 * through DoAction and drops those that report the end, and OnGUI passes the GUI call on to each.
 * onActionUpdated fires after every single action step, and Dispose clears its subscribers.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    public class ActionManager : IDisposable
    {
        private readonly System.Collections.Generic.List<ActionBase> actions = new System.Collections.Generic.List<ActionBase>();
        private readonly LevelController levelController;

        public event Action onActionUpdated;
        
        public void Add(ActionBase action)
        {
            actions.Add(action);
            action.StartAction();
        }

        public void Remove(ActionBase action)
        {
            actions.Remove(action);
        }

        public void Remove(Type type)
        {
            // Matches the exact runtime type only, so instances of subclasses stay in the list.
            actions.RemoveAll(ab => ab.GetType() == type);
        }

        public void FixedUpdate()
        {
            System.Collections.Generic.List<int> Actionto_Remove = new System.Collections.Generic.List<int>();
            for (int i = 0; i < actions.Count; i++)
            {
                if (!actions[i].DoAction())
                {
                    Actionto_Remove.Add(i);
                }
                
                onActionUpdated?.Invoke();
            }

            // Indices were gathered in ascending order, so removing from the last one backwards
            // keeps the earlier indices valid. Any index no longer inside the list is skipped.
            for (int i = Actionto_Remove.Count - 1; i >= 0; --i)
            {
                int idToRemove = Actionto_Remove[i];
                if (idToRemove < actions.Count && idToRemove >= 0)
                {
                    actions.RemoveAt(idToRemove);
                }
            }
        }

        public void OnGUI()
        {
            for (int i = 0; i < actions.Count; i++)
            {
                // The result is ignored, so an action that ends in OnGUI stays until its DoAction
                // reports the end.
                actions[i].OnGUI();
            }
        }

        public void Dispose()
        {
            onActionUpdated = null;
        }
    }
}
