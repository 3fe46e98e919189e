namespace TalreLin.Algebra.App
{
	/// <summary>
	/// Which features the hosting context offers: standalone, or inside an outside app hub.
	/// </summary>
	public interface IAppContextServiceLayer
	{
		bool CanShowParentArea();
		void GoToParentArea();
		bool CanShowAppsHub();
		bool CanShowOptionsMenu();
		bool CanShowQuitButton();
	}
}
