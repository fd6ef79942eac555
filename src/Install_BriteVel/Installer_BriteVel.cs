/*
 * Installer component that, on uninstall, asks whether to remove the installed application's
 * settings. Uninstall first scans the setup context parameters to find the install folder and
 * build an IRD_App_Data for it. It then calls Action_DeleteOptions through Ask_DeleteOptions, and
 * only after that runs the base uninstall. Install, Commit, Rollback and the after-event handlers
 * only defer to the base class or do nothing.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Configuration.Install;
using System.ComponentModel;
using System.IO;
using IRD_Setup_Data;
using My;



namespace Install_BriteVel
{
	/// <summary>
	/// Lets installer tools discover this class and run it as a custom action.
	/// </summary>
	[RunInstaller(true)]
	public class Installer_BriteVel : System.Configuration.Install.Installer
	{
		#region private 
		private string _strInstallFolder;
		/// <summary>
		/// Set when the setup context contains an action parameter; ShowFiles reads it to pick its
		/// caption.
		/// </summary>
		private bool   _bInstall;
		/// <summary>
		/// Created together with _strInstallFolder, so a non-empty folder means this object exists.
		/// </summary>
		private IRD_App_Data _oIRD_App_Data;
		#endregion

		private System.ComponentModel.Container components = null;

		#region constructor
		public Installer_BriteVel()
		{
			InitializeComponent();

			AfterInstall   += new InstallEventHandler(this.Installer_BriteVel_AfterInstall);
			AfterUninstall += new InstallEventHandler(this.Installer_BriteVel_AfterUninstall);
		}
		#endregion

		#region System
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region install
		public override void Commit(IDictionary savedState)
		{
			base.Commit(savedState);
		}

		public override void Install(IDictionary stateSaver)
		{
			base.Install (stateSaver);
		}


		private void Installer_BriteVel_AfterInstall(object sender, InstallEventArgs e)
		{
		}
		#endregion

		#region rollback
		public override void Rollback(IDictionary savedState)
		{
			base.Rollback(savedState);
		}
		#endregion

		#region uninstall
		public override void Uninstall(IDictionary savedState)
		{
			// The settings prompt runs before the base class uninstall; a failed parameter scan
			// skips it.
			if (GetFolder_And_Mode())
			{
				Ask_DeleteOptions();
			}

			base.Uninstall (savedState);
		}

		private void Installer_BriteVel_AfterUninstall(object sender, InstallEventArgs e)
		{
		}

		#endregion



		#region methods
		private bool GetFolder_And_Mode()
		{
			try
			{
				foreach (String strKey in Context.Parameters.Keys) 
				{
					if (strKey == "action") 
					{
						_bInstall = true;
					}
					else
					{
						if (strKey == "assemblypath") 
						{
							// assemblypath holds the full path of this installer assembly, so its
							// directory is the install folder.
							this._strInstallFolder = Path.GetDirectoryName(Context.Parameters[strKey]);
							_oIRD_App_Data = new IRD_App_Data (_strInstallFolder);
						}
					}
				}
				// Returns true even when no assemblypath key was present; Ask_DeleteOptions then
				// stops on the empty folder.
				return true;
			}
			catch {}

			return false;
		}

		/// <summary>
		/// Lists the install folder's files in one message box, with the caption chosen by install
		/// or uninstall mode.
		/// </summary>
		private void ShowFiles(string strOrder)
		{
			string [] strFiles = Directory.GetFiles(_strInstallFolder); 
			if (strFiles == null || strFiles.Length == 0) 
			{
				MessageBox.Show("Verzeichnis:\r\n" + _strInstallFolder + "\r\nist leer!","Setup Files:" );
				return;
			}
			string strShow = null;
			for (int i=0;i<strFiles.Length;i++) 
			{
				strShow += strFiles[i] + "\r\n";
			}
			if (_bInstall) 
			{
				MessageBox.Show("Verzeichnis Install:\r\n" + _strInstallFolder + "\r\n" + strShow,"Setup " + strOrder + ":");
			}
			else
			{
				MessageBox.Show("Verzeichnis Deinstall:\r\n" + _strInstallFolder + "\r\n" + strShow,"Setup " + strOrder + ":");
			}
			return;
		}
		
		private void Ask_DeleteOptions()
		{
			// Guards the call below, since _oIRD_App_Data is only created when the folder is set.
			if ( StringHelper.IsEmpty(_strInstallFolder))
			{
				return;
			}

			_oIRD_App_Data.Action_DeleteOptions();

		}
		#endregion

	}
}
