/*
 * Identifies which of four applications is installed in a folder and removes its stored settings
 * during uninstall. The constructor makes sure the folder ends in a backslash and runs App_Select.
 * App_Select probes for IEB.EXE, UPL.EXE, WELSALIX.EXE and IRD.EXE in that order; the first hit
 * sets its flag, and Do_Init fills the key, options folder and display name. Action_DeleteOptions
 * relies on those fields and does nothing when no executable matched. Otherwise it clears the Temp
 * folder, asks once whether to delete the settings of each user profile that has them, and removes
 * the SendTo shortcut.
 */
namespace IRD_Setup_Data
{
	using System;
	using System.IO; 
	using My;

	public class IRD_App_Data
	{
		#region public
		/// <summary>
		/// Install folder plus the app key, e.g. C:\Prog\ with UPL.EXE gives C:\Prog\UPL; it stays
		/// null when no executable is found, which makes Action_DeleteOptions return at once.
		/// </summary>
		public string strAppOptionsFolder = null;
		/// <summary>
		/// Display name that strSendToFileName builds the shortcut name from.
		/// </summary>
		public string strGlobalApplName = null;
		#endregion

		#region protected
		protected string _strAppKey;
		private string _strInstallFolder;
		#endregion

		#region public
		/// <summary>
		/// At most one of these flags is true after construction; App_Select sets them.
		/// </summary>
		public bool IsIeb = false;
		public bool IsUpl = false;
		public bool IsWelsalix = false;
		public bool IsIrd = false;
		#endregion
		
		#region constructor
		public IRD_App_Data (string strInstallFolder) 
		{
			this._strInstallFolder = strInstallFolder;
			// Later code appends file and folder names directly, so the trailing separator is
			// required.
			if (!this._strInstallFolder.EndsWith("\\")) 
			{
				this._strInstallFolder += "\\";
			}
			App_Select();
		}
		#endregion

		#region private
		private bool App_Select()
		{
			// Flags are reset first so a repeated call cannot leave an earlier match set.
			IsIeb = false;
			IsUpl = false;
			IsWelsalix = false;
			IsIrd = false;
			if (StringHelper.IsEmpty(_strInstallFolder)) 
			{
				return false;
			}
			// The order of checks sets priority: a folder holding both IEB.EXE and IRD.EXE is
			// treated as IEB.
			if (CFile.sExists(_strInstallFolder + "IEB.EXE")) 
			{
				IsIeb = true;
				return Do_Init();
			}
			else
			{
				if (CFile.sExists(_strInstallFolder + "UPL.EXE"))
				{
					IsUpl = true;
					return Do_Init();
				}
				else
				{
					if (CFile.sExists(_strInstallFolder + "WELSALIX.EXE"))
					{
						IsWelsalix = true;
						return Do_Init();
					}
					else
					{
						if (CFile.sExists(_strInstallFolder + "IRD.EXE"))
						{
							IsIrd = true;
							return Do_Init();
						}
					}
				}
			}
			
			// No known executable: the fields stay null, and the constructor ignores this result.
			return false;
		}
		#endregion

