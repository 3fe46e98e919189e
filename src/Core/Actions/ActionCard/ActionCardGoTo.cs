/*
 * Moves a card's local position in a straight line toward a target at m_Speed units per second,
 * one step per DoAction.
 */
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    using TalreLin.Algebra.Core.Equations;
    using UnityEngine;

    public class ActionCardGoTo : ActionCardBase
    {
        public float m_Speed = 2600;

        public Vector2 m_PosToGo;

        public Vector2 m_Dir;

        public ActionCardGoTo(Card _Card, Vector2 _where, float _speed)
        {
            this.SetCard(_Card);
            this.SetTarget(_where);
            this.m_Speed = _speed;
        }

        public void SetTarget(Vector2 p1)
        {
            this.m_PosToGo = p1;
        }

        public override bool DoAction()
        {
            this.m_Dir.x = this.m_PosToGo.x - this.m_Card.localRect.x;
            this.m_Dir.y = this.m_PosToGo.y - this.m_Card.localRect.y;


            Vector2 dir = this.m_Dir;
            dir.Normalize();

            // Each step is speed times fixedDeltaTime. At 2600 and 0.02 s the step is 52, so a
            // card 100 away moves 52, then snaps to the target and ends. A card already at the
            // target gets a zero step and ends at once.
            Vector2 delta = dir * this.m_Speed * Time.fixedDeltaTime;

            if (this.m_Dir.magnitude <= delta.magnitude)
            {
                this.m_Card.localRect.x = this.m_PosToGo.x;
                this.m_Card.localRect.y = this.m_PosToGo.y;
                return false;
            }
            this.m_Card.localRect.x += delta.x;
            this.m_Card.localRect.y += delta.y;

            return true;
        }
    }
}
