using miviNor.QQCore.Misc;

namespace miviNor.QQCore
{
	/// <summary>
	/// One user of the client: number, password key, how to connect, and what the login gave.
	/// </summary>
	public class QQUser
	{
		private readonly uint uin;

		private readonly byte[] passwordKey;

		public bool Udp;

		/// <summary>
		/// The token the server gave before login; the login packet sends it back.
		/// </summary>
		public byte[] LoginToken;

		public byte[] FileSessionKey = new byte[16];

		/// <summary>
		/// The address and port the server saw this client come from, from the login reply.
		/// </summary>
		public byte[] LocalIP;

		public int LocalPort;

		public ContactInfo ContactInfo;

		public QQUser(uint uin, byte[] passwordKey)
		{
			this.uin = uin;
			this.passwordKey = passwordKey;
		}

		public QQUser(uint uin, string password)
			: this(uin, Util.QQPassword(password))
		{
		}

		public Uin Uin
		{
			get
			{
				return uin;
			}
		}

		public uint UIN
		{
			get
			{
				return uin;
			}
		}

		public byte[] PasswordKey
		{
			get
			{
				return passwordKey;
			}
		}
	}

	/// <summary>
	/// The version field of a packet header; only the client's own version marks an outgoing
	/// packet.
	/// </summary>
	public enum ClientVersion : ushort
	{
		Server = 0x0000,
		Client0C21 = 0x0C21
	}

	/// <summary>
	/// The tag byte a packet starts with: 2 for the basic protocol, 3 for direct file transfer.
	/// </summary>
	public enum PacketHeader : byte
	{
		Basic = 0x02,
		Unknown03 = 0x03,
		Tail = 0x03,
		Cluster05 = 0x05
	}
}
