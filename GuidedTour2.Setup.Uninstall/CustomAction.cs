/*
 * Removes the tutorial's sample projects folder, its leftover install-state file and its sample
 * web application when the package is uninstalled. The installer framework calls Uninstall, which
 * runs the base cleanup, deletes the files under the program folder, then calls DeleteWebsite to
 * remove the IIS application and its folder. Exceptions from the cleanup steps are swallowed, so
 * they never fail the uninstall.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.DirectoryServices;

namespace GuidedTour2.Setup.Uninstall
{
	[RunInstaller(true)]
	public class CustomAction : Installer
	{
		const string WEB_NAME = "TasksWS";
		const string WEB_SERVER = "localhost";

		/// <summary>
		/// Required by designer
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// required for designer support
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		public CustomAction(System.ComponentModel.IContainer container)
		{
		
			container.Add(this);
			InitializeComponent();
		}
		public CustomAction()
		{
		
			InitializeComponent();
		}

		public static void DeleteWebsite(string machineName, string name)
		{
			// Get the path to the IIS server

			try
			{
				using DirectoryEntry Mydir = new DirectoryEntry("IIS://" + machineName + "/W3SVC/1/Root");
				using DirectoryEntry entry = new DirectoryEntry("IIS://" + machineName + "/W3SVC/1/Root/" + name);

				// AppDelete drops the application setting before the entry itself is removed from
				// its parent Root.
				entry.Invoke("AppDelete");

				Mydir.Children.Remove(entry);

				string dir = Environment.GetEnvironmentVariable("systemdrive");
				// With systemdrive "C:" and name "TasksWS", the folder deleted is
				// C:\inetpub\wwwroot\TasksWS.
				dir = dir + @"\inetpub\wwwroot\";

				Directory.Delete(dir + name, true);
			}
			catch {}
		}

		public override void Uninstall(System.Collections.IDictionary stateSaver)
		{
			base.Uninstall(stateSaver);
			try
			{
				string dir = Environment.GetEnvironmentVariable("programfiles");
				dir = dir + @"\Visual Basic .NET Guided Tour\";

				// A projects folder that is already gone or locked doesn't skip the remaining steps,
				// including the web cleanup.
				try
				{
					Directory.Delete(dir + "projects", true);
				}
				catch {}
				File.Delete(dir + @"setup\guidedtour2.setup.postinstall.InstallState");

				DeleteWebsite(WEB_SERVER, WEB_NAME);
			}
			catch
			{		
			}
		}


	}
}
