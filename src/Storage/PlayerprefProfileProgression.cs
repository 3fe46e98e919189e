using System;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Progression;

namespace TalreLin.Algebra.Storage
{
	/// <summary>
	/// A player slot's progress as the old version saved it in its preferences: for each chapter,
	/// in order, its levels with their stars and whether they were won.
	/// </summary>
	[Serializable]
	public class PlayerprefProfileProgression
	{
		[Serializable]
		public class LevelStatus
		{
			public string levelId;
			public int stars;
			public bool won;
		}

		[Serializable]
		public class ChapterStatus
		{
			public bool lastLevelWon;
			public List<LevelStatus> levels = new List<LevelStatus>();
		}

		public string levelDesign = "AppStore";
		public bool practiceUnlocked;
		public List<ChapterStatus> chapters = new List<ChapterStatus>();

		/// <summary>
		/// The same progress in the current shape: won levels with their stars, the level after a
		/// won one opened, and each chapter after a finished one opened.
		/// </summary>
		public Progression Export()
		{
			var lProgression = new Progression { currentBundle = levelDesign, practiceUnlocked = practiceUnlocked };
			Progression.Bundle lBundle = lProgression.GetOrCreateBundle(levelDesign);
			for (int c = 0; c < chapters.Count; c++)
			{
				Progression.Chapter lChapter = lBundle.GetOrCreateChapter(c);
				lChapter.lastLevelWon = chapters[c].lastLevelWon;
				bool lPreviousWon = false;
				foreach (LevelStatus lStatus in chapters[c].levels)
				{
					Progression.Level lLevel = lChapter.GetOrCreateLevel(lStatus.levelId);
					if (lStatus.won)
					{
						lLevel.LockState = LockState.Won;
						lLevel.stars = lStatus.stars;
					}
					else if (lPreviousWon)
					{
						lLevel.LockState = LockState.Opened;
					}
					lPreviousWon = lStatus.won;
				}
				lBundle.VerifyChapterUnlock(c);
			}
			return lProgression;
		}
	}
}
