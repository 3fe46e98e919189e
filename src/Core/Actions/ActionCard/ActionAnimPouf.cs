/*
 * Plays the eight-frame puff animation for a duration the caller chooses, optionally tinted, by
 * handing off to an inner ActionAnim.
 */
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    using System.Collections.Generic;
    using TalreLin.Algebra.Core.Actions.ActionStandard;
    using UnityEngine;

    public class ActionAnimPouf : ActionCardBase
    {
        public ActionAnim m_Anim;

        /// <summary>
        /// Loaded on the first construction and shared. Later instances reuse it whatever their
        /// duration or colour.
        /// </summary>
        private static List<Texture2D> m_LTex;

        public ActionAnimPouf(Vector2 _Pos, Vector2 _Zoom, float _HowLong) : this(_Pos, _Zoom, _HowLong, ActionAnim.Invisible)
        {
        }

        public ActionAnimPouf(Vector2 _Pos, Vector2 _Zoom, float _HowLong, Color _Color)
        {
            // Eight slots for eight frames gives each frame an equal share; for example, 0.4 s
            // gives 0.05 s per frame.
            float HowLongPerImage = _HowLong / 8.0f;

            this.m_Anim = new ActionAnim(_Pos, _Zoom, _HowLong, HowLongPerImage, _Color);


            if (ActionAnimPouf.m_LTex == null)
            {
                ActionAnimPouf.m_LTex = ActionAnim.LoadImages(8, "Anims/animm/anim");
            }

            this.m_Anim.SetAnimImages(ActionAnimPouf.m_LTex);
        }

        public override void StartAction()
        {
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
