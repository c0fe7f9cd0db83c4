using System.Net;
using System.Text;

namespace miviNor.QQCore.Network.ProxyImpl
{
	/// <summary>
	/// Greets the SOCKS5 proxy (RFC 1928), gives the user name and password (RFC 1929) when a user
	/// name is given, then asks it to connect to the destination, and is Ready once it has. Each
	/// answer is taken to arrive in one read.
	/// </summary>
	public class Socks5TCP : TCPProxy
	{
		private readonly EndPoint proxyAddress;

		private readonly IPEndPoint address;

		private readonly string proxyUsername;

		private readonly string proxyPassword;

		/// <summary>
		/// 0 while the greeting is answered, 1 while the password is, 2 while the connect is.
		/// </summary>
		private int step = 0;

		private volatile bool ready = false;

		public override EndPoint EndPoint
		{
			get
			{
				return proxyAddress;
			}
		}

		public override bool Ready
		{
			get
			{
				return ready;
			}
		}

		public Socks5TCP(QQClient client, string name, EndPoint proxyAddress, EndPoint address, string proxyUsername, string proxyPassword)
		{
			this.proxyAddress = proxyAddress;
			this.address = (IPEndPoint)address;
			this.proxyUsername = proxyUsername;
			this.proxyPassword = proxyPassword;
		}

		/// <summary>
		/// The tunnel already leads to the destination given to the constructor.
		/// </summary>
		public override void Connect(EndPoint endPoint)
		{
		}

		/// <summary>
		/// Offers only the one method it will use: none, or user name and password.
		/// </summary>
		public override void Connected(ProxySelector selector)
		{
			Send(selector, ByteBuffer.Wrap(new byte[] { 5, 1, (byte)(string.IsNullOrEmpty(proxyUsername) ? 0 : 2) }));
		}

		public override void Errored(ProxySelector selector)
		{
			NotifyError(selector);
		}

		/// <summary>
		/// Every answer carries its status in its second byte; an empty read, as after the proxy
		/// closes, is ignored.
		/// </summary>
		public override void Received(ProxySelector selector)
		{
			byte[] reply = selector.Receive().ToArray();
			if (reply.Length < 2)
			{
				return;
			}
			if (step == 0 && reply[1] == 2)
			{
				byte[] user = Encoding.UTF8.GetBytes(proxyUsername);
				byte[] password = Encoding.UTF8.GetBytes(proxyPassword);
				ByteBuffer buf = ByteBuffer.Allocate(3 + user.Length + password.Length);
				buf.Put(1);
				buf.Put((byte)user.Length);
				buf.Put(user);
				buf.Put((byte)password.Length);
				buf.Put(password);
				buf.Flip();
				step = 1;
				Send(selector, buf);
			}
			else if (reply[1] != 0)
			{
				NotifyError(selector);
			}
			else if (step < 2)
			{
				byte[] ip = address.Address.GetAddressBytes();
				ByteBuffer buf = ByteBuffer.Allocate(6 + ip.Length);
				buf.Put(new byte[] { 5, 1, 0, (byte)(ip.Length == 4 ? 1 : 4) });
				buf.Put(ip);
				buf.PutUShort((ushort)address.Port);
				buf.Flip();
				step = 2;
				Send(selector, buf);
			}
			else
			{
				ready = true;
				NotifyConnect(selector);
			}
		}

		public override void Sent(ProxySelector selector)
		{
		}
	}
}
