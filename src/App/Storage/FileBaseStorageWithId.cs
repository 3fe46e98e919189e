using VALROVIA.Persistence;

namespace TalreLin.Algebra.App.Storage
{
	/// <summary>
	/// A profile's storage: the same file format as FileBaseDataStorage, tagged with the profile
	/// id.
	/// </summary>
	public class FileBaseStorageWithId : FileBaseDataStorage, IFullDataStorage
	{
		public FileBaseStorageWithId(ObjectFileStorer storer, string id) : base(storer)
		{
			Id = id;
		}

		public string Id { get; }
	}
}
