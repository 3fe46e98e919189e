/*
 * Turns key=value lines into a dictionary, skipping blank lines and lines starting with # or //. A
 * line without '=' is logged and skipped, and a repeated key throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TalreLin.Algebra.Localization
{
	public class TranslationParser
	{
		internal static Dictionary<string, string> parse(string text)
		{
			var translations		= new Dictionary<string, string>();

			using ( var reader = new StringReader(text) )
			{
				while ( true )
				{
					string line = reader.ReadLine();
					if ( line == null )
					{
						break;
					}
					if ( line.StartsWith("#") || line.StartsWith("//") || line.Trim().Length == 0)
					{
						continue;
					}
					// Splits at the first '=' only, so values may contain '='. Keys are not
					// trimmed, so "a = b" gives the key "a ".
					var parts		= line.Split(SEP, 2);
					if ( parts.Length != 2 )
					{
						Debug.Log("Failed to parse <"+line+">");
						continue;
					}
					if ( translations.ContainsKey(parts[0]) )
					{
						throw new Exception("Duplicated key "+parts[0]);
					}
					// A literal backslash followed by n in a value becomes a real newline.
					translations.Add(parts[0], parts[1].Replace("\\n", "\n"));
				}
			}
			
			return translations;
		}
		
		private static readonly char[] SEP 			= new []{ '=' };

	}
}
