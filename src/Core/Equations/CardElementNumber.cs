/*
 * Numeric card that stores a float and mirrors it into the string value through SetValue, so the
 * sign chooses the card's side. The constructor sets type before Value so the prototype lookup
 * sees it. Negate and Turn both flip the sign in place.
 */
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations {
    public class CardElementNumber : CardElementString {
        private float value;

        public float Value {
            get {
                return value;
            }
            set {
                this.value = value;
                SetValue(this.value.ToString());
            }
        }

        public CardElementNumber(float _value, CardPrototype.CardType type) {
            this.type = type;
            Value = _value;
        }

        public override Card Clone() {
            CardElementNumber card = new CardElementNumber(this.Value, this.type) {
                value = this.value
            };
            card.CopyGraphicInfo(this);
            return card;
        }

        public override Card Negate() {
            Value = -Value;
            return this;
        }

        public override void Turn() {
            Value = -Value;
        }
    }
}
