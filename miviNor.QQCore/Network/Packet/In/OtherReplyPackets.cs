/*
 * Declares sixteen incoming packet types. Each is built from a received buffer, its length and the
 * user, and hands all three straight to BasicInPacket's constructor. Each overrides ParseBody with
 * an empty body, so nothing after the base's own reading is stored, unlike UnknownInPacket, which
 * copies the bytes into Body. None has a constructor taking only a user, and none overrides
 * PutBody, unlike the replies in ReplyPackets.
 */
namespace miviNor.QQCore.Network.Packet.In
{
	// Replies that no part of the client asks for: the parser knows their commands, and their bodies
	// are left unread.

	public class KeepAliveReplyPacket : BasicInPacket
	{
		/// <summary>
		/// This is the only constructor, so a KeepAliveReplyPacket can be made only from received
		/// bytes.
		/// </summary>
		public KeepAliveReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		/// <summary>
		/// Reads nothing and leaves the buffer's position where the base left it. No field beyond
		/// what BasicInPacket sets reaches a caller.
		/// </summary>
		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class ModifyInfoReplyPacket : BasicInPacket
	{
		public ModifyInfoReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class SearchUserReplyPacket : BasicInPacket
	{
		public SearchUserReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class AddFriendReplyPacket : BasicInPacket
	{
		public AddFriendReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class DeleteFriendReplyPacket : BasicInPacket
	{
		public DeleteFriendReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class RemoveSelfReplyPacket : BasicInPacket
	{
		public RemoveSelfReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class AddFriendAuthReplyPacket : BasicInPacket
	{
		public AddFriendAuthReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	/// <summary>
	/// No online list is kept: this class declares no field, and its ParseBody reads no friend
	/// entries.
	/// </summary>
	public class GetFriendOnlineReplyPacket : BasicInPacket
	{
		public GetFriendOnlineReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class UploadGroupFriendReplyPacket : BasicInPacket
	{
		public UploadGroupFriendReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class FriendDataOpReplyPacket : BasicInPacket
	{
		public FriendDataOpReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	/// <summary>
	/// The key this reply is named for is not read out, and no field here could hold it.
	/// </summary>
	public class RequestKeyReplyPacket : BasicInPacket
	{
		public RequestKeyReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class SendSMSReplyPacket : BasicInPacket
	{
		public SendSMSReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	/// <summary>
	/// A notification rather than a reply, but handled the same way: nothing from its body reaches
	/// a caller.
	/// </summary>
	public class SystemNotificationPacket : BasicInPacket
	{
		public SystemNotificationPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	/// <summary>
	/// Declares no field, so a caller learns only that such a packet arrived, not what it says.
	/// </summary>
	public class FriendChangeStatusPacket : BasicInPacket
	{
		public FriendChangeStatusPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class AdvancedSearchUserReplyPacket : BasicInPacket
	{
		public AdvancedSearchUserReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class GetTempClusterOnlineMemberReplyPacket : BasicInPacket
	{
		public GetTempClusterOnlineMemberReplyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}
}
