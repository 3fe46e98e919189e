/*
 * Player progress is a serializable tree: bundles hold chapters, and chapters hold levels. Each
 * node has a lock state, and stars are summed upward from levels. Lookups by bundle name, chapter
 * index or level name create missing entries on demand. The first chapter added to a bundle and
 * the first level added to a chapter start Opened, and later ones start Locked. Setting a
 * chapter's LockState property pushes the same state onto all its levels. ProgressionManager bumps
 * generation when it resets the progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalreLin.Algebra.Core.Progression
{
    [Serializable]
    public class Progression
    {
        public int generation;
        public string currentBundle;
        public bool practiceUnlocked;

        /// <summary>
        /// Only levels whose state is Completed are counted. Opened and Locked levels add nothing,
        /// across every bundle and chapter.
        /// </summary>
        public int GetCompleteLevelCount()
        {
            var completeLevelCount = 0;

            for (var i = 0; i < bundles.Count; i++)
            {
                Bundle bundle = bundles[i];

                for (var j = 0; j < bundle.chapters.Count; j++)
                {
                    Chapter chapter = bundle.chapters[j];

                    for (var k = 0; k < chapter.levels.Count; k++)
                    {
                        Level level = chapter.levels[k];
                        completeLevelCount += (level.LockState == LockState.Completed) ? 1 : 0;
                    }
                }
            }

            return completeLevelCount;
        }

        public Bundle GetBundle(string bundleName)
        {
            // Returns the first bundle with an equal name, or null when none matches.
            return bundles.FirstOrDefault(bundle => bundle.name == bundleName);
        }

        public Bundle GetOrCreateBundle()
        {
            // Uses currentBundle, which ProgressionLevelBundleUpdater seeds at startup and keeps
            // in step with bundle changes.
            return GetOrCreateBundle(currentBundle);
        }

        public Bundle GetOrCreateBundle(string bundleName)
        {
            Bundle bundle = GetBundle(bundleName);

            if (bundle == null)
            {
                // A new bundle keeps the Locked default from its field initializer and starts with
                // no chapters.
                bundles.Add(new Bundle { name = bundleName, chapters = new List<Chapter>(10) });
                // Last() returns the bundle just appended.
                bundle = bundles.Last();
            }

            return bundle;
        }
        
        public List<Bundle> bundles = new List<Bundle>(5);
        
        [Serializable]
        public class Bundle : IProgressionItem
        {
            public LockState lockState = LockState.Locked;
            public string name;
            public List<Chapter> chapters = new List<Chapter>(5);
    
            //-------------------------- IProgressionItem -----------------------------
    
            public LockState LockState
            {
                get { return lockState; }
                set { lockState = value; }
            }
    
            public int Stars
            {
                // Sums chapter stars, and each chapter sums its level stars.
                get { return chapters.Sum(chapter => chapter.Stars); }
            }

            public Chapter GetOrCreateChapter(int index)
            {
                // Matches on the stored index, not on list position, so chapters may be stored in
                // any order.
                Chapter chapter = chapters.FirstOrDefault(item => item.index == index);

                if (chapter == null)
                {
                    // Only the first chapter created in a bundle starts Opened. For example,
                    // GetOrCreateChapter(3) on an empty bundle makes chapter 3 Opened.
                    var lockState = (chapters.Count == 0) ? LockState.Opened : LockState.Locked;
                    chapters.Add(new Chapter { index = index, lockState = lockState});
                    chapter = chapters.Last();
                }

                return chapter;
            }
			
			/// <summary>
			/// Opens chapter n only when chapter n-1 has lastLevelWon set. It creates either
			/// chapter if it is missing, and chapter 0 is never changed here.
			/// </summary>
			public void VerifyChapterUnlock(int chapter)
			{
				Chapter chap = GetOrCreateChapter(chapter);
				
				if (chapter == 0 || chap.LockState == LockState.Opened)
					return;
				
				// Looking up the previous chapter may create it. The bundle already holds at least
				// one chapter at this point, so a created one starts Locked.
				if (!this.GetOrCreateChapter(chapter - 1).lastLevelWon)
					return;
				
				// Only a Locked chapter moves to Opened, and any other state is left as is. It
				// writes the field, not the LockState property, so the chapter's levels keep their
				// own states.
				if (chap.lockState == LockState.Locked)
					chap.lockState = LockState.Opened;
			}
        }

        [Serializable]
        public class Chapter : IProgressionItem
        {
            public int index;
            public List<Level> levels = new List<Level>(25);
            /// <summary>
            /// Read by VerifyChapterUnlock of the following chapter to decide whether that chapter
            /// opens.
            /// </summary>
            public bool lastLevelWon;
            /// <summary>
            /// Writing this field directly changes only the chapter. Use the LockState property to
            /// cascade the state to its levels.
            /// </summary>
            public LockState lockState;
    
            //-------------------------- IProgressionItem -----------------------------
    
            public LockState LockState
            {
                get { return lockState; }
                set
                {
                    // The chapter's own state is stored first, then every level already in the
                    // list receives the same value.
                    lockState = value;
                    foreach(Level item in levels)
                        item.LockState = value;
                }
            }
    
            public int Stars
            {
                get { return levels.Sum(level => level.Stars); }
            }

            public Level GetOrCreateLevel(string name)
            {
                // Levels are matched by name, so two levels with the same name share one entry.
                Level level = levels.FirstOrDefault(item => item.name == name);

                if (level == null)
                {
                    // Only the first level created in a chapter starts Opened, with zero stars.
                    var lockState = (levels.Count == 0) ? LockState.Opened : LockState.Locked;
                    levels.Add(new Level {name = name, stars = 0, lockState = lockState});
                    level = levels.Last();
                }

                return level;
            }

            /// <summary>
            /// Walks levels in list order and stops at the first Locked one. For example, Opened,
            /// Completed, Locked, Opened returns the second level. It returns null when the list is
            /// empty or the first level is Locked.
            /// </summary>
            public Level FindLastUnlockedLevel()
            {
                Level level = null;

                foreach (var item in levels)
                {
                    if (item.LockState == LockState.Locked)
                        break;

                    level = item;
                }

                return level;
            }    		
        }    	

        [Serializable]
        public class Level : IProgressionItem
        {
            public string name;
            public int stars;
            public LockState lockState;
    
            //-------------------------- IProgressionItem -----------------------------
    
            public LockState LockState
            {
                get { return lockState; }
                set { lockState = value; }
            }
    
            public int Stars
            {
                get { return stars; }
            }

        }
    }
}
