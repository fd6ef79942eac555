/*
 * Static file and directory helpers that turn I/O exceptions into an information box naming the
 * current user plus a false result, so callers branch on a bool instead of catching.
 */
using System; 
using System.IO;

namespace My
{
	#region CFile
	public class CFile
	{
		public static bool sExists (string strFileName) 
		{
			// Empty or blank names return false without touching the file system.
			if (StringHelper.IsEmpty(strFileName)) 
			{
				return false;
			}

			try 
			{
				FileInfo oFile = new FileInfo(strFileName);
				if ( oFile.Exists ) 
				{
					return true;
				}
			}

			catch(Exception exc) 
			{
				MesBox.sShowInfo("Fehler:\nUser \"" + Environment.UserName + "\" \n" + exc.Message,
					"Prüfen ob Datei vorhanden ist");
			}
			return false;
		}

		public static bool sDelete (string strFileName)
		{
			try 
			{
				// File.Delete does not throw for a file that does not exist, so a missing file
				// also returns true.
				File.Delete(strFileName);
				return true;
			}

			catch(Exception exc) 
			{
				MesBox.sShowInfo("Fehler:\nUser \"" + Environment.UserName + "\" \n" + exc.Message,
					"Datei löschen");
			}
			return false;
		}


		
	}
	#endregion




	#region Directory
	public class CDir
	{
		public static bool sExist (string strDir) 
		{
			try 
			{
				// Any exception from the check is shown and reported as false, the same as a
				// missing directory.
				return Directory.Exists(strDir);
			}

			catch(Exception exc) 
			{
				MesBox.sShowInfo("Fehler:\nUser \"" + Environment.UserName + "\" \n" + exc.Message,
					"Prüfen ob Verzeichnis vorhanden ist");
			}
			return false;
		}
		
		public static bool sDelete (string strPath) 
		{
			try
			{
				// A missing directory counts as success; an existing one is deleted with all its
				// contents.
				if (Directory.Exists(strPath)) 
				{
					Directory.Delete(strPath,true);
				}
				return true;
			}
			catch(Exception exc) 
			{
				MesBox.sShowInfo("Fehler:\nUser \"" + Environment.UserName + "\" \n" + exc.Message,
					"Delete Folder");
			}
			return false;

		}
	}
	#endregion

}
