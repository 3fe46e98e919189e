/*
 * A group that keeps cards like any other but draws neither itself nor them, as a card or as text.
 */
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations
{
    public class CardGroupDeck : CardGroup
    {
        public override void DrawCard(Vector2 _where, Vector2 _zoom)
        {

        }
        public override void DrawEquation(Vector2 position, SpriteFont font, Color color, float depth)
        {

        }
    }

}
