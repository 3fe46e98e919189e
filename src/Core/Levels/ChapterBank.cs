/*
 * Loads every chapter definition once at startup. Initialize asks the level bundle manager for the
 * chapter bank text and parses it as a JSON array. It builds one ChapterPrototype per entry, in
 * file order, into the public list that ChapterManager indexes by position.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using Zenject;
using VALROVIA.Persistence;

namespace TalreLin.Algebra.Core.Levels
{
	public class ChapterBank : IInitializable
	{
		private readonly LevelBundleManager levelBundleManager;
		public readonly List<ChapterPrototype> chapters = new List<ChapterPrototype>();
		
		public ChapterBank(LevelBundleManager levelBundleManager)
		{
			this.levelBundleManager = levelBundleManager;
		}

		public int GetNbChapter()
		{
			return chapters.Count;
		}

		//------------------------------------------

		public void Initialize()
		{ 
			// The cast needs the top level of the text to be a JSON array, and the cast on each
			// item needs an object; any other shape throws here.
			List<object>	LLvl = (List<object>)Json.Deserialize(levelBundleManager.LoadChapterBankData());

			for ( int i = 0; i < LLvl.Count; i ++)
			{
				ChapterPrototype	chapter = ChapterPrototype.BuildFromJson((IDictionary<string,object>)(LLvl[i]));
								
				chapters.Add(chapter);
			}
		}
	}
}
