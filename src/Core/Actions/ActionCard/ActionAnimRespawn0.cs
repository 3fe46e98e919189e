/*
 * Plays ActionAnimKill0's vanish frames in reverse order with its own sound, handing timing and
 * drawing to an inner ActionAnim.
 */
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    using System.Collections.Generic;
    using TalreLin.Algebra.Audio;
    using TalreLin.Algebra.Core.Actions.ActionStandard;
    using UnityEngine;

    public class ActionAnimRespawn0 : ActionCardBase
    {
        /// <summary>
        /// Copies ActionAnimKill0.HowLong when this class is initialised, so a later change to that
        /// field does not reach this one.
        /// </summary>
        public static float HowLong = ActionAnimKill0.HowLong;

        public ActionAnim m_Anim;

        private static List<Texture2D> m_LTex = null;

        public ActionAnimRespawn0(Vector2 _Pos, Vector2 _Zoom)
        {
            float HowLongPerImage = ActionAnimRespawn0.HowLong / 8.0f;

            this.m_Anim = new ActionAnim(_Pos, _Zoom, ActionAnimRespawn0.HowLong, HowLongPerImage);


            if (ActionAnimRespawn0.m_LTex == null)
            {
                ActionAnimRespawn0.m_LTex = ActionAnim.LoadImages(6, "Anims/disparitionZERO/zeroDispa");
                // LoadImages returns a new list, so reversing it here leaves the frame order
                // cached by ActionAnimKill0 untouched.
                ActionAnimRespawn0.m_LTex.Reverse();
            }

            this.m_Anim.SetAnimImages(ActionAnimRespawn0.m_LTex);
        }

        public override void StartAction()
        {
            AudioManager.PlayClip2D((AudioClip)Resources.Load("Sons/SndEff_A_Respawn0"), 1);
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
