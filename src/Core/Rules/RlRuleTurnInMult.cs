/*
 * Clicking a card whose direct parent is a product turns it together with a partner factor. When
 * no partner exists, it turns it together with a new −1 placed at the front of the product.
 * CanExecute stores the product in m_mcgm, which FindTarget and ExecuteClick then read, so
 * CanExecute must succeed before either is called.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using static TalreLin.Algebra.Core.Equations.CardGroup;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleTurnInMult : RlRuleBase
    {
        /// <summary>
        /// Product of the last accepted click.
        /// </summary>
        private CardGroupMult m_mcgm;

        public RlRuleTurnInMult()
        {
            m_Name = "TurnInMult";
        }

        public override bool AcceptEvt(MouseController.Type _Type)
        {
            return _Type == MouseController.Type.Clic;
        }

        public override bool CanExecute(MouseController.Evt evt, Card card)
        {
            if (card is null)
                return false;

            var cp = card.parent;
            if (cp is not null && cp.GetType().Equals(typeof(CardGroupMult)))
            {
                m_mcgm = (CardGroupMult)cp;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Searches in three passes. First, it takes the first other factor that is not isRecto; if
        /// none is found and the clicked card is a number equal to 1 or −1, it takes the first
        /// other factor; if there is still none, it takes the first factor worth 1. The third pass
        /// does not exclude the clicked card, so a lone 1 can be its own partner. Returns null when
        /// all passes fail.
        /// </summary>
        public EquationGroupElement FindTarget(Card _Card)
        {
            // Le depot cible par defaut est un element different de _Card
            EquationGroupElement ege = null;
            foreach (EquationGroupElement egetest in m_mcgm.elements)
            {
                if (egetest.card != _Card && !egetest.card.isRecto)
                {
                    ege = egetest;
                    break;
                }
            }

            // si on a pas trouvé ou qu'on veut plusieurs element
            if (ege is null)
            {
                if (_Card.GetType().Equals(typeof(CardElementNumber)))
                {
                    CardElementNumber CEN = (CardElementNumber)_Card;
                    // Exact float comparison: only values of exactly 1 or −1 match.
                    if (CEN.Value == 1.0f || CEN.Value == -1.0f)
                    {
                        foreach (EquationGroupElement egetest in m_mcgm.elements)
                        {
                            if (egetest.card != _Card)
                            {
                                ege = egetest;
                                break;
                            }
                        }
                    }
                }
            }

            if (ege is null)
            {
                foreach (EquationGroupElement egetest in m_mcgm.elements)
                {
                    if (egetest.card.GetType().Equals(typeof(CardElementNumber)))
                    {
                        CardElementNumber CEN = (CardElementNumber)egetest.card;
                        if (CEN.Value == 1.0f)
                        {
                            ege = egetest;
                            break;
                        }
                    }
                }
            }

            return ege;
        }

        public override void ExecuteClick(MouseController.Evt _Evt, Card _Card)
        {
            LevelController.Instance.AddAMove();
            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_T_TurnInMult"));

            // The partner turns at once; the clicked card's turn runs below, in a series with an
            // input block.
            EquationGroupElement ege = FindTarget(_Card);
            if (ege is not null)
            {
                StartAction(new ActionCardTurn(ege.card, 0.5f));
            }
            else
            {
                // Fallback when FindTarget finds nothing: a −1 is inserted directly into the
                // product's element list at index 0 on the numerator side, with its parent set by
                // hand.
                CardElementNumber CE = new CardElementNumber(-1f,RlRuleMgr.GetPreferredCardType());
                m_mcgm.elements.Insert(0, new EquationGroupElement(true, CE));
                CE.parent = m_mcgm;
                // Shifts the product left by one card width scaled by the product's horizontal
                // scale.
                m_mcgm.localRect.x -= AppStatusManager.CardSize * m_mcgm.globalScale.x;
            }

            var actionSerie = new ActionSerie();
            actionSerie.AddAction(new ActionCardTurn(_Card, 0.5f));
            actionSerie.AddAction(new ActionBlockInput(m_Name));
            StartAction(actionSerie);
        }
    }
}
