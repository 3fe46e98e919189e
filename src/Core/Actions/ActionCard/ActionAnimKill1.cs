/*
 * Slides a card behind along one direction over m_HowLong seconds. StartAction sets the card's
 * behind flag and zeroes both offsets. Each DoAction then sets the offset on the axis of
 * m_Direction, so StartAction must run first or the timing and flag are never set.
 */
namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    using TalreLin.Algebra.Core.Equations;
    using UnityEngine;

    public class ActionAnimKill1 : ActionCardBase
    {
        public enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }

        public float m_TimeStart;
        public float m_HowLong = 0.25f;
        public Direction m_Direction = Direction.Left;

        public ActionAnimKill1(Card _Card, Direction _direction)
        {
            this.SetCard(_Card);
            this.m_Direction = _direction;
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
            // When time is up, the offset is set to exactly -1 or 1, because the last in-progress
            // step usually stops short of it. Returning false ends the action.
            if (l >= this.m_HowLong)
            {
                switch (this.m_Direction)
                {
                    case Direction.Left:
                        this.m_Card.percentageBehindX = -1;
                        break;

                    case Direction.Right:
                        this.m_Card.percentageBehindX = 1;
                        break;

                    case Direction.Up:
                        this.m_Card.percentageBehindY = -1;
                        break;

                    case Direction.Down:
                        this.m_Card.percentageBehindY = 1;
                        break;
                }
                return false;
            }

            // The offset grows linearly from 0 to 1 in size and is negative for Left and Up. For
            // Right, 0.1 s into 0.25 s gives 0.4.
            switch (this.m_Direction)
            {
                case Direction.Left:
                    this.m_Card.percentageBehindX = -l / this.m_HowLong;
                    break;

                case Direction.Right:
                    this.m_Card.percentageBehindX = l / this.m_HowLong;
                    break;

                case Direction.Up:
                    this.m_Card.percentageBehindY = -l / this.m_HowLong;
                    break;

                case Direction.Down:
                    this.m_Card.percentageBehindY = l / this.m_HowLong;
                    break;
            }
            return true;
        }

    }
}
