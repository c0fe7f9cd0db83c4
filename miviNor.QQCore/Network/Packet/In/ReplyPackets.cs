using System.Collections;
using miviNor.QQCore.Bean;
using miviNor.QQCore.Misc;

namespace miviNor.QQCore.Network.Packet.In
{
	/// <summary>
	/// Replies start with a reply code: OK, or a refusal that may carry the server's message.
	/// </summary>
	public abstract class ReplyPacket : BasicInPacket
	{
		public const byte OK = 0x00;

		public const byte FAILED = 0x01;

		public byte ReplyCode;

		protected ReplyPacket(Command command, QQUser user)
			: base(command, user)
		{
		}

		protected ReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}
	}

	/// <summary>
	/// The login token, to be sent back with the login.
	/// </summary>
	public class RequestLoginTokenReplyPacket : ReplyPacket
	{
		public byte[] Token;

		public RequestLoginTokenReplyPacket(QQUser user)
			: base(Command.RequestLoginToken, user)
		{
		}

		public RequestLoginTokenReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.Put(ReplyCode);
			buf.Put((byte)Token.Length);
			buf.Put(Token);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			ReplyCode = buf.Get();
			Token = new byte[buf.Get()];
			buf.Get(Token);
		}
	}

	/// <summary>
	/// On success, the address and port the server saw the client come from; else the server's
	/// message.
	/// </summary>
	public class LoginReplyPacket : ReplyPacket
	{
		public byte[] IP = new byte[4];

		public ushort Port;

		public string Message;

		public LoginReplyPacket(QQUser user)
			: base(Command.RequestFace, user)
		{
		}

		public LoginReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.Put(ReplyCode);
			if (ReplyCode == OK)
			{
				buf.Put(IP);
				buf.PutUShort(Port);
			}
			else
			{
				IMCodec.PutString(buf, Message);
			}
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			ReplyCode = buf.Get();
			if (ReplyCode == OK)
			{
				buf.Get(IP);
				Port = buf.GetUShort();
			}
			else
			{
				Message = IMCodec.GetString(buf);
			}
		}
	}

	/// <summary>
	/// One page of the friend list, and where the next page starts (LAST when there is none).
	/// </summary>
	public class GetFriendListReplyPacket : BasicInPacket
	{
		public const ushort LAST = 0xFFFF;

		public ushort NextPosition = LAST;

		public ArrayList Friends = new ArrayList();

		public GetFriendListReplyPacket(QQUser user)
			: base(Command.BeginTransfer, user)
		{
		}

		public GetFriendListReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.PutUShort(NextPosition);
			foreach (QQFriend friend in Friends)
			{
				buf.PutUInt((uint)friend.Uin);
				buf.Put(friend.Face);
				IMCodec.PutString(buf, friend.Nick);
			}
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			NextPosition = buf.GetUShort();
			while (buf.HasRemaining)
			{
				uint uin = buf.GetUInt();
				byte face = buf.Get();
				Friends.Add(new QQFriend(uin, IMCodec.GetString(buf), face));
			}
		}
	}

	/// <summary>
	/// The names of the friend groups, in order; a friend's group is an index into them.
	/// </summary>
	public class GroupDataOpReplyPacket : ReplyPacket
	{
		public byte SubCommand;

		public ArrayList GroupNames = new ArrayList();

		public GroupDataOpReplyPacket(QQUser user)
			: base(Command.GroupDataOp, user)
		{
		}

		public GroupDataOpReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.Put(SubCommand);
			buf.Put(ReplyCode);
			foreach (string name in GroupNames)
			{
				IMCodec.PutString(buf, name);
			}
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			SubCommand = buf.Get();
			ReplyCode = buf.Get();
			while (buf.HasRemaining)
			{
				GroupNames.Add(IMCodec.GetString(buf));
			}
		}
	}

	/// <summary>
	/// Each friend with its group index, and each cluster the user belongs to.
	/// </summary>
	public class DownloadGroupFriendReplyPacket : BasicInPacket
	{
		public const byte FRIEND = 0x01;

		public const byte CLUSTER = 0x04;

		public Hashtable FriendGroups = new Hashtable();

		public ArrayList ClusterIds = new ArrayList();

		public DownloadGroupFriendReplyPacket(QQUser user)
			: base(Command.DownloadFriendGrouping, user)
		{
		}

		public DownloadGroupFriendReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			foreach (DictionaryEntry entry in FriendGroups)
			{
				buf.PutUInt((uint)(Uin)entry.Key);
				buf.Put(FRIEND);
				buf.Put((byte)entry.Value);
			}
			foreach (ClusterId id in ClusterIds)
			{
				buf.PutUInt((uint)id);
				buf.Put(CLUSTER);
				buf.Put(0);
			}
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			while (buf.HasRemaining)
			{
				uint id = buf.GetUInt();
				byte type = buf.Get();
				byte group = buf.Get();
				if (type == CLUSTER)
				{
					ClusterIds.Add((ClusterId)id);
				}
				else
				{
					FriendGroups[(Uin)id] = group;
				}
			}
		}
	}

	/// <summary>
	/// A user's details as a list of strings, in ContactInfo's order.
	/// </summary>
	public class GetUserInfoReplyPacket : BasicInPacket
	{
		public ContactInfo ContactInfo;

		public GetUserInfoReplyPacket(QQUser user)
			: base(Command.GetUserInfo, user)
		{
		}

		public GetUserInfoReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.Put((byte)ContactInfo.infos.Length);
			foreach (string info in ContactInfo.infos)
			{
				IMCodec.PutString(buf, info);
			}
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			string[] infos = new string[buf.Get()];
			for (int i = 0; i < infos.Length; i++)
			{
				infos[i] = IMCodec.GetString(buf);
			}
			ContactInfo = new ContactInfo(infos);
		}
	}

	public class ChangeStatusReplyPacket : ReplyPacket
	{
		public ChangeStatusReplyPacket(QQUser user)
			: base(Command.ChangeStatus, user)
		{
		}

		public ChangeStatusReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.Put(ReplyCode);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			ReplyCode = buf.Get();
		}
	}

	public class SendIMReplyPacket : ReplyPacket
	{
		public SendIMReplyPacket(QQUser user)
			: base(Command.SendIM, user)
		{
		}

		public SendIMReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.Put(ReplyCode);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			ReplyCode = buf.Get();
		}
	}

	/// <summary>
	/// A message the server passes on: the receive header, then by its type either a one-to-one
	/// message (its header, text, font, colour) or a cluster message (cluster, sender, time, text,
	/// font, colour).
	/// </summary>
	public class ReceiveIMPacket : BasicInPacket
	{
		public ReceiveIMHeader Header = new ReceiveIMHeader();

		public NormalIMHeader NormalHeader;

		public NormalIM NormalIM;

		public ClusterIM ClusterIM;

		public ReceiveIMPacket(QQUser user)
			: base(Command.RecvIM, user)
		{
		}

		public ReceiveIMPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			Header.Write(buf);
			IMEncoding encoding = IMEncoding.GB_800C;
			if (Header.Type == ReceiveIMHeader.CLUSTER)
			{
				buf.PutUInt((uint)ClusterIM.ExternalId);
				buf.PutUInt((uint)ClusterIM.Sender);
				buf.PutUInt(IMCodec.FromTime(ClusterIM.SendTime));
				IMCodec.Write(buf, ClusterIM.Message, ClusterIM, ClusterIM.Rgb, encoding);
			}
			else
			{
				NormalHeader.Write(buf);
				IMCodec.Write(buf, NormalIM.Message, NormalIM, NormalIM.Rgb, encoding);
			}
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			Header.Read(buf);
			IMEncoding encoding;
			if (Header.Type == ReceiveIMHeader.CLUSTER)
			{
				ClusterIM = new ClusterIM();
				ClusterIM.ExternalId = buf.GetUInt();
				ClusterIM.Sender = buf.GetUInt();
				ClusterIM.SendTime = IMCodec.ToTime(buf.GetUInt());
				ClusterIM.Message = IMCodec.Read(buf, ClusterIM, out ClusterIM.Rgb, out encoding);
			}
			else
			{
				NormalHeader = new NormalIMHeader();
				NormalHeader.Read(buf);
				NormalIM = new NormalIM();
				NormalIM.Message = IMCodec.Read(buf, NormalIM, out NormalIM.Rgb, out encoding);
			}
		}
	}

	/// <summary>
	/// The answer to a cluster command: which command and cluster, the reply code, and the
	/// server's message when refused.
	/// </summary>
	public class ClusterCommandReplyPacket : ReplyPacket
	{
		public byte SubCommand;

		public ClusterId ClusterId;

		public string Message = string.Empty;

		public ClusterCommandReplyPacket(QQUser user)
			: base(Command.ClusterCommand, user)
		{
		}

		public ClusterCommandReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void PutBody(ByteBuffer buf)
		{
			buf.Put(SubCommand);
			buf.PutUInt((uint)ClusterId);
			buf.Put(ReplyCode);
			IMCodec.PutString(buf, Message);
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			SubCommand = buf.Get();
			ClusterId = buf.GetUInt();
			ReplyCode = buf.Get();
			Message = IMCodec.GetString(buf);
		}
	}

	/// <summary>
	/// A packet whose command the parser does not know, or could not parse; its body is kept as it
	/// came.
	/// </summary>
	public class UnknownInPacket : BasicInPacket
	{
		public byte[] Body;

		public UnknownInPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
			Body = buf.ToArray();
		}
	}
}
