// Replacement for the outside persistence library: the storage and serializer interfaces the game
// implements and consumes, the stored-state interface, and the account data-storage service that
// writes every registered storage that changed.
using System;
using System.Collections.Generic;
using TalreLin.AccountServices.Storage;
using VALROVIA.Persistence;
using Zenject;

namespace VALROVIA.Persistence
{
    public interface IFullDataStorage
    {
        bool HasKey(string key);
        T GetOrCreateSafe<T>(string key) where T : new();
        void Set(string key, object value);
        bool HasChanges { get; }
        void Save();
    }

    public interface ISerializor<T>
    {
        T Serialize(object value);
        TObj Deserialize<TObj>(T data);
    }

    /// <summary>A profile's stored objects by key.</summary>
    public class DataPersistenceObjectModel
    {
        readonly IDictionary<string, object> data;

        public DataPersistenceObjectModel(IDictionary<string, object> data) { this.data = data; }
        public IDictionary<string, object> GetData() => data;
    }
}

namespace VALROVIA.Core
{
    public interface IStateable<T>
    {
        T GetState();
        void SetState(T state);
        void Reset();
    }
}

namespace TalreLin.AccountServices.Utilities
{
    /// <summary>Placeholder: the game imports this namespace and uses nothing from it.</summary>
    public static class AccountUtilitiesNamespace { }
}

namespace WWTK.Persistence
{
    /// <summary>Placeholder: the game imports this namespace and uses nothing from it.</summary>
    public static class PersistenceNamespace { }
}

namespace TalreLin.AccountServices.Storage
{
    public class DataStorageManager
    {
        readonly List<IFullDataStorage> storages = new List<IFullDataStorage>();

        public void Add(IFullDataStorage storage) { storages.Add(storage); }
        public void Remove(IFullDataStorage storage) { storages.Remove(storage); }

        /// <summary>Writes every registered storage that changed since it was last written.</summary>
        public void PersistChanges()
        {
            foreach (var storage in storages)
            {
                if (storage.HasChanges) { storage.Save(); }
            }
        }
    }

    /// <summary>Registers a storage with the manager while its context lives.</summary>
    public class DataStorageManagerAdderAndRemover : IInitializable, IDisposable
    {
        readonly IFullDataStorage storage;
        readonly DataStorageManager manager;

        public DataStorageManagerAdderAndRemover(IFullDataStorage storage, DataStorageManager manager)
        {
            this.storage = storage;
            this.manager = manager;
        }

        public void Initialize() { manager.Add(storage); }
        public void Dispose() { manager.Remove(storage); }
    }
}
