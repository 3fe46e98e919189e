/*
 * Tutorial step that, at start, places an arrow next to every multiplication group found directly
 * on either side of the equation and attaches its text to the first of them. DoAction then polls
 * the left side and ends once CountCard reports two or more cards matching a reference of value
 * one, so a single one is not enough.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Tutorials
{
    public class MthTutoXdivXTo1 : MthTutoTextArrow
    {
	    readonly CardElementNumber m_CardOne;
        private bool m_FirstArrow;
        private bool m_OneFound;

        public MthTutoXdivXTo1()
        {
            m_CardOne = new CardElementNumber(1, CardPrototype.CardType.Pokemon);
        }

        public void FindMultAndAddArrow(CardGroup group)
        {
            foreach(var tmpElem in group.elements)
            {
                if(tmpElem.card.GetType().Equals(typeof(CardGroupMult)))
                {
                    UnityEngine.Vector2 renderZone;
                    // Places the arrow 40 to the left of and 10 above the group's local rect. For
                    // a group at (300, 200), the arrow goes to (260, 190).
                    renderZone.x = tmpElem.card.localRect.x - 40;
                    renderZone.y = tmpElem.card.localRect.y - 10;

                    AddArrow(renderZone, "Images/Fx/Arrows/xDiv1");

                    if(m_FirstArrow == true)
                    {
                        m_FirstArrow = false;
                        // Offsets the text further from that first arrow. With the arrow at (260,
                        // 190), the text lands at (120, 70).
                        AddText(nameof(MthTutoXdivXTo1), new UnityEngine.Vector2(renderZone.x - 140,renderZone.y - 120), -6, FontManager.Type.Tutorial, 3);
                    }
                }
            }
        }

        public override void StartAction()
        {
            // Must be reset before the scans so the text is added once per start.
            m_FirstArrow = true;
            m_OneFound = false;

            var leftSide = LevelController.Instance.GetEquationLine().m_LeftSide;
            FindMultAndAddArrow(leftSide);
            var rightSide = LevelController.Instance.GetEquationLine().m_RightSide;
            FindMultAndAddArrow(rightSide);

            base.StartAction();
        }

        public override bool DoAction()
        {
            if(m_OneFound == true)
            {
                return true;
            }

            var leftSide = LevelController.Instance.GetEquationLine().m_LeftSide;
	        var count = 0;
	        
	        leftSide.CountCard(ref count, m_CardOne);
	        
            if(count >= 2)
            {
                Clear();
                m_OneFound = true;
            }

            return true;
        }
    }
}
