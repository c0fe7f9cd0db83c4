namespace miviNor.QQCore.Network.FileTransfer
{
	/// <summary>
	/// A packet through a relay (agent) server. Only the common header is written; direct UDP
	/// receiving does not use the relay.
	/// </summary>
	public sealed class FileAgentPacket : FilePacket
	{
		public FileAgentPacket(FileWatcher watcher) : base(watcher)
		{
		}
	}
}
