/*
 * Turns equation text into card trees. Decode strips whitespace and then takes one of two paths: a
 * single card name is looked up in the EquationCardBank, while a bracket block is split into a
 * type and its inside text. The inside goes to DecodeAdd, DecodeMult or DecodeDiv, which call
 * Decode again on each parameter. A leading minus flips the face of a single card, while on a
 * bracket type it is returned through the ref sign. Text it cannot read gives an empty Card.
 */
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;

namespace TalreLin.Algebra.Core.EquationDecoder
{
    public static class CardDecoder
    {
        private static readonly Logger m_Logger = LogManager.getLogger(typeof(CardDecoder), Level.Error);

        public static Card Decode(this EquationCardBank equationCardBank, ref bool _isPositiv, string _str)
        {
            // Reset first, so the sign reads positive unless a negated bracket type is found.
            _isPositiv = true;
            string l_StrWorkin = StringUtility.RemoveAllWhite(_str);

            if (l_StrWorkin.Length == 0)
                return new Card();

            string l_Type = "";
            string l_Inside = "";
            string l_Outside = "";

            if (!StringUtility.FindBracketBloc(ref l_Type, ref l_Inside, ref l_Outside, l_StrWorkin))
            {    // c'est une simple carte

                bool l_IsEquationNeg = false;
                if (l_StrWorkin[0] == '-')
                {
                    l_IsEquationNeg = true;
                    l_StrWorkin = l_StrWorkin.Substring(1);
                }

                // The bank maps the raw name, such as "C2", to its equation name, here "b".
                if (equationCardBank.CardExist(out string l_SimplifiedName, l_StrWorkin))
                {
                    if (l_IsEquationNeg) // On tient compte du signe local 
                        l_SimplifiedName = "-" + l_SimplifiedName;

                    CardElementString l_Card;

                    string l_Str = l_SimplifiedName;
                    CardPrototype.CardType l_CardType = CardPrototype.CardType.Pokemon;

                    // The L and T suffixes match the bank's equation names. They set the card type
                    // and are cut off before the value is read.
                    if (l_Str[l_Str.Length - 1] == 'L')
                    {
                        l_CardType = CardPrototype.CardType.Letter;
                        l_Str = l_Str.Substring(0, l_Str.Length - 1);
                    }

                    if (l_Str[l_Str.Length - 1] == 'T')
                    {
                        l_CardType = CardPrototype.CardType.Transparent;
                        l_Str = l_Str.Substring(0, l_Str.Length - 1);
                    }

                    // The test looks at the card name, not at the mapped value, so names starting
                    // with N become numbers. Example: "-N3L" loses its minus, maps to "3L" and
                    // becomes "-3L". It is typed Letter and parsed as the number −3 with isRecto
                    // false.
                    if (l_StrWorkin.Contains("N"))
                    {
                        l_Card = new CardElementNumber(float.Parse(l_Str), l_CardType);
                    }
                    else
                    {
                        l_Card = new CardElementString(l_Str, l_CardType);
                    }

                    l_Card.isRecto = !l_IsEquationNeg;

                    return l_Card;
                }
                else
                {
                    m_Logger.Debug("Card not found in : {0}", l_StrWorkin);
                    equationCardBank.CardExist(out l_SimplifiedName, l_StrWorkin);
                }
            }
            else
            {
                if (l_Type.Length > 0)
                {
                    // A minus before the type is reported through _isPositiv; the returned card
                    // does not store it.
                    if (l_Type[0] == '-')
                    {
                        _isPositiv = false;
                        l_Type = l_Type.Substring(1);
                    }

                    if (l_Type == "add")
                        return equationCardBank.DecodeAdd(l_Inside);
                    if (l_Type == "mult")
                        return equationCardBank.DecodeMult(l_Inside);
                    if (l_Type == "div")
                        return equationCardBank.DecodeDiv(l_Inside);
                }
            }

            // Reached for an unknown name, an empty type or an unknown bracket type.
            return new Card();
        }

        private static CardGroupAdd DecodeAdd(this EquationCardBank equationCardBank, string _inside)
        {
            CardGroupAdd l_Card = new CardGroupAdd();

            foreach (var param in StringUtility.FindParam(_inside))
            {
                CardGroup.EquationGroupElement l_Element = new CardGroup.EquationGroupElement();
                // The ref writes each parameter's sign straight into its element.
                l_Element.card = equationCardBank.Decode(ref l_Element.positive, param);
                l_Card.elements.Add(l_Element);
            }

            return l_Card;
        }

        private static CardGroupMult DecodeMult(this EquationCardBank equationCardBank, string _inside)
        {
            CardGroupMult l_Card = new CardGroupMult();

            foreach (var param in StringUtility.FindParam(_inside))
            {
                bool l_IsPositiv = false;
                CardGroup.EquationGroupElement l_Element = new CardGroup.EquationGroupElement();
                // Each parameter's sign goes into this local and is not kept on the element.
                l_Element.card = equationCardBank.Decode(ref l_IsPositiv, param);
                l_Card.elements.Add(l_Element);
            }

            return l_Card;
        }

        /// <summary>
        /// The second parameter becomes the divisor, marked by positive = false. A count other than
        /// 2 is logged; fewer than 2 params give the empty Card of bad input.
        /// </summary>
        private static Card DecodeDiv(this EquationCardBank equationCardBank, string _inside)
        {
            CardGroupMult l_Card = new CardGroupMult();

            var Params = StringUtility.FindParam(_inside);

            if (Params.Count != 2)
                m_Logger.Error("Div a {0} Params", Params.Count);
            if (Params.Count < 2)
                return new Card();

            // The sign of both parameters is read into this local and not kept.
            bool l_IsPositiv = false;

            CardGroup.EquationGroupElement l_Element = new CardGroup.EquationGroupElement();
            l_Element.card = equationCardBank.Decode(ref l_IsPositiv, Params[0]);
            l_Card.elements.Add(l_Element);
            l_Element = new CardGroup.EquationGroupElement();
            l_Element.card = equationCardBank.Decode(ref l_IsPositiv, Params[1]);
            l_Element.positive = false;
            l_Card.elements.Add(l_Element);

            l_Card.MultRemoveChildMult();

            return l_Card;
        }
    }
}
