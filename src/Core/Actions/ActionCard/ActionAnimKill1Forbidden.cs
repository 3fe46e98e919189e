/*
 * Shakes a card sideways with a fading wobble, then returns it to rest.
 */
namespace TalreLin.Algebra.Core.Actions.ActionCard
{

    using TalreLin.Algebra.Core.Equations;
    using UnityEngine;

    public class ActionAnimKill1Forbidden : ActionCardBase
    {
        public float m_TimeStart;
        public float m_HowLong = 0.35f;           

        public ActionAnimKill1Forbidden(Card _Card)
        {
            this.SetCard(_Card);
        }

        public override void StartAction()
        {
            this.m_TimeStart = Time.time;

            this.m_Card.isBehind = true;
            this.m_Card.percentageBehindX = 0;
            this.m_Card.percentageBehindY = 0;
        }

        public override bool DoAction()
        {
            float l = Time.time - this.m_TimeStart;
            if (l >= this.m_HowLong)
            {
                this.m_Card.percentageBehindX = this.m_Card.percentageBehindY = 0;
                return false;
            }

            // A damped sine: the 12π span gives six full swings over the run. The 0.2 amplitude
            // decays by a factor of e^-3, to about 5 percent, by the end. Only the X offset moves.
            this.m_Card.percentageBehindX = 0.2f * Mathf.Sin(l/this.m_HowLong * 12f * 3.1415927f) * Mathf.Exp(-3*l/this.m_HowLong);
            return true;
        }
    }
}
