using TalreLin.Algebra.Utilities.Log;

namespace TalreLin.Algebra.App
{
	/// <summary>
	/// Play statistics; this build has no analytics service, so each notification is logged.
	/// </summary>
	public class GamingStatsManager
	{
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
	}
}
