/*
 * A Chapter is the chapter being played, pointing at one shared ChapterPrototype from the bank.
 */
using UnityEngine;

using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Levels
{
	//--------------------------------------------------------
	
	public class Chapter
	{
		public ChapterPrototype 	prototype;

		public Chapter()
		{}
	}
}
