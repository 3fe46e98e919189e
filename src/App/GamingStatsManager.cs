/*
 * Turns each play notification into a log line, and keeps no counts or state of its own. The level
 * methods read only the few fields they print from the LevelController or LevelResult they are
 * given; the other methods print a fixed name.
 */
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities.Log;

namespace TalreLin.Algebra.App
{
	/// <summary>
	/// Play statistics; this build has no analytics service, so each notification is logged.
	/// </summary>
	public class GamingStatsManager
	{
		/// <summary>
		/// A single logger for this type, made with Level.Info, which is the level every method
		/// here logs at.
		/// </summary>
		private readonly Logger logger = LogManager.getLogger(typeof(GamingStatsManager), Level.Info);

		public void NotifyGamePlay()
		{
			logger.Info("GamePlay");
		}

		public void NotifyGameQuit()
		{
			logger.Info("GameQuit");
		}

		public void NotifySelectedOption(string _Option)
		{
			logger.Info("SelectedOption {0}", _Option);
		}

		public void NotifyLevelStart(LevelController _Level)
		{
			logger.Info("LevelStart {0}", _Level.levelPrototype.fullName);
		}

		public void NotifyLevelQuit()
		{
			logger.Info("LevelQuit");
		}

		public void NotifyLevelUndo()
		{
			logger.Info("LevelUndo");
		}

		public void NotifyLevelEnd(LevelResult _Result)
		{
			logger.Info("LevelEnd {0} moves, {1} stars", _Result.moveCount, _Result.starCount);
		}

		public void NotifyLevelReset(LevelResult _Result)
		{
			// Only the name is logged; the result passed in is not read.
			logger.Info("LevelReset");
		}
	}
}
