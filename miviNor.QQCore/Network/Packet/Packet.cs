using miviNor.QQCore.Misc;

namespace miviNor.QQCore.Network.Packet
{
	/// <summary>
	/// The commands of the basic protocol, as the header's command field carries them.
	/// </summary>
	public enum Command : ushort
	{
		Logout = 0x0001,
		KeepAlive = 0x0002,
		ModifyInfo = 0x0004,
		SearchUser = 0x0005,
		GetUserInfo = 0x0006,
		AddFriend = 0x0009,
		DeleteFriend = 0x000A,
		AddFriendAuth = 0x000B,
		ChangeStatus = 0x000D,
		SendIM = 0x0016,
		RecvIM = 0x0017,
		RemoveSelf = 0x001C,
		RequestKey = 0x001D,
		RequestFace = 0x0022,
		BeginTransfer = 0x0026,
		GetFriendOnline = 0x0027,
		SendSMS = 0x002D,
		ClusterCommand = 0x0030,
		GroupDataOp = 0x003C,
		FriendDataOp = 0x003E,
		UploadFriendGrouping = 0x0057,
		DownloadFriendGrouping = 0x0058,
		AdvancedSearch = 0x0061,
		RequestLoginToken = 0x0062,
		ClusterDataOp = 0x0063,
		RecvMsgSys = 0x0080,
		RecvFriendChangeStatus = 0x0081
	}

	public class PacketParseException : System.Exception
	{
		public PacketParseException(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// A packet of the basic protocol. Over TCP its frame is a two-byte length (the prefix
	/// included), the tag 2, the version, the command, the sequence, the body and the end byte 3;
	/// over UDP the same without the length.
	/// </summary>
	public abstract class Packet
	{
		protected Command command;

		protected ushort sequence;

		protected ClientVersion source;

		protected readonly QQUser user;

		public Command Command
		{
			get
			{
				return command;
			}
		}

		public ushort Sequence
		{
			get
			{
				return sequence;
			}
			set
			{
				sequence = value;
			}
		}

		protected Packet(Command command, ClientVersion source, QQUser user)
		{
			this.command = command;
			this.source = source;
			this.user = user;
		}

		/// <summary>
		/// Reads one whole frame of the given length from the buffer's position: the header here,
		/// the body through ParseBody, which sees only the body's bytes.
		/// </summary>
		protected Packet(ByteBuffer buf, int length, QQUser user)
		{
			this.user = user;
			int start = buf.Offset;
			int header = user.Udp ? 7 : 9;
			if (length < header + 1 || length > buf.Size)
			{
				throw new PacketParseException("bad packet length " + length);
			}
			buf.Offset = start + header - 6;
			source = (ClientVersion)buf.GetUShort();
			command = (Command)buf.GetUShort();
			sequence = buf.GetUShort();
			byte[] body = new byte[length - header - 1];
			buf.Get(body);
			buf.Offset = start + length;
			try
			{
				ParseBody(ByteBuffer.Wrap(body));
			}
			catch (System.IndexOutOfRangeException)
			{
				throw new PacketParseException(command + " body too short");
			}
		}

		/// <summary>
		/// Writes the whole frame at the buffer's position, in the user's framing.
		/// </summary>
		public void Fill(ByteBuffer buf)
		{
			int start = buf.Offset;
			if (!user.Udp)
			{
				buf.PutUShort(0);
			}
			buf.Put((byte)PacketHeader.Basic);
			buf.PutUShort((ushort)source);
			buf.PutUShort((ushort)command);
			buf.PutUShort(sequence);
			PutBody(buf);
			buf.Put((byte)PacketHeader.Tail);
			if (!user.Udp)
			{
				buf.PutUShort(start, (ushort)(buf.Offset - start));
			}
		}

		protected internal virtual void PutBody(ByteBuffer buf)
		{
		}

		protected internal abstract void ParseBody(ByteBuffer buf);
	}

	/// <summary>
	/// A packet the server sends. Duplicated is set when the monitor has seen its command and
	/// sequence before.
	/// </summary>
	public abstract class InPacket : Packet
	{
		public bool Duplicated;

		protected InPacket(Command command, QQUser user)
			: base(command, ClientVersion.Server, user)
		{
		}

		protected InPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}
	}

	/// <summary>
	/// A packet the client sends; each new one takes the next sequence, which starts at random as
	/// the protocol expects.
	/// </summary>
	public abstract class OutPacket : Packet
	{
		private static ushort nextSequence = (ushort)Util.Random(0x10000);

		private static readonly object sequenceLock = new object();

		protected OutPacket(Command command, QQUser user)
			: base(command, ClientVersion.Client0C21, user)
		{
			lock (sequenceLock)
			{
				sequence = nextSequence++;
			}
		}

		protected OutPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}
	}

	public abstract class BasicInPacket : InPacket
	{
		protected BasicInPacket(Command command, QQUser user)
			: base(command, user)
		{
		}

		protected BasicInPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}
	}

	public abstract class BasicOutPacket : OutPacket
	{
		protected BasicOutPacket(Command command, QQUser user)
			: base(command, user)
		{
		}

		protected BasicOutPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}
	}
}
