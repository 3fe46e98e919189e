using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	public static class TextureUtility
	{
		/// <summary>
		/// Reads an image kept as a bytes resource into a new texture; a missing resource leaves
		/// the texture null.
		/// </summary>
		public static void LoadFromBytes(ref Texture2D _Tex, string _Path)
		{
			var lAsset = Resources.Load(_Path) as TextAsset;
			if (lAsset == null)
			{
				_Tex = null;
				return;
			}

			_Tex = new Texture2D(2, 2);
			_Tex.LoadImage(lAsset.bytes);
			_Tex.name = _Path;
		}

		/// <summary>
		/// A texture made from bytes is not an asset, so it is destroyed here by hand.
		/// </summary>
		public static void DestroyTexture(ref Texture2D _Tex)
		{
			if (_Tex != null)
			{
				Object.Destroy(_Tex);
			}
			_Tex = null;
		}
	}
}
