/*
 * Uninstalls against a throwaway tree of install and profile folders under a fresh root, then
 * checks which message boxes came up and which files and folders are gone. Each xUnit test gets
 * its own instance, so the constructor makes a new root and install folder, and it points
 * XDG_DATA_HOME at the current user's APPDATA inside that tree. Create lays out the files a test
 * needs, and Uninstall runs the installer while a background thread answers the boxes. Dispose
 * removes the root and the link at the file system root.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using IRD_Setup_Data;
using Xunit;

namespace Install_BriteVel.Tests
{
	/// <summary>
	/// Runs the installer as its host does, on an uppercase profile tree under the file system's
	/// root (see the README: needs root), and answers its message boxes from a background thread.
	/// </summary>
	public class UninstallTests : IDisposable
	{
		#region private
		private const string QUESTION = "Aktuelle Einstellung des Center löschen?";
		private const string CACHE_HINT = "Hinweis: Cache des Center löschen";
		/// <summary>
		/// The leading slash puts this link at the file system root, outside _strRoot, so Dispose
		/// deletes it on its own; its name is the IRD send-to file name the detection test expects.
		/// </summary>
		private const string SEND_TO_LINK = "/0 Remote Documents.LNK";

		/// <summary>
		/// The "N" format gives 32 hex digits with no dashes, and ToUpper keeps every path segment
		/// under the root uppercase.
		/// </summary>
		private string _strRoot = "/IRDTEST" + Guid.NewGuid().ToString("N").ToUpper();
		private string _strInstallFolder;
		private string _strOwnSettings;
		private string _strOtherSettings;
		#endregion

		#region constructor
		public UninstallTests()
		{
			string strOwnAppData = _strRoot + "/USERS/" + Environment.UserName.ToUpper() + "/APPDATA";
			_strInstallFolder = Directory.CreateDirectory(_strRoot + "/PROGRAMS/CENTER").FullName;
			// The variable is process-wide, and each constructor sets it again for its own root.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", strOwnAppData);
			_strOwnSettings = strOwnAppData + "/DORVIREX/CENTER";
			// A second user's settings folder, beside the current user's under USERS, which
			// uninstall must find by itself.
			_strOtherSettings = _strRoot + "/USERS/BOB/APPDATA/DORVIREX/CENTER";
		}

		public void Dispose()
		{
			Directory.Delete(_strRoot, true);
			File.Delete(SEND_TO_LINK);
		}
		#endregion

		#region helpers
		/// <summary>
		/// Names ending in .EXE or .LNK become empty files and everything else a folder; a file's
		/// parent folder must already exist, or WriteAllText throws.
		/// </summary>
		private void Create(params string[] strNames)
		{
			foreach (string strName in strNames)
			{
				if (strName.EndsWith(".EXE") || strName.EndsWith(".LNK"))
				{
					File.WriteAllText(strName, "");
				}
				else
				{
					Directory.CreateDirectory(strName);
				}
			}
		}

		/// <summary>
		/// Runs the uninstall with the given context, clicks strAnswer or OK on each box that comes
		/// and returns the boxes' titles in order.
		/// </summary>
		private List<string> Uninstall(string strAnswer, bool bAssemblyPath = true)
		{
			Installer_BriteVel oInstaller = new Installer_BriteVel();
			oInstaller.Context = new System.Configuration.Install.InstallContext();
			if (bAssemblyPath)
			{
				oInstaller.Context.Parameters["assemblypath"] = _strInstallFolder + "/Install_BriteVel.dll";
			}

			List<string> oTitles = new List<string>();
			HashSet<Form> oAnswered = new HashSet<Form>();
			bool bDone = false;
			Thread oAnswerer = new Thread(() =>
			{
				// Polls every 200 ms until the finally block sets bDone.
				while (!bDone)
				{
					Thread.Sleep(200);
					List<Form> oForms = new List<Form>();
					try
					{
						// OpenForms can change while a box opens or closes, which throws
						// InvalidOperationException; the copy is then dropped and the next poll
						// tries again.
						foreach (Form oForm in Application.OpenForms)
						{
							oForms.Add(oForm);
						}
					}
					catch (InvalidOperationException)
					{
						continue;
					}
					foreach (Form oForm in oForms)
					{
						// A box still open at the next poll is not clicked twice, and a form needs
						// its handle before BeginInvoke can post to it.
						if (oAnswered.Contains(oForm) || !oForm.IsHandleCreated)
						{
							continue;
						}
						oAnswered.Add(oForm);
						// The title and the click run on the form's own thread, where the box's
						// message loop lives.
						oForm.BeginInvoke(new MethodInvoker(() =>
						{
							oTitles.Add(oForm.Text);
							foreach (Control oControl in oForm.Controls)
							{
								// With "No", the question gets No and any later box gets OK, since
								// only the first match is clicked.
								if (oControl is Button && (oControl.Text == strAnswer || oControl.Text == "OK"))
								{
									((Button)oControl).PerformClick();
									return;
								}
							}
						}));
					}
				}
			});
			oAnswerer.IsBackground = true;
			oAnswerer.Start();
			try
			{
				oInstaller.Uninstall(new Hashtable());
			}
			finally
			{
				// Runs even when Uninstall throws, so the poller stops, and Join waits at most one
				// more sleep.
				bDone = true;
				oAnswerer.Join();
			}
			return oTitles;
		}

		private void LayOut_IrdWithTwoUsers()
		{
			Create(_strInstallFolder + "/IRD.EXE", _strInstallFolder + "/Temp", _strInstallFolder + "/IRD",
				_strOwnSettings, _strOtherSettings, SEND_TO_LINK);
		}
		#endregion

		#region uninstall
		[Fact]
		public void Uninstall_Yes_DeletesOptionsAndEveryUsersSettings()
		{
			LayOut_IrdWithTwoUsers();

			Assert.Equal(new[] { QUESTION, CACHE_HINT }, Uninstall("Yes"));

			Assert.False(Directory.Exists(_strInstallFolder + "/Temp"));
			Assert.False(Directory.Exists(_strInstallFolder + "/IRD"));
			Assert.False(Directory.Exists(_strOwnSettings));
			Assert.False(Directory.Exists(_strOtherSettings));
			Assert.False(File.Exists(SEND_TO_LINK));
		}

		[Fact]
		public void Uninstall_No_KeepsOptionsAndSettings()
		{
			LayOut_IrdWithTwoUsers();

			Assert.Equal(new[] { QUESTION }, Uninstall("No"));

			Assert.False(Directory.Exists(_strInstallFolder + "/Temp"));
			Assert.False(File.Exists(SEND_TO_LINK));
			Assert.True(Directory.Exists(_strInstallFolder + "/IRD"));
			Assert.True(Directory.Exists(_strOwnSettings));
			Assert.True(Directory.Exists(_strOtherSettings));
		}

		[Fact]
		public void Uninstall_UserNameInsideTheUsersFolderName_FindsTheOtherUser()
		{
			// The users folder's name holds the user's name, as USERS holds USER.
			string strUsers = _strRoot + "/" + Environment.UserName.ToUpper() + "S/";
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", strUsers + Environment.UserName.ToUpper() + "/APPDATA");
			string strBobSettings = strUsers + "BOB/APPDATA/DORVIREX/CENTER";
			Create(_strInstallFolder + "/IRD.EXE", strBobSettings);

			Assert.Equal(new[] { QUESTION, CACHE_HINT }, Uninstall("Yes"));

			Assert.False(Directory.Exists(strBobSettings));
		}

		[Fact]
		public void Uninstall_HarmlessMistakes_DeleteNothingUnasked()
		{
			// No variant executable: nothing is deleted, nothing asked.
			Create(_strInstallFolder + "/Temp", _strOwnSettings);
			// The three stages build on one another: each adds to or removes from the layout left
			// by the one before.
			Assert.Empty(Uninstall("Yes"));
			Assert.True(Directory.Exists(_strInstallFolder + "/Temp"));
			Assert.True(Directory.Exists(_strOwnSettings));

			// No assemblypath in the context: no install folder, nothing done.
			Create(_strInstallFolder + "/IRD.EXE");
			Assert.Empty(Uninstall("Yes", false));
			Assert.True(Directory.Exists(_strInstallFolder + "/Temp"));
			Assert.True(Directory.Exists(_strOwnSettings));

			// No user has the settings folder: Temp goes without a question.
			Directory.Delete(_strOwnSettings);
			Assert.Empty(Uninstall("Yes"));
			Assert.False(Directory.Exists(_strInstallFolder + "/Temp"));
		}
		#endregion

		#region detection
		[Fact]
		public void Detection_GivesEachVariantAndTakesTheFirstMatch()
		{
			string[,] strVariants =
			{
				{ "IEB", "garviTra.de" },
				{ "UPL", "TALVORIX ProfiLine" },
				{ "WELSALIX", "Plan(&)Co Ihr Baubüro bei WELSALIX" },
				{ "IRD", "Remote Documents" },
			};
			for (int i = 0; i < strVariants.GetLength(0); i++)
			{
				string strFolder = Directory.CreateDirectory(_strRoot + "/" + strVariants[i, 0]).FullName;
				Create(strFolder + "/" + strVariants[i, 0] + ".EXE");
				IRD_App_Data oData = new IRD_App_Data(strFolder);
				// The expected options folder is joined with a backslash even on this Unix tree.
				Assert.Equal(strFolder + "\\" + strVariants[i, 0], oData.strAppOptionsFolder);
				Assert.Equal(strVariants[i, 1], oData.strGlobalApplName);
				Assert.Equal("0 " + strVariants[i, 1] + ".LNK", oData.strSendToFileName);
			}

			// With both IEB.EXE and IRD.EXE in one folder, IEB wins, as it comes first in the
			// table above.
			Create(_strRoot + "/IEB/IRD.EXE");
			IRD_App_Data oBoth = new IRD_App_Data(_strRoot + "/IEB");
			Assert.True(oBoth.IsIeb);
			Assert.False(oBoth.IsIrd);
		}
		#endregion
	}
}