		#region public
		public void Action_DeleteOptions()
		{
			try
			{
				if (StringHelper.IsEmpty(strAppOptionsFolder)) 
				{
					return;
				}
				// The Temp folder is removed without asking, before the settings question.
				string strTemp = this._strInstallFolder + "Temp";

				if (CDir.sExist(strTemp))
				{
					CDir.sDelete(strTemp);
				}


				string strConfig_OLD = GetConfigFolder ();
				string [] strUser = null;
				// strUser and strConfigs are index-aligned and filled only up to the first null
				// entry, which is why both loops below stop at the first empty element.
				string [] strConfigs = GetOtherUsersFolder(strConfig_OLD, ref strUser);
		
				// When the current user name is not part of the local settings path, or no profile
				// has the folder, no question is shown and only Temp and the shortcut are deleted.
				if (strConfigs != null && strConfigs.Length > 0 && strUser != null && strUser.Length > 0)
				{
					string strShow = null;
					for (int i=0;i<strUser.Length;i++) 
					{
						if (StringHelper.IsEmpty(strUser[i])) 
						{
							break;
						}
						// strShow starts null; string concatenation treats null as empty, so the
						// first line is just the first user label.
						strShow += strUser[i] + "\n";
					}
		

					bool bDelete = MesBox.sAskQuestion(
						"Möchten Sie den Ordner mit den Einstellungen des Centers löschen?\n\n" + strShow + 

						"\nJa:\n Die Einstellungen löschen.\n" +
						"Nein:\n Die Einstellungen bleiben gespeichert.\n" +
						" Wird eine neue Version installiert, werden die Einstellungen von dieser Importiert.\n\n\n" +
						"Diese Frage wird ebenfalls beim Installieren einer neueren Version des Centers gestellt,\n" +
						"wenn die Einstellungen der vorheringen Version korrekt waren, wählen Sie bitte \"Nein\"\n\n" +
						"Das Löschen alle Benutzer ist nur möglich, wenn Sie über Administrator Rechte verfügen!\n\n",

						"Aktuelle Einstellung des Center löschen?");

					if (bDelete)
					{
						// The options folder under the install folder is deleted first, then each
						// profile's settings folder.
						CDir.sDelete (this.strAppOptionsFolder);

						string strError = "";
						for (int i=0;i<strConfigs.Length;i++)
						{
							if (StringHelper.IsEmpty(strConfigs[i])) 
							{
								break;
							}
							// CDir.sDelete has already shown the exception; the user label is
							// collected here for one summary of failures.
							if (!CDir.sDelete (strConfigs[i])) 
							{
								strError += strUser[i] + "\n";
							}
						}

		
						if (strError != "")
						{
							MesBox.sShowInfo(
								"Zum Löschen der Einstellungen :\n" + strError +
								"\nsind Ihre Rechte nicht ausreichend!\n",
								"Administrator Rechte erforderlich!");
						}

						MesBox.sShowInfo("Auf Ihrem Rechner befindet sich noch das Cache Verzeichnis des Center.\n" +
							"Wenn Sie keine neue Version des Center mehr installieren möchten,\n" +
							"sollten Sie dieses Verzeichnis ebenfalls löschen.\n\n" + 
							"Im Laufe der Zeit kann dieses Verzeihnis mehrere GB groß werden!\n\n" +
							"==== Achtung: ====\nDer Löschvorgang kann je nach Größe des Cache Stunden dauern!\n",
							"Hinweis: Cache des Center löschen");				
					}
				}

				// Runs whether or not the user agreed, so the SendTo shortcut is removed on every
				// uninstall that found an app.
				string strSendToFile = Environment.GetFolderPath(Environment.SpecialFolder.SendTo) + 
					"\\" + strSendToFileName;
				CFile.sDelete(strSendToFile);

			}
			catch (Exception exc) 
			{
				// Errors are shown and swallowed, so the uninstall itself continues.
				MesBox.sShowInfo("Beim Deinstallieren der vorherigen Version des Center\n" +
							"ist ein Fehler aufgetreten:\n" + exc.Message, "Hinweis");
			}

		}
		#endregion

		#region private
		public string strSendToFileName
		{
			get
			{
				// E.g. a display name of Remote Documents yields "0 Remote Documents.LNK".
				return "0 " + this.strGlobalApplName + ".LNK";
			}
		}
		
		/// <summary>
		/// Dispatches on the flag App_Select has just set; returns false only if no flag is set.
		/// </summary>
		private bool Do_Init ()
		{

				if (IsIeb) 
				{
					return IEB();
				}
				else
				{
					if (IsUpl) 
					{
						return UPL();
					}
					else 
					{
						if (IsWelsalix) 
						{
							return WELSALIX();
						}
						else 
						{
							if (IsIrd) 
							{
								return IRD();
							}
						}
					}
				}
						
			
			return false;
		}
		/// <summary>
		/// This and the next three setters fill the same three fields from a fixed key and display
		/// name and report success.
		/// </summary>
		private bool IEB ()
		{
			_strAppKey = "IEB";
			strAppOptionsFolder = this._strInstallFolder + this._strAppKey;
			strGlobalApplName = "garviTra.de";
			return true;
		}

