using System.IO;
using VALROVIA.Persistence;

namespace TalreLin.Algebra.App.Storage
{
	/// <summary>
	/// Reads and writes one object graph in one file through a serializer.
	/// </summary>
	public class ObjectFileStorer
	{
		private readonly string path;

		public ObjectFileStorer(ISerializor<string> serializer, string path)
		{
			Serializer = serializer;
			this.path = path;
		}

		public ISerializor<string> Serializer { get; }

		public string GetPath(bool createDirectory)
		{
			if (createDirectory)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
			}
			return path;
		}

		public void Write(object value)
		{
			File.WriteAllText(GetPath(true), Serializer.Serialize(value));
		}

		/// <summary>
		/// Null when the file does not exist yet.
		/// </summary>
		public T Read<T>() where T : class
		{
			return File.Exists(path) ? Serializer.Deserialize<T>(File.ReadAllText(path)) : null;
		}
	}
}
