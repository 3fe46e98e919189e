/*
 * Lets the player drag a card from the deck onto every term of both sides of the equation, so that
 * each term is multiplied by it (m_IsPositiv true, card set beside terms or into a product's row)
 * or divided by it (false, card set under terms). CanExecute builds snap targets around each term
 * of both additive sides. ExecuteSnappingDragMove previews a drop by opening an empty slot inside
 * a product and easing the dragged card and mirror copies toward the targets.
 * ExecuteSnappingDragEnd commits the first drop through AddTheCardToBoard. Afterwards, automatic
 * mode animates the remaining terms through ShowSolution, while manual mode puts one placeholder
 * on each remaining term with MarkGauffre and lets ExecuteNonAutoSnappingDragEnd fill them one at
 * a time. m_IsNonAutoFinished separates the two phases: while it is false, only the same deck card
 * is accepted.
 */
namespace TalreLin.Algebra.Core.Rules
{
    using TalreLin.Algebra.App;
    using TalreLin.Algebra.Core.Actions.ActionMisc;
    using TalreLin.Algebra.Core.Equations;
    using TalreLin.Algebra.Core.Levels;
    using TalreLin.Algebra.Utilities.Log;
    using static TalreLin.Algebra.Utilities.MouseController;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    using Logger = TalreLin.Algebra.Utilities.Log.Logger;
    using Card = TalreLin.Algebra.Core.Equations.Card;
    using CardGroupAdd = TalreLin.Algebra.Core.Equations.CardGroupAdd;
    using ActionCardWantsToGo = TalreLin.Algebra.Core.Actions.ActionCard.ActionCardWantsToGo;
    using ActionAddToGroup = TalreLin.Algebra.Core.Actions.ActionCard.ActionAddToGroup;
    using ActionBase = TalreLin.Algebra.Core.Actions.ActionStandard.ActionBase;
    using ActionCounter = TalreLin.Algebra.Core.Actions.ActionStandard.ActionCounter;
    using ActionParallel = TalreLin.Algebra.Core.Actions.ActionStandard.ActionParallel;
    using ActionPlaySound = TalreLin.Algebra.Core.Actions.ActionStandard.ActionPlaySound;
    using ActionSerie = TalreLin.Algebra.Core.Actions.ActionStandard.ActionSerie;
    using ActionShowTexture = TalreLin.Algebra.Core.Actions.ActionStandard.ActionShowTexture;

    /// <summary>
    /// Snap-target rule whose targets sit beside, under or inside every additive term. Its drag
    /// state (open slot, counters, done list) lives in fields that persist between the first drop
    /// and the manual drops that follow it.
    /// </summary>
    public class RlRuleDeckToMultOrDiv: RlRuleSnapTargetBase
    {
        // The logger instance
        internal readonly Logger m_Logger;

        /// <summary>
        /// True places the card beside a plain term or into a product with the positive flag; false
        /// places it under the term and adds it to products with the negative flag. It also picks
        /// which row width ExecuteSnappingDragMove compares.
        /// </summary>
        public bool m_IsPositiv = true;
        /// <summary>
        /// Index into each product's m_LRInter lists and the key passed to FindRectInter and
        /// InterIsOnBorder. It picks which set of in-between rectangles becomes targets and slot
        /// positions.
        /// </summary>
        public int m_KSide = 0;
        /// <summary>
        /// Number of terms on both sides, summed in AddSnapTargetSide; reset to 0 in CanExecute
        /// before the sides are scanned.
        /// </summary>
        public int m_NbNonAutoToDo = 0;
        /// <summary>
        /// Drops counted by AddTheCardToBoard. m_IsNonAutoFinished becomes true once this reaches
        /// m_NbNonAutoToDo.
        /// </summary>
        public int m_NbNonAutoDone = 0;

        /// <summary>
        /// Product that currently holds the open empty slot during a drag, or null when no slot is
        /// open. RemoveInter, ResizeInter and ReplaceInter act only when it is a CardGroupMult.
        /// </summary>
        public Card m_LastSelected = null;
        /// <summary>
        /// Index of the empty slot inside m_LastSelected's elements; set to -1 whenever the slot is
        /// removed or filled.
        /// </summary>
        public int m_LastPosition=0;
        /// <summary>
        /// Time.time when the slot was inserted; ResizeInter progress is measured from it.
        /// </summary>
        public float m_LastStartTime=0.0f;
        public float m_LastStartPosX=0.0f;
        public float m_LastGoalPosX=0.0f;
        /// <summary>
        /// Seconds the slot-opening animation lasts: m_LastMoveLengthMax normally, or 0.01 when the
        /// slot is on a product's border, which makes the opening nearly immediate.
        /// </summary>
        public float m_LastMoveLength = 0.0f;
        public float m_LastMoveLengthMax = 0.25f;
        /// <summary>
        /// Single placeholder instance inserted into products as the open slot. Every slot
        /// operation finds it by reference comparison, so at most one slot can be open at a time.
        /// </summary>
        private readonly Card m_EmptySlot = null;
        /// <summary>
        /// Position where the dragged card should land while a slot is open; recomputed by
        /// ResizeInter each frame.
        /// </summary>
        public Vector2 m_EmptySlotTarget = new Vector2();

