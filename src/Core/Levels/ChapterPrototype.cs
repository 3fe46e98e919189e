/*
 * ChapterPrototype describes one chapter as read from JSON. The private constructor forces
 * creation through BuildFromJson or ReadJsonText. Both fill the fields from one dictionary and
 * keep the whole entry, re-serialized, in text.
 */
using TalreLin.Algebra;
using MiniJSON;
using System.Collections.Generic;

namespace TalreLin.Algebra.Core.Levels
{
	public class ChapterPrototype
	{
		public string file;
		public int maxStars;
		public int starsToUnlock;
		private string text;
		public string backgroundImage;
		
		//------------------------------------------
		
		private ChapterPrototype()
		{
		}
		
		//------------------------------------------
		
		public static ChapterPrototype BuildFromJson(IDictionary<string,object> data)
		{
			ChapterPrototype level = new ChapterPrototype(); 
			
			level.SetDataFromJson(data);
			
			return level;
		}
		
		//------------------------------------------
		
		public static ChapterPrototype ReadJsonText(string data)
		{
			// The parsed text must be a single JSON object, or the cast throws.
			return BuildFromJson((IDictionary<string,object>)(Json.Deserialize(data)));
		}

		public static string TheResName = null;
		public static string TheChapTxt = null;
		//------------------------------------------
		
		private void SetDataFromJson( IDictionary<string,object> data ) 
		{
			// The raw entry is kept as JSON before any field is read, so unknown keys survive in
			// text.
			text 				= Json.Serialize( data );
		
			// Each of these keys must be present, because a missing key makes the dictionary
			// indexer throw.
			backgroundImage 	= (string)data["backgroundImage"];
			// These casts rest on the parser giving whole numbers as int, as the level decoder does.
			maxStars 			= (int)data["nbMaxStars"];
			starsToUnlock 		= (int)data["nbStarsToUnlock"];
			file 				= (string)data["file"];
		}

	}
}
