/*
 * Places a particle emitter, plays it for a set number of seconds and then stops it. StartAction
 * records the start time and moves the emitter, and DoAction stops it through EndAction once the
 * time has passed.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    public class ActionParticle : ActionBase
    {
        private GameObject m_Emitter;
        private float m_HowLong;
        private float m_StartTime;
        private Vector3 m_Center;

        public ActionParticle(GameObject _Emitter, float _HowLong, Vector2 _Center)
        {
            m_Emitter = _Emitter;
            m_HowLong = _HowLong;
            // The input point (512, 384) lands on the origin, and y is flipped. For example, x =
            // 1024 on a 16:9 screen gives 512 · 11.4 / 1024 · 1.78 ≈ 10.1.
            m_Center.x = (_Center.x - 512) * 11.4f / 1024.0f * Screen.width / Screen.height;
            m_Center.y = -(_Center.y - 384) * 11.4f / 768.0f;
            m_Center.z = 0f;
        }

        public override void StartAction()
        {
            m_StartTime = Time.time;
            m_Emitter.transform.localPosition = m_Center;

            ParticleSystem particle = m_Emitter.GetComponent<ParticleSystem>();

            if (!particle.isPlaying)
                particle.Play();
        }

        public override bool DoAction()
        {
            if (Time.time > m_StartTime + m_HowLong)
            {
                EndAction();
                return false;
            }
            return true;
        }

        public override void EndAction()
        {
            m_Emitter.GetComponent<ParticleSystem>().Stop();
        }
    }
}
