/*
 * Runs one level of an equation-solving card game: Start loads a LevelPrototype into the board,
 * equation line, deck and rules, then queues the deck's entry animation. Each frame, Update drives
 * a small state machine that routes mouse events to the rule manager while Waiting, and then waits
 * in ActionRunning until queued actions finish and input is unblocked. Once that happens, it
 * records the move, relays out both sides and refreshes the particle emitters on the x cards.
 * FixedUpdateEnd recomputes parent links and simplifies both sides. OnGUI draws the board, chains,
 * deck, loose cards and move counter, using passCount and guiPassCount to tell the first GUI pass
 * after an Update from later ones. IsWon and the CardIsOn… helpers answer position queries that
 * depend on the equation line returned by cardLines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.EquationDecoder;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Tutorials;
using TalreLin.Algebra.Utilities;
using ActionCounter = TalreLin.Algebra.Core.Actions.ActionStandard.ActionCounter;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Levels
{
    public class LevelController
    {
        /// <summary>
        /// Phases read by Update and OnGUI: Intro shows the tutorial once, Waiting accepts input,
        /// ActionRunning waits for actions, and MovingCards lasts a single Update before returning
        /// to Waiting. Victory and Loose are not set anywhere in this class.
        /// </summary>
        public enum State
        {
            Intro,
            Waiting,
            CardInHand,
            ActionRunning,
            MovingCards,
            Victory,
            Loose,
        }

        private readonly AppStatusManager appStatusManager;
        public LevelPrototype levelPrototype;
        public readonly Timer timer = new Timer();
        public float m_TimeStart;
        private readonly EquationCardBank equationCardBank;
        private readonly FontManager fontManager;
        private readonly MouseController mouseController;
        private readonly ActionManager actionManager;
        private readonly MthTutoMgr tutorialManager;

        // Board 
        public Board Board { get; } = new Board();

        // RuleManager :
        private readonly RlRuleMgr ruleManager;

        // Regions 
        private readonly DisplayManager displayManagerLeft;
        private readonly DisplayManager displayManagerRight;

        // Global 
        public State state = State.Waiting;
        public readonly CardLineList cardLines = new CardLineList(Vector2.zero);
        public readonly CardGroupDeck cardGroupDeck;
        public readonly List<Card> cards = new List<Card>();
        private readonly List<GameObject> particleXEmitters = new List<GameObject>();
        private List<Card> cardsX = new List<Card>();

        private GameObject particlesX;
        private float timeLastRadar = 0;

        public static LevelController Instance { get; private set;}


        /// <summary>
        /// Lazily loaded chain textures, one slot per chain image; OnGUIDrawAllChain caps the drawn
        /// chain count at this array's length of 6.
        /// </summary>
        private readonly Texture2D[] m_ATexChain = new Texture2D[6];

        /// <summary>
        /// Incremented once per Update; OnGUI copies it into guiPassCount at the end of each GUI
        /// pass, so the two differ only on the first GUI pass after an Update.
        /// </summary>
        private int passCount;
        private int guiPassCount;
        /// <summary>
        /// Counts Update calls since entering ActionRunning; reset to 0 by every input that starts
        /// an action.
        /// </summary>
        private int actionRunningPassCount;

        public LevelController(AppStatusManager appStatusManager, EquationCardBank equationCardBank, FontManager fontManager, MouseController mouseController, ActionManager actionManager, MthTutoMgr tutorialManager)
        {
            // Static Instance points at the most recently constructed controller.
            Instance = this;
            this.appStatusManager = appStatusManager;
            this.equationCardBank = equationCardBank;
            this.fontManager = fontManager;
            this.mouseController = mouseController;
            this.actionManager = actionManager;
            this.tutorialManager = tutorialManager;

            displayManagerLeft = new DisplayManager(actionManager);
            displayManagerRight = new DisplayManager(actionManager);
            ruleManager = new RlRuleMgr(this);
            cardGroupDeck = new CardGroupDeck();

            // Every action update recomputes parent links in the equation line, so the
            // parent-based side queries below stay current while actions move cards.
            actionManager.onActionUpdated += OnActionUpdated;
        }

        private void OnActionUpdated()
        {
            ComputeParentHood();
        }
        
        /// <summary>
        /// Resets rules to defaults before applying the level's own rules, so rules from a previous
        /// level do not carry over. It also aborts and clears any pending non-automatic rule. Start
        /// calls this before building the deck animation.
        /// </summary>
        public void PrepareRules()
        {
            ruleManager.SetDefaultRuleInfo();
            ruleManager.ApplyRules(levelPrototype.rules);
            RlRuleMgr.PreferedCardType = levelPrototype.GetPreferredCardType();
            ruleManager.nonAutoRule?.Abort();
            ruleManager.nonAutoRule = null;
        }
        

        public CardLine GetEquationLine()
        {
            return cardLines.GetEquationLine();
        }

        /// <summary>
        /// True only for a side holding exactly one positive element that is a string card of value
        /// "x" or "xL". A negative x, or x with any other term beside it, returns false.
        /// </summary>
        public bool IsXAlone(CardGroupAdd groupAdd)
        {
            if (groupAdd.elements.Count == 1 && groupAdd.elements[0].positive)
            {
                var e = groupAdd.Get(0) as CardElementString;
                if (e != null)
                {
                    if (e.value == "x" || e.value == "xL")
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Winning needs exactly one key card across both sides, counted with
        /// CardPrototypeBank.CardKey, and that card must stand alone and positive on either side.
        /// For example, "x = 3" wins, but "x = 3 + x" fails the count and "-x = 3" fails IsXAlone.
        /// </summary>
        public bool IsWon()
        {
            var eqt_line = GetEquationLine();
            var keyCount = 0;
            eqt_line.m_LeftSide.CountCard(ref keyCount, CardPrototypeBank.CardKey);
            eqt_line.m_RightSide.CountCard(ref keyCount, CardPrototypeBank.CardKey);
            if (keyCount != 1)
                return false;
            if (IsXAlone(eqt_line.m_LeftSide))
                return true;
            if (IsXAlone(eqt_line.m_RightSide))
                return true;
            return false;
        }

        /// <summary>
        /// Scans only the side's top-level elements and returns the first exact CardElementString
        /// whose value is "x", "xL" or "xT". The type check is exact, so subclasses are skipped,
        /// and an x nested inside a group is not found.
        /// </summary>
        public Card FindXOneSide(CardGroupAdd side)
        {
            foreach (var g in side.elements)
            {
                var b = g.card;
                if (b.GetType() == typeof(CardElementString))
                {
                    var cs = (CardElementString)b;
                    if (cs.value == "x" || cs.value == "xL" || cs.value == "xT")
                    {
                        return b;
                    }
                }
            }
            return null;
        }
        public Card FindX()
        {
            var eqt_line = GetEquationLine();
            Card xCard = FindXOneSide(eqt_line.m_LeftSide);
            if (xCard != null)
                return xCard;
            return FindXOneSide(eqt_line.m_RightSide);
        }
        /// <summary>
        /// Unlike FindX, this collects every key card on both sides through CountCard, left side
        /// first, so nested ones are included. The order of this list decides which particle
        /// emitter follows which card.
        /// </summary>
        public List<Card> FindAllX()
        {
            var eqt_line = GetEquationLine();
            List<Card> card_x_list = new List<Card>();
            eqt_line.m_LeftSide.CountCard(card_x_list, CardPrototypeBank.CardKey);
            eqt_line.m_RightSide.CountCard(card_x_list, CardPrototypeBank.CardKey);
            return card_x_list;
        }
        /// <summary>
        /// Loads texture "chain0N" on first use, with N being the index plus 1. It scales the
        /// texture by CardZoomFactor and centres it on the card's visible rect. Example: with a
        /// texture 100 wide, zoom 1 and a card rect 80 wide, the adaptor is 20, so x moves left by
        /// 10 and the width becomes 100.
        /// </summary>
        private void OnGUIDrawOneChain(Card card, int _WhichChain)
        {
            if (m_ATexChain[_WhichChain] == null)
                m_ATexChain[_WhichChain] = (Texture2D)Resources.Load(string.Format("Images/Fx/Chain/chain0{0}", _WhichChain + 1));

            Rect chainRect = card.GetVisibleCardRect();
            float sizeAdaptorTextureX  = (m_ATexChain[_WhichChain].width  * AppStatusManager.CardZoomFactor - chainRect.width);
            float sizeAdaptorTextureY  = (m_ATexChain[_WhichChain].height * AppStatusManager.CardZoomFactor - chainRect.height);
            chainRect.x = chainRect.x - sizeAdaptorTextureX / 2;
            chainRect.y = chainRect.y - sizeAdaptorTextureY / 2;
            chainRect.width  = m_ATexChain[_WhichChain].width  * AppStatusManager.CardZoomFactor;
            chainRect.height = m_ATexChain[_WhichChain].height * AppStatusManager.CardZoomFactor;

            GUI.DrawTexture(GUIUtility.AdaptToScreenR(chainRect), m_ATexChain[_WhichChain]);
        }

        private void OnGUIDrawAllChain(Card card, int NbChain)
        {
            var NBDataLen = Mathf.Min(NbChain, m_ATexChain.Length);
            for (var i = 0; i < NBDataLen; i++)
                OnGUIDrawOneChain(card, i);
        }

        /// <summary>
        /// For each x card, the chain count is the number of elements on its own side minus one,
        /// plus the x cards on the opposite side. Example: an x on the left with 3 left elements
        /// and no x on the right gets 2 chains. Any x card not on the left board is counted as
        /// right.
        /// </summary>
        private void OnGUIDrawBoxChain()
        {
            if (!levelPrototype.showChains)
                return;

            var eqt_line = GetEquationLine();
            var nb_left = eqt_line.m_LeftSide.CountElt();
            var nb_right = eqt_line.m_RightSide.CountElt();

            var nb_left_x = 0;
            var nb_right_x = 0;

            foreach (var card in cardsX)
            {
                if (CardIsOnLeftBoard(card))
                    nb_left_x++;
                else
                    nb_right_x++;
            }

            var nb_chain = 0;
            foreach (var card in cardsX)
            {
                if (CardIsOnLeftBoard(card))
                    nb_chain = (nb_left - 1) + nb_right_x;
                else
                    nb_chain = (nb_right - 1) + nb_left_x;

                OnGUIDrawAllChain(card, nb_chain);
            }
        }
        /// <summary>
        /// Set-up order matters here. Board rects must exist before the sides and deck take them.
        /// PrepareRules must run before CreateDeckPosition, which reads IsTurnInDeckActive.
        /// XParticleCompute comes last because it needs the final equation line.
        /// </summary>
        public void Start(LevelPrototype levelPrototype)
        {
            this.levelPrototype = levelPrototype;
            Board.Start(this.levelPrototype.formatInLine);
            // Play runs on the object returned by Clone rather than on levelPrototype.lines
            // itself.
            CardLine line_to_play = (CardLine)levelPrototype.lines.Clone();
            cardLines.Start(line_to_play);
            cardGroupDeck.Clear();
            for (var i = 0; i < this.levelPrototype.deckCards.Count; i++)
            {
                // is_dummy is passed by reference and is reset to true before each card is
                // decoded.
                var is_dummy = true;
                Card dcd = CardDecoder.Decode(equationCardBank, ref is_dummy, levelPrototype.deckCards[i]);
                cardGroupDeck.Add(dcd);
            }
            cards.Clear();

            // The Intro state is entered only when the level has an intro tutorial and the app
            // setting allows tutorials. OnGUI then starts the tutorial and moves on to Waiting.
            if (this.levelPrototype.tutorialIntro != null && appStatusManager.GetShowTutorial())
                state = State.Intro;
            else
                state = State.Waiting;

            line_to_play.m_LeftSide.globalRect = line_to_play.m_LeftSide.localRect = Board.board1;
            line_to_play.m_RightSide.globalRect = line_to_play.m_RightSide.localRect = Board.board2;


            cardGroupDeck.globalRect = cardGroupDeck.localRect = Board.deck;
            PrepareRules();
            CreateDeckPosition(ruleManager.IsTurnInDeckActive());
            CardMultiplicationDivisionUtility.ChooseMultAndDivTexture(levelPrototype.GetPreferredCardType());

            CardLineList.m_ShowEqual = true;

            StartTimer();

            passCount = 0;
            guiPassCount = 0;

            XParticleCompute();
        }

        /// <summary>
        /// The timer always restarts. Its maximum is set only for levels that display the gauge;
        /// otherwise m_TimeMax keeps its current value.
        /// </summary>
        public void StartTimer()
        {
            timer.StartTimer();

            if (levelPrototype.IsGaugeDisplayed())
                timer.m_TimeMax = levelPrototype.timer.timeMax;
        }

        /// <summary>
        /// Builds one serial action: open the hand counter, then for each card a 0.1 s wait and a
        /// move into its deck slot, then the two turn groups, then close the counter. Nothing runs
        /// until the series is added to actionManager.
        /// </summary>
        private void CreateDeckPosition(bool turnCardsInDeck)
        {
            var open_action = new ActionCounter(true, RlRuleMgr.instance.showHandCounter);
            var close_action = new ActionCounter(0, RlRuleMgr.instance.showHandCounter);
            // half_size centres the row of cards. With 4 cards it is 1.5, so offsets (i -
            // half_size) run -1.5, -0.5, 0.5 and 1.5 card widths around the deck centre, before
            // the fixed -32 shift.
            var half_size = cardGroupDeck.Count() / 2.0f - 0.5f;

            var true_action = new ActionSerie();
            var turn_card_action_1 = new ActionParallel();
            var turn_card_action_2 = new ActionParallel();

            true_action.AddAction(open_action);

            var card_size = (int)AppStatusManager.CardSize + 20;

            for (var i = 0; i < cardGroupDeck.Count(); i++)
            {
                var card = cardGroupDeck.Get(i);

                var pos_x = Board.deck.x + Board.deck.width / 2 + (i - half_size) * card_size - 32;
                var pos_y = Board.deck.y + 5;

                // Each card starts from x 0 at half the IpadScreen height, and the go-to action
                // then moves it into its deck slot.
                card.localRect.x = 0;
                card.localRect.y = GUIUtility.IpadScreen.y / 2.0f;

                var isWaiting = new ActionWait(0.1f);
                true_action.AddAction(isWaiting);
                var action_card_go_to = new ActionCardGoTo(card, new Vector2(pos_x, pos_y), 2500);
                true_action.AddAction(action_card_go_to);

                // Each card's turn action is added to both parallel groups, which the series runs
                // one after the other after all moves.
                if (turnCardsInDeck)
                {
                    ActionBase actionTurn = new ActionCardTurn(card, 0.5f);
                    turn_card_action_1.AddAction(actionTurn);

                    turn_card_action_2.AddAction(actionTurn);
                } 
            }

            true_action.AddAction(turn_card_action_1);
            true_action.AddAction(turn_card_action_2);

            // wait till move is finished;
            ruleManager.posHandWaiting = new Vector2(Board.deck.x + Board.deck.width / 2 + (cardGroupDeck.Count() - half_size) * card_size, Board.deck.y + 30 + 5);
            true_action.AddAction(close_action);

            actionManager.Add(true_action);
        }

        public void FixedUpdate()
        {
            timer.UpdateTime();
            cardLines.FixedUpdate();
        }

        /// <summary>
        /// Parenthood is always recomputed. Simplification runs only while input is unblocked, so
        /// it does not reshape the equation during a blocking action. Add-in-add groups are merged
        /// first, then recursive simplification runs, and then local positions are reset to 0 on
        /// both sides.
        /// </summary>
        public void FixedUpdateEnd()
        {
            ComputeParentHood();

            var eqt_line = cardLines.GetEquationLine();
            if (eqt_line == null)
                return;
            if (!ActionBlockInput.IsUnblockedInput())
                return;
            CardFunc.SimplifyAddAdd(eqt_line.m_LeftSide);
            CardFunc.DoAllSimplificationRecursive(eqt_line.m_LeftSide);
            CardFunc.SimplifyAddAdd(eqt_line.m_RightSide);
            CardFunc.DoAllSimplificationRecursive(eqt_line.m_RightSide);
            CardFunc.SetLocalTo0(eqt_line.m_LeftSide);
            CardFunc.SetLocalTo0(eqt_line.m_RightSide);
        }

        public void ComputeParentHood()
        {
            var c = GetEquationLine();
            if (c != null)
                c.ComputeParenthood(null);
        }

        /// <summary>
        /// DistMin is a by-ref bound shared by all searches within the call, and the last non-null
        /// result in a scan wins. The left side is searched first; if it yields any card, the right
        /// side and the deck are never checked, even when one of them is nearer.
        /// </summary>
        public Card FindNearestCardAtPos(Vector2 P, float DistMin)
        {
            Card mWinner = null;

            Card mTemp = null;

            CardLine eqt_line = GetEquationLine();
            foreach (var g in eqt_line.m_LeftSide.elements)
            {
                mTemp = g.card.FindNearestCardAtPos(ref DistMin, P);
                if (mTemp != null)
                    mWinner = mTemp;
            }

            if (mWinner != null)
                return mWinner;
            foreach (var g in eqt_line.m_RightSide.elements)
            {
                mTemp = g.card.FindNearestCardAtPos(ref DistMin, P);
                if (mTemp != null)
                    mWinner = mTemp;
            }
            if (mWinner != null)
                return mWinner;
            foreach (var g in cardGroupDeck.elements)
            {
                mTemp = g.card.FindNearestCardAtPos(ref DistMin, P);
                if (mTemp != null)
                    mWinner = mTemp;
            }
            return mWinner;
        }

        /// <summary>
        /// Input is ignored for the first 0.5 s after timer start, because Update gates this call.
        /// Rules get their per-frame update whether or not a mouse event is pending.
        /// </summary>
        public void UpdateWaiting()
        {
            ruleManager.UpdateWaiting();
            ActionBlockInput.ForceUnblockInput();

            // Clicks and drag starts use the event's start position, while drag moves and drag
            // ends use its current position. A long click leaves pos at (0, 0) and is then
            // ignored.
            if (mouseController.m_DoEmit){
                Vector2 pos = new Vector2();
                switch (mouseController.m_CurrentEvt.m_Type)
                {
                case MouseController.Type.Clic:
                case MouseController.Type.DoubleClic:
                case MouseController.Type.DragStart:
                    pos = mouseController.m_CurrentEvt.m_StartPos;
                    break;
                case MouseController.Type.DragMove:
                case MouseController.Type.DragEnd:
                    pos = mouseController.m_CurrentEvt.m_Pos;
                    break;
                }

                // Only cards within half a card size of the pointer can be picked.
                float distMin = AppStatusManager.CardSize / 2;
                Card mWinner = FindNearestCardAtPos(pos, distMin);

                switch (mouseController.m_CurrentEvt.m_Type)
                {
                case MouseController.Type.LongClic:
                    break;
                // Click, double click and drag end hand control to ActionRunning. Drag start and
                // drag move stay in Waiting so that dragging continues.
                case MouseController.Type.Clic:
                    ruleManager.ReceiveClick(mouseController.m_CurrentEvt, mWinner);
                    state = State.ActionRunning;
                    actionRunningPassCount = 0;
                    break;
                case MouseController.Type.DoubleClic:
                    ruleManager.ReceiveDoubleClick(mouseController.m_CurrentEvt, mWinner);
                    state = State.ActionRunning;
                    actionRunningPassCount = 0;
                    break;
                case MouseController.Type.DragStart:
                    pos = mouseController.m_CurrentEvt.m_StartPos;
                    mWinner = FindNearestCardAtPos(pos, distMin);
                    ruleManager.ReceiveDragStart(mouseController.m_CurrentEvt, mWinner);
                    break;
                case MouseController.Type.DragMove:
                    ruleManager.ReceiveDragMove(mouseController.m_CurrentEvt);
                    break;
                case MouseController.Type.DragEnd:
                    ruleManager.ReceiveDragEnd(mouseController.m_CurrentEvt, mWinner);
                    state = State.ActionRunning;
                    actionRunningPassCount = 0;
                    break;
                }
            }else{
                ruleManager.ReceiveNoEvent();
            }
        }

        /// <summary>
        /// A side whose x already stands alone is not relaid out. The flag passed to ComputeDisplay
        /// is true for the left side and false for the right.
        /// </summary>
        public void ActivateDplMgr()
        {
            CardLine eqt_line = cardLines.GetEquationLine();
            if (!IsXAlone(eqt_line.m_LeftSide))
            {
                displayManagerLeft.SetBoardAndEquation(Board.board1, GetEquationLine().m_LeftSide);
                displayManagerLeft.ComputeDisplay(true);
                displayManagerLeft.CreateAction();
            }
            if (!IsXAlone(eqt_line.m_RightSide))
            {
                displayManagerRight.SetBoardAndEquation(Board.board2, GetEquationLine().m_RightSide);
                displayManagerRight.ComputeDisplay(false);
                displayManagerRight.CreateAction();
            }
        }

        /// <summary>
        /// Maps a 2D point to particle space: (512, 384) becomes the origin and y is flipped.
        /// Example: (768, 192) gives x = 256 * 11.4 / 1024 = 2.85 times the screen aspect, and y =
        /// 2.85.
        /// </summary>
        private Vector3 ParticuleV2ToV3(Vector2 _V)
        {
            Vector3 V = new Vector3
            {
                x = (_V.x - 512.0f) * 11.4f / 1024 * Screen.width / Screen.height,
                y = -(_V.y - 384.0f) * 11.4f / 768,
                z = 0
            };
            return V;
        }

        private Vector2 ParticuleV3ToV2(Vector3 _V)
        {
            Vector2 _Out = new Vector2();
            _V.x = (_Out.x - 512.0f) * 11.4f / 1024 * Screen.width / Screen.height;
            float scaleX = 11.4f / 1024 * Screen.width / Screen.height;
            _Out.x = _V.x / scaleX + 512.0f;
            _Out.y = -_V.y * 768.0f / 11.4f + 384.0f;
            return _Out;
        }

        /// <summary>
        /// Refreshes cardsX and grows the emitter pool by cloning the "ParticleCaisseSeule" scene
        /// object until there is one emitter per x card. The pool never shrinks; extra emitters are
        /// stopped instead. Emitter i follows cardsX[i].
        /// </summary>
        public void XParticleCompute()
        {
            cardsX = FindAllX();

            if (particlesX == null)
                particlesX = GameObject.Find("ParticleCaisseSeule");

            while (particleXEmitters.Count < cardsX.Count)            // adjust number of emmiters
            {
                GameObject emit_to_add = UnityEngine.Object.Instantiate(particlesX);
                particleXEmitters.Add(emit_to_add);
            }

            XParticleMove(cardsX);
            for (var i = 0; i < cardsX.Count && i < particleXEmitters.Count; i++)
            {
                // The colour gradient is chosen by the card's isRecto flag: yellow/red when it is
                // set, green/blue otherwise.
                var isCardOnLeft = cardsX[i].isRecto;  // On choisit le reflete comme pour la chaine

                var particleEmitter = particleXEmitters[i].GetComponent<ParticleSystem>();
                var col = particleEmitter.colorOverLifetime;
                col.enabled = true;

                var col_gradient = new Gradient();
                if (isCardOnLeft)
                {
                    col_gradient.SetKeys(
                        new GradientColorKey[]
                        {
                            new GradientColorKey(Color.yellow, 0f),
                            new GradientColorKey(Color.red, 0.25f),
                            new GradientColorKey(Color.yellow, 0.50f),
                            new GradientColorKey(Color.red, 0.75f),
                            new GradientColorKey(Color.yellow, 1f),
                        },
                        new GradientAlphaKey[]
                        {
                            new GradientAlphaKey(1f, 0f),
                            new GradientAlphaKey(1f, 1f)
                        }
                    );
                }
                else
                {
                    col_gradient.SetKeys(
                        new GradientColorKey[]
                        {
                            new GradientColorKey(Color.green, 0f),
                            new GradientColorKey(Color.blue, 0.25f),
                            new GradientColorKey(Color.blue, 0.50f),
                            new GradientColorKey(Color.blue, 0.75f),
                            new GradientColorKey(Color.green, 1f),
                        },
                        new GradientAlphaKey[]
                        {
                            new GradientAlphaKey(1f, 0f),
                            new GradientAlphaKey(1f, 1f)
                        });
                }
                col.color = col_gradient;
            }

            // Emitters beyond the current x count are stopped rather than destroyed, so later x
            // cards can reuse them.
            for (var i = cardsX.Count; i < particleXEmitters.Count; i++)
                particleXEmitters[i].GetComponent<ParticleSystem>().Stop();
        }

        public void XParticleHide()
        {
            for (var i = 0; i < particleXEmitters.Count; i++)
            {
                var particleEmitter = particleXEmitters[i].GetComponent<ParticleSystem>();
                particleEmitter.Stop();
            }
        }

        /// <summary>
        /// Places each emitter 36 units right of and below its card's global top-left, and restarts
        /// it if it has stopped. Update calls this every Waiting frame so emitters track cards that
        /// are moving.
        /// </summary>
        public void XParticleMove(List<Card> m_LCardX)
        {
            for (var i = 0; i < m_LCardX.Count && i < particleXEmitters.Count; i++)
            {
                var pos = new Vector2(m_LCardX[i].globalRect.x + 36, m_LCardX[i].globalRect.y + 36);
                particleXEmitters[i].transform.localPosition = ParticuleV2ToV3(pos);

                var particleEmitter = particleXEmitters[i].GetComponent<ParticleSystem>();
                if (!particleEmitter.isPlaying)
                    particleEmitter.Play();
            }
        }

        /// <summary>
        /// Does nothing when there is no x card. Otherwise it centres a radar on the first x card
        /// and passes it, as blocking rects, the cards that share its side. If the x card is at top
        /// level, every other top element is added. If it is nested, a top element without it adds
        /// its whole rect, and the group containing it adds each child except the x card.
        /// </summary>
        public void StartRadar()
        {
            if (cardsX.Count == 0)
                return;

            timeLastRadar = Time.time;
            var radar = new ActionRadar();
            radar.SetCenter(cardsX[0].globalRect.center);
            var is_left = CardIsOnLeftBoard(cardsX[0]);
            var eqt_line = GetEquationLine();
            CardGroupAdd side = is_left ? eqt_line.m_LeftSide : eqt_line.m_RightSide;
            var is_on_top = CardIsOnTopOfBoard(cardsX[0]);
            var a_list_of_blocks = new List<Rect>();
            foreach (var g in side.elements)
            {
                if (is_on_top)
                {
                    if (g.card != cardsX[0])
                        a_list_of_blocks.Add(g.card.GetVisibleCardRect());
                }
                else
                {
                    var the_count = 0;
                    g.card.CountCard(ref the_count, (CardElementString)cardsX[0]);
                    if (the_count == 0)
                        a_list_of_blocks.Add(g.card.GetVisibleCardRect());
                    else
                    {
                        // This cast assumes that the top element containing the nested x card is a
                        // CardGroup.
                        var group = (CardGroup)g.card;
                        foreach (var g1 in group.elements)
                        {
                            if (g1.card != cardsX[0])
                                a_list_of_blocks.Add(g1.card.GetVisibleCardRect());
                        }
                    }
                }
            }
            radar.SetLBlock(a_list_of_blocks);
            PlayController.instance.actionManager.Add(radar);
        }
        /// <summary>
        /// In Waiting, the doubled line is synced, input is handled and the particles follow the x
        /// cards. ActionRunning leaves only after input is unblocked and more than two passes have
        /// gone by. At that point it stores the line in memory, or marks it changed while a
        /// non-automatic rule is pending, then relays out and refreshes particles. MovingCards
        /// returns to Waiting on the next pass.
        /// </summary>
        public void Update()
        {
            passCount++;
            switch (state)
            {
            case State.Intro:
                if (Input.GetButtonDown("Fire1"))
                    state = State.Waiting;
                break;
            case State.Waiting:
                cardLines.CopyLastModificationsToDoubledLine();
                if (timer.GetCurrentTimeSinceStart() > 0.5f)
                    UpdateWaiting();
                XParticleMove(cardsX);
                break;
            case State.ActionRunning:
                actionRunningPassCount ++;
                if (ActionBlockInput.IsUnblockedInput() && actionRunningPassCount > 2)
                {
                    state = State.MovingCards;

                    // invalidate the last move only if we are not in the cancel process
                    if (RlRuleMgr.instance.nonAutoRule == null)
                        cardLines.PutEqtLineInMemory();
                    else
                        cardLines.CurrentHasChanged();

                    ActivateDplMgr();
                    XParticleCompute();
                }
                break;
            case State.MovingCards:
                state = State.Waiting;
                break;
            }
            
            // Clearing m_DoEmit every pass means each mouse event is handled at most once.
            mouseController.m_DoEmit = false;            
        }

        /// <summary>
        /// Draws in this order: board, main equation, chains, deck cards, loose cards, then the
        /// move counter and rule GUI. ActivateDplMgr runs on GUI passes that begin with
        /// guiPassCount equal to 1, which happens after the pass that recorded the first Update.
        /// </summary>
        public void OnGUI()
        {
            if (guiPassCount == 1)            // two passes because of input event (3 passes for pc due to default feedback)
                ActivateDplMgr();

            Board.OnGUI();

            if (state == State.Intro)
            {
                tutorialManager.StartTuto(levelPrototype.tutorialIntro);
                state = LevelController.State.Waiting;
            }
            cardLines.DrawMainEqt(Board);

            OnGUIDrawBoxChain();
            for (var i = 0; i < cardGroupDeck.Count(); i++)
            {
                Card card = cardGroupDeck.Get(i);
                card.DrawCard(new Vector2(0, 0), new Vector2(1, 1));
            }
            foreach (var card in cards)
                card.DrawCard(new Vector2(0, 0), new Vector2(1, 1));

            // RlSnapMgr draws only on the first GUI pass after each Update.
            if (guiPassCount != passCount)    // happen outside ongui
                RlSnapMgr.OnGUI();

            // GUI.color and GUI.skin are saved and restored, so the red counter colour and
            // tutorial font do not leak into ruleManager.GUIShow. The counter shows moves over the
            // best count, for example "7/5" drawn in red.
            var old_color = GUI.color;
            if (GetNbMove() > levelPrototype.bestCountPossible)
                GUI.color = Color.red;
            
            var old_skin = GUI.skin;
            GUI.skin = fontManager.GetFontTuto(2);
            GUIUtility.DrawTextXCentered(10, GetNbMove() + "/" + levelPrototype.bestCountPossible);
            GUI.skin = old_skin;
            GUI.color = old_color;
            ruleManager.GUIShow();
            guiPassCount = passCount;
        }

        public bool CardsAreOnSameSide(Card _Card1, Card _Card2)
        {
            if (CardIsOnLeftBoard(_Card1) && CardIsOnLeftBoard(_Card2))
                return true;
            if (CardIsOnRightBoard(_Card1) && CardIsOnRightBoard(_Card2))
                return true;
            return false;
        }

        /// <summary>
        /// A card counts as on the deck when GetParent(-1) returns the deck group itself.
        /// </summary>
        public bool CardIsOnDeck(Card _Card)
        {
            if (_Card.GetParent(-1) == cardGroupDeck)
                return true;
            return false;
        }

        /// <summary>
        /// Depth from CountLevel must exceed 2, and the ancestor GetParent(count_level - 2) must be
        /// the left side. Example: a card at depth 4 is tested with GetParent(2). It returns false
        /// when there is no equation line or the card is null.
        /// </summary>
        public bool CardIsOnLeftBoard(Card _Card)
        {
            var eqt_line = GetEquationLine();
            if (eqt_line == null || _Card == null)
                return false;
            var count_level = _Card.CountLevel();
            if (count_level <= 2)
                return false;
            return (_Card.GetParent(count_level - 2) == eqt_line.m_LeftSide);
        }

        public bool CardIsOnRightBoard(Card _Card)
        {
            var eqt_line = GetEquationLine();
            if (eqt_line == null || _Card == null)
                return false;
            var count_level = _Card.CountLevel();
            if (count_level <= 2)
                return false;
            return (_Card.GetParent(count_level - 2) == eqt_line.m_RightSide);
        }
        /// <summary>
        /// Top of board means on either side at depth exactly 3. The left and right variants below
        /// apply the same depth test to one side only.
        /// </summary>
        public bool CardIsOnTopOfBoard(Card _Card)
        {
            if (CardIsOnLeftBoard(_Card) || CardIsOnRightBoard(_Card))
            {
                if (_Card.CountLevel() == 3)
                    return true;
            }
            return false;
        }
        public bool CardIsOnTopOfLeftBoard(Card _Card)
        {
            if (CardIsOnLeftBoard(_Card))
            {
                if (_Card.CountLevel() == 3)
                    return true;
            }
            return false;
        }
        public bool CardIsOnTopOfRightBoard(Card _Card)
        {
            if (CardIsOnRightBoard(_Card))
            {
                if (_Card.CountLevel() == 3)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The move count lives in cardLines. OnGUI compares it with
        /// levelPrototype.bestCountPossible to colour the counter.
        /// </summary>
        public int GetNbMove()
        {
            return cardLines.GetNbMove();
        }
        
        public void AddAMove()
        {
            cardLines.AddOneMove();
        }
    }
}
