/*
 * Recognizes one framed packet in a ByteBuffer, either as a TCP frame with a two-byte length
 * prefix or as a whole UDP datagram, and builds the matching in or out packet object for its
 * command. Accept must run first. It saves the frame start, the length, the transport and, through
 * GetCommand, the command and sequence. Every other member reads those fields, so an instance
 * handles one frame at a time. GetHash and IsDuplicated join command and sequence into a key that
 * PacketMonitor checks for repeats.
 */
using miviNor.QQCore.Bean;
using miviNor.QQCore.Network.Packet.In;
using miviNor.QQCore.Network.Packet.Out;

namespace miviNor.QQCore.Network.Packet
{
	public sealed class BasicParser : IParser
	{
		private Command command;

		private ushort sequence;

		/// <summary>
		/// Buffer position of the frame's first byte, saved by Accept. Header reads are relative to
		/// it, and a failed parse rewinds the buffer to it.
		/// </summary>
		private int offset;

		/// <summary>
		/// The prefix value for TCP, or the whole buffer size for UDP. PacketHelper moves the
		/// offset this far after parsing.
		/// </summary>
		private int length;

		private bool udp;

		public int Length
		{
			get
			{
				return length;
			}
		}

		/// <summary>
		/// PacketHelper still parses a repeated frame when this is true, which holds only for
		/// RecvIM.
		/// </summary>
		public bool DuplicatedNeedReply
		{
			get
			{
				return Command.RecvIM == command;
			}
		}

		/// <summary>
		/// A UDP frame starts with the byte 2, then has the version at +1, the command at +3 and
		/// the sequence at +5. In a TCP frame the two-byte length comes first, so each field sits
		/// two bytes later: +3, +5 and +7.
		/// </summary>
		private void GetCommand(ByteBuffer buf)
		{
			if (!udp)
			{
				command = (Command)buf.GetUShort(offset + 5);
				sequence = buf.GetUShort(offset + 7);
			}
			else
			{
				command = (Command)buf.GetUShort(offset + 3);
				sequence = buf.GetUShort(offset + 5);
			}
		}

		/// <summary>
		/// TCP is tried first, so a buffer that fits both layouts is taken as TCP. An empty buffer
		/// fails before either check. A failed check can still leave length and udp changed.
		/// </summary>
		public bool Accept(ByteBuffer buf)
		{
			offset = buf.Offset;
			int size = buf.Size;
			if (size <= 0)
			{
				return false;
			}
			bool accepted = CheckTcp(buf);
			if (!accepted)
			{
				accepted = CheckUdp(buf);
			}
			return accepted;
		}

