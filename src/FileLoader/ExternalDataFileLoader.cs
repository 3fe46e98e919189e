/*
 * Reads a named text file through FileUtility, always appending ".txt" to the given name first.
 */
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.FileLoader
{
	class ExternalDataFileLoader : IFileLoader
	{
		public string ReadFileText(string _Filename)
		{
			return FileUtility.LoadFileInTxt(_Filename+".txt", true);
		}
	}
}
