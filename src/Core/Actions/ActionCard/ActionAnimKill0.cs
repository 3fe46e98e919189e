/*
 * Plays the six-frame vanish animation with a sound, handing all timing and drawing to an inner
 * ActionAnim lasting HowLong seconds.
 */
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    using System.Collections.Generic;
    using TalreLin.Algebra.Audio;
    using TalreLin.Algebra.Core.Actions.ActionStandard;
    using UnityEngine;

    public class ActionAnimKill0 : ActionCardBase
    {
        public static float HowLong = 0.2f;

        public ActionAnim m_Anim;

        /// <summary>
        /// Loaded on the first construction and shared by every later instance.
        /// </summary>
        private static List<Texture2D> m_LTex;

        public ActionAnimKill0(Vector2 _Pos, Vector2 _Zoom)
        {
            // The duration is split into 8 slots although only 6 frames load, so the last frame
            // stays up for the final three slots.
            float HowLongPerImage = ActionAnimKill0.HowLong / 8.0f;

            this.m_Anim = new ActionAnim(_Pos, _Zoom, ActionAnimKill0.HowLong, HowLongPerImage);


            if (ActionAnimKill0.m_LTex == null)
            {
                ActionAnimKill0.m_LTex = ActionAnim.LoadImages(6, "Anims/disparitionZERO/zeroDispa");
            }

            this.m_Anim.SetAnimImages(ActionAnimKill0.m_LTex);
        }

        public override void StartAction()
        {
            AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/SndEff_A_Kill0"), 1);
            this.m_Anim.StartAction();
        }

        public override bool DoAction()
        {
            return this.m_Anim.DoAction();
        }

        public override bool OnGUI()
        {
            return this.m_Anim.OnGUI();
        }
    }
}
