using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations {

    public class CardFunc {
        /// <summary>
        /// If _mcb is a sum directly inside the sum _parent, its terms are spliced into _parent and
        /// flipped when _mcb was subtracted. Returns right after the list changes, so the
        /// enumeration never continues on the altered list.
        /// </summary>
        public static bool SimplifyOnlyAdd_LL(Card _parent, Card _mcb) {
            if (_parent.GetType() == typeof(CardGroupAdd)) {
                CardGroupAdd cardGroupAdd = (CardGroupAdd)_parent;
                foreach (CardGroup.EquationGroupElement current in cardGroupAdd.elements) {
                    if (current.card == _mcb && current.card.GetType() == typeof(CardGroupAdd)) {
                        bool flag = !current.positive;
                        foreach (CardGroup.EquationGroupElement current2 in ((CardGroupAdd)current.card).elements) {
                            if (flag) {
                                cardGroupAdd.Add(current2.card, !current2.positive, false);
                            } else {
                                cardGroupAdd.Add(current2.card, current2.positive, false);
                            }
                            // Spliced cards keep their on-screen spot by taking their global
                            // position as local.
                            current2.card.localRect.x = current2.card.globalRect.x;
                            current2.card.localRect.y = current2.card.globalRect.y;
                        }
                        cardGroupAdd.elements.Remove(current);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A sum with one positive term is replaced in its parent by that term. The parent must be
        /// a CardGroup. A single negative term is kept.
        /// </summary>
        public static bool SimplifyOnlyAdd(Card _mcb) {
            if (_mcb.GetType() == typeof(CardGroupAdd)) {
                CardGroupAdd cardGroupAdd = (CardGroupAdd)_mcb;
                if (cardGroupAdd.elements.Count == 1) {
                    CardGroup.EquationGroupElement equationGroupElement = cardGroupAdd.elements[0];
                    if (equationGroupElement.positive) {
                        CardGroup cardGroup = (CardGroup)_mcb.parent;
                        cardGroup.ReplaceChild(_mcb, equationGroupElement.card);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Flattens nested sums, e.g. a - (b - c) becomes a - b + c. The loop breaks after each
        /// merge because the list changed, then rescans until no sum is left.
        /// </summary>
        public static bool SimplifyAddAdd(Card _mcb) {
            bool result = false;
            if (_mcb.GetType() == typeof(CardGroupAdd)) {
                CardGroupAdd cardGroupAdd = (CardGroupAdd)_mcb;
                bool flag = true;
                while (flag) {
                    flag = false;
                    foreach (CardGroup.EquationGroupElement current in cardGroupAdd.elements) {
                        if (current.card.GetType() == typeof(CardGroupAdd)) {
                            flag = true;
                            result = true;
                            bool flag2 = !current.positive;
                            foreach (CardGroup.EquationGroupElement current2 in ((CardGroupAdd)current.card).elements) {
                                if (flag2) {
                                    cardGroupAdd.Add(current2.card, !current2.positive, false);
                                } else {
                                    cardGroupAdd.Add(current2.card, current2.positive, false);
                                }
                                current2.card.localRect.x = current2.card.globalRect.x;
                                current2.card.localRect.y = current2.card.globalRect.y;
                            }
                            cardGroupAdd.elements.Remove(current);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        public static bool SimplifyOnlyMult(Card _mcb) {
            if (_mcb.GetType() == typeof(CardGroupMult)) {
                CardGroupMult cardGroupMult = (CardGroupMult)_mcb;
                if (cardGroupMult.elements.Count == 1) {
                    CardGroup.EquationGroupElement equationGroupElement = cardGroupMult.elements[0];
                    if (equationGroupElement.positive) {
                        CardGroup cardGroup = (CardGroup)_mcb.parent;
                        equationGroupElement.card.localRect.x = _mcb.localRect.x;
                        equationGroupElement.card.localRect.y = _mcb.localRect.y;
                        cardGroup.ReplaceChild(_mcb, equationGroupElement.card);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same flattening for products. Factors of a group with a false flag get their flags
        /// flipped.
        /// </summary>
        public static bool SimplifyMultMult(Card _mcb) {
            bool result = false;
            if (_mcb.GetType() == typeof(CardGroupMult)) {
                CardGroupMult cardGroupMult = (CardGroupMult)_mcb;
                bool flag = true;
                while (flag) {
                    flag = false;
                    foreach (CardGroup.EquationGroupElement current in cardGroupMult.elements) {
                        if (current.card.GetType() == typeof(CardGroupMult)) {
                            flag = true;
                            result = true;
                            bool flag2 = !current.positive;
                            foreach (CardGroup.EquationGroupElement current2 in ((CardGroupMult)current.card).elements) {
                                if (flag2) {
                                    cardGroupMult.Add(current2.card, !current2.positive, false);
                                } else {
                                    cardGroupMult.Add(current2.card, current2.positive, false);
                                }
                            }
                            cardGroupMult.elements.Remove(current);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The first number found accumulates the others and each merged number is removed, e.g. 3
        /// + 5 - 2 becomes 8, then 6. Rescans after every merge.
        /// </summary>
        public static bool SimplifyAddNum(Card _mcb) {
            bool result = false;
            if (_mcb.GetType() == typeof(CardGroupAdd)) {
                CardGroupAdd cardGroupAdd = (CardGroupAdd)_mcb;
                bool flag = true;
                CardGroup.EquationGroupElement equationGroupElement = null;
                while (flag) {
                    flag = false;
                    equationGroupElement = null;
                    foreach (CardGroup.EquationGroupElement current in cardGroupAdd.elements) {
                        if (current.card.GetType() == typeof(CardElementNumber)) {
                            if (equationGroupElement == null) {
                                equationGroupElement = current;
                            } else {
                                flag = (result = true);
                                CardElementNumber cardElementNumber = (CardElementNumber)equationGroupElement.card;
                                CardElementNumber cardElementNumber2 = (CardElementNumber)current.card;
                                if (current.positive == equationGroupElement.positive) {
                                    cardElementNumber.Value += cardElementNumber2.Value;
                                } else {
                                    cardElementNumber.Value -= cardElementNumber2.Value;
                                }
                                cardGroupAdd.elements.Remove(current);
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Bubble passes move elements with a false flag after the positive ones and keep the
        /// relative order within each side. Repeats until a pass makes no swap.
        /// </summary>
        public static bool ReorderMult(Card _mcb) {
            bool result = false;
            if (_mcb.GetType() == typeof(CardGroupMult)) {
                CardGroupMult cardGroupMult = (CardGroupMult)_mcb;
                bool flag = true;
                while (flag) {
                    flag = false;
                    int num = cardGroupMult.elements.Count;
                    List<CardGroup.EquationGroupElement> elements = cardGroupMult.elements;
                    for (int i = 0; i < num - 1; i++) {
                        if (!elements[i].positive && elements[i+1].positive) {
                            flag = true;
                            result = true;
                            CardGroup.EquationGroupElement temp = elements[i];
                            elements[i] = elements[i + 1];
                            elements[i + 1] = temp;
                        }
                    }
                }
            }
            return result;
        }

        public static bool DoAllSimplification(Card _mcb) {
            // Non-short-circuit | runs every step even after one reports a change.
            return SimplifyOnlyAdd(_mcb) | SimplifyAddAdd(_mcb) | SimplifyOnlyMult(_mcb) | SimplifyMultMult(_mcb) | ReorderMult(_mcb);
        }

        /// <summary>
        /// After any change, restarts from the first element because the tree may have been
        /// restructured. Returns true if anything changed.
        /// </summary>
        public static bool DoAllSimplificationRecursive(CardGroup _mcgb) {
            bool flag = true;
            bool result = false;
            while (flag) {
                flag = false;
                foreach (CardGroup.EquationGroupElement current in _mcgb.elements) {
                    if (DoAllSimplification(current.card)) {
                        result = (flag = true);
                        break;
                    }
                    if (current.card.IsAGroup() && DoAllSimplificationRecursive((CardGroup)current.card)) {
                        result = (flag = true);
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Zeroes the local position of every descendant of _mcb, but not _mcb itself.
        /// </summary>
        public static void SetChildTo0(Card _mcb) {
            if (_mcb.IsAGroup()) {
                foreach (CardGroup.EquationGroupElement current in ((CardGroup)_mcb).elements) {
                    current.card.localRect.x = 0f;
                    current.card.localRect.y = 0f;
                    SetChildTo0(current.card);
                }
            }
        }

        public static void SetLocalTo0(Card _Board) {
            if (_Board.IsAGroup()) {
                foreach (CardGroup.EquationGroupElement current in ((CardGroup)_Board).elements) {
                    SetChildTo0(current.card);
                }
            }
        }
    }
}
