using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    /// <summary>
    /// Replays its series, counting one loop each time the base reports the end. The end of the
    /// series also clears its actions, so they are added again for each later loop.
    /// </summary>
    public class ActionLoop : ActionSerie
    {
        public int m_CurrentLoop;
        public int m_NbLoop = 1;
        private readonly List<ActionBase> m_LoopActions = new List<ActionBase>();

        public ActionLoop(int _NbLoop)
        {
            m_NbLoop = _NbLoop;
        }

        public override void AddAction(ActionBase AB)
        {
            m_LoopActions.Add(AB);
            base.AddAction(AB);
        }

        private void Replay()
        {
            foreach (ActionBase action in m_LoopActions)
                base.AddAction(action);
            base.StartAction();
        }

        public override void StartAction()
        {                         // OnRenderAction Si ActionStart est differend, les valeurs d'ecran font des trucs marrants
            base.StartAction();       
            // Reset here so a restart loops from zero.
            m_CurrentLoop = 0;
        }

        public override bool OnGUI()
        {                        // OnRenderAction Si ActionStart est differend, les valeurs d'ecran font des trucs marrants
            if (base.OnGUI())
                return true;
            else
            {
                m_CurrentLoop++;
                if (m_CurrentLoop >= m_NbLoop)
                    return false;
                Replay();
            }
            return true;
        }

        public override bool DoAction()
        {
            if (base.DoAction())
                return true;
            else
            {
                m_CurrentLoop++;
                if (m_CurrentLoop >= m_NbLoop)
                    return false;
                Replay();
            }
            return true;
        }
    }
}
