/*
 * Exercises the selectors end to end. Each echo test puts a ProxySelector over an HTTP or SOCKS5
 * proxy, waits for its connect event, sends "hello" and expects the same bytes back through the
 * receive event. The three ManualResetEvents carry the selector's callbacks back to the waiting
 * test thread. xUnit makes a new instance for every test, so they start unset each time. Another
 * test checks that a peer closing a plain ClientSelector stream is reported as a single empty
 * receive, and a wrong SOCKS5 password must raise an error and no connect.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using miviNor.QQCore.Network;
using miviNor.QQCore.Network.ProxyImpl;
using Xunit;

namespace miviNor.Tests
{
	/// <summary>
	/// Goes through the real proxies that tests/proxies.sh starts to an echo server on port 17007,
	/// and through the selector beneath them.
	/// </summary>
	public class ProxyTests
	{
		private static readonly IPEndPoint echo = new IPEndPoint(IPAddress.Loopback, 17007);

		private readonly ManualResetEvent connected = new ManualResetEvent(false);

		private readonly ManualResetEvent errored = new ManualResetEvent(false);

		private readonly ManualResetEvent received = new ManualResetEvent(false);

		private byte[] echoed;

		/// <summary>
		/// Echoes one connection at a time, for as long as the test process lives.
		/// </summary>
		static ProxyTests()
		{
			// The static constructor runs once, so one listener on the fixed port serves every
			// test in the process.
			TcpListener listener = new TcpListener(echo);
			listener.Start();
			new Thread(() =>
			{
				byte[] bytes = new byte[256];
				while (true)
				{
					try
					{
						// Connections are served one after another, so a second client waits until
						// the first closes. Exceptions from a dropped connection are swallowed so
						// that the loop keeps accepting.
						using (TcpClient client = listener.AcceptTcpClient())
						{
							NetworkStream stream = client.GetStream();
							// The loop echoes until Read returns 0 because the peer closed.
							// Because of the 256-byte buffer, longer data goes back in chunks.
							for (int n; (n = stream.Read(bytes, 0, bytes.Length)) > 0;)
							{
								stream.Write(bytes, 0, n);
							}
						}
					}
					catch (System.Exception)
					{
					}
				}
			})
			{
				// As a background thread it does not keep the test process alive after the tests
				// end.
				IsBackground = true
			}.Start();
		}

		private static IPEndPoint Local(int port)
		{
			return new IPEndPoint(IPAddress.Loopback, port);
		}

		private ProxySelector Start(Proxy proxy)
		{
			ProxySelector selector = new ProxySelector(proxy);
			selector.SocketConnect += s => connected.Set();
			selector.SocketError += s => errored.Set();
			selector.SocketReceive += s =>
			{
				// echoed is written before the event is set, so the test thread reads it only
				// after WaitOne returns.
				echoed = s.Receive().ToArray();
				received.Set();
			};
			selector.SocketSend += s => { };
			selector.Start();
			selector.Initialize();
			return selector;
		}

		private void AssertEchoes(Proxy proxy)
		{
			ProxySelector selector = Start(proxy);
			try
			{
				Assert.True(connected.WaitOne(10000));
				selector.Send(ByteBuffer.Wrap(Encoding.ASCII.GetBytes("hello")));
				Assert.True(received.WaitOne(10000));
				Assert.Equal("hello", Encoding.ASCII.GetString(echoed));
			}
			finally
			{
				// Disposing in finally closes the sockets even when an assertion has failed.
				selector.Dispose(true);
			}
		}

		[Fact]
		public void HttpEchoes()
		{
			AssertEchoes(new Http(null, "http", Local(18888), echo, null, null));
		}

		[Fact]
		public void Socks5Echoes()
		{
			AssertEchoes(new Socks5TCP(null, "socks5", Local(11080), echo, null, null));
		}

		[Fact]
		public void Socks5WithPasswordEchoes()
		{
			AssertEchoes(new Socks5TCP(null, "socks5", Local(11081), echo, "user", "pass"));
		}

		[Fact]
		public void StreamClosedByThePeerIsReceivedOnce()
		{
			// Port 0 lets the system choose a free port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int receives = 0;
			ClientSelector selector = new ClientSelector(SocketType.Stream, ProtocolType.Tcp);
			selector.SocketConnect += s => { };
			selector.SocketError += s => errored.Set();
			selector.SocketReceive += s =>
			{
				Interlocked.Increment(ref receives);
				received.Set();
			};
			selector.SocketSend += s => { };
			selector.Start();
			selector.Connect(listener.LocalEndpoint);
			// Accepting and closing at once makes the client see the end of the stream.
			listener.AcceptSocket().Close();
			try
			{
				Assert.True(received.WaitOne(10000));
				// The pause gives any second receive callback time to arrive before the count is
				// checked.
				Thread.Sleep(500);
				Assert.Equal(1, receives);
				Assert.Equal(0, selector.Receive().Size);
			}
			finally
			{
				selector.Dispose(true);
				listener.Stop();
			}
		}

		[Fact]
		public void Socks5WrongPasswordErrors()
		{
			Proxy proxy = new Socks5TCP(null, "socks5", Local(11081), echo, "user", "wrong");
			ProxySelector selector = Start(proxy);
			try
			{
				Assert.True(errored.WaitOne(10000));
				Assert.False(proxy.Ready);
				// The error event must fire even though LastError stays null.
				Assert.Null(selector.LastError);
				// A zero timeout checks the event without waiting.
				Assert.False(connected.WaitOne(0));
			}
			finally
			{
				selector.Dispose(true);
			}
		}
	}
}
