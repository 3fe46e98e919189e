/*
 * Scores a finished level from its LevelController. ComputeResult turns the move count and the
 * elapsed time into penalties measured against par values. It then calls AnalyseSolution, which
 * matches the side opposite the one holding X against the level's best solution, and converts the
 * matched share into a third penalty. All three penalties are subtracted from m_MaxPntPerLevel,
 * and one to three stars are awarded. The constructor publishes the object as the static instance.
 */
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Levels
{
    public class LevelResult
    {
        private readonly LevelController levelController;

        public static LevelResult instance;

        public int moveCount;
        public float time;
        public float percentSimplification;

        public int movePointCount;
        public int pointTimerCount;
        public int nbPointSimplification;
        public int nbPntTot;
        public int starCount;

        public bool cardIsOnLeftSide;
        public CardGroupAdd playerSolution;
        public CardGroupAdd emptySide;

        public CardGroupAdd bestSolution;
        public Card[] founds;
        public bool[] goodCards;

        public int m_MaxPntPerLine = 33000;
        public int m_MaxPntPerLevel = 100000;

        public LevelResult(LevelController levelController)
        {
            this.levelController = levelController;

            instance = this;
        }

        private float GetPercentSimplification()
        {
            // Without comparison data (no best solution, or an empty player side) the level counts
            // as fully simplified. Otherwise the result is the matched share, e.g. 3 of 4 player
            // elements gives 0.75.
            if (((goodCards == null) || goodCards.Length == 0))
            {
                return 1.0f;
            }

            float goodCardCount = 0;
            foreach (bool gc in goodCards)
            {
                if (gc)
                    goodCardCount++;
            }
            return goodCardCount / goodCards.Length;
        }

        public bool WasFullySimplified()
        {
            // Exact equality holds only when every player element was matched, because a count
            // divided by itself is exactly 1.
            return GetPercentSimplification() == 1.0f;
        }

        public bool HadNoUselessMoves()
        {
            // E.g. a best count of 5 accepts 5 or fewer moves.
            return levelController.GetNbMove() <= levelController.levelPrototype.bestCountPossible;
        }

        private void AnalyseSolution()
        {
            // Without a best solution, goodCards keeps what an earlier call left. It is null at
            // first, which scores as 100%.
            if (null == levelController.levelPrototype.bestSolution)
                return;

            Card X = levelController.FindX();
            cardIsOnLeftSide = levelController.CardIsOnLeftBoard(X);

            // The side holding X is treated as the emptied side, and the other side as the
            // player's answer.
            if (cardIsOnLeftSide)
            {
                playerSolution = levelController.GetEquationLine().m_RightSide;
                emptySide = levelController.GetEquationLine().m_LeftSide;
            }
            else
            {
                playerSolution = levelController.GetEquationLine().m_LeftSide;
                emptySide = levelController.GetEquationLine().m_RightSide;
            }

            bestSolution = levelController.levelPrototype.bestSolution;

            founds = new Card[bestSolution.elements.Count];
            goodCards = new bool[playerSolution.elements.Count];

            // Matching is greedy. Each best-solution element takes the first not-yet-matched
            // player element with the same sign and equal absolute value, and a product group must
            // also pass VerifyGoodSolution or the search continues. goodCards is indexed by player
            // element; founds is indexed by best element and left null where nothing matched.
            // Example: best {+a, +b} against player {+a, +b, -c} marks two of three elements.
            int bs = 0;
            for (int i = 0; i < bestSolution.elements.Count; i++)
            {
                CardGroup.EquationGroupElement groupElemBestSol = bestSolution.elements[i];

                for (int j = 0; j < playerSolution.elements.Count; j++)
                {
                    CardGroup.EquationGroupElement groupElemPlayer = playerSolution.elements[j];
                    if (!goodCards[j] && groupElemPlayer.positive == groupElemBestSol.positive && groupElemPlayer.card.CompareAbsoluteValue(groupElemBestSol.card) == 0)
                    {
                        if (groupElemPlayer.card.GetType() == typeof(CardGroupMult) && !((CardGroupMult)groupElemPlayer.card).VerifyGoodSolution(groupElemBestSol.card))
                        {
                            continue;
                        }

                        goodCards[j] = true;
                        founds[bs] = groupElemPlayer.card;
                        break;
                    }
                }
                bs++;
            }
        }

        public void ComputeResult()
        {
            int bestCount = levelController.levelPrototype.bestCountPossible;
            moveCount = levelController.GetNbMove();
            // The penalty grows with moves beyond the best count: a best count of 4 and 6 moves
            // pass (6 - 4) / 4 = 0.5 to the conversion.
            movePointCount = PercentOfMaxPntPerLine(((float)moveCount - bestCount) / bestCount);

            time = levelController.timer.GetLastUpdatedTimeSinceStart();
            // Par time is half the timer's maximum, e.g. a maximum of 120 and 90 elapsed give (90
            // - 60) / 60 = 0.5.
            float bestTime = levelController.timer.m_TimeMax / 2f;
            pointTimerCount = PercentOfMaxPntPerLine((time - bestTime) / bestTime);

            AnalyseSolution();
            percentSimplification = GetPercentSimplification();
            // Full simplification gives 1 - 1 = 0, so no penalty.
            nbPointSimplification = PercentOfMaxPntPerLine(1f - percentSimplification);

            nbPntTot = m_MaxPntPerLevel - movePointCount - pointTimerCount - nbPointSimplification;

            // At least one star, plus one for full simplification and one for staying within the
            // best move count.
            starCount = 1 + (WasFullySimplified() ? 1 : 0) + (HadNoUselessMoves() ? 1 : 0);
        }

        private int PercentOfMaxPntPerLine(float _Percent)
        {
            // Scales m_MaxPntPerLine by MathUtility.AsPercent of the ratio and rounds to the
            // nearest int.
            return Mathf.RoundToInt(m_MaxPntPerLine * MathUtility.AsPercent(_Percent));
        }

        private int ComputeNbStars(float _Percent)
        {
            // Scales by four and caps at three: 0.6 gives floor(2.4) = 2, and 0.8 gives 3.
            return Mathf.Min(3, Mathf.FloorToInt(4f * _Percent));
        }
    }
}
