/*
 * Wraps Unity's JsonUtility as the string serializer that AppInstaller binds for the save-file
 * storage.
 */
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.Algebra.App.Storage
{
	public class JsonUtilitySerializor : ISerializor<string>
	{
		public string Serialize(object value)
		{
			return JsonUtility.ToJson(value);
		}

		public TObj Deserialize<TObj>(string data)
		{
			return JsonUtility.FromJson<TObj>(data);
		}
	}
}
