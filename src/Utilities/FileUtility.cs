/*
 * Static helpers that read and write text files in a Data folder next to the application, with
 * paths normalised to forward slashes. Each file method joins the name onto GetExternDataPath by
 * default. When the flag is false, the name is used as given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TalreLin.Algebra.Utilities {
	public class FileUtility {
		/// =========================================================================================
		public static string GetExternDataPath() {
			// On macOS, dataPath lies inside the .app bundle's Contents folder, so going up two
			// levels reaches the folder holding the bundle. On Windows, going up one level from
			// the _Data folder reaches the folder beside the executable.
			string tPath;
			// En fonction de la plateforme
			if ( Application.dataPath.Contains( ".app" ) )
			{
			    // sur macintosh
				tPath=Application.dataPath+"/../../Data";
			}
			else
			{
				// sur Windows
				tPath=Application.dataPath+"/../Data";
			}
			return ConvertFilePathToResourcePath(tPath);
		}
		/// =========================================================================================
		internal static string ConvertFilePathToResourcePath( string _path )
		{
			// Turns every backslash into a forward slash, so Windows paths match the form used
			// elsewhere.
			return _path.Replace("\\", "/");
		}
		/// =========================================================================================
		public static string[] ListDirectoryFiles( string DirName )
		{
			// Lists only files directly in the folder, not in subfolders.
			string[] lT=System.IO.Directory.GetFiles( DirName );
            for(int i=0;i<lT.Length;i++){ lT[i]=ConvertFilePathToResourcePath(lT[i]); }
			return lT;
		}
		/// =========================================================================================
		public static void SaveTxtInFile(string _Txt, string _FileName, bool InExternDataPath=true)
		{
			string tPath;
			if (InExternDataPath) { tPath=GetExternDataPath()+"/"+_FileName; } else { tPath=_FileName; }    
            // Replaces any existing content of the file.
            using(StreamWriter tSW=new StreamWriter(tPath))
            {	
	            tSW.Write(_Txt); 
            }	
		}
		/// =========================================================================================
		public static void AppendLinesToFile(List<string> _Lines, string _FileName, bool InExternDataPath=true)
		{
			string tPath;
			if (InExternDataPath) { tPath=GetExternDataPath()+"/"+_FileName; } else { tPath=_FileName; }    
			// Creates the file if it is missing; otherwise each line is added at the end.
			using (StreamWriter tSW = File.AppendText(tPath)) 
    		{
    			foreach (string tLn in _Lines)
    			{
		            tSW.WriteLine(tLn); 
    			}
	            tSW.Flush(); 
            }	
		}
		/// =========================================================================================
		public static string LoadFileInTxt(string _FileName, bool InExternDataPath=true)
		{
			string tPath;
			if (InExternDataPath) { tPath=GetExternDataPath()+"/"+_FileName; } else { tPath=_FileName; }    
            using(StreamReader tSR=new StreamReader(tPath))
            {	
	            // Reads the whole file into one string; a missing file throws when the reader
	            // opens.
	            return tSR.ReadToEnd(); 
            }	
		}
		/// =========================================================================================
	}
}
