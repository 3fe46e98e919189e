/*
 * Starts a chapter by position in ChapterBank.chapters: it clamps the index, records it, and wraps
 * that prototype in a fresh Chapter.
 */
using TalreLin.Algebra.App;

using Zenject;

namespace TalreLin.Algebra.Core.Levels
{
	public class ChapterManager
	{
		private readonly ChapterBank chapterBank;

		public Chapter 	currentChapter;
		public int		currentChapterId;
		
		public ChapterManager(ChapterBank chapterBank)
		{
			this.chapterBank = chapterBank;
		}

		//---------------------------------------------

		public void	StartChapter( int index )
		{	
			// Only the upper bound is clamped. With 3 chapters, index 7 becomes 2. A negative
			// index is kept, and an empty bank gives -1, so the list access below throws.
			if (index >= chapterBank.GetNbChapter()) index = chapterBank.GetNbChapter()-1;
			
			currentChapterId = index;
			currentChapter = new Chapter();
			currentChapter.prototype = chapterBank.chapters[index];
		}

	}
}
