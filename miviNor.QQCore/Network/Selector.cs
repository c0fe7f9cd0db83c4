/*
 * Gives the client asynchronous socket I/O. ClientSelector owns one non-blocking IPv4 socket and a
 * thread that polls it, begins receives and raises connect, receive, send and error events. Socket
 * callbacks may run on other threads and share the volatile flags and buffers with that loop.
 * ProxySelector routes those events to an embedded Proxy until the proxy is Ready, so the proxy
 * can run its handshake through the Base methods, and to the subscribers after that. Selector is a
 * separate registry that groups sockets by read, write or error interest and returns the ready
 * ones as SelectionKey values.
 */
using System.Collections;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace miviNor.QQCore.Network
{
	public class ClientSelector
	{
		public delegate void ConnectEventHandler(ClientSelector sender);

		public delegate void ErrorEventHandler(ClientSelector sender);

		public delegate void ReceiveEventHandler(ClientSelector sender);

		public delegate void SendEventHandler(ClientSelector sender);

		protected static int count = 0;

		protected static readonly int BUFFER_SIZE = 8192;

		protected readonly Socket socket;

		/// <summary>
		/// Capacity of every receive buffer; Receive relies on each queued buffer being exactly
		/// this full.
		/// </summary>
		protected readonly int bufferSize;

		protected volatile bool started = false;

		/// <summary>
		/// Set by Dispose. Once true, the loop ends and closes the socket, and errors from
		/// operations still pending are no longer reported.
		/// </summary>
		protected volatile bool disposed = false;

		/// <summary>
		/// True from BeginReceive until FinishReceive is done, so two receives never write into the
		/// same buffer.
		/// </summary>
		protected volatile bool receiving = false;

		/// <summary>
		/// Set only after EndConnect succeeds, and cleared when a stream read returns zero bytes;
		/// receives begin only while it is true.
		/// </summary>
		protected volatile bool connected = false;

		private System.Exception lastError;

		/// <summary>
		/// What made the last connect or receive fail, for the error handler.
		/// </summary>
		public System.Exception LastError
		{
			get
			{
				return lastError;
			}
		}

		/// <summary>
		/// Buffer being filled: each receive writes at its Offset, which then advances by the byte
		/// count read.
		/// </summary>
		protected ByteBuffer buffer;

		protected readonly Queue buffers = new Queue(16);

		protected System.AsyncCallback connectHandler;

		protected System.AsyncCallback receiveHandler;

		protected System.AsyncCallback sendHandler;

		/// <summary>
		/// Each Notify method invokes its field directly, so a handler must be subscribed to every
		/// event before the loop can raise it.
		/// </summary>
		private ConnectEventHandler socketConnect;

		private ErrorEventHandler socketError;

		private ReceiveEventHandler socketReceive;

		private SendEventHandler socketSend;

		public event ConnectEventHandler SocketConnect
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				socketConnect = (ConnectEventHandler)System.Delegate.Combine(socketConnect, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				socketConnect = (ConnectEventHandler)System.Delegate.Remove(socketConnect, value);
			}
		}

		public event ErrorEventHandler SocketError
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				socketError = (ErrorEventHandler)System.Delegate.Combine(socketError, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				socketError = (ErrorEventHandler)System.Delegate.Remove(socketError, value);
			}
		}

		public event ReceiveEventHandler SocketReceive
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				socketReceive = (ReceiveEventHandler)System.Delegate.Combine(socketReceive, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				socketReceive = (ReceiveEventHandler)System.Delegate.Remove(socketReceive, value);
			}
		}

		public event SendEventHandler SocketSend
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				socketSend = (SendEventHandler)System.Delegate.Combine(socketSend, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				socketSend = (SendEventHandler)System.Delegate.Remove(socketSend, value);
			}
		}

		public ClientSelector(SocketType socketType, ProtocolType protocolType, int bufferSize)
		{
			socket = new Socket(AddressFamily.InterNetwork, socketType, protocolType);
			socket.Blocking = false;
			buffer = ByteBuffer.Allocate(bufferSize);
			this.bufferSize = bufferSize;
		}

		public ClientSelector(SocketType socketType, ProtocolType protocolType)
			: this(socketType, protocolType, BUFFER_SIZE)
		{
		}

		/// <summary>
		/// Start must come first: it sets started and the handlers.
		/// </summary>
		public virtual void Connect(System.Net.EndPoint endPoint)
		{
			if (started)
			{
				socket.BeginConnect(endPoint, connectHandler, null);
				return;
			}
			throw new SelectorException("selector not started...");
		}

		/// <summary>
		/// Begins one asynchronous send of the buffer's bytes from its Offset for Size bytes.
		/// Completion goes to FinishSend.
		/// </summary>
		public virtual void Send(ByteBuffer buffer)
		{
			socket.BeginSend(buffer.Buffer, buffer.Offset, buffer.Size, SocketFlags.None, sendHandler, null);
		}

		protected virtual void NotifyConnect()
		{
			socketConnect(this);
		}

		protected virtual void NotifyReceive()
		{
			socketReceive(this);
		}

		protected virtual void NotifySend()
		{
			socketSend(this);
		}

		protected virtual void NotifyError()
		{
			socketError(this);
		}

		public Socket Socket
		{
			get
			{
				return socket;
			}
		}

		/// <summary>
		/// Only sets the flag; Run closes the socket once it sees the flag after its current pass.
		/// </summary>
		public void Dispose(bool toDispose)
		{
			disposed = toDispose;
		}

		/// <summary>
		/// The callbacks and started are set before the thread starts, so that Run never begins an
		/// operation with a null callback and Connect may follow at once.
		/// </summary>
		public void Start()
		{
			connectHandler = FinishConnect;
			receiveHandler = FinishReceive;
			sendHandler = FinishSend;
			started = true;
			// count starts at 0 and its value is written in hex, so the first thread is named
			// "ClientSelector 0 Daemon" and the eleventh "ClientSelector A Daemon". The thread is
			// not a background thread, so it keeps the process alive until Dispose(true) ends Run.
			new System.Threading.Thread(Run)
			{
				Name = $"ClientSelector {count++:X} Daemon"
			}.Start();
		}

		/// <summary>
		/// Checks read, then write, then error readiness, each for up to 200 microseconds. It loops
		/// until Dispose(true), then closes the socket.
		/// </summary>
		public void Run()
		{
			started = true;
			while (!disposed)
			{
				// A receive is begun when the socket is connected, data is ready and no earlier
				// receive is still pending.
				if (!receiving && connected && socket.Poll(200, SelectMode.SelectRead))
				{
					receiving = true;
					socket.BeginReceive(buffer.Buffer, buffer.Offset, buffer.Size, SocketFlags.None, receiveHandler, null);
				}
				else if (socket.Poll(200, SelectMode.SelectWrite))
				{
					NotifySend();
				}
				else if (socket.Poll(200, SelectMode.SelectError))
				{
					NotifyError();
				}
			}
			socket.Close();
		}

		/// <summary>
		/// On failure it records the exception and raises the error event, leaving connected false
		/// so no receive begins. On success connected is set before the event, so receives can
		/// start as soon as handlers run.
		/// </summary>
		protected virtual void FinishConnect(System.IAsyncResult result)
		{
			try
			{
				socket.EndConnect(result);
			}
			catch (System.Exception e)
			{
				lastError = e;
				NotifyError();
				return;
			}
			connected = true;
			NotifyConnect();
		}

		protected virtual void FinishReceive(System.IAsyncResult result)
		{
			int read;
			try
			{
				read = socket.EndReceive(result);
				buffer.Offset += read;
			}
			catch (SocketException e) when (e.SocketErrorCode == System.Net.Sockets.SocketError.WouldBlock)
			{
				// The non-blocking socket had nothing after all: the next ready poll tries again.
				receiving = false;
				return;
			}
			catch (System.Exception e)
			{
				// A receive still pending when the socket closes ends here too.
				lastError = e;
				if (!disposed)
				{
					NotifyError();
				}
				return;
			}
			// A full buffer is queued whole and a fresh one takes the next reads. With 8192-byte
			// buffers, reads of 5000 and 3192 fill the first one, which is queued. A later read of
			// 100 lands at the start of the new buffer, so if nothing called Receive in between,
			// it returns 8292 bytes.
			if (!buffer.HasRemaining)
			{
				buffers.Enqueue(buffer);
				buffer = ByteBuffer.Allocate(bufferSize);
			}
			// A stream that gives no bytes was closed by the peer: the receive event tells of it
			// once, and no further receive begins.
			connected = read > 0 || socket.SocketType != SocketType.Stream;
			// Raised after the buffer has advanced or been queued, so a Receive in the handler
			// sees this read. receiving stays true until the handler returns, so no new receive
			// writes meanwhile.
			NotifyReceive();
			receiving = false;
		}

		/// <summary>
		/// Hands over what was received since the last call, the queued full buffers first, ready
		/// for reading, and empties the receive buffer. Call it from the receive handler.
		/// </summary>
		public ByteBuffer Receive()
		{
			// The size is exact because every queued buffer is full: two queued 8192-byte buffers
			// and 300 current bytes give 16684 bytes, in arrival order.
			ByteBuffer received = ByteBuffer.Allocate(buffers.Count * bufferSize + buffer.Offset);
			while (buffers.Count > 0)
			{
				received.Put(((ByteBuffer)buffers.Dequeue()).Buffer);
			}
			received.Put(buffer.Buffer, 0, buffer.Offset);
			buffer.Clear();
			received.Flip();
			return received;
		}

		/// <summary>
		/// A successful send raises no event; the send event comes only from write readiness in
		/// Run.
		/// </summary>
		protected virtual void FinishSend(System.IAsyncResult result)
		{
			try
			{
				socket.EndSend(result);
			}
			catch (System.Exception e)
			{
				// A send still pending when the socket closes ends here too.
				lastError = e;
				if (!disposed)
				{
					NotifyError();
				}
			}
		}
	}
	/// <summary>
	/// Lets a Proxy handshake with the proxy server over this socket before subscribers see
	/// anything. While the proxy is not Ready, every notification goes to its handlers, and Send
	/// only calls proxy.Sent without sending. Once it is Ready, everything behaves as in
	/// ClientSelector.
	/// </summary>
	public class ProxySelector : ClientSelector
	{
		protected Proxy proxy;

		public Proxy EmbedProxy
		{
			get
			{
				return proxy;
			}
			set
			{
				proxy = value;
			}
		}

		/// <summary>
		/// These two constructors leave the proxy null, so EmbedProxy must be set before any event,
		/// or CheckProxy throws ProxyNullException.
		/// </summary>
		public ProxySelector(SocketType socketType, ProtocolType protocalType, int bufferSize)
			: base(socketType, protocalType, bufferSize)
		{
		}

		public ProxySelector(SocketType socketType, ProtocolType protocalType)
			: base(socketType, protocalType)
		{
		}

		public ProxySelector(Proxy proxy)
			: base(SocketType.Stream, ProtocolType.Tcp)
		{
			this.proxy = proxy;
		}

		/// <summary>
		/// Connects only through a Ready proxy; the socket's own connection to the proxy server
		/// comes from Initialize.
		/// </summary>
		public override void Connect(System.Net.EndPoint endPoint)
		{
			CheckProxy();
			if (proxy.Ready)
			{
				proxy.Connect(endPoint);
				return;
			}
			throw new ProxyNotReadyException();
		}

		public override void Send(ByteBuffer buffer)
		{
			CheckProxy();
			if (proxy.Ready)
			{
				base.Send(buffer);
			}
			else
			{
				proxy.Sent(this);
			}
		}

		protected override void NotifyConnect()
		{
			CheckProxy();
			if (proxy.Ready)
			{
				base.NotifyConnect();
			}
			else
			{
				proxy.Connected(this);
			}
		}

		protected override void NotifyError()
		{
			CheckProxy();
			if (proxy.Ready)
			{
				base.NotifyError();
			}
			else
			{
				proxy.Errored(this);
			}
		}

		protected override void NotifyReceive()
		{
			CheckProxy();
			if (proxy.Ready)
			{
				base.NotifyReceive();
			}
			else
			{
				proxy.Received(this);
			}
		}

		protected override void NotifySend()
		{
			CheckProxy();
			if (proxy.Ready)
			{
				base.NotifySend();
			}
			else
			{
				proxy.Sent(this);
			}
		}

		/// <summary>
		/// Connects the socket to the proxy server without the Ready check, after Start. The
		/// resulting connect event reaches proxy.Connected, which begins the handshake.
		/// </summary>
		public void Initialize()
		{
			base.Connect(EmbedProxy.EndPoint);
		}

		protected void CheckProxy()
		{
			if (proxy == null)
			{
				throw new ProxyNullException();
			}
		}

		/// <summary>
		/// Pass around the Ready checks, so the proxy can send its handshake and then raise the
		/// connect or error event for subscribers.
		/// </summary>
		protected internal void BaseConnect(System.Net.EndPoint endPoint)
		{
			base.Connect(endPoint);
		}

		protected internal void BaseSend(ByteBuffer buffer)
		{
			base.Send(buffer);
		}

		protected internal void BaseNotifyConnect()
		{
			base.NotifyConnect();
		}

		protected internal void BaseNotifyError()
		{
			base.NotifyError();
		}
	}
	/// <summary>
	/// Each socket has at most one key per interest; registering it again for the same interest
	/// replaces the key. Select copies the registered sockets into lists, waits in Socket.Select
	/// and rebuilds SelectedKeys from what remains.
	/// </summary>
	public class Selector
	{
		private const int INTERVAL = 200;

		private readonly Hashtable readRegistery = new Hashtable();

		private readonly Hashtable writeRegistery = new Hashtable();

		private readonly Hashtable errorRegistery = new Hashtable();

		private readonly ArrayList readable = new ArrayList();

		private readonly ArrayList writable = new ArrayList();

		private readonly ArrayList erroring = new ArrayList();

		private ArrayList selectedKeys = new ArrayList();

		public ICollection SelectedKeys
		{
			get
			{
				return selectedKeys;
			}
		}

		public static Selector Open()
		{
			return new Selector();
		}

		protected Selector()
		{
		}

		public void Close()
		{
			errorRegistery.Clear();
			erroring.Clear();
			readRegistery.Clear();
			readable.Clear();
			writeRegistery.Clear();
			writable.Clear();
		}

		/// <summary>
		/// An op other than Read, Write or Error matches no case, so its key is not stored.
		/// </summary>
		public void Register(Socket socket, SelectionOP op, object attachment)
		{
			SelectionKey selectionKey = new SelectionKey(op, attachment, this, socket);
			switch (op)
			{
			case SelectionOP.Read:
				readRegistery[socket] = selectionKey;
				break;
			case SelectionOP.Write:
				writeRegistery[socket] = selectionKey;
				break;
			case SelectionOP.Error:
				errorRegistery[socket] = selectionKey;
				break;
			}
		}

		public int Select()
		{
			return Select(INTERVAL);
		}

		/// <summary>
		/// Socket.Select takes its timeout in microseconds (200 by default, 0 for SelectNow) and
		/// leaves only the ready sockets in each list. The count is of keys, so a socket ready for
		/// two interests counts twice. With nothing registered, all three lists are empty and
		/// Socket.Select throws ArgumentNullException.
		/// </summary>
		public int Select(int interval)
		{
			ClearAndPrepare();
			Socket.Select(readable, writable, erroring, interval);
			PrepareKeys();
			return selectedKeys.Count;
		}

		public int SelectNow()
		{
			return Select(0);
		}

		public void WakeUp()
		{
		}

		/// <summary>
		/// The lists are rebuilt before every Select, because Socket.Select removes the sockets
		/// that were not ready.
		/// </summary>
		private void ClearAndPrepare()
		{
			readable.Clear();
			writable.Clear();
			erroring.Clear();
			readable.AddRange(readRegistery.Keys);
			writable.AddRange(writeRegistery.Keys);
			erroring.AddRange(errorRegistery.Keys);
		}

		/// <summary>
		/// Fills selectedKeys from the keys of the sockets that Select left in the lists, that is
		/// the ready ones. Error keys come first, then read keys, then write keys.
		/// </summary>
		private void PrepareKeys()
		{
			selectedKeys.Clear();
			foreach (object key in erroring)
			{
				selectedKeys.Add(errorRegistery[key]);
			}
			foreach (object key in readable)
			{
				selectedKeys.Add(readRegistery[key]);
			}
			foreach (object key in writable)
			{
				selectedKeys.Add(writeRegistery[key]);
			}
		}

		/// <summary>
		/// Called by SelectionKey.Cancel. It removes by op and socket, so any copy of a key cancels
		/// the registration, and a missing socket is ignored by Hashtable.Remove.
		/// </summary>
		protected internal void RemoveKey(SelectionKey key)
		{
			switch (key.op)
			{
			case SelectionOP.Error:
				errorRegistery.Remove(key.socket);
				break;
			case SelectionOP.Read:
				readRegistery.Remove(key.socket);
				break;
			case SelectionOP.Write:
				writeRegistery.Remove(key.socket);
				break;
			}
		}
	}
	public struct SelectionKey
	{
		public SelectionOP op;

		public object attachment;

		public Selector selector;

		public Socket socket;

		public SelectionKey(SelectionOP op, object attachment, Selector selector, Socket socket)
		{
			this.op = op;
			this.attachment = attachment;
			this.selector = selector;
			this.socket = socket;
		}

		public void Cancel()
		{
			selector.RemoveKey(this);
		}
	}
	public class SelectorException : System.Exception
	{
		public SelectorException()
		{
		}

		public SelectorException(string message)
			: base(message)
		{
		}
	}
	public class ProxyException : System.Exception
	{
		public ProxyException()
		{
		}

		public ProxyException(string message)
			: base(message)
		{
		}
	}
	public class ProxyNullException : ProxyException
	{
		public ProxyNullException()
			: base("Proxy is null.")
		{
		}
	}
	public class ProxyNotReadyException : ProxyException
	{
		public ProxyNotReadyException()
			: base("Proxy not ready.")
		{
		}
	}
}
