/*
 * Tutorial step that shows a text and two arrows, then polls the right side of the equation and
 * ends once CountCard finds a card matching a reference of value zero.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials
{
    public class MthTutoXmXTo0 : MthTutoTextArrow
    {
	    readonly CardElementNumber m_CardZero;
        private bool m_ZeroFound;

	    public MthTutoXmXTo0()
        {
            m_CardZero = new CardElementNumber(0, CardPrototype.CardType.Pokemon);
        }

        public override void StartAction()
        {
            // Reset on each start, so a restarted step checks again instead of staying finished.
            m_ZeroFound = false;

            AddText(nameof(MthTutoXmXTo0), new Vector2(550,150), -6, FontManager.Type.Tutorial, 3);
            AddArrow(new Vector2(800,390), "Images/Fx/Arrows/fl02" );
            AddArrow(new Vector2(695,490), "Images/Fx/Arrows/fl02"  );

            base.StartAction();
        }

        public override bool DoAction()
        {
            if(m_ZeroFound == true)
            {
                return true;
            }

            var rightSide = LevelController.Instance.GetEquationLine().m_RightSide;
            var count = 0;
            
            // Only the right side is searched, so a zero produced on the left side does not finish
            // this step.
            rightSide.CountCard(ref count, m_CardZero);

            if(count >= 1)
            {
                Clear();
                m_ZeroFound = true;
            }

            return true;
        }
    }
}
