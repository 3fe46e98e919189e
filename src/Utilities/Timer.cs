/*
 * Measures game time since StartTimer and turns it into the fraction of m_TimeMax seconds still
 * remaining, never below zero. The fraction and the stored elapsed time change only inside
 * UpdateTime, so callers must call it each time they want fresh values.
 */
using UnityEngine;


namespace TalreLin.Algebra.Utilities
{
    public class Timer
    {
        //in seconds, full
        public  float m_TimeMax = 10; //avoid a wait =0
        public float m_PercentRemaining = 1;


        private float m_TimeSinceStart;
        private float m_StartTime;


        public void OnGUI()
        {
        }

        public void StartTimer()
        {
            m_StartTime = Time.time;
            m_PercentRemaining = 1;
            UpdateTime();
        }

        public float GetCurrentTimeSinceStart()
        {
            return Time.time - m_StartTime;
        }

        public float GetLastUpdatedTimeSinceStart()
        {
            return m_TimeSinceStart;
        }

        public void UpdateTime()
        {
            m_TimeSinceStart = this.GetCurrentTimeSinceStart();

            // Example: m_TimeMax 10 with 2.5 s elapsed gives 0.75; from 10 s onward the fraction
            // stays at 0.
            m_PercentRemaining = 1 - (m_TimeSinceStart / m_TimeMax);
            if (m_PercentRemaining <= 0)
                m_PercentRemaining = 0;
        }
    }
}