        /// <summary>
        /// Skips the easing step on the first animated frame, so the card is not pulled toward the
        /// target on that frame.
        /// </summary>
        private bool m_FirstDrawOf_RSTFound = true;

        /// <summary>
        /// Animation on the accepted deck card. Its m_Card is the only card CanExecute accepts
        /// while the manual phase is in progress, and it is ended once all terms are done or the
        /// rule aborts.
        /// </summary>
        ActionCardWantsToGo m_DeckCardWantsToGo;

        public Card m_NonAutoCardStart = new Card();

        /// <summary>
        /// Terms, or the products that wrap them, that have already received the card;
        /// IsCardAlreadyDone uses it so a term is never filled twice.
        /// </summary>
        public List<Card> m_LNonAutoCardDone = new List<Card>();

        /// <summary>
        /// Copy of the snap targets still left after the first drop; ShowSolution builds its
        /// animations from this copy.
        /// </summary>
        public List<RlSnapTarget> m_LNonAutoSnapTarget = new List<RlSnapTarget>();

        internal CardMultiplicationDivisionUtility m_MultDivResources = new CardMultiplicationDivisionUtility();

        public RlRuleDeckToMultOrDiv() : base()
        {
            // The logger is built for the concrete runtime type, so subclasses log under their own
            // type, at Error level.
            m_Logger = LogManager.getLogger(GetType(), Level.Error);
            m_Name = "DeckToMultOrDiv";
            // The slot card is created once here and reused for every slot opened during drags.
            m_EmptySlot = new CardElementString("InterMult", CardPrototype.CardType.Pokemon);
        }

        //---------------------------------------------------------------------------
        private bool IsCardAlreadyDone(Card _CardToCheck)
        {
            return m_LNonAutoCardDone.Contains(_CardToCheck);
        }

        /// <summary>
        /// True only when a target has been found, its card lies no deeper than three levels
        /// (CountLevel), and that card is not already a product.
        /// </summary>
        internal bool IsSnapOnAloneCardOnDeck()
        {
            if (m_RSTFound == null || m_RSTFound.m_AssociatedCard == null)
            {
                return false;
            }
            else if (m_RSTFound.m_AssociatedCard.CountLevel() > 3)
            {
                return false;
            }
            else
            {
                return !m_RSTFound.m_AssociatedCard.GetType().Equals(typeof(CardGroupMult));
            }
        }

        //---------------------------------------------------------------------------
        private void AddSnapTargetSide(Card side, Card _CardMoving)
        {
            CardGroupAdd sideGroup = (CardGroupAdd) side;
            // Every term is counted, including ones skipped below as already done. CanExecute
            // clears the done list first, so on that path the count matches the terms.
            m_NbNonAutoToDo += sideGroup.Count();
            for (int i = 0; i < sideGroup.Count(); ++i)
            {
                Card child = sideGroup.Get(i);

                if (IsCardAlreadyDone(child))
                {
                    continue;
                }

                if (child.GetType().Equals(typeof(CardGroupMult)))
                {
                    CardGroupMult childProduct = (CardGroupMult) child;
                    childProduct.ComputeLRectInter();

                    // Each gap rectangle of the product becomes its own target, so one product can
                    // carry several targets that share the same associated card.
                    for (int j = 0; j < childProduct.m_LRInter[m_KSide].Count; j++)
                    {
                        RegisterSnapTarget(new RlSnapTarget(childProduct.m_LRInter[m_KSide][j], this, childProduct,
                            RlSnapTarget.Orientation.Complete));
                    }
                }
                else
                {
                    bool isOpposite = false;
                    if (child.IsOppositeValue(_CardMoving))
                    {
                        isOpposite = true;
                    }

                    if (m_IsPositiv)
                    {
                        RlSnapTarget target = new RlSnapTarget(LeftOf(child), this, child,
                            (isOpposite ? RlSnapTarget.Orientation.CancelLeft : default(RlSnapTarget.Orientation)));
                        // Plain-term targets record their final position explicitly;
                        // ExecuteSnappingDragMove eases the dragged card toward m_FinalTarget when
                        // no slot is open.
                        target.SetFinalTarget(LeftOf(child));
                        RegisterSnapTarget(target);

                        target = new RlSnapTarget(RightOf(child), this, child,
                            (isOpposite ? RlSnapTarget.Orientation.CancelRight : default(RlSnapTarget.Orientation)));
                        target.SetFinalTarget(RightOf(child));
                        RegisterSnapTarget(target);
                    }
                    else
                    {
                        RegisterSnapTarget(new RlSnapTarget(Under(child), this, child,
                            isOpposite ? RlSnapTarget.Orientation.CancelTop :
                            default(RlSnapTarget.Orientation)));
                    }
                }
            }
        }


