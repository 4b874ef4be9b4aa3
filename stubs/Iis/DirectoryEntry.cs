/*
 * Stand-in for IIS's metabase, which these machines lack, with only what the setup steps call.
 * The metabase is kept as folders under the current folder: IIS://localhost/W3SVC/1/Root/TasksWS
 * is the folder IIS/localhost/W3SVC/1/Root/TasksWS, and a key is an application while it holds a
 * file AppRoot.
 */
using System.IO;

namespace System.DirectoryServices
{
	public class DirectoryEntry : IDisposable
	{
		internal string folder;

		public DirectoryEntry(string path)
		{
			folder = Path.Combine("IIS", path.Substring("IIS://".Length));
		}

		public DirectoryEntries Children
		{
			get { return new DirectoryEntries(); }
		}

		public object Invoke(string methodName)
		{
			if (!Directory.Exists(folder)) throw new DirectoryNotFoundException(folder);
			File.Delete(Path.Combine(folder, "AppRoot"));
			return null;
		}

		// Holds no connection to release.
		public void Dispose()
		{
		}
	}

	public class DirectoryEntries
	{
		public void Remove(DirectoryEntry entry)
		{
			Directory.Delete(entry.folder, true);
		}
	}
}