		private bool UPL ()
		{
			_strAppKey = "UPL";
			strAppOptionsFolder = this._strInstallFolder + this._strAppKey;
			strGlobalApplName = "TALVORIX ProfiLine";
			return true;
		}

		private bool WELSALIX ()
		{
			_strAppKey = "WELSALIX";
			strAppOptionsFolder = this._strInstallFolder + this._strAppKey;
			strGlobalApplName = "Plan(&)Co Ihr Baubüro bei WELSALIX";
			return true;
		}

		
		private bool IRD ()
		{
			_strAppKey = "IRD";
			strAppOptionsFolder = this._strInstallFolder + this._strAppKey;
			strGlobalApplName = "Remote Documents";
			return true;
		}

		
		/// <summary>
		/// Builds the current user's settings path from the install folder's last name, e.g.
		/// ...\Programs\Center\ gives &lt;LocalAppData&gt;\Dorvirex\Center. The trailing backslash
		/// is stripped first because Path.GetFileName would otherwise return an empty string.
		/// </summary>
		protected string GetConfigFolder()
		{
			string strFolder_reduced = this._strInstallFolder;
			if (strFolder_reduced.EndsWith("\\"))
			{
				strFolder_reduced = strFolder_reduced.Substring(0, strFolder_reduced.Length -1);
			}
			string strFolderName = Path.GetFileName (strFolder_reduced);

			return
				Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
				"\\Dorvirex\\" +
				strFolderName;
		}
		
		/// <summary>
		/// Finds the same settings folder in every user profile by swapping the current user name
		/// in the path. With C:\USERS\ANNA\APPDATA\LOCAL\DORVIREX\CENTER and user ANNA, the first
		/// part is C:\USERS\ and the second APPDATA\LOCAL\DORVIREX\CENTER. The name is matched as a
		/// whole folder between separators, so user USER is not found inside USERS. Everything is
		/// uppercased so the match ignores case. Returns
		/// null if the user name is not in the path, no profile has the folder, or an error occurs.
		/// </summary>
		protected string [ ] GetOtherUsersFolder (string strConfigFolder, ref string [ ] strUser)
		{
			try
			{
				// Only the trailing part of each returned path comes from this uppercased string;
				// the profile folder part keeps the case returned by GetDirectories.
				strConfigFolder = strConfigFolder.ToUpper();
				string strActualUser = Environment.UserName.ToUpper();
				int i = strConfigFolder.IndexOf (Path.DirectorySeparatorChar + strActualUser + Path.DirectorySeparatorChar);
				if (i == -1)
				{
					return null;
				}
				string strFirstPart = strConfigFolder.Substring (0, i + 1);
				string strSecondPart = strConfigFolder.Substring(i + strActualUser.Length + 2);
				string [ ] strUserFolders = Directory.GetDirectories (strFirstPart);
				if (strUserFolders == null || strUserFolders.Length == 0)
				{
					return null;
				}

				// Both arrays are sized for every profile folder; slots at or past iCount stay
				// null.
				strUser = new string [strUserFolders.Length];

				string [ ] strFolder = new string[strUserFolders.Length];
				int iCount = 0;
				for (i=0;i<strUserFolders.Length;i++)
				{
					string strPath = strUserFolders[i] + "\\" + strSecondPart;
					if (Directory.Exists(strPath)) 
					{
						// This label is what Action_DeleteOptions lists in its prompt and in its
						// failure message.
						strUser[iCount] = "Benutzer: " + Path.GetFileName(strUserFolders[i]);
						strFolder[iCount] = strPath;
						iCount++;
					}
				}
				if (iCount > 0) 
				{
					return strFolder;
				}

				
			}
			catch
			{
				// Any exception, such as access denied while listing profiles, shows a Yes/No box
				// whose answer is ignored, and then null is returned.
				MesBox.sAskQuestion("Folder other User ERROR","Debug Mode");
			}
			return null;
		}

		#endregion

	}
}
