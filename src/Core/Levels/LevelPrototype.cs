/*
 * Holds the decoded data of one level and builds its starting equation and best solution from a
 * JSON dictionary. SetDataFromJson drives a nested JsonLevelData decoder, which fills the side,
 * deck, rule and best-solution lists and the scalar settings. CreateEqtLine and CreateBestSolution
 * then turn the decoded entries into CardGroupAdd groups, and EnsureValid rejects conflicting
 * display settings. ReadJsonText parses raw text with MiniJSON and also keeps its lines for
 * OnGUISeeText. Decoding errors surface as exceptions that name the missing or mistyped field.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.EquationDecoder;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using UnityEngine;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;

namespace TalreLin.Algebra.Core.Levels
{
    public class LevelPrototype
    {
        /// <summary>
        /// Bank that card decoding reads from and that DeclareCarteComposee adds complex cards to.
        /// </summary>
        private readonly EquationCardBank equationCardBank;
        private readonly List<ComplexCardPrototype> complexCards = new List<ComplexCardPrototype>();
        /// <summary>
        /// Side entries kept in file order. The decoder appends to these lists; only the rules list
        /// is cleared before it is refilled.
        /// </summary>
        private readonly List<StringPos> leftEquations = new List<StringPos>();
        private readonly List<StringPos> rightEquations = new List<StringPos>();
        public readonly List<string> deckCards = new List<string>();
        /// <summary>
        /// Receives the two groups built by CreateEqtLine, whose sides are replaced rather than
        /// merged on each build.
        /// </summary>
        public readonly CardLine lines = new CardLine();
        public readonly List<RlRuleMgr.RuleInfo> rules = new List<RlRuleMgr.RuleInfo>();
        private readonly List<Vector2> dottedCardPositions = new List<Vector2>();
        private readonly List<Vector2> starPositions = new List<Vector2>();
        private readonly List<Arrow> arrows = new List<Arrow>();
        private Logger m_Logger = LogManager.getLogger(typeof(LevelPrototype), Level.Error);
        public string fullName;
        public string backgroundImage = "";
        private CardPrototype.CardType preferredCardType = CardPrototype.CardType.Transparent;
        public string tutorialIntro;
        public TimerData timer;
        private bool displayRemainingMoves;
        public bool formatInLine;
        public bool showChains = false;
        public int bestCountPossible;
        private readonly List<StringPos> bestSolutions = new List<StringPos>();
        public CardGroupAdd bestSolution;
        /// <summary>
        /// Set only by ReadJsonText, so OnGUISeeText suits only levels loaded through that path.
        /// </summary>
        private string[] theLines;


        public LevelPrototype(EquationCardBank equationCardBank)
        {
            this.equationCardBank = equationCardBank;
        }

        /// <summary>
        /// The name joins file and level id with a slash, e.g. file "world1" and id "3" give
        /// "world1/3".
        /// </summary>
        public static LevelPrototype BuildFromJson(IDictionary<string, object> levelData, string file, string levelId, EquationCardBank equationCardBank)
        {
            string fullLevelName = file + "/" + levelId;
            var levelPrototype = new LevelPrototype(equationCardBank) { fullName = fullLevelName };
            levelPrototype.SetDataFromJson(levelData);
            return levelPrototype;
        }

        public string FullLevelName()
        {
            return fullName;
        }

        /// <summary>
        /// Splits on '\n' alone, so lines from CRLF text keep a trailing '\r'. The top-level JSON
        /// value must be an object, because it is cast to a dictionary.
        /// </summary>
        internal void ReadJsonText(string text)
        {
            theLines = text.Split(new[] { '\n' });
            object O = MiniJSON.Json.Deserialize(text);
            IDictionary<string, object> levelData = (IDictionary<string, object>)O;
            SetDataFromJson(levelData);
        }

        /// <summary>
        /// Order matters here. Complex cards are registered in the bank before any expression is
        /// decoded against it, the groups are built only after every list is filled, and validation
        /// runs last because it needs both the timer and the remaining-moves flag.
        /// </summary>
        public void SetDataFromJson(IDictionary<string, object> levelData)
        {
            DeclareCarteComposee();

            JsonLevelData levelDataDecoder = new JsonLevelData(levelData, equationCardBank);

            tutorialIntro = levelDataDecoder.IntroTuto();

            levelDataDecoder.DecodeExpressionLeft(leftEquations);
            levelDataDecoder.DecodeExpressionRight(rightEquations);

            levelDataDecoder.DecodeDeck(deckCards);

            levelDataDecoder.DecodeRules(rules);

            timer = levelDataDecoder.DecodeTimer();
            displayRemainingMoves = levelDataDecoder.DecodeDisplayRemainingMoves();

            preferredCardType = levelDataDecoder.DecodePreferedCardType();

            formatInLine = levelDataDecoder.DecodeFormatInLine();


            bestCountPossible = levelDataDecoder.DecodeBestCount();
            levelDataDecoder.DecodeBestSolution(bestSolutions);
            backgroundImage = levelDataDecoder.DecodeBackgroundImage();

            CreateEqtLine();
            CreateBestSolution();
            EnsureValid();
        }

        private void EnsureValid()
        {
            // timer is not null here, because DecodeTimer returns an unused TimerData when the
            // field is absent.
            if (displayRemainingMoves && timer.visible)
                throw new Exception("Invalid Level Data for Level " + fullName + ": can't have both visible Timer and displayRemainingMoves activated");
        }

        /// <summary>
        /// EnsureValid allows at most one of the two, so a shown gauge displays either the timer or
        /// the remaining moves.
        /// </summary>
        public bool IsGaugeDisplayed()
        {
            return timer.visible || displayRemainingMoves;
        }

        /// <summary>
        /// Adds one bank entry per complex card prototype, built from its card name alone.
        /// </summary>
        private void DeclareCarteComposee()
        {
            foreach (ComplexCardPrototype ccp in complexCards)
            {
                EquationCardBank.EquationCardComplex ecc = new EquationCardBank.EquationCardComplex(ccp.cardName);
                equationCardBank.complexCards.Add(ecc);
            }
        }

        /// <summary>
        /// Each entry's position is written into its card's localRect x and y, so the card carries
        /// the layout. Best-solution entries have no decoded position, so theirs stays (0, 0).
        /// CheckBrackets runs after every single addition.
        /// </summary>
        private void EquationFromLStringPos(ref CardGroupAdd _Group, List<StringPos> _LSP)
        {
            foreach (StringPos sp in _LSP)
            {
                CardGroup.EquationGroupElement ege = new CardGroup.EquationGroupElement();
                ege.positive = sp.positive;
                ege.card = sp.card;

                ege.card.localRect.x = sp.position.x;
                ege.card.localRect.y = sp.position.y;

                _Group.elements.Add(ege);
                _Group.CheckBrackets();
            }
        }

        private void CreateEqtLine()
        {
            // Fresh groups are built on each call, so rebuilding does not duplicate elements in
            // lines.
            CardGroupAdd cga_L = new CardGroupAdd();
            EquationFromLStringPos(ref cga_L, leftEquations);

            CardGroupAdd cga_R = new CardGroupAdd();
            EquationFromLStringPos(ref cga_R, rightEquations);

            lines.m_LeftSide = cga_L;
            lines.m_RightSide = cga_R;
        }

        private void CreateBestSolution()
        {
            // bestSolution stays null when the level lists no best solution, and
            // LevelResult.AnalyseSolution then skips its comparison.
            if (bestSolutions.Count > 0)
            {
                bestSolution = new CardGroupAdd();
                EquationFromLStringPos(ref bestSolution, bestSolutions);
            }
        }

        public CardPrototype.CardType GetPreferredCardType()
        {
            return preferredCardType;
        }

        /* PARTIE POUR REGLER FACILEMENT LES POSITIONS */

        public void OnGUISeeText()
        {
            // Each raw line gets a 25-pixel row starting at y 5, e.g. the third line is drawn at y
            // 55.
            for (int i = 0; i < theLines.Length; i++)
                GUI.Label(new Rect(10, 5 + 25 * i, 500, 20), theLines[i]);
        }

        public void OnGUIDebug()
        {
            // debNbLine is the running y of the next row, and debLine is the y where the current
            // section began. Each entry takes one 25-pixel row, and an empty section still gets
            // one row so the next heading does not land on it. For example, two complex cards use
            // rows 30 and 55, so the next heading is at 80; if that section is empty, the one
            // after it starts at 105.
            int debNbLine = 30;
            int debLine = debNbLine, heightLine = 25;

            GUI.Label(new Rect(5, debNbLine, 90, heightLine), "CartesComposees");
            for (int i = 0; i < complexCards.Count; i++)
            {
                complexCards[i].OnGUI(i, debNbLine);
                debNbLine += heightLine;
            }
            if (debNbLine == debLine) debNbLine += heightLine;
            debLine = debNbLine;

            GUI.Label(new Rect(5, debNbLine, 90, heightLine), "EquationL");
            for (int i = 0; i < leftEquations.Count; i++)
            {
                GUI.Label(new Rect(100, debNbLine, 400, heightLine), leftEquations[i].text + " : " + leftEquations[i].position);
                debNbLine += heightLine;
            }
            if (debNbLine == debLine) debNbLine += heightLine;
            debLine = debNbLine;


            GUI.Label(new Rect(5, debNbLine, 90, heightLine), "EquationR");
            // Also draws the whole line at x 500, and each side as cards at x 200, 100 and 200
            // pixels below the section start.
            lines.DrawEquation(new Vector2(500, debNbLine), new SpriteFont(), Color.red, 0.1f);
            lines.m_LeftSide.DrawCard(new Vector2(200, debNbLine + 100), new Vector2(1, 1));
            lines.m_RightSide.DrawCard(new Vector2(200, debNbLine + 200), new Vector2(1, 1));
            for (int i = 0; i < rightEquations.Count; i++)
            {
                GUI.Label(new Rect(100, debNbLine, 400, heightLine), rightEquations[i].text + " : " + rightEquations[i].position);
                debNbLine += heightLine;
            }
            if (debNbLine == debLine) debNbLine += heightLine;
            debLine = debNbLine;

            GUI.Label(new Rect(5, debNbLine, 90, heightLine), "Deck");
            for (int i = 0; i < deckCards.Count; i++)
            {
                GUI.Label(new Rect(100, debNbLine, 400, heightLine), deckCards[i]);
                debNbLine += heightLine;
            }

            if (debNbLine == debLine) debNbLine += heightLine;
            debLine = debNbLine;

            GUI.Label(new Rect(5, debNbLine, 90, heightLine), "ListRules");
            for (int i = 0; i < rules.Count; i++)
            {
                GUI.Label(new Rect(100, debNbLine, 300, heightLine), rules[i].text);
                GUI.Label(new Rect(400, debNbLine, 400, heightLine), ": used(" + rules[i].used + "), auto(" + rules[i].auto + ")");
                debNbLine += heightLine;
            }
            if (debNbLine == debLine) debNbLine += heightLine;
            debLine = debNbLine;

            GUI.Label(new Rect(5, debNbLine, 90, heightLine), "CartePointillee");
            // Positions are laid out four per row at x 100, 200, 300 and 400. The row advances
            // after every fourth item and after the last, so six positions take two rows.
            for (int i = 0; i < dottedCardPositions.Count; i++)
            {
                GUI.Label(new Rect(100 + (i % 4) * 100, debNbLine, 100, heightLine), dottedCardPositions[i].ToString());
                if (i % 4 == 3 || i == dottedCardPositions.Count - 1)
                    debNbLine += heightLine;
            }

            // Each arrow gets its own heading and rows. The empty-section check sits at the top of
            // the loop, so it pads after the dotted-card section and after each earlier arrow.
            for (int i = 0; i < arrows.Count; i++)
            {
                if (debNbLine == debLine) debNbLine += heightLine;
                debLine = debNbLine;

                GUI.Label(new Rect(5, debNbLine, 90, heightLine), "Fleche");
                Arrow a = arrows[i];
                for (int j = 0; j < a.positions.Count; j++)
                {
                    GUI.Label(new Rect(100 + (j % 4) * 100, debNbLine, 100, heightLine), a.positions[j].ToString());
                    if (j % 4 == 3 || j == a.positions.Count - 1)
                        debNbLine += heightLine;
                }
            }

            if (debNbLine == debLine) debNbLine += heightLine;
            debLine = debNbLine;

            GUI.Label(new Rect(5, debNbLine, 90, heightLine), "Etoiles");
            for (int i = 0; i < starPositions.Count; i++)
            {
                GUI.Label(new Rect(100 + (i % 4) * 100, debNbLine, 100, heightLine), starPositions[i].ToString());
                if (i % 4 == 3 || i == starPositions.Count - 1)
                    debNbLine += heightLine;
            }
        }

        /// <summary>
        /// One decoded entry: its source text, its position from the file, its sign, and the card
        /// CardDecoder built from the text.
        /// </summary>
        public class StringPos
        {
            public string text;
            public Vector2 position;
            public bool positive;
            public Card card;
        }

        public class Arrow
        {
            public List<Vector2> positions = new List<Vector2>();
        }


        /// <summary>
        /// Built by DecodeTimer. A level without a timer gets inUse and visible false and timeMax
        /// -1.
        /// </summary>
        public class TimerData
        {
            public readonly bool inUse;
            public readonly int timeMax;
            public readonly bool visible;

            internal TimerData(bool inUse, int timeMax, bool visible)
            {
                this.inUse = inUse;
                this.timeMax = timeMax;
                this.visible = visible;
            }
        }

        /// <summary>
        /// Reads typed values from the level dictionary. Required helpers throw "Missing
        /// &lt;name&gt;" when the key is absent, As helpers throw when the value has another
        /// runtime type, and Optional helpers fall back to the given default only when the key is
        /// absent.
        /// </summary>
        private class JsonLevelData
        {
            private readonly IDictionary<string, object> levelData;
            private readonly EquationCardBank equationCardBank;

            internal JsonLevelData(IDictionary<string, object> _LevelData, EquationCardBank equationCardBank)
            {
                levelData = _LevelData;
                this.equationCardBank = equationCardBank;
            }

            internal string IntroTuto()
            {
                // The tutorial intro is optional and defaults to null.
                return DecodeOptionalString("introTuto", null);
            }

            internal void DecodeExpressionLeft(List<StringPos> _LStringPos)
            {
                DecodeExpression(_LStringPos, "expressionLeft");
            }

            internal void DecodeExpressionRight(List<StringPos> _LStringPos)
            {
                DecodeExpression(_LStringPos, "expressionRight");
            }

            private void DecodeExpression(List<StringPos> _LStringPos, string _ExpressionName)
            {
                // The named field must exist and be a list, and each element is decoded by
                // JsonDecodeExpression.
                List<object> decodedElements = RequiredListObjectField(levelData, _ExpressionName);
                JsonDecodeExpression(_LStringPos, decodedElements);
            }

            internal void DecodeRules(List<RlRuleMgr.RuleInfo> _LRules)
            {
                // Each rule must be an object with string "name" and "config" fields.
                List<object> decodedRules = (List<object>)levelData["rules"];
                if (null == decodedRules)
                    throw new Exception("Missing rules");

                // Clearing first means a second decode replaces the rules instead of adding to
                // them.
                _LRules.Clear();
                foreach (IDictionary<string, object> rule in decodedRules)
                {
                    var R = new RlRuleMgr.RuleInfo();
                    R.text = RequiredStringField(rule, "name");
                    string config = RequiredStringField(rule, "config");

                    // An empty config marks the rule unused, "auto" marks it used and automatic,
                    // and any other non-empty value marks it used only.
                    R.used = config != "";
                    R.auto = config == "auto";
                    _LRules.Add(R);
                }
            }

            private void JsonDecodeExpression(List<StringPos> _LStringPos, List<object> _Elements)
            {
                // Each element needs "elt" text and a "position" list whose first two items become
                // x and y. CardDecoder.Decode returns the card and sets the sign through the ref
                // argument.
                foreach (IDictionary<string, object> elem in _Elements)
                {
                    var E = new StringPos();
                    E.text = (string)elem["elt"];
                    var position = (List<object>)elem["position"];
                    E.position.x = (int)position[0];
                    E.position.y = (int)position[1];

                    E.card = CardDecoder.Decode(equationCardBank, ref E.positive, E.text);
                    _LStringPos.Add(E);
                }
            }

            internal TimerData DecodeTimer()
            {
                // The timer is optional, but when present its "duration" and "visible" fields are
                // both required.
                IDictionary<string, object> time = (IDictionary<string, object>)OptionalField(levelData, "timer", null);
                if (null != time)
                {
                    int duration = RequiredIntField(time, "duration");
                    bool visible = RequiredBooleanField(time, "visible");

                    return new TimerData(true, duration, visible);
                }

                return new TimerData(false, -1, false);
            }

            internal void DecodeDeck(List<string> _LStrings)
            {
                List<object> decodedDeck = (List<object>)levelData["deck"];
                if (null == decodedDeck)
                    throw new Exception("Missing deck");

                JsonDecodeStringList(_LStrings, decodedDeck);
            }

            private void JsonDecodeStringList(List<string> _LStrings, List<object> _Strings)
            {
                // The foreach casts each deck element to string, and entries are appended in file
                // order.
                foreach (string S in _Strings)
                {
                    _LStrings.Add(S);
                }
            }

            private static object RequiredField(IDictionary<string, object> _Data, string _Name)
            {
                // A key that holds JSON null counts as present, so null is returned instead of the
                // exception.
                if (_Data.ContainsKey(_Name))
                    return _Data[_Name];

                throw new Exception("Missing " + _Name);
            }

            private static int AsInt(string _Name, object _Value)
            {
                if (null != _Value && !(_Value is int))
                    throw new Exception("Expected " + _Name + " of type int");

                return (int)_Value;
            }

            private static bool AsBool(string _Name, object _Value)
            {
                if (null != _Value && !_Value.GetType().Equals(typeof(bool)))
                    throw new Exception("Expected " + _Name + " of type bool but was " + _Value.GetType());

                return (bool)_Value;
            }

            private static List<object> AsList(string _Name, object _Value)
            {
                // A null value passes the type check and is returned as null, and AsString behaves
                // the same way.
                if (null != _Value && !_Value.GetType().Equals(typeof(List<object>)))
                    throw new Exception("Expected " + _Name + " of type List<object> but was " + _Value.GetType());

                return (List<object>)_Value;
            }

            private static string AsString(string _Name, object _Value)
            {
                if (null != _Value && _Value.GetType() != typeof(string))
                    throw new Exception("Expected " + _Name + " of type String but was " + _Value.GetType());

                return (string)_Value;
            }

            private static int RequiredIntField(IDictionary<string, object> _Data, string _Name)
            {
                return AsInt(_Name, RequiredField(_Data, _Name));
            }

            private static bool RequiredBooleanField(IDictionary<string, object> _Data, string _Name)
            {
                return AsBool(_Name, RequiredField(_Data, _Name));
            }

            private List<object> RequiredListObjectField(IDictionary<string, object> _Data, string _Name)
            {
                return AsList(_Name, RequiredField(_Data, _Name));
            }

            private string RequiredStringField(IDictionary<string, object> _Data, string _Name)
            {
                return AsString(_Name, RequiredField(_Data, _Name));
            }

            private object OptionalField(IDictionary<string, object> _Data, string _Name, object _DefaultValue)
            {
                // Only a missing key yields the default; a key set to null returns null.
                if (_Data.ContainsKey(_Name))
                    return _Data[_Name];

                return _DefaultValue;
            }

            private int OptionalIntField(IDictionary<string, object> _Data, string _Name, int _DefaultValue)
            {
                return AsInt(_Name, OptionalField(_Data, _Name, _DefaultValue));
            }

            private bool OptionalBooleanField(IDictionary<string, object> _Data, string _Name, bool _DefaultValue)
            {
                return AsBool(_Name, OptionalField(_Data, _Name, _DefaultValue));
            }

            private List<object> OptionalListObjectField(IDictionary<string, object> _Data, string _Name, List<object> _DefaultValue)
            {
                return AsList(_Name, OptionalField(_Data, _Name, _DefaultValue));
            }

            private string OptionalStringField(IDictionary<string, object> _Data, string _Name, string _DefaultValue)
            {
                return AsString(_Name, OptionalField(_Data, _Name, _DefaultValue));
            }

            internal CardPrototype.CardType DecodePreferedCardType()
            {
                // The value must exactly match one of three case-sensitive strings; anything else
                // throws.
                string value = RequiredStringField(levelData, "preferedCardType");

                if (value == "transparent")
                    return CardPrototype.CardType.Transparent;
                if (value == "letter")
                    return CardPrototype.CardType.Letter;
                if (value == "pokemon")
                    return CardPrototype.CardType.Pokemon;

                throw new Exception("Unknown preferedCardType: " + value);
            }

            internal bool DecodeFormatInLine()
            {
                return RequiredBooleanField(levelData, "formatInLine");
            }

            internal bool DecodeOptionalBool(string _Name, bool _DefaultValue)
            {
                return OptionalBooleanField(levelData, _Name, _DefaultValue);
            }

            internal int DecodeOptionalInt(string _Name, int _DefaultValue)
            {
                return OptionalIntField(levelData, _Name, _DefaultValue);
            }

            internal string DecodeOptionalString(string _Name, string _DefaultValue)
            {
                return OptionalStringField(levelData, _Name, _DefaultValue);
            }

            internal bool DecodeDisplayRemainingMoves()
            {
                return RequiredBooleanField(levelData, "displayRemainingMoves");
            }

            internal int DecodeBestCount()
            {
                return RequiredIntField(levelData, "bestCount");
            }

            internal string DecodeBackgroundImage()
            {
                return RequiredStringField(levelData, "backgroundImage");
            }

            internal void DecodeBestSolution(List<StringPos> _LBestSolution)
            {
                // Each best-solution entry is a bare string with no position, so its
                // StringPos.position keeps its default (0, 0).
                List<object> decodedBestSolution = (List<object>)levelData["bestSolution"];
                DecodeBestSolution(_LBestSolution, decodedBestSolution);
            }

            private void DecodeBestSolution(List<StringPos> _LStringPos, List<object> _Elements)
            {
                foreach (object obj in _Elements)
                {
                    if (obj.GetType() != typeof(string))
                        throw new Exception("Expected BestSolution of type array of string");

                    var E = new StringPos();
                    E.text = (string)obj;

                    E.card = CardDecoder.Decode(equationCardBank, ref E.positive, E.text);
                    _LStringPos.Add(E);
                }
            }
        }
    }
}