        //---------------------------------------------------------------------------
        public override bool CanExecute(Evt evt, Card card)
        {
            // Null cards and capsules never start this rule.
            if (card == null)
            {
                return false;
            }
            if (card.GetType().Equals(typeof(CardCapsule)))
            {
                return false;
            }

            // While a manual distribution is in progress, only the deck card already being
            // distributed may be dragged again, and no new targets are built.
            if (m_IsNonAutoFinished == false)
            {
                return card == m_DeckCardWantsToGo.m_Card;
            }
            else
            {
                // Starting a fresh distribution clears the done list and the start card, and
                // starts the wants-to-go animation on the card before its deck position is
                // checked.
                m_LNonAutoCardDone.Clear();
                m_CardStart = null;
                m_NonAutoCardStart.CopyGraphicInfo(card);
                m_DeckCardWantsToGo = new ActionCardWantsToGo(card, RlRuleBase.OverWantsToGo(card));
                m_DeckCardWantsToGo.StartAction();
                StartSnapTarget();

                if (LevelController.Instance.CardIsOnDeck(card) == false)
                {
                    return false;
                }

                // Counters restart so that AddSnapTargetSide can total the terms of both sides
                // from zero.
                m_NbNonAutoToDo = 0;
                if (m_IsNonAutoFinished)
                {
                    m_NbNonAutoDone = 0;
                }
                AddSnapTargetSide(LevelController.Instance.GetEquationLine().m_LeftSide, card);
                AddSnapTargetSide(LevelController.Instance.GetEquationLine().m_RightSide, card);

                if (m_IsNonAutoFinished == false)
                {
                    MarkGauffre();
                }

                // The drag is accepted only when at least one target was registered on either
                // side.
                return m_LSnapTarget.Count > 0;
            }
        }

        public override void ExecuteDragStart(Evt _Evt, Card _Card)
        {
            RlSnapTarget target;
            // Every target gets its own hidden, parentless clone of the dragged card.
            // ExecuteSnappingDragMove later shows these clones as previews at the targets the
            // pointer is not over, and throws if a found target has none.
            base.ExecuteDragStart(_Evt, _Card);
            for (int i = 0; i < m_LSnapTarget.Count; ++i)
            {
                Card cardClone = _Card.Clone();
                cardClone.parent = null;
                cardClone.showCard = false;
                target = m_LSnapTarget[i];
                target.m_MirrorCard = cardClone;
            }
        }

