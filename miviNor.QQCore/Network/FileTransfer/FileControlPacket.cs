namespace miviNor.QQCore.Network.FileTransfer
{
	/// <summary>
	/// The address notices the two peers exchange (NotifyIP, NotifyIPAck, YesIAmBehindFirewall).
	/// The body starts like FileDataPacket's, a zero byte and the command; then come the session
	/// sequence and this side's public IP and port, local IP, major and minor ports.
	/// </summary>
	public sealed class FileControlPacket : FilePacket
	{
		private FileCommand command;

		public FileCommand Command
		{
			get
			{
				return command;
			}

			set
			{
				command = value;
			}
		}

		public FileControlPacket(FileWatcher watcher) : base(watcher)
		{
		}

		public override void Fill(ByteBuffer out_)
		{
			base.Fill(out_);
			out_.Put(0);
			out_.PutUShort((ushort)command);
			out_.PutUShort(watcher.SessionSequence);
			out_.Put(watcher.MyInternetIp);
			out_.PutUShort((ushort)watcher.MyInternetPort);
			out_.Put(watcher.MyLocalIp);
			out_.PutUShort((ushort)watcher.MyMajorPort);
			out_.PutUShort((ushort)watcher.MyMinorPort);
		}

		/// <summary>
		/// Reads the header and the command; the addresses are left unread.
		/// </summary>
		public override void Parse(ByteBuffer in_)
		{
			base.Parse(in_);
			in_.Get();
			command = (FileCommand)in_.GetUShort();
		}
	}
}
