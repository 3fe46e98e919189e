using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	public static class UrlUtility
	{
		/// <summary>
		/// Opens the link in the system browser; the title and flag are for an in-app browser,
		/// which this build has not.
		/// </summary>
		public static void OpenUrl(string _Url, string _Title, bool _External)
		{
			Application.OpenURL(_Url);
		}
	}
}
