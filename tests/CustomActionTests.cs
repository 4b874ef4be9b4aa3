/*
 * Checks the post-install and uninstall steps against a throwaway folder tree built anew for each
 * test. The constructor lays out the tour folders, the browser, a metabase key marked with AppRoot
 * and the web folder, then points programfiles, systemdrive, the event log store, PATH and the
 * current folder at that tree. Each test calls Install, CreateEventSource, Uninstall or
 * DeleteWebsite and asserts which files, folders and log entries remain.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using PostInstallAction = GuidedTour2.Setup.PostInstall.CustomAction;
using UninstallAction = GuidedTour2.Setup.Uninstall.CustomAction;

namespace GuidedTour2.Setup.Tests
{
	// The steps read process-wide environment variables and the current folder, so all tests stay
	// in this one class, which xunit never runs in parallel with itself.
	public class CustomActionTests
	{
		/// <summary>
		/// Ends with a slash, so folder and file names are appended directly.
		/// </summary>
		string tour;

		// Lays out a new temporary machine, as stubs/machine.sh does, and makes it this process's.
		public CustomActionTests()
		{
			// A random name gives every test its own machine folder, so state never leaks between
			// tests.
			string machine = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			// Climbs four levels from the build output folder to reach the stubs folder at the
			// repository root.
			string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
			tour = machine + "/Program Files/Visual Basic .NET Guided Tour/";
			Directory.CreateDirectory(tour + "setup");
			Directory.CreateDirectory(tour + "projects");
			File.WriteAllText(tour + "setup/guidedtour2.setup.postinstall.InstallState", "");
			Directory.CreateDirectory(machine + "/Program Files/Internet Explorer");
			File.Copy(stubs + "/iexplore.exe", machine + "/Program Files/Internet Explorer/iexplore.exe");
			Directory.CreateDirectory(machine + "/IIS/localhost/W3SVC/1/Root/TasksWS");
			File.WriteAllText(machine + "/IIS/localhost/W3SVC/1/Root/TasksWS/AppRoot", "");
			// With systemdrive set to machine/C, DeleteWebsite targets
			// machine/C/inetpub/wwwroot/TasksWS.
			Directory.CreateDirectory(machine + "/C/inetpub/wwwroot/TasksWS");
			Environment.SetEnvironmentVariable("programfiles", machine + "/Program Files");
			Environment.SetEnvironmentVariable("systemdrive", machine + "/C");
			// Keeps the event log inside the machine folder, so each test starts with no
			// Application log.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + machine + "/eventlog");
			// The colon separator prepends the stubs folder, so cacls.exe resolves from there.
			Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
			// DirectoryEntry maps IIS paths to relative folders, so they must resolve under the
			// machine folder.
			Environment.CurrentDirectory = machine;
		}

		[Fact]
		public void InstallWritesTheEventSourceEntry()
		{
			new PostInstallAction().Install(new Hashtable());
			EventLogEntry entry = Assert.Single(new EventLog("Application").Entries.Cast<EventLogEntry>());
			Assert.Equal(PostInstallAction.EVENT_LOG_SOURCE, entry.Source);
			Assert.Equal("The TaskManagement event source was created successfully.", entry.Message);
		}

		[Fact]
		public void CreateEventSourceIsTrueWhenItCreatesTheSourceAndWhenItIsThere()
		{
			Assert.True(PostInstallAction.CreateEventSource());
			Assert.True(EventLog.SourceExists(PostInstallAction.EVENT_LOG_SOURCE));
			Assert.True(PostInstallAction.CreateEventSource());
		}

		[Fact]
		public void InstallWithoutTheBrowserThrowsAndWritesNoEntry()
		{
			// Without the browser, Process.Start throws before any later step runs.
			File.Delete(Environment.GetEnvironmentVariable("programfiles") + "/Internet Explorer/iexplore.exe");
			Assert.ThrowsAny<Exception>(() => new PostInstallAction().Install(new Hashtable()));
			Assert.False(EventLog.Exists("Application"));
		}

		[Fact]
		public void UninstallRemovesTheProjectsTheStateFileAndTheWebApplication()
		{
			new UninstallAction().Uninstall(new Hashtable());
			Assert.False(Directory.Exists(tour + "projects"));
			Assert.False(File.Exists(tour + "setup/guidedtour2.setup.postinstall.InstallState"));
			Assert.False(Directory.Exists("IIS/localhost/W3SVC/1/Root/TasksWS"));
			Assert.False(Directory.Exists("C/inetpub/wwwroot/TasksWS"));
		}

		[Fact]
		public void UninstallWithTheProjectsGoneStillRemovesTheRest()
		{
			Directory.Delete(tour + "projects", true);
			new UninstallAction().Uninstall(new Hashtable());
			Assert.False(File.Exists(tour + "setup/guidedtour2.setup.postinstall.InstallState"));
			Assert.False(Directory.Exists("IIS/localhost/W3SVC/1/Root/TasksWS"));
			Assert.False(Directory.Exists("C/inetpub/wwwroot/TasksWS"));
		}

		[Fact]
		public void DeleteWebsiteOfASiteNotInTheMetabaseLeavesItsFolder()
		{
			Directory.CreateDirectory("C/inetpub/wwwroot/Other");
			// Other has no metabase key, so Invoke throws and the swallowed exception skips the
			// folder deletion.
			UninstallAction.DeleteWebsite("localhost", "Other");
			Assert.True(Directory.Exists("C/inetpub/wwwroot/Other"));
		}
	}
}
