/*
 * Static rewriting passes over the card tree of sums (CardGroupAdd) and products (CardGroupMult),
 * each returning whether it changed anything. They flatten a group nested directly in a group of
 * the same kind, collapse a one-term group into its parent, merge number cards in a sum, and move
 * non-positive factors behind positive ones. Every loop that edits a list restarts its scan with a
 * fresh enumeration after the edit. DoAllSimplificationRecursive repeats the whole set over a
 * subtree until a pass finds nothing, while SetChildTo0 and SetLocalTo0 reset layout positions
 * below a board.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations {

    public class CardFunc {
        /// <summary>
        /// If _Card is a sum directly inside the sum _parent, its terms are spliced into _parent and
        /// flipped when _Card was subtracted. Returns right after the list changes, so the
        /// enumeration never continues on the altered list.
        /// </summary>
        public static bool SimplifyOnlyAdd_LL(Card _parent, Card _Card) {
            if (_parent.GetType() == typeof(CardGroupAdd)) {
                CardGroupAdd cardGroupAdd = (CardGroupAdd)_parent;
                foreach (CardGroup.EquationGroupElement current in cardGroupAdd.elements) {
                    if (current.card == _Card && current.card.GetType() == typeof(CardGroupAdd)) {
                        // A subtracted inner sum flips every inner sign.
                        bool negate = !current.positive;
                        foreach (CardGroup.EquationGroupElement inner in ((CardGroupAdd)current.card).elements) {
                            if (negate) {
                                cardGroupAdd.Add(inner.card, !inner.positive, false);
                            } else {
                                cardGroupAdd.Add(inner.card, inner.positive, false);
                            }
                            // Spliced cards get their last drawn global x and y as their local
                            // position.
                            inner.card.localRect.x = inner.card.globalRect.x;
                            inner.card.localRect.y = inner.card.globalRect.y;
                        }
                        cardGroupAdd.elements.Remove(current);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A sum holding one positive term is replaced in its parent by that term, while a single
        /// subtracted term stays wrapped. The parent must be a CardGroup.
        /// </summary>
        public static bool SimplifyOnlyAdd(Card _Card) {
            if (_Card.GetType() == typeof(CardGroupAdd)) {
                CardGroupAdd cardGroupAdd = (CardGroupAdd)_Card;
                if (cardGroupAdd.elements.Count == 1) {
                    CardGroup.EquationGroupElement equationGroupElement = cardGroupAdd.elements[0];
                    if (equationGroupElement.positive) {
                        CardGroup cardGroup = (CardGroup)_Card.parent;
                        cardGroup.ReplaceChild(_Card, equationGroupElement.card);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Repeats until no direct child is a sum. Each flatten breaks out of the foreach because
        /// elements was just edited.
        /// </summary>
        public static bool SimplifyAddAdd(Card _Card) {
            bool result = false;
            if (_Card.GetType() == typeof(CardGroupAdd)) {
                CardGroupAdd cardGroupAdd = (CardGroupAdd)_Card;
                bool changed = true;
                while (changed) {
                    changed = false;
                    foreach (CardGroup.EquationGroupElement current in cardGroupAdd.elements) {
                        if (current.card.GetType() == typeof(CardGroupAdd)) {
                            changed = true;
                            result = true;
                            // Example: with a + (b - c) the terms keep their signs; with a - (b -
                            // c) they flip, giving a - b + c.
                            bool negate = !current.positive;
                            foreach (CardGroup.EquationGroupElement inner in ((CardGroupAdd)current.card).elements) {
                                if (negate) {
                                    cardGroupAdd.Add(inner.card, !inner.positive, false);
                                } else {
                                    cardGroupAdd.Add(inner.card, inner.positive, false);
                                }
                                inner.card.localRect.x = inner.card.globalRect.x;
                                inner.card.localRect.y = inner.card.globalRect.y;
                            }
                            cardGroupAdd.elements.Remove(current);
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Like SimplifyOnlyAdd but for products; the factor also takes over the product's local
        /// position before the swap.
        /// </summary>
        public static bool SimplifyOnlyMult(Card _Card) {
            if (_Card.GetType() == typeof(CardGroupMult)) {
                CardGroupMult cardGroupMult = (CardGroupMult)_Card;
                if (cardGroupMult.elements.Count == 1) {
                    CardGroup.EquationGroupElement equationGroupElement = cardGroupMult.elements[0];
                    if (equationGroupElement.positive) {
                        CardGroup cardGroup = (CardGroup)_Card.parent;
                        equationGroupElement.card.localRect.x = _Card.localRect.x;
                        equationGroupElement.card.localRect.y = _Card.localRect.y;
                        cardGroup.ReplaceChild(_Card, equationGroupElement.card);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Flattens nested products the same way as SimplifyAddAdd, flipping each inner flag when
        /// the nested product's element was not positive; card positions are left alone.
        /// </summary>
        public static bool SimplifyMultMult(Card _Card) {
            bool result = false;
            if (_Card.GetType() == typeof(CardGroupMult)) {
                CardGroupMult cardGroupMult = (CardGroupMult)_Card;
                bool changed = true;
                while (changed) {
                    changed = false;
                    foreach (CardGroup.EquationGroupElement current in cardGroupMult.elements) {
                        if (current.card.GetType() == typeof(CardGroupMult)) {
                            changed = true;
                            result = true;
                            bool negate = !current.positive;
                            foreach (CardGroup.EquationGroupElement inner in ((CardGroupMult)current.card).elements) {
                                if (negate) {
                                    cardGroupMult.Add(inner.card, !inner.positive, false);
                                } else {
                                    cardGroupMult.Add(inner.card, inner.positive, false);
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
        /// Folds every exact CardElementNumber term of a sum into the first one. Equal flags add
        /// the raw values, different flags subtract them, and the first element keeps its flag.
        /// Example: +3 and -5 give +(3 - 5) = -2; -3 and -5 give -(3 + 5). This pass is not part of
        /// DoAllSimplification.
        /// </summary>
        public static bool SimplifyAddNum(Card _Card) {
            bool result = false;
            if (_Card.GetType() == typeof(CardGroupAdd)) {
                CardGroupAdd cardGroupAdd = (CardGroupAdd)_Card;
                bool changed = true;
                CardGroup.EquationGroupElement equationGroupElement = null;
                while (changed) {
                    changed = false;
                    // Reset on each pass so the first remaining number is found again after a
                    // removal.
                    equationGroupElement = null;
                    foreach (CardGroup.EquationGroupElement current in cardGroupAdd.elements) {
                        if (current.card.GetType() == typeof(CardElementNumber)) {
                            if (equationGroupElement == null) {
                                equationGroupElement = current;
                            } else {
                                changed = (result = true);
                                CardElementNumber cardElementNumber = (CardElementNumber)equationGroupElement.card;
                                CardElementNumber otherNumber = (CardElementNumber)current.card;
                                if (current.positive == equationGroupElement.positive) {
                                    cardElementNumber.Value += otherNumber.Value;
                                } else {
                                    cardElementNumber.Value -= otherNumber.Value;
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
        /// Bubble passes move each non-positive element after the positive ones, keeping the order
        /// within each kind. Example: [-a, +b, +c] becomes [+b, -a, +c] and then [+b, +c, -a] in
        /// one pass; the next pass swaps nothing and the loop stops.
        /// </summary>
        public static bool ReorderMult(Card _Card) {
            bool result = false;
            if (_Card.GetType() == typeof(CardGroupMult)) {
                CardGroupMult cardGroupMult = (CardGroupMult)_Card;
                bool changed = true;
                while (changed) {
                    changed = false;
                    // An indexed loop is used because assigning through the list indexer would
                    // invalidate a foreach enumerator.
                    int count = cardGroupMult.elements.Count;
                    List<CardGroup.EquationGroupElement> elements = cardGroupMult.elements;
                    for (int i = 0; i < count - 1; i++) {
                        if (!elements[i].positive && elements[i+1].positive) {
                            changed = true;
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

        /// <summary>
        /// Uses the non-short-circuit | so all five passes run even after one reports a change.
        /// </summary>
        public static bool DoAllSimplification(Card _Card) {
            return SimplifyOnlyAdd(_Card) | SimplifyAddAdd(_Card) | SimplifyOnlyMult(_Card) | SimplifyMultMult(_Card) | ReorderMult(_Card);
        }

        /// <summary>
        /// Tries the passes on each child, then recurses into child groups. After any change the
        /// scan restarts from the first element, since the list may have been altered, and the
        /// method returns once a full scan changes nothing. SimplifyAddNum is not applied here.
        /// </summary>
        public static bool DoAllSimplificationRecursive(CardGroup _Group) {
            bool changed = true;
            bool result = false;
            while (changed) {
                changed = false;
                foreach (CardGroup.EquationGroupElement current in _Group.elements) {
                    if (DoAllSimplification(current.card)) {
                        result = (changed = true);
                        break;
                    }
                    if (current.card.IsAGroup() && DoAllSimplificationRecursive((CardGroup)current.card)) {
                        result = (changed = true);
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Zeroes the local position of every descendant of _Card, but not _Card itself.
        /// </summary>
        public static void SetChildTo0(Card _Card) {
            if (_Card.IsAGroup()) {
                foreach (CardGroup.EquationGroupElement current in ((CardGroup)_Card).elements) {
                    current.card.localRect.x = 0f;
                    current.card.localRect.y = 0f;
                    SetChildTo0(current.card);
                }
            }
        }

        /// <summary>
        /// Applies SetChildTo0 to each top-level element, so the board's direct children keep their
        /// local positions while everything nested inside them is zeroed.
        /// </summary>
        public static void SetLocalTo0(Card _Board) {
            if (_Board.IsAGroup()) {
                foreach (CardGroup.EquationGroupElement current in ((CardGroup)_Board).elements) {
                    SetChildTo0(current.card);
                }
            }
        }
    }
}
