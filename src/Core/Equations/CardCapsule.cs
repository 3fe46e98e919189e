/*
 * Stands in for a card inside its parent group. The constructor swaps the capsule into the card's
 * slot and copies its layout, drawing is delegated to the wrapped card, and Destroy puts the card
 * back. Both steps require the card's parent to be a CardGroup.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations {
    public class CardCapsule : Card {
        private readonly Card card;

        public CardCapsule(Card card) {
            ((CardGroup)card.parent).ReplaceChild(card, this);
            this.card = card;
            CopyGraphicInfo(this.card);
        }

        public void Destroy() {
            ((CardGroup)this.card.parent).ReplaceChild(this, this.card);
        }

        public override void DrawShadow(Vector2 _where, Vector2 _zoom) {
            card.DrawShadow(_where, _zoom);
        }

        public override void DrawCardOnly(Vector2 _where, Vector2 _zoom) {
            card.DrawCardOnly(_where, _zoom);
        }

        public override void DrawCard(Vector2 _where, Vector2 _zoom) {
            card.DrawCard(_where, _zoom);
        }
    }
}
