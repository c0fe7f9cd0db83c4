using System.Net;
using System.Text;

namespace miviNor.QQCore.Network.ProxyImpl
{
	/// <summary>
	/// Asks the proxy for an HTTP CONNECT tunnel to the destination and is Ready once the proxy
	/// answers 200. Bytes that come after the proxy's answer in the same read are dropped.
	/// </summary>
	public class Http : TCPProxy
	{
		private readonly EndPoint proxyAddress;

		private readonly string request;

		private string reply = "";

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

		public Http(QQClient client, string name, EndPoint proxyAddress, EndPoint address, string proxyUsername, string proxyPassword)
		{
			this.proxyAddress = proxyAddress;
			request = $"CONNECT {address} HTTP/1.1\r\nHost: {address}\r\n";
			if (!string.IsNullOrEmpty(proxyUsername))
			{
				request += "Proxy-Authorization: Basic " + System.Convert.ToBase64String(Encoding.UTF8.GetBytes(proxyUsername + ":" + proxyPassword)) + "\r\n";
			}
			request += "\r\n";
		}

		/// <summary>
		/// The tunnel already leads to the destination given to the constructor.
		/// </summary>
		public override void Connect(EndPoint endPoint)
		{
		}

		public override void Connected(ProxySelector selector)
		{
			Send(selector, ByteBuffer.Wrap(Encoding.ASCII.GetBytes(request)));
		}

		public override void Errored(ProxySelector selector)
		{
			NotifyError(selector);
		}

		/// <summary>
		/// Gathers the answer until its headers end, then judges it once by its status code.
		/// </summary>
		public override void Received(ProxySelector selector)
		{
			bool answered = reply.Contains("\r\n\r\n");
			reply += Encoding.ASCII.GetString(selector.Receive().ToArray());
			if (answered || !reply.Contains("\r\n\r\n"))
			{
				return;
			}
			if (reply.Split(' ')[1] == "200")
			{
				ready = true;
				NotifyConnect(selector);
			}
			else
			{
				NotifyError(selector);
			}
		}

		public override void Sent(ProxySelector selector)
		{
		}
	}
}
