/*
 * Each class here is an out-packet type that is built only from received bytes. Its one
 * constructor hands the frame to Packet's parsing constructor, which reads the header, copies out
 * the body and passes it to ParseBody. ParseBody is empty, so Command and Sequence come from the
 * header and the body bytes are discarded. No class overrides PutBody, so Fill on one writes the
 * header, an empty body and the end byte.
 */
namespace miviNor.QQCore.Network.Packet.Out
{
	// Requests that no part of the client sends: the parser knows their commands, and their bodies
	// are left unread.

	public class LogoutPacket : BasicOutPacket
	{
		/// <summary>
		/// Only the parsing constructor exists, so these packets cannot be built from a command and
		/// user. The sequence is the one read from the header, and the shared OutPacket counter
		/// does not advance.
		/// </summary>
		public LogoutPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		/// <summary>
		/// Nothing is read, so any body length parses, zero included. None of these bodies can
		/// raise the "body too short" error.
		/// </summary>
		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class KeepAlivePacket : BasicOutPacket
	{
		public KeepAlivePacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class ModifyInfoPacket : BasicOutPacket
	{
		public ModifyInfoPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class SearchUserPacket : BasicOutPacket
	{
		public SearchUserPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class AddFriendPacket : BasicOutPacket
	{
		public AddFriendPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class DeleteFriendPacket : BasicOutPacket
	{
		public DeleteFriendPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class RemoveSelfPacket : BasicOutPacket
	{
		public RemoveSelfPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class AddFriendAuthPacket : BasicOutPacket
	{
		public AddFriendAuthPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class GetFriendOnlinePacket : BasicOutPacket
	{
		public GetFriendOnlinePacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class RequestKeyPacket : BasicOutPacket
	{
		public RequestKeyPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class SendSMSPacket : BasicOutPacket
	{
		public SendSMSPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class UploadGroupFriendPacket : BasicOutPacket
	{
		public UploadGroupFriendPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	public class FriendDataOpPacket : BasicOutPacket
	{
		public FriendDataOpPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}

	/// <summary>
	/// The class never checks the command read from the header; Packet's constructor accepts
	/// whatever the frame carries.
	/// </summary>
	public class AdvancedSearchUserPacket : BasicOutPacket
	{
		public AdvancedSearchUserPacket(ByteBuffer buf, int length, QQUser user)
			: base(buf, length, user)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}
}
