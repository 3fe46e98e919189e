using System.IO;
using UnityEngine;

namespace TalreLin.Algebra.App.Storage
{
	public static class StorageUtility
	{
		/// <summary>
		/// The app settings file; its presence also marks the legacy migration as done.
		/// </summary>
		public static string GetAppSavePath()
		{
			return Path.Combine(Application.persistentDataPath, "AppStatus.json");
		}

		/// <summary>
		/// Each profile saves in a folder of its own, named by its id ("auto" is the local user).
		/// </summary>
		public static string GetProfileSavePath(string _ProfileId)
		{
			return Path.Combine(Application.persistentDataPath, "Profiles", _ProfileId, "Progression.json");
		}
	}
}
