namespace miviNor.QQCore.Network
{
	/// <summary>
	/// Wraps a selector's connection. While Ready is false, the selector passes its socket events
	/// here so the proxy can carry out its own exchange first.
	/// </summary>
	public abstract class Proxy
	{
		public abstract bool Ready
		{
			get;
		}

		public abstract System.Net.EndPoint EndPoint
		{
			get;
		}

		public abstract void Connect(System.Net.EndPoint endPoint);

		public abstract void Connected(ProxySelector selector);

		public abstract void Errored(ProxySelector selector);

		public abstract void Sent(ProxySelector selector);

		public abstract void Received(ProxySelector selector);

		/// <summary>
		/// Let subclasses reach the raw socket through the selector, skipping the selector's own
		/// redirection to the proxy.
		/// </summary>
		protected internal void Connect(ProxySelector selector, System.Net.EndPoint endPoint)
		{
			selector.BaseConnect(endPoint);
		}

		protected internal void Send(ProxySelector selector, ByteBuffer buffer)
		{
			selector.BaseSend(buffer);
		}

		/// <summary>
		/// Raise the selector's own connect and error events, which the selector otherwise passes
		/// to the proxy while it is not ready.
		/// </summary>
		protected internal void NotifyConnect(ProxySelector selector)
		{
			selector.BaseNotifyConnect();
		}

		protected internal void NotifyError(ProxySelector selector)
		{
			selector.BaseNotifyError();
		}
	}
}
