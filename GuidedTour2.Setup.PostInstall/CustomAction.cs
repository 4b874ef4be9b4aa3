/*
 * Runs as a custom setup step after installation: it opens the getting-started readme in the
 * browser, then runs cacls twice to give the aspnet account change rights on the sample database
 * folder and file. Finally it registers an event log source and writes a confirmation entry to it.
 * The steps run in order inside Install, and any exception stops the remaining steps.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace GuidedTour2.Setup.PostInstall
{
	/// <summary>
	/// Marking the installer this way lets the installer tools discover this class and call its
	/// Install override.
	/// </summary>
	[RunInstallerAttribute(true)]
	public class CustomAction : System.Configuration.Install.Installer
	{
		public CustomAction()
		{
			InitializeComponent();
		}

		#region Component Designer generated code
		
		// Required by the Component Designer
		private Container components = null;
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
		}

		#endregion

		#region "CreateEventSource"

		/// <summary>
		/// The event source is registered under the Application log.
		/// </summary>
		public const string EVENT_LOG_SOURCE = "TaskManagement";

		/// <summary>
		/// Returns true if the source already exists or creation succeeds; any exception from
		/// creation is swallowed and gives false, so Install only skips the log entry.
		/// </summary>
		public static bool CreateEventSource()
		{
			// Create Event Log source if it doesn't already exist.
			if (!EventLog.SourceExists(EVENT_LOG_SOURCE)) 
			{
				try
				{
					EventLog.CreateEventSource(EVENT_LOG_SOURCE, "Application");
					return true;
				}
				catch
				{
					return false;
				}
			}
			else return true;
		}

		#endregion

		public override void Install(IDictionary stateSaver)
		{
			// The base Installer runs first, so any installers it holds finish before the custom
			// steps.
			base.Install (stateSaver);

			try
			{
				// Determine path from automatically set environment variables.
				string pfDir = System.Environment.GetEnvironmentVariable("programfiles") + @"\Visual Basic .NET Guided Tour\setup\";
				// Every path is built from the programfiles environment variable and ends with a
				// backslash, so file names can be appended directly.
				string appDir = System.Environment.GetEnvironmentVariable("programfiles") + @"\Visual Basic .NET Guided Tour\projects\";
				string ieDir = System.Environment.GetEnvironmentVariable("programfiles") + @"\Internet Explorer\";

				// Launch Help file.
				System.Diagnostics.ProcessStartInfo iStartInfo = new System.Diagnostics.ProcessStartInfo();
				iStartInfo.FileName = ieDir + "iexplore.exe";
				iStartInfo.Arguments = pfDir + "read_me_get_started.htm";
				iStartInfo.UseShellExecute = true;
				System.Diagnostics.Process appProcess = System.Diagnostics.Process.Start(iStartInfo);
				if (appProcess != null) appProcess.Dispose();

				System.Diagnostics.ProcessStartInfo procInfo;
				System.Diagnostics.Process proc;

				// Grant the aspnet account change permissions in database folder.
				procInfo = new System.Diagnostics.ProcessStartInfo();
				procInfo.FileName = "cacls.exe";
				// The path is wrapped in quotes because it contains spaces; /E edits the existing
				// ACL instead of replacing it, and aspnet:C grants change access.
				procInfo.Arguments = "\"" + appDir + @"taskmanagement\database"" /E /G aspnet:C";
				procInfo.UseShellExecute = false;
				procInfo.RedirectStandardOutput = true;
				procInfo.RedirectStandardError = true;
				// Install reads each cacls run's output and waits for it before going on.
				proc = System.Diagnostics.Process.Start(procInfo);
				proc.StandardOutput.ReadToEnd();
				proc.WaitForExit();
				proc.Dispose();

				// Grant the aspnet account change permissions to database file.
				procInfo = new System.Diagnostics.ProcessStartInfo();
				procInfo.FileName = "cacls.exe";
				procInfo.Arguments = "\"" + appDir + @"taskmanagement\database\tasks.mdb"" /E /G aspnet:C";
				procInfo.UseShellExecute = false;
				procInfo.RedirectStandardOutput = true;
				procInfo.RedirectStandardError = true;
				proc = System.Diagnostics.Process.Start(procInfo);
				proc.StandardOutput.ReadToEnd();
				proc.WaitForExit();
				proc.Dispose();

				// Create Event Log source.
				if (CreateEventSource()) EventLog.WriteEntry(EVENT_LOG_SOURCE, "The TaskManagement event source was created successfully.");
			}
			catch (Exception)
			{
				// Rethrowing makes the setup run see the failure instead of finishing silently.
				throw;
			}
		}
	}
}
