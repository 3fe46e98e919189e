namespace TalreLin.Algebra.App
{
	public static class AppContextLayerHelper
	{
		/// <summary>
		/// Set by the app installer before any scene runs.
		/// </summary>
		public static IAppContextServiceLayer implementation;
	}
}
