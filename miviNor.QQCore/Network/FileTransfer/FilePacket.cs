#region Using Directives

using miviNor.QQCore.Misc;

#endregion

namespace miviNor.QQCore.Network.FileTransfer
{
	/// <summary>
	/// The common header of the direct file-transfer packets: tag, version (source), sender,
	/// receiver and a key. Fill takes the fixed fields afresh from the watcher each time.
	/// </summary>
	public abstract class FilePacket
	{
		/// <summary>
		/// Bytes in the header; the zero byte and the command of the body follow it.
		/// </summary>
		public const int HEADER_LENGTH = 13;

		protected internal FileWatcher watcher;
		protected internal PacketHeader tag;
		protected internal ClientVersion source;
		protected internal uint sender;
		protected internal uint receiver;
		protected internal ushort key;

		public FilePacket(FileWatcher watcher)
		{
			this.watcher = watcher;
		}

		/// <summary>
		/// The fixed header fields of a direct transfer: tag 3, the client's version, a fresh key,
		/// this side as sender and the peer as receiver.
		/// </summary>
		protected internal virtual void InitFixedFields()
		{
			tag = PacketHeader.Unknown03;
			source = ClientVersion.Client0C21;
			refreshKey();
			sender = watcher.MyQQ;
			receiver = watcher.HisQQ;
		}

		/// <summary>
		/// A new random key for the next packet.
		/// </summary>
		protected internal void refreshKey()
		{
			key = (ushort)Util.Random(0x10000);
		}

		public virtual void Fill(ByteBuffer out_)
		{
			InitFixedFields();
			out_.Put((byte)tag);
			out_.PutUShort((ushort)source);
			out_.PutUInt(sender);
			out_.PutUInt(receiver);
			out_.PutUShort(key);
		}

		public void Fill(ByteBuffer out_, int from)
		{
			out_.Offset = from;
			Fill(out_);
		}

		public virtual void Parse(ByteBuffer in_)
		{
			tag = (PacketHeader)in_.Get();
			source = (ClientVersion)in_.GetUShort();
			sender = in_.GetUInt();
			receiver = in_.GetUInt();
			key = in_.GetUShort();
		}
	}
}
