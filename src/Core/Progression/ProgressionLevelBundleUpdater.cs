/*
 * Keeps the saved current bundle and the level bundle manager in step. At start it either seeds
 * the progression from the manager's current bundle and saves at once, or hands the saved bundle
 * key to the manager. After that it copies each bundle change into the progression until Dispose
 * unsubscribes. The Progression object must already be loaded when Initialize runs, or the first
 * access fails.
 */
using TalreLin.Algebra.Core.Levels;

using Zenject;
using System;


namespace TalreLin.Algebra.Core.Progression
{
	public class ProgressionLevelBundleUpdater : IInitializable, IDisposable
	{
		private readonly LevelBundleManager levelBundleManager;
		private readonly ProgressionManager progressionManager;
		
		public ProgressionLevelBundleUpdater(LevelBundleManager levelBundleManager, ProgressionManager progressionManager)
		{
			this.levelBundleManager = levelBundleManager;
			this.progressionManager = progressionManager;
		}
	
		//-------------------------------------------------------------------------
		// IInitializable

		public void Initialize()
		{
			// An empty or missing key means no bundle has been stored yet. In that case the
			// manager's current key is taken as the starting point.
			if (string.IsNullOrEmpty(progressionManager.Progression.currentBundle))
			{
				progressionManager.Progression.currentBundle = levelBundleManager.GetCurrentLevelBundleKey();
				progressionManager.Save();
			}
			else
			{
				levelBundleManager.SetLevelBundleOrDefault(progressionManager.Progression.currentBundle);
			}

			// The handler is subscribed only after the initial sync above, and the same handler
			// must be removed in Dispose.
			levelBundleManager.OnLevelBundleChange += OnLevelBundleChange;
		}
		
		private void OnLevelBundleChange(string currentBundle)
		{
			// Only the in-memory progression changes here. The new bundle is written to storage on
			// the next Save.
			progressionManager.Progression.currentBundle = currentBundle;
		}
			
		//-------------------------------------------------------------------------
		// IDisposable

		public void Dispose()
		{
			levelBundleManager.OnLevelBundleChange -= OnLevelBundleChange;
		}
	}
}
