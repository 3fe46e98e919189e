using System.Collections.Generic;
using System.Text;

namespace TalreLin.Algebra.Utilities
{
	public static class StringUtility
	{
		public static string RemoveAllWhite(string _Str)
		{
			var lResult = new StringBuilder();
			foreach (char c in _Str)
			{
				if (!char.IsWhiteSpace(c))
				{
					lResult.Append(c);
				}
			}
			return lResult.ToString();
		}

		/// <summary>
		/// Splits "type(inside)outside" at the first bracket and its matching close; false when the
		/// text has no bracket or the bracket is not closed.
		/// </summary>
		public static bool FindBracketBloc(ref string _Type, ref string _Inside, ref string _Outside, string _Src)
		{
			int lOpen = _Src.IndexOf('(');
			if (lOpen < 0)
			{
				return false;
			}

			int lDepth = 0;
			for (int i = lOpen; i < _Src.Length; i++)
			{
				if (_Src[i] == '(')
				{
					lDepth++;
				}
				else if (_Src[i] == ')' && --lDepth == 0)
				{
					_Type = _Src.Substring(0, lOpen);
					_Inside = _Src.Substring(lOpen + 1, i - lOpen - 1);
					_Outside = _Src.Substring(i + 1);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The parameters of a bloc: the text split at the commas outside any bracket.
		/// </summary>
		public static List<string> FindParam(string _Inside)
		{
			var lParams = new List<string>();
			int lDepth = 0;
			int lStart = 0;
			for (int i = 0; i < _Inside.Length; i++)
			{
				char c = _Inside[i];
				if (c == '(')
				{
					lDepth++;
				}
				else if (c == ')')
				{
					lDepth--;
				}
				else if (c == ',' && lDepth == 0)
				{
					lParams.Add(_Inside.Substring(lStart, i - lStart));
					lStart = i + 1;
				}
			}
			if (_Inside.Length > 0)
			{
				lParams.Add(_Inside.Substring(lStart));
			}
			return lParams;
		}
	}
}
