/*
 * Holds the table that maps card names to the short names used in equations. Initialize fills the
 * simple table, and a guard makes a second call add nothing. CardExist then searches the simple
 * cards and the public complex list in turn and returns the first match. CardDecoder reads the L
 * and T suffixes and the N prefix of these names.
 */
using System.Collections.Generic;
using Zenject;

namespace TalreLin.Algebra.Core.EquationDecoder
{
    public class EquationCardBank : IInitializable
    {
        public class EquationCard
        {
            public readonly string name;
            public readonly string equationName;

            public EquationCard(string name, string equationName)
            {
                this.name = name;
                this.equationName = equationName;
            }
        }

        public class EquationCardComplex
        {
            public readonly string name;
            public readonly string equationName;

            public EquationCardComplex(string name)
            {
                this.name = name;
                // A complex card's equation name is its own name.
                equationName = name;
            }
        }

        private readonly List<EquationCard> simpleCards = new List<EquationCard>();
        public readonly List<EquationCardComplex> complexCards = new List<EquationCardComplex>();

        public void Initialize()
        {
            if (simpleCards.Count > 0) return;

            simpleCards.Add(new EquationCard("Key", "x"));
            simpleCards.Add(new EquationCard("KeyL", "xL"));
            simpleCards.Add(new EquationCard("KeyT", "xT"));
            
            for (int i = 1; i < 13; i++)
            {
                // 97 is 'a', so C1 maps to a and C12 to l. The L and T loops below stop at C10,
                // which gives a to j.
                char letter = (char)(97 + (i - 1));
                simpleCards.Add(new EquationCard($"C{i}", letter.ToString()));
            }

            for (int i = 1; i < 11; i++)
            {
                char letter = (char)(97 + (i - 1));
                simpleCards.Add(new EquationCard($"C{i}L", letter + "L"));
            }
            
            for (int i = 1; i < 11; i++)
            {
                char letter = (char)(97 + (i - 1));
                simpleCards.Add(new EquationCard($"C{i}T", letter + "T"));
            }

            simpleCards.Add(new EquationCard("N0", "0"));
            // N0 to N9 map to the digits 0 to 9, with matching L and T variants below.
            for (int i = 1; i < 10; i++) simpleCards.Add(new EquationCard($"N{i}", i.ToString()));

            simpleCards.Add(new EquationCard("N0L", "0L"));
            for (int i = 1; i < 10; i++) simpleCards.Add(new EquationCard($"N{i}L", i + "L"));
            
            simpleCards.Add(new EquationCard("N0T", "0T"));
            for (int i = 1; i < 10; i++) simpleCards.Add(new EquationCard($"N{i}T", i + "T"));
        }

        public bool CardExist(out string simplifiedName, string _str)
        {
            // Stays empty when nothing matches, together with a false result.
            simplifiedName = "";
            foreach (EquationCard l_Card in simpleCards)
            {
                if (_str == l_Card.name)
                {
                    simplifiedName = l_Card.equationName;
                    return true;
                }
            }

            foreach (EquationCardComplex i in complexCards)
            {
                if (_str == i.name)
                {
                    simplifiedName = i.equationName;
                    return true;
                }
            }

            return false;
        }
    }
}
