using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

namespace RunInstaller
{
	/// <summary>
	/// Stand-in for InstallUtil or the custom action of an MSI setup: does the host's part for
	/// the installers of one DLL, and no more.
	/// </summary>
	class Program
	{
		#region main
		/// <summary>
		/// RunInstaller [/u] &lt;path to the DLL&gt;: creates each public Installer marked
		/// [RunInstaller(true)], gives it the DLL's full path as "assemblypath" and calls Uninstall
		/// with /u, else Install then Commit.
		/// </summary>
		static int Main(string[] strArgs)
		{
			bool bUninstall = strArgs.Length == 2 && strArgs[0] == "/u";
			if (strArgs.Length != (bUninstall ? 2 : 1))
			{
				Console.WriteLine("RunInstaller [/u] <path to Install_BriteVel.dll>");
				return 1;
			}

			string strAssemblyPath = Path.GetFullPath(strArgs[strArgs.Length - 1]);
			foreach (Type oType in Assembly.LoadFrom(strAssemblyPath).GetExportedTypes())
			{
				RunInstallerAttribute oAttribute = (RunInstallerAttribute)Attribute.GetCustomAttribute(oType, typeof(RunInstallerAttribute));
				if (oType.IsAbstract || !typeof(Installer).IsAssignableFrom(oType) || oAttribute == null || !oAttribute.RunInstaller)
				{
					continue;
				}

				Installer oInstaller = (Installer)Activator.CreateInstance(oType);
				// Set directly: Mono's InstallContext(string, string[]) lowercases every value.
				oInstaller.Context = new InstallContext();
				oInstaller.Context.Parameters["assemblypath"] = strAssemblyPath;
				Hashtable oState = new Hashtable();
				if (bUninstall)
				{
					oInstaller.Uninstall(oState);
				}
				else
				{
					oInstaller.Install(oState);
					oInstaller.Commit(oState);
				}
			}
			return 0;
		}
		#endregion
	}
}