        //---------------------------------------------------------------------------
        private void RemoveInter()
        {
            if (m_LastSelected != null)
            {
                if (m_LastSelected.GetType().Equals(typeof(CardGroupMult)))
                {
                    CardGroupMult product = (CardGroupMult)m_LastSelected;
                    foreach (CardGroup.EquationGroupElement element in product.elements)
                    {
                        if (element.card == m_EmptySlot)
                        {
                            product.elements.Remove(element);
                            product.localRect.x = m_LastStartPosX;
                            m_LastSelected = null;
                            m_LastPosition = -1;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Animates the slot opening with _HowMuch as progress: values of 1 or more are clamped to
        /// 1. The slot's width scale grows from 0 to 1 while the product's x is blended from
        /// m_LastStartPosX to m_LastGoalPosX; for example start 100, goal 80 and progress 0.5 give
        /// 90.
        /// </summary>
        private void ResizeInter(float _HowMuch)
        {
            if (_HowMuch >= 1.0f)
            {
                _HowMuch = 1.0f;
            }
            if (m_LastSelected != null)
            {
                if (m_LastSelected.GetType().Equals(typeof(CardGroupMult)))
                {
                    CardGroupMult product = (CardGroupMult)m_LastSelected;
                    foreach (CardGroup.EquationGroupElement element in product.elements)
                    {
                        if (element.card == m_EmptySlot)
                        {
                            element.card.localScale.x = _HowMuch;
                            product.localRect.x = m_LastStartPosX * (1.0f - _HowMuch) + _HowMuch * m_LastGoalPosX;
                            // The landing point is the slot's current global position shifted by
                            // the distance the product still has to travel, so the card aims where
                            // the slot will end up. With the numbers above, diff is -10.
                            float diff = m_LastGoalPosX - product.localRect.x;
                            m_EmptySlotTarget.x = element.card.globalRect.x + diff;
                            m_EmptySlotTarget.y = element.card.globalRect.y;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the open slot with _Card by swapping the element's card in place. It returns the
        /// slot's global rect from before the swap, or the fixed rect (-100, -100, 100, 100) when
        /// no slot is open.
        /// </summary>
        private Rect ReplaceInter(Card _Card)
        {
            if (m_LastSelected != null)
            {
                if (m_LastSelected.GetType().Equals(typeof(CardGroupMult)))
                {
                    CardGroupMult product = (CardGroupMult)m_LastSelected;
                    foreach (CardGroup.EquationGroupElement element in product.elements)
                    {
                        if (element.card == m_EmptySlot)
                        {
                            Rect originalRect = element.card.globalRect;
                            element.card = _Card;
                            m_LastSelected = null;
                            m_LastPosition = -1;
                            return originalRect;
                        }
                    }
                }
            }
            return new Rect(-100, -100, 100, 100);
        }

        /// <summary>
        /// Wraps a term into a new product so it can receive a card. cardParent is the group found
        /// at GetParent(nbLevel - 2) and cardFound the card at GetParent(nbLevel - 3). When
        /// cardFound is one of cardParent's elements, the product replaces it in that element and
        /// takes its position. Otherwise null is returned and nothing changes.
        /// </summary>
        private CardGroupMult TransformCardIntoGroupMult(Card _Target, Card _CardToAdd, bool _PutOnLeft)
        {
            CardGroupMult product = null;
            int nbLevel = _Target.CountLevel();
            CardGroup cardParent = (CardGroup)(_Target.GetParent(nbLevel - 2));
            Card cardFound = _Target.GetParent(nbLevel - 3);

            foreach (CardGroup.EquationGroupElement element in cardParent.elements)
            {
                if (element.card == cardFound)
                {
                    product = new CardGroupMult();
                    product.localRect.x = cardFound.localRect.x;
                    product.localRect.y = cardFound.localRect.y;
                    // The product takes the term's scale divided by the zoom factor, and the term
                    // is reset to the zoom vector, so the product's scale times the zoom factor
                    // equals the term's former scale. The term moves to the origin of its new
                    // parent.
                    product.localScale.x = cardFound.localScale.x / AppStatusManager.CardZoomFactor;
                    product.localScale.y = cardFound.localScale.y / AppStatusManager.CardZoomFactor;
                    cardFound.localRect.x = 0;
                    cardFound.localRect.y = 0;
                    cardFound.localScale = AppStatusManager.GetCardZoomVector();
                    // _PutOnLeft decides whether _CardToAdd goes before or after the term. A null
                    // _CardToAdd leaves the product holding only the term, which
                    // CreateShowOneSolutionAction relies on.
                    if (_PutOnLeft && _CardToAdd != null)
                    {
                        product.Add(_CardToAdd, m_IsPositiv, false);
                    }
                    product.Add(cardFound, true, false);
                    if (!_PutOnLeft && _CardToAdd != null)
                    {
                        product.Add(_CardToAdd, m_IsPositiv, false);
                    }
                    element.card = product;
                }
            }
            return product;
        }

        public override void ExecuteDragMove(Evt _Evt, ref int _PriorityFound)
        {
            // A higher-priority handler has already claimed this move, so this rule leaves the
            // board alone.
            if (_PriorityFound > 5)
            {
                return;
            }

            // Any open slot is closed before the base class handles the move.
            RemoveInter();
            base.ExecuteDragMove(_Evt, ref _PriorityFound);
        }

        public override void ExecuteSnappingDragMove(Evt _Evt)
        {
            // During the manual phase the base snapping behaviour applies, with no slot previews.
            if (m_IsNonAutoFinished == false)
            {
                base.ExecuteSnappingDragMove(_Evt);
                return;
            }

            Vector2 posClick = _Evt.m_Pos;
            RlSnapTarget target = FindSnapTargetAtPos(posClick, true);
            if (target != null)
            {
                // Every target gets a mirror card in ExecuteDragStart, so a missing one means the
                // drag did not start through this rule.
                if (target.m_MirrorCard == null)
                {
                    throw new InvalidOperationException(
                        $"Target found at pos :{posClick} but Mirror card is null : {target}");
                }
                if (target.m_AssociatedCard.GetType().Equals(typeof(CardGroupMult)))
                {
                    CardGroupMult product = (CardGroupMult)target.m_AssociatedCard;
                    // pos is the index of the gap under the pointer inside the product; a negative
                    // value means no gap matched and no slot is opened.
                    int pos = product.FindRectInter(m_KSide, target.m_SnapToSee.localRect);
                    //
                    // if the card moved is not on the shown target.
                    //
                    if (m_LastSelected != product)
                    {
                        RemoveInter();
                        if (pos >= 0)
                        {
                            // Opens a new slot in a product the pointer has just reached, after
                            // closing any slot left in a different product.
                            CardGroup.EquationGroupElement element = new CardGroup.EquationGroupElement(m_IsPositiv, m_EmptySlot);
                            product.elements.Insert(pos, element);
                            Rect resultingrect = m_EmptySlot.GetVisibleCardRect();
                            m_LastStartPosX = product.localRect.x;
                            // The product is shifted left by half the slot width (scaled by
                            // globalScale) only when the row that receives the slot is at least as
                            // wide as the other row. That row is the numerator when multiplying
                            // and the denominator when dividing. For example, a slot 60 wide at
                            // scale 1 gives goal = x - 30. Otherwise the product stays put.
                            if ((m_IsPositiv && (product.m_RNum.width >= product.m_RDen.width)) ||
                                ((!m_IsPositiv && (product.m_RNum.width <= product.m_RDen.width))))
                            {
                                m_LastGoalPosX = product.localRect.x - resultingrect.width / 2 * product.globalScale.x;
                            }
                            else
                            {
                                m_LastGoalPosX = product.localRect.x;
                            }
                            m_LastStartTime = Time.time;
                            m_LastSelected = product;
                            m_LastPosition = pos;
                            if (product.InterIsOnBorder(m_KSide, target.m_SnapToSee.localRect))
                            {
                                m_LastMoveLength = 0.01f;
                            }
                            else
                            {
                                m_LastMoveLength = m_LastMoveLengthMax;
                            }
                        }
                    }
                    else if (m_LastPosition != pos)
                    {
                        CardGroup.EquationGroupElement element = product.elements[m_LastPosition];
                        product.elements.RemoveAt(m_LastPosition);
                        product.elements.Insert(pos, element);
                        m_LastPosition = pos;
                    }
                }
            }
            //
            // if the last target is different from the current one, then remove 
            // the interval create.
            //
            if ((target == null) ||
                ((m_RSTFound != null) && (target.m_AssociatedCard != m_RSTFound.m_AssociatedCard)))
            {
                RemoveInter();
            }

            //
            // Animate the interval creation and the snap target card move.
            //
            if ((target != null) && (target == m_RSTFound))
            {
                Vector2 posTarget;
                posTarget.x = m_RSTFound.m_FinalTarget.x;
                posTarget.y = m_RSTFound.m_FinalTarget.y;

                // While a slot is open, progress is elapsed time over m_LastMoveLength; for
                // example 0.1 s over 0.25 s gives 0.4. The card aims at the slot's landing point
                // instead of the target's final position.
                if (m_LastSelected != null)
                {
                    float runTime = Time.time - m_LastStartTime;
                    ResizeInter(runTime / m_LastMoveLength);
                    posTarget = m_EmptySlotTarget;
                }
                {
                    if (RlRuleMgr.instance.dragCard != null)
                    {
                        // Exponential easing: each frame the card covers a fraction deltaTime * 10
                        // of the remaining distance, about one sixth at 60 frames per second.
                        float smoothCoef = Time.deltaTime * 10.0f; // 10.0 arbitrary speed to move
                        if (m_FirstDrawOf_RSTFound == false)
                        {
                            RlRuleMgr.instance.dragCard.localRect.x =
                                RlRuleMgr.instance.dragCard.localRect.x * (1.0f - smoothCoef) +
                                posTarget.x * smoothCoef;
                            RlRuleMgr.instance.dragCard.localRect.y =
                                RlRuleMgr.instance.dragCard.localRect.y * (1.0f - smoothCoef) +
                                posTarget.y * smoothCoef;
                        }
                        m_FirstDrawOf_RSTFound = false;

                        // Every other target shows its mirror card at the same offset from its own
                        // snap card as the dragged card has from its goal, so all previews move
                        // together.
                        float slX = RlRuleMgr.instance.dragCard.localRect.x - posTarget.x;
                        float slY = RlRuleMgr.instance.dragCard.localRect.y - posTarget.y;
                        foreach (RlSnapTarget rst in m_LSnapTarget)
                        {
                            if (rst != target)
                            {
                                rst.m_MirrorCard.localRect.x = rst.m_SnapToSee.localRect.x + slX;
                                rst.m_MirrorCard.localRect.y = rst.m_SnapToSee.localRect.y + slY;
                                rst.m_MirrorCard.showCard = true;
                            }
                        }
                    }
                }
            }
            else
            {
                //
                // remove all the target shown if the move is outside any target.
                //
                RemoveInter();
                // Outside any target, the selection highlight, the manager's snapped rule and all
                // mirror previews are cleared.
                m_RSTFound.m_SnapToSee.isSnapSelected = false;
                RlRuleMgr.instance.SnappedRule = null;
                foreach (RlSnapTarget rst in m_LSnapTarget)
                {
                    rst.m_MirrorCard.showCard = false;
                }
            }
        }

        /// <summary>
        /// Commits the first drop. The done list is cleared before AddTheCardToBoard records the
        /// filled term, so the remaining targets copied afterwards still refer to the unfilled
        /// terms. Automatic mode then animates those terms. This always returns true.
        /// </summary>
        public override bool ExecuteSnappingDragEnd(Evt _Evt, Card _Card)
        {
            m_CardStart.isPhantom = false;
            m_LNonAutoCardDone.Clear();
            AddTheCardToBoard();
            RlSnapTarget.CopyList(ref m_LNonAutoSnapTarget, m_LSnapTarget);

            if (m_IsAutomatic)
            {
                ShowSolution();
                m_IsNonAutoFinished = true;
                m_DeckCardWantsToGo.EndAction();
            }
            else
            {
                // In manual mode the rule stays active so the player can drop the card on each
                // remaining term, each marked by a target card; the automatic mode fills the terms
                // itself and needs no target card.
                MarkGauffre();
                RlRuleMgr.instance.SetNonAutoMode(this);
                m_IsNonAutoFinished = false;
            }
            return true;
        }

        /// <summary>
        /// Places a clone of the start card on the target term. If a slot is open, the clone fills
        /// it. Otherwise the term is wrapped into a product that includes the clone. The drop is
        /// then counted, and every target belonging to the filled term is removed.
        /// </summary>
        private void AddTheCardToBoard()
        {
            CardGroupMult product = null;

            // On the first drop the placeholder side defaults to the left. It switches to the
            // right when the term lies left of the chosen target, so later placeholders follow the
            // side the player picked.
            if (m_IsNonAutoFinished)
            {
                m_GauffreFromLeft = true;
            }

            if ((m_LastSelected != null) && (m_LastSelected.GetType().Equals(typeof(CardGroupMult))))
            {
                if (m_IsNonAutoFinished && (m_RSTFound != null))
                {
                    if (m_RSTFound.m_AssociatedCard.GetVisibleCardRect().x < m_RSTFound.m_SnapToSee.GetVisibleCardRect().x)
                    {
                        m_GauffreFromLeft = false;
                    }
                }
                m_LNonAutoCardDone.Add(m_LastSelected);
                Card clone = CloneWithResetLocalPos(m_CardStart);
                Rect origine = ReplaceInter(clone);


                ActionPlaySound action = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToMult");
                StartAction(action);
            }
            else if (m_RSTFound != null)
            {
                Card clone = CloneWithResetLocalPos(m_CardStart);
                if (m_IsNonAutoFinished)
                {
                    if (m_RSTFound.m_AssociatedCard.GetVisibleCardRect().x <
                        m_RSTFound.m_SnapToSee.GetVisibleCardRect().x)
                    {
                        m_GauffreFromLeft = false;
                    }
                }
                product = TransformCardIntoGroupMult(m_RSTFound.m_AssociatedCard, clone, m_GauffreFromLeft);
                m_LNonAutoCardDone.Add(product);
            }
            // Example: with two terms on the left and one on the right, m_NbNonAutoToDo is 3, so
            // after this first drop 1 >= 3 is false and the rule stays unfinished. The move is
            // counted and the animation ended only when this drop completes every term.
            m_NbNonAutoDone++;
            m_IsNonAutoFinished = (m_NbNonAutoDone >= m_NbNonAutoToDo);

            if (m_IsNonAutoFinished)
            {
                LevelController.Instance.AddAMove();
            }

            if (m_IsNonAutoFinished)
            {
                m_DeckCardWantsToGo.EndAction();
            }

            bool removeIf = true;

            // The foreach restarts after each removal because the list has changed; the loop ends
            // on a pass that removes nothing.
            while (removeIf)
            {
                removeIf = false;
                foreach (RlSnapTarget rst in m_LSnapTarget)
                {
                    if ((rst.m_AssociatedCard == m_RSTFound.m_AssociatedCard) ||
                        (rst.m_AssociatedCard == m_LastSelected) || (rst.m_AssociatedCard == product))
                    {
                        m_LSnapTarget.Remove(rst);
                        removeIf = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gives each remaining term exactly one active target: scanning from the left or the
        /// right, following m_GauffreFromLeft, the first target met for each associated card is
        /// kept and all others are deactivated. Each kept target's term then receives a placeholder
        /// card, either added to an existing product or by wrapping the term. The target is then
        /// pointed at that placeholder, which ExecuteNonAutoSnappingDragEnd later replaces with the
        /// real card.
        /// </summary>
        private void MarkGauffre()
        {
            List<Card> LCardDone = new List<Card>();
            int start = m_LSnapTarget.Count-1;
            int end = -1;
            int step = -1;
            if (m_GauffreFromLeft)
            {
                start = 0;
                end = m_LSnapTarget.Count;
                step = 1;
            }
            for (int k = start; k != end; k += step)
            {
                RlSnapTarget rst = m_LSnapTarget[k];
                rst.m_IsGauffre = false;
                rst.m_IsActive = false;
                if (LCardDone.Find(mcb0 => mcb0 == rst.m_AssociatedCard) == null)
                {
                    LCardDone.Add(rst.m_AssociatedCard);
                    rst.m_IsGauffre = true;
                    rst.m_IsActive = true;
                }
            }

            foreach (RlSnapTarget rst in m_LSnapTarget)
            {
                if (!rst.m_IsActive) continue;

                Card associated = rst.m_AssociatedCard;
                CardElementString gauffre = new CardElementString("Gauffre", CardPrototype.CardType.Pokemon);

                if (associated.GetType().Equals(typeof(CardGroupMult)))
                {
                    CardGroupMult associatedProduct = (CardGroupMult)associated;
                    // Only the exact RlRuleDeckToDiv type adds the placeholder with the false
                    // flag; any other type, including this class, uses true.
                    if (GetType().Equals(typeof(RlRuleDeckToDiv)))
                    {
                        associatedProduct.Add(gauffre, false, m_GauffreFromLeft);
                    }
                    else
                    {
                        associatedProduct.Add(gauffre, true, m_GauffreFromLeft);
                    }
                }
                else
                {
                    TransformCardIntoGroupMult(associated, gauffre, m_GauffreFromLeft);
                }

                rst.m_AssociatedCard = gauffre;
                rst.m_SnapToSee = gauffre;
            }
        }

        public override bool ExecuteNonAutoDragEnd(Evt _Evt, Card _Card)
        {
            // Dropping outside a target in manual mode places nothing; the card stops being a
            // phantom and the drop is reported as unhandled.
            m_CardStart.isPhantom = false;
            return false;
        }

        /// <summary>
        /// Manual-phase drop on a placeholder: a clone of the start card takes the placeholder's
        /// place in its parent, and the target is deactivated. When no active target remains, one
        /// move is counted and the rule aborts, which ends the distribution.
        /// </summary>
        public override bool ExecuteNonAutoSnappingDragEnd(Evt _Evt, Card _Card)
        {
            m_CardStart.isPhantom = false;

            if (m_RSTFound == null)
            {
                return false;
            }

            Card card = m_CardStart.Clone();
            m_RSTFound.m_SnapToSee.parent.ReplaceChild(m_RSTFound.m_SnapToSee, card);

            ActionPlaySound action = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToMult");
            StartAction(action); 
            m_RSTFound.m_IsActive = false;
            if (!IsOneActivTarget())
            {
                LevelController.Instance.AddAMove();
                Abort();
            }
            return true;
        }

        /// <summary>
        /// Clones a card with its local position zeroed, so the copy starts at the origin of
        /// whatever group it is added to.
        /// </summary>
        private static Card CloneWithResetLocalPos(Card _Card)
        {
            Card card = _Card.Clone();
            card.localRect.x = 0.0f;
            card.localRect.y = 0.0f;
            return card;
        }

        /// <summary>
        /// Builds the animation that takes the card to one term: a hand comes from its waiting spot
        /// to the deck card in 0.3 s, then the hand and the card travel together to the target in
        /// 0.5 s, then both are held there for 0.3 s. A sound can play next, and the card is
        /// finally added to the term's product. It returns null for a term already done.
        /// </summary>
        ActionBase CreateShowOneSolutionAction(RlSnapTarget rst, bool _PlaySound)
        {
            CardGroupMult newParent = null;
            ActionSerie aSerie = new ActionSerie();

            if (IsCardAlreadyDone(rst.m_AssociatedCard))
            {
                return null;
            }
            Card card = CloneWithResetLocalPos(m_CardStart);
            // Positions are read before the term is wrapped below, because wrapping changes the
            // board's structure.
            Vector2 hand1 = rst.m_SnapToSee.GetGlobalPos();
            Vector2 hand2 = m_CardStart.GetGlobalPos();

            ActionShowTexture actionHand1 = new ActionShowTexture(hand2 + new Vector2(AppStatusManager.CardSize / 2.0f, AppStatusManager.CardSize / 2.0f),
                                                                  AppStatusManager.GetCardZoomVector(),
                                                                  RlRuleMgr.instance.nonAutoHand, 0.3f);
            actionHand1.SetStartingPos(RlRuleMgr.instance.posHandWaiting);
            ActionParallel aList1 = new ActionParallel();
            float timeForAll = 0.5f;
            ActionShowTexture actionHand2 = new ActionShowTexture(hand1 + new Vector2(AppStatusManager.CardSize / 2.0f, AppStatusManager.CardSize / 2.0f),
                                                                  AppStatusManager.GetCardZoomVector(),
                                                                  RlRuleMgr.instance.nonAutoHand, timeForAll);
            actionHand2.SetStartingPos(hand2 + new Vector2(36.0f, 36.0f));
            ActionShowTexture actionCard = new ActionShowTexture(hand1,
                                                                 AppStatusManager.GetCardZoomVector(),
                                                                 card.texture, timeForAll);
            actionCard.SetStartingPos(hand2);
            aList1.AddAction(actionCard);
            aList1.AddAction(actionHand2);
            ActionParallel aList2 = new ActionParallel();
            ActionShowTexture actionHand1bis = new ActionShowTexture(hand1 + new Vector2(AppStatusManager.CardSize / 2.0f, AppStatusManager.CardSize / 2.0f),
                                                                     AppStatusManager.GetCardZoomVector(),
                                                                     RlRuleMgr.instance.nonAutoHand, 0.3f);
            ActionShowTexture actionCardbis = new ActionShowTexture(hand1,
                                                                    AppStatusManager.GetCardZoomVector(),
                                                                    card.texture, 0.3f);
            aList2.AddAction(actionCardbis);
            aList2.AddAction(actionHand1bis);
            aSerie.AddAction(actionHand1);
            aSerie.AddAction(aList1);
            aSerie.AddAction(aList2);
            if (_PlaySound)
            {
                aSerie.AddAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_D_DeckToMult"));
            }

            // The term is marked done and wrapped into an empty product now, while the action is
            // built. The card itself joins the product only when the serie reaches
            // ActionAddToGroup.
            if (rst.m_AssociatedCard.GetType().Equals(typeof(CardGroupMult)))
            {
                newParent = (CardGroupMult)rst.m_AssociatedCard;
                m_LNonAutoCardDone.Add(newParent);
            }
            else
            {
                m_LNonAutoCardDone.Add(rst.m_AssociatedCard);
                newParent = TransformCardIntoGroupMult(rst.m_AssociatedCard, null, false);
            }

            ActionAddToGroup aATG = new ActionAddToGroup(card, m_IsPositiv, newParent);
            aSerie.AddAction(aATG);
            return aSerie;
        }

        /// <summary>
        /// Animates the card onto every term not yet done, all in parallel, between the hand
        /// counter's start and stop, followed by an input-blocking action named after the rule.
        /// </summary>
        public override void ShowSolution()
        {
            if (m_CardStart != null)
            {
                m_CardStart.isPhantom = false;
            }
            ActionCounter startCounter = new ActionCounter(true, RlRuleMgr.instance.showHandCounter);
            ActionCounter stopCounter = new ActionCounter(false, RlRuleMgr.instance.showHandCounter);

            ActionSerie aList = new ActionSerie();
            ActionParallel aParallel = new ActionParallel();

            aList.AddAction(startCounter);
            bool playSound = true;
            // Targets are visited last to first, and CreateShowOneSolutionAction marks each term
            // done. For a term with several targets, only the last registered one is animated and
            // the rest return null. The sound is requested only for the first target visited.
            for (int i = m_LNonAutoSnapTarget.Count - 1; i >= 0; i--)
            {
                RlSnapTarget rst = m_LNonAutoSnapTarget[i];
                var anAction = CreateShowOneSolutionAction(rst, playSound);
                playSound = false;

                if (anAction != null)
                {
                    aParallel.AddAction(anAction);
                }
            }

            aList.AddAction(aParallel);
            aList.AddAction(stopCounter);
            ActionBase block = new ActionBlockInput(m_Name);
            aList.AddAction(block);

            StartAction(aList);
            m_IsNonAutoFinished = true;
            m_DeckCardWantsToGo.EndAction();
        }
        
        
        /// <summary>
        /// Advances the deck card's animation only while a distribution is unfinished and that
        /// animation exists.
        /// </summary>
        public void UpdateDeckCardWantsToGo()
        {
            if (!m_IsNonAutoFinished && m_DeckCardWantsToGo != null)
            {
                m_DeckCardWantsToGo.DoAction();
            }
        }

        /// <summary>
        /// The animation is ended only when the distribution is unfinished, because the finishing
        /// paths already end it. The flag is then cleared before the base class aborts.
        /// </summary>
        public override void Abort()
        {
            if (!m_IsNonAutoFinished && m_DeckCardWantsToGo != null)
            {
                m_DeckCardWantsToGo.EndAction();
            }
            
            m_IsNonAutoFinished = false;
            base.Abort();
        }

    }
}
