/*
 * Gives a group the meaning of a sum of signed terms. It lays the terms out side by side on a
 * background texture, writes them as text with + and - signs, and folds number terms together.
 * ComputeNumbers recurses, then merges the plain number terms into one.
 * SimplifyOneIdenticNumberInAdd cancels a matching pair to zero, and AddRemoveZero then drops zero
 * numbers. A sum left with one term reports that it must change type, and ChangeType returns that
 * term, negated if its sign was negative. CheckBrackets marks product terms that need brackets in
 * text.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Equations
{
    public class CardGroupAdd : CardGroup
    {
        /// <summary>
        /// The spaces around each sign are part of the string, so measured widths include them.
        /// </summary>
        public static string m_AddSign = " + ";
        public static string m_SubSign = " - ";

        public CardGroupAdd()
        {
            texture = CardPrototypeBank.FindTexture("add");
        }

        public override Card Clone()
        {
            CardGroupAdd result = new CardGroupAdd();
            result.CopyGraphicInfo(this);

            foreach (EquationGroupElement element in this.elements)
            {
                result.elements.Add(element.Clone());
            }

            return result;
        }

        public override void DrawCard(Vector2 _where, Vector2 _zoom)
        {
            ComputeZoomGlobal(_zoom);
            // A 20-unit margin goes before each term, after the last one, and above and below.
            // Example: terms 50 and 30 wide with heights 40 and 60 give xCard = 20+50+20+30+20 =
            // 140, width 160 and height 60+40 = 100.
            float hdiameter = 20f;
            float vdiameter = 20f;
            float xCard = hdiameter;
            float maxHeight = 0f;

            for (int i = 0; i < elements.Count; i++)
            {
                xCard += elements[i].card.GetLocalWidth() + hdiameter;
                if (maxHeight < elements[i].card.GetLocalHeight())
                {
                    maxHeight = elements[i].card.GetLocalHeight();
                }
            }
            // Local size is in unscaled units; the global rect below scales the same size by
            // globalScale.
            localRect.width = xCard + vdiameter;
            localRect.height = maxHeight + (hdiameter * 2);

            globalRect = new Rect(_where.x + localRect.x * _zoom.x, _where.y + localRect.y * _zoom.y, (xCard + vdiameter) * globalScale.x, (maxHeight + (hdiameter * 2)) * globalScale.y);

            GUI.DrawTexture(GUIUtility.AdaptToScreenR(globalRect), texture);

            // Second pass: xCard is reset so each term is drawn at the offsets used for the size
            // above, one margin down from the top.
            xCard = hdiameter;
            for (int i = 0; i < elements.Count; i++)
            {
                Vector2 pos = new Vector2(globalRect.x + xCard * globalScale.x, globalRect.y + hdiameter * globalScale.y);
                elements[i].card.DrawCard(pos, globalScale);
                xCard += elements[i].card.GetLocalWidth() + hdiameter;
            }
        }

        /// <summary>
        /// A product draws its factors with DrawCardOnly, so a sum inside a product draws itself
        /// whole there.
        /// </summary>
        public override void DrawCardOnly(Vector2 _where, Vector2 _zoom)
        {
            DrawCard(_where, _zoom);
        }

        public override void DrawEquation(Vector2 position, SpriteFont font, Color color, float depth)
        {
            base.DrawEquation(position, font, color, depth);
            Vector2 actualPos = position;

            // first suppresses only the plus of the opening term; a negative opening term still
            // shows its minus, as in "- a + b".
            bool first = true;
            if (showBracket)
            {
                GUI.Label(new Rect(actualPos.x, actualPos.y, 50, 50), "(");
                actualPos.x += GUIUtility.MeasureString("(").x;
            }
            foreach (EquationGroupElement element in elements)
            {
                if (element.positive)
                {
                    if (!first)
                    {
                        GUI.Label(new Rect(actualPos.x, actualPos.y, 100, 50), m_AddSign);
                        actualPos.x += GUIUtility.MeasureString(m_AddSign).x;
                    }
                }
                else
                {
                    GUI.Label(new Rect(actualPos.x, actualPos.y, 100, 50), m_SubSign);
                    actualPos.x += GUIUtility.MeasureString(m_SubSign).x;
                }
                first = false;
                element.card.DrawEquation(actualPos, font, color, depth);
                actualPos.x += element.card.GetEquationSize(font).x;
            }
            if (showBracket)
            {
                GUI.Label(new Rect(actualPos.x, actualPos.y, 100, 50), ")");
                actualPos.x += GUIUtility.MeasureString(")").x;
            }
        }

        /// <summary>
        /// Follows the same sign rules as DrawEquation so the measured width matches the drawn
        /// text; brackets add the width of "(" twice and can raise the height.
        /// </summary>
        public override Vector2 GetEquationSize(SpriteFont spriteFont)
        {
            Vector2 addSignSize = spriteFont.MeasureString(m_AddSign);
            Vector2 subSignSize = spriteFont.MeasureString(m_SubSign);
            Vector2 result = new Vector2();
            bool first = true;
            foreach (EquationGroupElement element in elements)
            {
                if (element.positive)
                {
                    if (!first)
                        result.x += addSignSize.x;
                }
                else
                {
                    result.x += subSignSize.x;
                }
                first = false;
                Vector2 actualSize = element.card.GetEquationSize(spriteFont);
                result.x += actualSize.x;
                result.y = Mathf.Max(result.y, actualSize.y);
            }
            if (showBracket)
            {
                Vector2 bracketSize = spriteFont.MeasureString("(");
                result.x += bracketSize.x + bracketSize.x;
                result.y = Mathf.Max(result.y, bracketSize.y);
            }
            return result;
        }

        /// <summary>
        /// A one-term sum is redundant. An empty sum returns false and is kept.
        /// </summary>
        public override bool MustChangeType()
        {
            if (elements.Count == 1)
                return true;
            return false;
        }

        /// <summary>
        /// Example: a sum holding only -x returns x.Negate(), and the element's card is replaced as
        /// a side effect. Returns null for zero or several terms.
        /// </summary>
        public override Card ChangeType()
        {
            if (elements.Count == 1)
            {
                EquationGroupElement element = elements[0];
                if (!element.positive)
                    element.card = element.card.Negate();

                return element.card;
            }

            return null;
        }

        public override void ComputeNumbers()
        {
            int count = elements.Count;
            for (int i = 0; i < count; i++)
            {
                elements[i].card.ComputeNumbers();
            }
            ComputeNumbers_NoRecursion();
        }

        /// <summary>
        /// Folds only terms whose runtime type is exactly CardElementNumber. Example: +2, x, -5
        /// gives sum -3, so both numbers are removed and a term with value 3 and a negative sign is
        /// appended, leaving x - 3. A zero sum removes the numbers and adds nothing. The new number
        /// takes the type of the last number found.
        /// </summary>
        public void ComputeNumbers_NoRecursion()
        {
            System.Type numType = typeof(CardElementNumber);
            List<int> toRemove = new List<int>();
            float sum = 0;
            CardPrototype.CardType cardType = CardPrototype.CardType.Pokemon;
            int count = elements.Count;
            for (int i = 0; i < count; i++)
            {
                EquationGroupElement element = elements[i];
                if (element.card.GetType() == numType)
                {
                    cardType = ((CardElementNumber)element.card).type;
                    toRemove.Add(i);
                    float t = ((CardElementNumber)element.card).Value;
                    if (!element.positive)
                        t = -t;
                    sum += t;
                }
            }
            // Removing from the highest index down keeps the stored lower indices valid.
            for (int i = toRemove.Count - 1; i >= 0; i--)
            {
                elements.RemoveAt(toRemove[i]);
            }
            if (sum != 0)
            {
                EquationGroupElement res = new EquationGroupElement();
                res.card = new CardElementNumber(System.Math.Abs(sum), cardType);
                res.positive = sum > 0;
                elements.Add(res);
            }
        }

        /// <summary>
        /// Negates each term's card but leaves the sign flags unchanged, and returns this same
        /// object rather than a copy.
        /// </summary>
        public override Card Negate()
        {
            int count = elements.Count;
            for (int i = 0; i < count; i++)
            {
                EquationGroupElement element = elements[i];
                element.card = element.card.Negate();
            }
            return this;
        }

        /// <summary>
        /// Finds the first pair of number terms that cancel: equal values with opposite signs (+3
        /// and -3), or opposite values with equal signs (+3 and +(-3)). The later term is removed
        /// and the earlier one set to 0 for AddRemoveZero to drop, and true makes the caller's loop
        /// search again.
        /// </summary>
        public override bool SimplifyOneIdenticNumberInAdd()
        {
            System.Type numType = typeof(CardElementNumber);
            int count = elements.Count;
            for (int i = 0; i < count; i++)
            {
                EquationGroupElement element1 = elements[i];
                for (int j = i + 1; j < count; j++)
                {
                    EquationGroupElement element2 = elements[j];
                    bool bIsNumType = element1.card.GetType() == numType;
                    bool bJsNumType = element2.card.GetType() == numType;
                    if (bIsNumType && bJsNumType)
                    {
                        float e1val = ((CardElementNumber)element1.card).Value;
                        float e2Val = ((CardElementNumber)element2.card).Value;
                        if ((e1val == e2Val && element1.positive != element2.positive) || (e1val == -e2Val && element1.positive == element2.positive))
                        {
                            elements.Remove(element2);
                            ((CardElementNumber)element1.card).Value = 0;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The base call cleans the children first, then zero-valued number terms at this level are
        /// removed, highest index first.
        /// </summary>
        public override void AddRemoveZero()
        {
            base.AddRemoveZero();
            System.Type numType = typeof(CardElementNumber);
            List<int> zeroId = new List<int>();
            int count = elements.Count;
            for (int i = 0; i < count; i++)
            {
                EquationGroupElement element = elements[i];
                if (element.card.GetType() == numType && ((CardElementNumber)element.card).Value == 0)
                    zeroId.Add(i);
            }
            for (int i = zeroId.Count - 1; i >= 0; i--)
            {
                elements.RemoveAt(zeroId[i]);
            }
        }

        /// <summary>
        /// Children's brackets are settled first. A product term gets brackets when it has several
        /// factors or one negative factor; brackets already set are never cleared here.
        /// </summary>
        public override void CheckBrackets()
        {
            base.CheckBrackets();
            foreach (EquationGroupElement element in elements)
            {
                if (element.card.GetType() == typeof(CardGroupMult))
                {
                    CardGroupMult c = (CardGroupMult)element.card;
                    if (c.elements.Count > 1)
                    {
                        element.card.showBracket = true;
                        continue;
                    }

                    if (c.elements.Count == 1 && !c.elements[0].positive)
                    {
                        element.card.showBracket = true;
                    }
                }
            }
        }
    }
}
