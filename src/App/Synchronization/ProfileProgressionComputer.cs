namespace TalreLin.Algebra.App.Synchronization
{
    using TalreLin.Algebra.Core.Progression;
    using VALROVIA.Persistence;

    /// <summary>
    /// This struct holds the progression of a profile.
    /// Progression is in generation, and nb of complete levels.
    /// </summary>
    [System.Serializable]
    public struct ProfileProgression : System.IComparable< ProfileProgression >
    {
        /// <summary>
        /// The generation of levels
        /// </summary>
        public int generation;
        /// <summary>
        /// The number of level that are complete
        /// </summary>
        public int levelsComplete;
        /// <summary>
        /// The total number of levels
        /// </summary>
        public int totalLevels;

        /// <summary>
        /// Get the percentage of levels done
        /// </summary>
        public float Percentage
        {
            get
            {
                // Example: 50 complete of 200 gives 0.25. With totalLevels 0 the float division
                // gives NaN or infinity rather than throwing.
                return (float)levelsComplete / totalLevels;
            }
        }

        /// <summary>
        /// Compare two <see cref="ProfileProgression"/> objects by comparing their levels complete.
        /// </summary>
        /// <param name="other">The other <see cref="ProfileProgression"/> to compare with.</param>
        /// <returns>Returns an int, 0 = objects are equal, less than 0 = this object has fewer levels complete than the other object, greater than 0 = this object has more levels complete than the other object.</returns>
        public int CompareTo(ProfileProgression other)
        {
            // Only completed levels count; generation and total are ignored, so two profiles at
            // different generations can compare equal.
            return this.levelsComplete.CompareTo(other.levelsComplete);
        }
    }

    /// <summary>
    /// Used to compute the progression of a profile.
    /// </summary>
    public class ProfileProgressionCalculator
    {
        /// <summary>
        /// Compute the progression of a model.
        /// </summary>
        /// <param name="dataModel">The model.</param>
        /// <returns>The progression</returns>
        public ProfileProgression Compute(DataPersistenceObjectModel dataModel)
        {
            Progression lProgression;
            object endUserData;
            bool found = dataModel.GetData().TryGetValue("Progression", out endUserData);
            // A missing key, or a value that is not a Progression, yields an empty Progression
            // instead of failing.
            lProgression = found ? endUserData as Progression : new Progression();
            lProgression = lProgression ?? new Progression();
            var result = new ProfileProgression()
            {
                generation = lProgression.generation,
                levelsComplete = lProgression.GetCompleteLevelCount(),
                totalLevels = 200
            };
            return result;
        }

    }
}
