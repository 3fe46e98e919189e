/*
 * Changes a shared Counter in one step: relative mode adds or removes one, and absolute mode
 * writes a fixed value. The constructor that is called picks the mode. DoAction reports the end at
 * once, so a runner drops the action after its first step. Counter is a class, so every action
 * given the same Counter changes one shared value.
 */
namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    public class ActionCounter : ActionBase
    {
        //********************************************************************************************************
        // Les Membres

        // counter
        public class Counter
        {
            public int m_Value;
        }

        public bool m_DoRelative = true;
        public int m_ValueToSet;
        public bool m_DoIncrease = true;
        public Counter m_Counter;

        //********************************************************************************************************
        // Les Fonctions
        public ActionCounter(bool _DoIncrease, Counter _Counter)
        {
            m_DoRelative = true;
            m_DoIncrease = _DoIncrease;
            m_Counter = _Counter;
        }

        /// <summary>
        /// The int overload selects absolute mode, so m_DoIncrease keeps its default and is not
        /// read.
        /// </summary>
        public ActionCounter(int _ValueToSet, Counter _Counter)
        {
            m_DoRelative = false;
            m_ValueToSet = _ValueToSet;
            m_Counter = _Counter;
        }

        //********************************************************************************************************
        // Les Fonctions
        public override bool DoAction()
        {
            if (m_DoRelative)
            {
                if (m_DoIncrease)
                    m_Counter.m_Value++;
                else
                    m_Counter.m_Value--;
            }
            else
                m_Counter.m_Value = m_ValueToSet;

            // False means finished, so the change is applied once for each run.
            return false;
        }
    }
}
