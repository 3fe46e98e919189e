using VALROVIA.Persistence;

namespace TalreLin.Algebra.App.Storage
{
	/// <summary>
	/// A profile's storage: the same file format as FileBaseDataStorage, in the file of the
	/// profile whose id is given.
	/// </summary>
	public class FileBaseStorageWithId : FileBaseDataStorage, IFullDataStorage
	{
		public FileBaseStorageWithId(ObjectFileStorer storer, string id) : base(storer)
		{
		}
	}
}
