/*
 * Loads a text asset from Unity Resources inside the folder fixed at construction and returns its
 * text contents.
 */
using UnityEngine;

namespace TalreLin.Algebra.FileLoader
{
	class ResourceFileLoader : IFileLoader
	{
		private readonly string mFolder;
		
		internal ResourceFileLoader(string folder)
		{
			mFolder	= folder;
		}

		public string	ReadFileText(string _Filename) 
		{
			// The path is the folder, a slash and the name. If no asset is found, the cast gives
			// null and reading its text throws.
			var load = (TextAsset)Resources.Load(mFolder + '/' + _Filename);
			return load.text;
		}
	}
}
