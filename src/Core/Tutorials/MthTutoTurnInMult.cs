/*
 * Tutorial step that shows a text and an arrow. On each DoAction it scans the equation's left side
 * and ends once a multiplication group there holds a card with the same value as a one. Only
 * multiplication groups sitting directly on the left side are checked, not groups nested deeper or
 * on the right side.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Tutorials
{
    public class MthTutoTurnInMult : MthTutoTextArrow
    {
	    readonly CardElementNumber m_CardOne;
        private bool m_ActionDone;

	    public MthTutoTurnInMult()
        {
            m_CardOne = new CardElementNumber(1, CardPrototype.CardType.Pokemon);
        }
        
        public override void StartAction()
        {
            m_ActionDone = false;
            
            AddText(nameof(MthTutoTurnInMult), new UnityEngine.Vector2(80,160), -6, FontManager.Type.Tutorial, 3);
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
            int count = 0;
            foreach(var tmpElem in leftSide.elements)
            {
                //get multiplication
                if(tmpElem.card.GetType().Equals(typeof(CardGroupMult)))
                {
                    foreach(var tmpElem2 in ((CardGroupMult)tmpElem.card).elements)
                    {
                        //foreach card, compare the value with m_CardOne
                        if(tmpElem2.card.IsSameValue(m_CardOne))
                        {
                            count++;
                        }
                    }
                }
            }

            // One match is enough. After that, the flag makes later calls return at once without
            // scanning again.
            if(count >= 1)
            {
                Clear();
                m_ActionDone = true;
            }

            return true;
        }
    }
}
