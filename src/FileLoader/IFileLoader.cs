namespace TalreLin.Algebra.FileLoader
{
	public interface IFileLoader
	{
		/// <summary>
		/// The text of a level file, named without its extension.
		/// </summary>
		string ReadFileText(string _Filename);
	}
}
