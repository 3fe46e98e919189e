/*
 * Tutorial step that shows a text and an arrow, then polls the equation's left side and ends once
 * CountCard reports at least one card matching a reference card of value one. Unlike the
 * multiplication variant, it hands the search to the left-side group instead of walking product
 * groups itself.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Tutorials
{
    public class MthTutoTurnOnlyCard : MthTutoTextArrow
    {
	    readonly CardElementNumber m_CardOne;
	    private bool m_ActionDone;

        public MthTutoTurnOnlyCard()
        {
            m_CardOne = new CardElementNumber(1, CardPrototype.CardType.Pokemon);
        }

        public override void StartAction()
        {
            m_ActionDone = false;
            
            AddText(nameof(MthTutoTurnOnlyCard), new UnityEngine.Vector2(80,160), -6, FontManager.Type.Tutorial, 3);
            AddArrow(new UnityEngine.Vector2(180,300), "Images/Fx/Arrows/fl04");

            base.StartAction();
        }

        public override bool DoAction()
        {
            if(m_ActionDone == true)
            {
                return true;
            }

            var leftSide = LevelController.Instance.GetEquationLine().m_LeftSide;
	        var count = 0;
            
	        // The count starts at zero and is passed by reference so that CountCard can add to it.
	        leftSide.CountCard(ref count, m_CardOne);

            if(count >= 1)
            {
                Clear();
                m_ActionDone = true;
            }

            return true;
        }
    }
}
