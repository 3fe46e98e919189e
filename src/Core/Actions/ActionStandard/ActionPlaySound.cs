/*
 * Plays a sound after a delay. StartAction notes the fixed time, and the first DoAction after the
 * delay loads the clip by name from Resources, plays it through AudioManager and finishes.
 * EndAction stops the source only once the sound has started.
 */
using TalreLin.Algebra.Audio;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    public class ActionPlaySound : ActionBase
    {
        private float m_StartTime;

        public readonly float m_WaitLength;
        public readonly string m_SoundName;
        public readonly float m_Volume;
        public AudioSource m_SoundSource;

        public ActionPlaySound(string _SoundName, float _Volume, float _WaitLength)
        {
            m_SoundName = _SoundName;
            m_WaitLength = _WaitLength;
            m_Volume = _Volume;
        }

        public static ActionPlaySound CreatePlaySoundDefault(string _SoundName)
        {
            return new ActionPlaySound(_SoundName, 1.0f, 0.0f);
        }

        public override void StartAction()
        {
            m_StartTime = Time.fixedTime;
        }

        public override bool DoAction()
        {
            // The test is strict, so even with no wait the clip plays on the next fixed step, not
            // on the step where StartAction ran.
            if (Time.fixedTime > m_StartTime + m_WaitLength)
            {
                var l_Sound = (AudioClip)Resources.Load(m_SoundName);
                m_SoundSource = AudioManager.PlayClip2D(l_Sound, m_Volume);
                return false;
            }
            return true;
        }

        public override void EndAction()
        {
            if (m_SoundSource != null)
                m_SoundSource.Stop();
        }
    }
}