		private bool CheckUdp(ByteBuffer buf)
		{
			if (buf.Get(offset) == 2)
			{
				udp = true;
				length = buf.Size;
				if (buf.Get(offset + length - 1) == 3)
				{
					GetCommand(buf);
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Needs the two length bytes, a declared length that fits the buffer, a 2 right after the
		/// prefix and a 3 as the frame's last byte. Example: 50 bytes in the buffer, prefix 40, 2
		/// at offset+2 and 3 at offset+39 gives length 40. The other 10 bytes stay for the next
		/// call, because PacketHelper advances only 40.
		/// </summary>
		private bool CheckTcp(ByteBuffer buf)
		{
			int size = buf.Size;
			if (2 > size)
			{
				return false;
			}
			length = buf.GetUShort(offset);
			if (length > size)
			{
				return false;
			}
			if (buf.Get(offset + 2) == 2)
			{
				udp = false;
				if (buf.Get(offset + length - 1) == 3)
				{
					GetCommand(buf);
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Puts command in the low 16 bits and sequence in the high 16, and ignores buf. Command
		/// 0x0017 with sequence 0x1234 gives 0x12340017. A sequence of 0x8000 or more makes the int
		/// negative.
		/// </summary>
		public int GetHash(ByteBuffer buf)
		{
			return (ushort)command | sequence << 16;
		}

		/// <summary>
		/// The version field is at +1 for UDP or +3 for TCP. Only Client0C21 marks a frame as
		/// outgoing, so every other value, unknown ones included, counts as incoming.
		/// </summary>
		public bool IsIncoming(ByteBuffer buf)
		{
			ClientVersion clientVersion = (ClientVersion)(udp ? buf.GetUShort(offset + 1) : buf.GetUShort(offset + 3));
			return !(ClientVersion.Client0C21 == clientVersion);
		}

		public bool IsUdp(ByteBuffer buf)
		{
			return udp;
		}

		/// <summary>
		/// Each constructor parses the body from buf. A command not listed, or one whose
		/// constructor throws PacketParseException, yields UnknownInPacket. After a throw the
		/// offset is first rewound to the frame start, so the unknown packet reads the whole frame.
		/// </summary>
		public InPacket ParseIncoming(ByteBuffer buf, int length, QQUser user)
		{
			try
			{
				switch (command)
				{
				case Command.KeepAlive:
					return new KeepAliveReplyPacket(buf, length, user);
				case Command.ModifyInfo:
					return new ModifyInfoReplyPacket(buf, length, user);
				case Command.SearchUser:
					return new SearchUserReplyPacket(buf, length, user);
				case Command.AddFriend:
					return new AddFriendReplyPacket(buf, length, user);
				case Command.DeleteFriend:
					return new DeleteFriendReplyPacket(buf, length, user);
				case Command.RemoveSelf:
					return new RemoveSelfReplyPacket(buf, length, user);
				case Command.AddFriendAuth:
					return new AddFriendAuthReplyPacket(buf, length, user);
				case Command.GetUserInfo:
					return new GetUserInfoReplyPacket(buf, length, user);
				case Command.ChangeStatus:
					return new ChangeStatusReplyPacket(buf, length, user);
				case Command.SendIM:
					return new SendIMReplyPacket(buf, length, user);
				case Command.RecvIM:
					return new ReceiveIMPacket(buf, length, user);
				case Command.RequestFace:
					return new LoginReplyPacket(buf, length, user);
				case Command.BeginTransfer:
					return new GetFriendListReplyPacket(buf, length, user);
				case Command.GetFriendOnline:
					return new GetFriendOnlineReplyPacket(buf, length, user);
				case Command.UploadFriendGrouping:
					return new UploadGroupFriendReplyPacket(buf, length, user);
				case Command.GroupDataOp:
					return new GroupDataOpReplyPacket(buf, length, user);
				case Command.FriendDataOp:
					return new FriendDataOpReplyPacket(buf, length, user);
				case Command.ClusterCommand:
					return new ClusterCommandReplyPacket(buf, length, user);
				case Command.RequestKey:
					return new RequestKeyReplyPacket(buf, length, user);
				case Command.SendSMS:
					return new SendSMSReplyPacket(buf, length, user);
				case Command.RequestLoginToken:
					return new RequestLoginTokenReplyPacket(buf, length, user);
				case Command.RecvMsgSys:
					return new SystemNotificationPacket(buf, length, user);
				case Command.RecvFriendChangeStatus:
					return new FriendChangeStatusPacket(buf, length, user);
				case Command.DownloadFriendGrouping:
					return new DownloadGroupFriendReplyPacket(buf, length, user);
				case Command.AdvancedSearch:
					return new AdvancedSearchUserReplyPacket(buf, length, user);
				case Command.ClusterDataOp:
					return new GetTempClusterOnlineMemberReplyPacket(buf, length, user);
				}
			}
			catch (PacketParseException)
			{
				buf.Offset = offset;
			}
			return new UnknownInPacket(buf, length, user);
		}

		/// <summary>
		/// Mirrors ParseIncoming for frames that IsIncoming calls outgoing. Logout appears only
		/// here. RecvMsgSys, RecvFriendChangeStatus and ClusterDataOp have no outgoing class and
		/// become UnknownOutPacket.
		/// </summary>
		public OutPacket ParseOutcoming(ByteBuffer buf, int length, QQUser user)
		{
			try
			{
				switch (command)
				{
				case Command.Logout:
					return new LogoutPacket(buf, length, user);
				case Command.KeepAlive:
					return new KeepAlivePacket(buf, length, user);
				case Command.ModifyInfo:
					return new ModifyInfoPacket(buf, length, user);
				case Command.SearchUser:
					return new SearchUserPacket(buf, length, user);
				case Command.AddFriend:
					return new AddFriendPacket(buf, length, user);
				case Command.DeleteFriend:
					return new DeleteFriendPacket(buf, length, user);
				case Command.RemoveSelf:
					return new RemoveSelfPacket(buf, length, user);
				case Command.AddFriendAuth:
					return new AddFriendAuthPacket(buf, length, user);
				case Command.GetUserInfo:
					return new GetUserInfoPacket(buf, length, user);
				case Command.ChangeStatus:
					return new ChangeStatusPacket(buf, length, user);
				case Command.SendIM:
					return new SendIMPacket(buf, length, user);
				case Command.RecvIM:
					return new ReceiveIMReplyPacket(buf, length, user);
				case Command.RequestFace:
					return new LoginPacket(buf, length, user);
				case Command.BeginTransfer:
					return new GetFriendListPacket(buf, length, user);
				case Command.GetFriendOnline:
					return new GetFriendOnlinePacket(buf, length, user);
				case Command.ClusterCommand:
					return new ClusterCommandPacket(buf, length, user);
				case Command.RequestKey:
					return new RequestKeyPacket(buf, length, user);
				case Command.SendSMS:
					return new SendSMSPacket(buf, length, user);
				case Command.RequestLoginToken:
					return new RequestLoginTokenPacket(buf, length, user);
				case Command.UploadFriendGrouping:
					return new UploadGroupFriendPacket(buf, length, user);
				case Command.DownloadFriendGrouping:
					return new DownloadGroupFriendPacket(buf, length, user);
				case Command.GroupDataOp:
					return new GroupDataOpPacket(buf, length, user);
				case Command.FriendDataOp:
					return new FriendDataOpPacket(buf, length, user);
				case Command.AdvancedSearch:
					return new AdvancedSearchUserPacket(buf, length, user);
				}
			}
			catch (PacketParseException)
			{
				buf.Offset = offset;
			}
			return new UnknownOutPacket(buf, length, user);
		}

		public bool IsDuplicated(ByteBuffer buf)
		{
			int key = GetHash(buf);
			return PacketMonitor.Instance.Check(ref key, true);
		}
	}
}
