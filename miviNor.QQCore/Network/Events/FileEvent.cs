/*
 * Passes the FileWatcher that a transfer event concerns to its handlers. The four delegate types
 * below all share one (sender, FileEvent) signature.
 */
#region Using Directives

using System;
using miviNor.QQCore.Network.FileTransfer;

#endregion

namespace miviNor.QQCore.Network.Events
{
	/// <summary>
	/// Raised by a FileWatcher; Watcher is the transfer it concerns.
	/// </summary>
	public class FileEvent : EventArgs
	{
		/// <summary>
		/// Set only by the constructor and exposed without a setter, so an event's watcher never
		/// changes after it is raised.
		/// </summary>
		private FileWatcher watcher;

		public FileEvent(FileWatcher watcher)
		{
			this.watcher = watcher;
		}

		public FileWatcher Watcher
		{
			get
			{
				return watcher;
			}
		}
	}

	public delegate void FileAbortedHandler(object sender, FileEvent e);
	public delegate void FileFinishedHandler(object sender, FileEvent e);
	public delegate void FileInProgressHandler(object sender, FileEvent e);
	public delegate void FileConnectedHandler(object sender, FileEvent e);
}
