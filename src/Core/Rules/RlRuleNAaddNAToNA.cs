/*
 * Lets the player merge like terms in a sum by dragging one term onto another. For example, 2·x
 * dropped on 3·x becomes 5·x. CanExecute climbs from the grabbed card to its term in the enclosing
 * CardGroupAdd and splits that term and every other term into a numeric scalar and a root product
 * with GetRoot. It then registers a snap target on each term whose root RootAreEquivalent accepts,
 * and keeps that term's RootScalar in m_LRootScalar. On a snapped drop, ExecuteSnappingDragEnd
 * finds the target in that list again, destroys the dragged term and replaces the target with the
 * summed scalar times the dragged term's root.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using static TalreLin.Algebra.Core.Equations.CardGroup;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using System.Collections.Generic;
using UnityEngine;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleNAaddNAToNA : RlRuleSnapTargetBase
    {
        #region Member Private
        /// <summary>
        /// Logger for this rule, created with Level.Error.
        /// </summary>
        protected Logger m_Logger = LogManager.getLogger(typeof(RlRuleNAaddNAToNA), Level.Error);
        /// <summary>
        /// Scalar and root of the dragged term, set by CanExecute and read at the drop to build the
        /// merged product.
        /// </summary>
        private RootScalar m_RootToCompare;

        /// <summary>
        /// One entry per registered snap target, in registration order; cleared at the start of
        /// each CanExecute.
        /// </summary>
        private readonly List<RootScalar> m_LRootScalar = new();
        #endregion

        #region RootScalar
        /// <summary>
        /// A term split into the product of its numerator number factors (m_Scalar) and its
        /// remaining factors (m_mcgm), with m_mcb holding the term it came from so a snap target
        /// can be matched back to it.
        /// </summary>
        public class RootScalar
        {
            public float m_Scalar;
            public CardGroupMult m_mcgm;
            public Card m_mcb;
            public RootScalar()
            {
                // Starts at 1 so that multiplying in numeric factors gives their product, and a
                // term with no numeric factor keeps scalar 1.
                m_Scalar = 1f;
                m_mcgm = new CardGroupMult();
            }
        }
        #endregion


        /// <summary>
        /// Two factors match only when they sit on the same side of the product (numerator or
        /// denominator) and their cards hold the same value.
        /// </summary>
        bool MemberAreEquivalent(EquationGroupElement ege1, EquationGroupElement ege2)
        {
            if (ege1.positive != ege2.positive)
                return false;

            if (ege1.card.IsSameValue(ege2.card))
                return true;

            return false;
        }

        // quand _mcgm1 == null || _mcgm2 == null =>  a tester avant l'appele, NON TESTE !!!!!
        bool RootAreEquivalent(CardGroupMult _mcgm1, CardGroupMult _mcgm2)
        {
            // Empty roots never match, so a term made only of numeric factors, such as 2·3, has no
            // partner under this rule.
            if ((_mcgm1.elements.Count == _mcgm2.elements.Count) && _mcgm1.elements.Count != 0)
            {
                // Marks the factors of the second root that are already paired, so each is used
                // once; with [x, x] against [x, y], the second x finds nothing free and the roots
                // differ.
                var tab = new bool[_mcgm1.elements.Count];
                int i;
                for (i = 0; i < tab.Length; i++)
                {
                    tab[i] = false;
                }

                i = 0;
                for (; i < _mcgm1.elements.Count; i++)
                {
                    int j;
                    bool EquivalentTrouve = false;
                    for (j = 0; j < _mcgm2.elements.Count; j++)
                    {
                        // Greedy matching: each factor of the first root takes the first
                        // still-free equivalent factor of the second, so [x, y] against [y, x]
                        // succeeds.
                        if (!tab[j] && MemberAreEquivalent(_mcgm1.elements[i], _mcgm2.elements[j]))
                        {
                            EquivalentTrouve = true;
                            tab[j] = true;
                            break;
                        }
                    }
                    if (!EquivalentTrouve)
                        return false;
                }

                return true;
            }

            return false;
        }


        /// <summary>
        /// For a CardGroupMult, numerator factors that are CardElementNumber are multiplied into
        /// the scalar, and all other factors, denominators included, are cloned into the root;
        /// 2·3·x gives scalar 6 and root [x]. Any other card becomes a one-element root with scalar
        /// 1, so a bare x matches 4·x and a bare 5 has root [5].
        /// </summary>
        RootScalar GetRoot(Card _src)
        {
            var R = new RootScalar();
            R.m_mcb = _src;


            if (_src.GetType().Equals(typeof(CardGroupMult)))
            {
                var mcgm = (CardGroupMult)_src;
                //Separation du scalar
                for (int k = 0; k < mcgm.elements.Count; k++)
                {
                    // A number in the denominator stays in the root rather than being folded into
                    // the scalar, so 6/2 has scalar 6 and a root holding 2 on the denominator
                    // side.
                    if (!mcgm.elements[k].positive || !mcgm.elements[k].card.GetType().Equals(typeof(CardElementNumber)))
                    {
                        Card C = mcgm.elements[k].card;
                        R.m_mcgm.Add(C.Clone(), mcgm.elements[k].positive);
                    }
                    else
                        R.m_Scalar *= ((CardElementNumber)mcgm.elements[k].card).Value;
                }
            }
            else
            {
                Card C = _src.Clone();
                R.m_mcgm.Add(C.Clone());
            }

            return R;
        }


        /// <summary>
        /// True for a product with more numerator than denominator factors whose first numerator
        /// factor is a number, as in 3·x; false for x·3, for x, and for any card that is not a
        /// CardGroupMult.
        /// </summary>
        bool CardIsMultStartingByNum(Card _Card)
        {
            if (_Card.GetType().Equals(typeof(CardGroupMult)))
            {
                var product = (CardGroupMult)_Card;
                if (product.CountPositiv() > product.CountNegativ())
                {
                    foreach (EquationGroupElement C in product.elements)
                        if (C.positive)
                            return C.card.GetType().Equals(typeof(CardElementNumber));
                }
            }
            return false;
        }

        /// <summary>
        /// Starts from the target's global rect and shifts it by one scaled card width w depending
        /// on which side has a leading number. If both lead with numbers, the rect is unchanged; if
        /// neither does, +w then -w leaves x unchanged. If only the target does, x moves right by
        /// w; if only the moved term does, x moves left by w and the width grows by w.
        /// </summary>
        Rect DetectTargetPosition(Card _CardMoved, Card _CardTarget)
        {
            Rect R = default(Rect);
            R.x = _CardTarget.globalRect.x;
            R.y = _CardTarget.globalRect.y;
            R.width = _CardTarget.globalRect.width;
            R.height = _CardTarget.globalRect.height;

            bool CMStartNum = CardIsMultStartingByNum(_CardMoved);
            bool CTStartNum = CardIsMultStartingByNum(_CardTarget);

            if (!CMStartNum)
                R.x += AppStatusManager.CardSize * _CardTarget.globalScale.x;

            if (!CTStartNum)
            {
                R.x -= AppStatusManager.CardSize * _CardTarget.globalScale.x;
                if (CMStartNum)
                    R.width += AppStatusManager.CardSize * _CardTarget.globalScale.x;
            }

            return R;
        }

        // NAaddNAtoNA
        public override bool CanExecute(MouseController.Evt evt, Card card)
        {
            // Cleared first so an early false return leaves no stale start term.
            m_CardStart = null;

            //Si on reoit un nouveau drag :  MaJ de la liste des targets 
            StartSnapTarget();
            m_LRootScalar.Clear();

            if (card is null)
                return false;

            // Cards still on the deck are not part of the equation and cannot be merged.
            if (LevelController.Instance.CardIsOnDeck(card))
                return false;

            var CGAdd = card.GetParent(typeof(CardGroupAdd));
            if (CGAdd is null)
                return false;

            // (++++++) début algo HT
            var cgAdd = (CardGroupAdd)CGAdd;
            var Trouve = false;


            // Detect drag root to test target with
            int countParentCgAdd = CGAdd.CountLevel();
            int countParentCard = card.CountLevel();
            int diffParent = countParentCard - countParentCgAdd;
            // The card's level minus the sum's level, less one, is passed to GetParent to pick the
            // sum's term that holds the card; the loop below compares this term against the sum's
            // elements.
            m_CardStart = card.GetParent(diffParent - 1);
            m_RootToCompare = GetRoot(m_CardStart);

            // ajout des règles sur les target 
            foreach (EquationGroupElement C in cgAdd.elements)
            {
                // The dragged term itself is skipped; every other term is tested, so several
                // targets can be registered at once.
                if (C.card != m_CardStart)
                {
                    RootScalar rs = GetRoot(C.card);
                    if (RootAreEquivalent(m_RootToCompare.m_mcgm, rs.m_mcgm))
                    {
                        // On cherche à voir la racine côté de ParentCard
                        var R = DetectTargetPosition(m_CardStart, C.card);



                        // Same two registration steps as RegisterSnapTarget, but with the rect
                        // from DetectTargetPosition instead of On.
                        var snap = new RlSnapTarget(R, this, C.card, RlSnapTarget.Orientation.Complete);
                        m_LSnapTarget.Add(snap);
                        RlSnapMgr.AddSnapTarget(snap);

                        // Kept in step with the snap targets so the drop can map the chosen
                        // target's card back to its scalar and root.
                        m_LRootScalar.Add(rs);
                        Trouve = true;
                    }
                }
            }
            // (++++++) fin algo HT


            // Montre le root en drag
            if (Trouve)
                RlRuleMgr.instance.dragCard = m_CardStart.Clone();

            // False when no other term of the sum shares the dragged term's root.
            return Trouve;
        }


        /// <summary>
        /// Repeats the climb done in CanExecute, so m_CardStart is again the whole term of the sum,
        /// and that term, not only the grabbed card, becomes phantom.
        /// </summary>
        public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
        {
            int parentCgAddLevel = _Card.GetParent(typeof(CardGroupAdd)).CountLevel();
            int cardLevel = _Card.CountLevel();
            int diffLevel = cardLevel - parentCgAddLevel;
            m_CardStart = _Card.GetParent(diffLevel - 1);
            m_CardStart.SetPhantom(true);
        }

        public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            LevelController.Instance.AddAMove();
            // Restores the term hidden at drag start before it is destroyed below.
            m_CardStart.SetPhantom(false);

            // Avec les scalars, l'element trouvé n'est pas forcement celui sur lequel on a drag (+ rapide)
            RootScalar rsTrouve = null;
            int i;
            // Compares the term card stored in m_mcb with the snapped target's card; if several
            // entries matched, the last one would be kept.
            for (i = 0; i < m_LRootScalar.Count; i++)
            {
                if (m_LRootScalar[i].m_mcb == m_RSTFound.m_AssociatedCard)
                {
                    rsTrouve = m_LRootScalar[i];
                }
            }

            // A snapped target with no stored RootScalar ends the drop without moving cards.
            if (rsTrouve is null)
            {
                m_Logger.Debug($"Target Non trouvée dans Rule NAaddNAtoNA");
                return false;
            }


            // Réalisation des actions nécessaires pour enlever la carte + la bonne action suivant le type de card concernée 
            var action = new ActionSerie();

            var AD = new ActionCardDestroy(m_CardStart);
            action.AddAction(AD);

            // Start action
            StartAction(action);


            action = new ActionSerie();

            // new scalar
            float nS = m_RootToCompare.m_Scalar + rsTrouve.m_Scalar;
            // The new scalar is the sum of both scalars: 2·x on 3·x gives 2 + 3 = 5, and since a
            // bare x counts as 1, x on 4·x also gives 5.
            var cn = new CardElementNumber(nS,RlRuleMgr.GetPreferredCardType());
            var mcgm = new CardGroupMult();
            mcgm.Add(cn);
            // The dragged term's root follows the new number; CanExecute already checked that the
            // target's root is equivalent.
            mcgm.Add(m_RootToCompare.m_mcgm);

            // on remplace la target trouvée par la multiplication scalaire * racineN
            ActionCardReplace AR = new ActionCardReplace(m_RSTFound.m_AssociatedCard, mcgm);
            // Replaces the chosen target, so the merged term takes its place in the sum.
            action.AddAction(AR);
            StartAction(action);
            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_NaddN"));

            return true;
        }
    }

}
