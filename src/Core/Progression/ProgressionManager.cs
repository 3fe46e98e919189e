/*
 * Owns the single Progression object stored under the "Progression" key. Initialize loads it, or
 * creates an empty one when the key is absent. Save writes it back, and SetState/GetState swap or
 * expose the whole object. Reset replaces it in memory only.
 */
using Zenject;
using TalreLin.Algebra.Core;

using VALROVIA.Core;
using VALROVIA.Persistence;

using TalreLin.AccountServices.Utilities;

namespace TalreLin.Algebra.Core.Progression
{
    public class ProgressionManager : IStateable<Progression>, IInitializable
    {
        public const string StorageKey = "Progression";

        //---------------------------------------------------------------

        private readonly IFullDataStorage storage;

        public Progression Progression { get; private set; }

        //---------------------------------------------------------------

        public ProgressionManager(IFullDataStorage storage)
        {
            this.storage = storage;
        }

        //---------------------------------------------------------------

        public void Initialize()
        {
            Load();
        }

        public void Load()
        {
            // GetOrCreateSafe is reached only when the key exists. Otherwise a new Progression is
            // built and nothing is written.
            this.Progression = storage.HasKey(StorageKey) ? storage.GetOrCreateSafe<Progression>(StorageKey) : new Progression();
        }

        public void Save()
        {
            storage.Set(StorageKey, this.Progression);
        }

        public void Reset ()
        {
            // Only the generation counter is carried over, plus one: generation 2 gives fresh
            // progress with generation 3. Nothing is stored until Save is called.
            int generation = this.Progression.generation + 1;
            this.Progression = new Progression() { generation = generation};
        }

        public void SetState(Progression state)
        {
            this.Progression = state;
            // Unlike Reset, a replaced state is written to storage at once.
            this.Save();
        }

        public Progression GetState()
        {
            return this.Progression;
        }
    }
}
