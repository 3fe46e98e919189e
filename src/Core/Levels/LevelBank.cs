/*
 * Loads one chapter's JSON text through the bundle manager, parses it with MiniJSON and indexes
 * its "levels" array into a table of levels, each holding its sublevels. The first character of
 * each levelId chooses the level slot, and entries join that slot in file order. LoadChapter must
 * run first, because every lookup reads the parsed map or the table it fills. LoadLevelById finds
 * a level's "config" object and builds a LevelPrototype from it into levelDebug.
 */
using System;
using System.Collections.Generic;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.EquationDecoder;
using MiniJSON;

namespace TalreLin.Algebra.Core.Levels
{
    public class LevelBank
    {
        /// <summary>
        /// Holds a full levelId string such as "23", not just its sublevel part.
        /// </summary>
        public class SubLevelInfo
        {
            public readonly string name;
            public SubLevelInfo(string name)
            {
                this.name = name;
            }
        }

        /// <summary>
        /// Sublevels of one level, in the order their entries appear in the chapter file.
        /// </summary>
        public class LevelInfo
        {
            public readonly List<SubLevelInfo> subLevels = new List<SubLevelInfo>();
        }

        private readonly LevelBundleManager levelBundleManager;
        private readonly EquationCardBank equationCardBank;

        string fileName;
        /// <summary>
        /// Parsed chapter root; null until LoadChapter runs, so every lookup before that throws.
        /// </summary>
        IDictionary<string, object> chapterDataMap;

        public LevelPrototype levelDebug;

        private readonly List<LevelInfo> levelInfos = new List<LevelInfo>();

        public LevelBank(LevelBundleManager levelBundleManager, EquationCardBank equationCardBank)
        {
            this.levelBundleManager = levelBundleManager;
            this.equationCardBank = equationCardBank;
        }

        public void LoadChapter(ChapterPrototype chapter)
        {
            fileName = chapter.file;

            var chapterText = levelBundleManager.ReadChapterText(fileName);

            // The cast yields null if the text is not a JSON object, and the Load call below then
            // throws when it reads "levels".
            chapterDataMap = Json.Deserialize(chapterText) as IDictionary<string, object>;
            Load();
        }

        public void LoadLevelById(string levelId)
        {
            var levelData = FindLevelData(levelId);
            levelDebug = LevelPrototype.BuildFromJson(levelData, fileName, levelId, equationCardBank);
        }

        private IDictionary<string, object> FindLevelData(string levelId)
        {
            // FindLevelIdx returns -1 for an unknown id, which the list indexer rejects with an
            // exception; a known id returns that entry's "config" object.
            return ((chapterDataMap["levels"] as List<object>)[FindLevelIdx(levelId)] as IDictionary<string, object>)["config"] as IDictionary<string, object>;
        }

        public int NbLevels()
        {
            var levels = chapterDataMap["levels"] as List<object>;
            return levels.Count;
        }

        public string FindLevelId(int _LevelIdx)
        {
            var levels = chapterDataMap["levels"] as List<object>;
            return (string)(levels[_LevelIdx] as IDictionary<string, object>)["levelId"];
        }

        /// <summary>
        /// Linear scan that returns the index of the first entry whose levelId matches, or -1 if
        /// none does.
        /// </summary>
        public int FindLevelIdx(string _LevelId)
        {
            var levels = chapterDataMap["levels"] as List<object>;

            int nIdx = 0;
            foreach (object levelObj in levels)
            {
                string sLevelId = (string)(levelObj as IDictionary<string, object>)["levelId"];
                if (sLevelId == _LevelId)
                {
                    return nIdx;
                }
                nIdx += 1;
            }
            return -1;
        }

        private void Load()
        {
            // Clearing first lets a second LoadChapter replace the previous chapter's table
            // instead of adding to it.
            levelInfos.Clear();
            var levels = chapterDataMap["levels"] as List<object>;

            foreach (object levelObj in levels)
            {
                string sLevelId = (string)(levelObj as IDictionary<string, object>)["levelId"];
                // For example, "23" gives level 2, so the table grows to three slots; slots 0 and
                // 1 stay empty if no ids start with 0 or 1.
                int nLevelId = GetLevel(sLevelId);
                while (levelInfos.Count <= nLevelId)
                {
                    levelInfos.Add(new LevelInfo());
                }

                // A sublevel's position is its order among same-level entries in the file, not the
                // value GetSubLevel reads from the second character.
                SubLevelInfo subLevelInfo = new SubLevelInfo(sLevelId);
                levelInfos[nLevelId].subLevels.Add(subLevelInfo);
            }
        }

        public static int GetLevel(string _levelId)
        {
            // Reads only the first character, so levels run 0 to 9; a non-digit makes Int32.Parse
            // throw FormatException.
            return Int32.Parse(_levelId[0].ToString());
        }

        public static int GetSubLevel(string _levelId)
        {
            return Int32.Parse(_levelId[1].ToString());
        }

        public int GetNbLevel()
        {
            return levelInfos.Count;
        }

        public int GetNbSubLevel(int _LevelID)
        {
            // Level numbers past the table give zero sublevels instead of an index error.
            if (_LevelID >= GetNbLevel())
            {
                return 0;
            }
            return levelInfos[_LevelID].subLevels.Count;
        }

        public string GetSubLevelId(int levelId, int subLevelId)
        {
            if (levelInfos == null)
            {
                return null;
            }

            if (levelId >= GetNbLevel())
            {
                return null;
            }

            if (subLevelId >= GetNbSubLevel(levelId))
            {
                return null;
            }

            return levelInfos[levelId].subLevels[subLevelId].name;
        }

        /// <summary>
        /// Returns the same stored levelId as GetSubLevelId.
        /// </summary>
        public string GetSubLevelFilename(int levelId, int subLevelId)
        {
            if (levelId >= GetNbLevel())
            {
                return null;
            }

            if (subLevelId >= GetNbSubLevel(levelId))
            {
                return null;
            }

            return levelInfos[levelId].subLevels[subLevelId].name;
        }

    }
}
