using miviNor.QQCore.Bean;
using miviNor.QQCore.Misc;

namespace miviNor.QQCore.Network.Packet.Out
{
	/// <summary>
	/// Asks the server for a login token; carries the number.
	/// </summary>
	public class RequestLoginTokenPacket : BasicOutPacket
	{
		public uint Uin;

		public RequestLoginTokenPacket(QQUser user)
			: base(Command.RequestLoginToken, user)
		{
			Uin = user.UIN;
		}

		public RequestLoginTokenPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.PutUInt(Uin);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			Uin = buf.GetUInt();
		}
	}

	/// <summary>
	/// The login: number, the token from the server, and the 16-byte password key.
	/// </summary>
	public class LoginPacket : BasicOutPacket
	{
		public uint Uin;

		public byte[] Token;

		public byte[] PasswordKey;

		public LoginPacket(QQUser user)
			: base(Command.RequestFace, user)
		{
			Uin = user.UIN;
			Token = user.LoginToken;
			PasswordKey = user.PasswordKey;
		}

		public LoginPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.PutUInt(Uin);
			buf.Put((byte)Token.Length);
			buf.Put(Token);
			buf.Put(PasswordKey);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			Uin = buf.GetUInt();
			Token = new byte[buf.Get()];
			buf.Get(Token);
			PasswordKey = new byte[16];
			buf.Get(PasswordKey);
		}
	}

	/// <summary>
	/// Asks for the page of the friend list that starts at StartPosition.
	/// </summary>
	public class GetFriendListPacket : BasicOutPacket
	{
		public ushort StartPosition;

		public GetFriendListPacket(QQUser user)
			: base(Command.BeginTransfer, user)
		{
		}

		public GetFriendListPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.PutUShort(StartPosition);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			StartPosition = buf.GetUShort();
		}
	}

	/// <summary>
	/// Group data: with SubCommand DOWNLOAD, asks for the names of the friend groups.
	/// </summary>
	public class GroupDataOpPacket : BasicOutPacket
	{
		public const byte DOWNLOAD = 0x01;

		public byte SubCommand = DOWNLOAD;

		public GroupDataOpPacket(QQUser user)
			: base(Command.GroupDataOp, user)
		{
		}

		public GroupDataOpPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.Put(SubCommand);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			SubCommand = buf.Get();
		}
	}

	/// <summary>
	/// Asks which group each friend is in, and which clusters the user belongs to.
	/// </summary>
	public class DownloadGroupFriendPacket : BasicOutPacket
	{
		public DownloadGroupFriendPacket(QQUser user)
			: base(Command.DownloadFriendGrouping, user)
		{
		}

		public DownloadGroupFriendPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	/// <summary>
	/// Asks for the details of one user.
	/// </summary>
	public class GetUserInfoPacket : BasicOutPacket
	{
		public uint Uin;

		public GetUserInfoPacket(QQUser user)
			: base(Command.GetUserInfo, user)
		{
		}

		public GetUserInfoPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.PutUInt(Uin);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			Uin = buf.GetUInt();
		}
	}

	/// <summary>
	/// Sets the user's status: online, or hidden.
	/// </summary>
	public class ChangeStatusPacket : BasicOutPacket
	{
		public const byte ONLINE = 10;

		public const byte HIDDEN = 40;

		public byte Status = ONLINE;

		public ChangeStatusPacket(QQUser user)
			: base(Command.ChangeStatus, user)
		{
		}

		public ChangeStatusPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.Put(Status);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			Status = buf.Get();
		}
	}

	/// <summary>
	/// A one-to-one message: receiver, type, fragments, message id, reply type, then the text with
	/// its font and colour. A file refusal is a message of its own type, with the transfer's
	/// session sequence as its message id.
	/// </summary>
	public class SendIMPacket : BasicOutPacket
	{
		public const ushort TEXT = 0x000B;

		public const ushort REJECT_UDP_FILE = 0x0037;

		public const ushort REJECT_TCP_FILE = 0x0039;

		public Uin Receiver;

		public ushort Type = TEXT;

		public Fragments Fragments;

		public ushort MessageId;

		public IMReplyType ReplyType;

		public NormalIM IM = new NormalIM();

		public IMEncoding Encoding;

		public SendIMPacket(QQUser user)
			: base(Command.SendIM, user)
		{
		}

		public SendIMPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.PutUInt((uint)Receiver);
			buf.PutUShort(Type);
			buf.Put(Fragments.Total);
			buf.Put(Fragments.Index);
			buf.PutUShort(MessageId);
			buf.Put((byte)ReplyType);
			IMCodec.Write(buf, IM.Message, IM, IM.Rgb, Encoding);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			Receiver = buf.GetUInt();
			Type = buf.GetUShort();
			Fragments = new Fragments(buf.Get(), buf.Get());
			MessageId = buf.GetUShort();
			ReplyType = (IMReplyType)buf.Get();
			IM.Message = IMCodec.Read(buf, IM, out IM.Rgb, out Encoding);
		}
	}

	/// <summary>
	/// Tells the server a received message arrived, by its header.
	/// </summary>
	public class ReceiveIMReplyPacket : BasicOutPacket
	{
		public ReceiveIMHeader Header = new ReceiveIMHeader();

		public ReceiveIMReplyPacket(QQUser user)
			: base(Command.RecvIM, user)
		{
		}

		public ReceiveIMReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			Header.Write(buf);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			Header.Read(buf);
		}
	}

	/// <summary>
	/// A cluster command; with SubCommand SEND_IM_EX, a message to every member of the cluster.
	/// </summary>
	public class ClusterCommandPacket : BasicOutPacket
	{
		public const byte SEND_IM_EX = 0x1A;

		public byte SubCommand = SEND_IM_EX;

		public ClusterId ClusterId;

		public Fragments Fragments;

		public ushort MessageId;

		public ClusterIM IM = new ClusterIM();

		public IMEncoding Encoding;

		public ClusterCommandPacket(QQUser user)
			: base(Command.ClusterCommand, user)
		{
		}

		public ClusterCommandPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.Put(SubCommand);
			buf.PutUInt((uint)ClusterId);
			buf.Put(Fragments.Total);
			buf.Put(Fragments.Index);
			buf.PutUShort(MessageId);
			IMCodec.Write(buf, IM.Message, IM, IM.Rgb, Encoding);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			SubCommand = buf.Get();
			ClusterId = buf.GetUInt();
			Fragments = new Fragments(buf.Get(), buf.Get());
			MessageId = buf.GetUShort();
			IM.Message = IMCodec.Read(buf, IM, out IM.Rgb, out Encoding);
		}
	}

	/// <summary>
	/// A packet whose command the parser does not know; its body is kept as it came.
	/// </summary>
	public class UnknownOutPacket : BasicOutPacket
	{
		public byte[] Body;

		public UnknownOutPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			Body = buf.ToArray();
		}
	}
}
