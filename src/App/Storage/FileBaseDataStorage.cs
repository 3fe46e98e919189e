using System;
using System.Collections.Generic;

namespace TalreLin.Algebra.App.Storage
{
	/// <summary>
	/// Objects by key in one file. Each value is kept as its own serialized text, since the
	/// serializer handles one plain object at a time, and is read back as the type asked for.
	/// </summary>
	public class FileBaseDataStorage
	{
		[Serializable]
		private class Entries
		{
			public List<string> keys = new List<string>();
			public List<string> values = new List<string>();
		}

		private readonly ObjectFileStorer storer;
		private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
		private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

		public FileBaseDataStorage(ObjectFileStorer storer)
		{
			this.storer = storer;
			Entries lEntries = storer.Read<Entries>();
			for (int i = 0; lEntries != null && i < lEntries.keys.Count; i++)
			{
				texts[lEntries.keys[i]] = lEntries.values[i];
			}
		}

		public bool HasChanges { get; private set; }

		public bool HasKey(string key)
		{
			return objects.ContainsKey(key) || texts.ContainsKey(key);
		}

		public T GetOrCreateSafe<T>(string key) where T : new()
		{
			if (!objects.TryGetValue(key, out object lValue))
			{
				lValue = texts.TryGetValue(key, out string lText) ? storer.Serializer.Deserialize<T>(lText) : new T();
				objects[key] = lValue;
			}
			return (T)lValue;
		}

		public void Set(string key, object value)
		{
			objects[key] = value;
			HasChanges = true;
		}

		public void Save()
		{
			var lEntries = new Entries();
			foreach (KeyValuePair<string, object> lPair in objects)
			{
				texts[lPair.Key] = storer.Serializer.Serialize(lPair.Value);
			}
			foreach (KeyValuePair<string, string> lPair in texts)
			{
				lEntries.keys.Add(lPair.Key);
				lEntries.values.Add(lPair.Value);
			}
			storer.Write(lEntries);
			HasChanges = false;
		}
	}
}
