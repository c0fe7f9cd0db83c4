/*
 * A UDP proxy that is never Ready and has no endpoint, and every handler is empty. A ProxySelector
 * holding it throws ProxyNotReadyException on Connect and passes each socket event to these empty
 * handlers.
 */
using System.Net;

namespace miviNor.QQCore.Network.ProxyImpl
{
	public class Socks5UDP : UDPProxy
	{
		public override EndPoint EndPoint
		{
			get
			{
				return null;
			}
		}

		public override bool Ready
		{
			get
			{
				return false;
			}
		}

		public Socks5UDP(QQClient client, string name, EndPoint proxyAddress, EndPoint address, string proxyUsername, string proxyPassword)
		{
		}

		public override void Connect(EndPoint endPoint)
		{
		}

		public override void Connected(ProxySelector selector)
		{
		}

		public override void Errored(ProxySelector selector)
		{
		}

		public override void Received(ProxySelector selector)
		{
		}

		public override void Sent(ProxySelector selector)
		{
		}
	}
}
