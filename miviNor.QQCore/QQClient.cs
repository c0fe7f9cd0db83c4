/*
 * Runs one user's session over a ClientSelector. The public request methods build out-packets, and
 * Send fills each one into its own buffer and hands it to the selector. The selector's events come
 * back to OnConnect, OnError and OnReceive. OnReceive cuts the incoming bytes into frames, Process
 * parses each frame with PacketHelper, and Dispatch acts on the packet's type: it chains the
 * login, pages the friend list, fills the QQCache and acknowledges received messages. Connect must
 * run before any send, because selector is only set there.
 */
using System.Net;
using System.Net.Sockets;
using miviNor.QQCore.Bean;
using miviNor.QQCore.Misc;
using miviNor.QQCore.Network;
using miviNor.QQCore.Network.Packet;
using miviNor.QQCore.Network.Packet.In;
using miviNor.QQCore.Network.Packet.Out;

namespace miviNor.QQCore
{
	/// <summary>
	/// The network client of one user: connects through a ClientSelector, sends the requests, reads
	/// the server's packets with PacketHelper and tells the upper layer what they mean. The login
	/// runs as token request, token reply, login, login reply.
	/// </summary>
	public class QQClient
	{
		/// <summary>
		/// The largest frame a two-byte length can state; each send buffer is this size and pending
		/// is twice it.
		/// </summary>
		private const int MAX_PACKET = 65535;

		private readonly QQUser user;

		private readonly UpperLayerAdapterBase upper;

		private readonly QQCache cache = new QQCache();

		private ClientSelector selector;

		/// <summary>
		/// TCP bytes received but not yet a whole frame.
		/// </summary>
		private readonly ByteBuffer pending = ByteBuffer.Allocate(MAX_PACKET * 2);

		public QQClient(QQUser user, UpperLayerAdapterBase upper)
		{
			this.user = user;
			this.upper = upper;
			// Links the upper layer back to this client before Connect, so it is in place before
			// any event can arrive.
			upper.Adapter = this;
		}

		public QQUser User
		{
			get
			{
				return user;
			}
		}

		public QQCache Cache
		{
			get
			{
				return cache;
			}
		}

		/// <summary>
		/// Connects over UDP or TCP as the user says; SocketConnected follows once connected.
		/// </summary>
		public void Connect(string host, int port)
		{
			// The socket type follows user.Udp, the same flag Packet uses to choose between UDP
			// and TCP framing, so the two agree.
			selector = user.Udp ? new ClientSelector(SocketType.Dgram, ProtocolType.Udp) : new ClientSelector(SocketType.Stream, ProtocolType.Tcp);
			selector.SocketConnect += OnConnect;
			selector.SocketError += OnError;
			selector.SocketReceive += OnReceive;
			selector.SocketSend += OnSend;
			selector.Start();
			// Uses the first address that DNS returns for the host.
			selector.Connect(new IPEndPoint(Dns.GetHostAddresses(host)[0], port));
		}

		/// <summary>
		/// Ends the selector's thread, which then closes the socket.
		/// </summary>
		public void Stop()
		{
			// Before Connect there is no selector, and nothing happens.
			if (selector != null)
			{
				selector.Dispose(true);
			}
		}

		private void Send(OutPacket packet)
		{
			// Each packet gets a fresh buffer, so packets filled at the same time share nothing;
			// Flip then makes the written frame the range that is sent.
			ByteBuffer buf = ByteBuffer.Allocate(MAX_PACKET);
			packet.Fill(buf);
			buf.Flip();
			// Send is called from the caller's thread and from the receive path, because Dispatch
			// sends the login and the acknowledgements; the lock keeps those calls into the
			// selector one at a time.
			lock (this)
			{
				selector.Send(buf);
			}
		}

		public void SendRequestLoginTokenPacket()
		{
			Send(new RequestLoginTokenPacket(user));
		}

		public void GetFriendList()
		{
			// Paging starts at position 0; Dispatch requests each following page until a reply
			// reports LAST.
			GetFriendList(0);
		}

		private void GetFriendList(ushort startPosition)
		{
			GetFriendListPacket packet = new GetFriendListPacket(user);
			packet.StartPosition = startPosition;
			Send(packet);
		}

		public void SendGetUserInfoPacket(Uin uin)
		{
			GetUserInfoPacket packet = new GetUserInfoPacket(user);
			packet.Uin = (uint)uin;
			Send(packet);
		}

		public void SendChangeStatusPacket(bool hidden)
		{
			ChangeStatusPacket packet = new ChangeStatusPacket(user);
			packet.Status = hidden ? ChangeStatusPacket.HIDDEN : ChangeStatusPacket.ONLINE;
			Send(packet);
		}

		public void DownloadGroupNames()
		{
			Send(new GroupDataOpPacket(user));
		}

		public void DownloadFriendGrouping()
		{
			Send(new DownloadGroupFriendPacket(user));
		}

		/// <summary>
		/// Both message kinds pass their IM here, so the normal and the cluster message share the
		/// same font fields.
		/// </summary>
		private static void Describe(FontDescription font, bool bold, bool italic, bool underline, byte fontSize, string fontName)
		{
			font.Bold = bold;
			font.Italic = italic;
			font.Underline = underline;
			font.FontSize = fontSize;
			font.FontName = fontName;
		}

		public void SendSendNormalIMPacket(Uin receiver, Fragments fragments, ushort messageId, IMReplyType replyType, string message, bool bold, bool italic, bool underline, byte fontSize, RGB rgb, IMEncoding encoding, string fontName)
		{
			SendIMPacket packet = new SendIMPacket(user);
			packet.Receiver = receiver;
			packet.Fragments = fragments;
			packet.MessageId = messageId;
			packet.ReplyType = replyType;
			packet.Encoding = encoding;
			packet.IM.Message = message;
			packet.IM.Rgb = rgb;
			Describe(packet.IM, bold, italic, underline, fontSize, fontName);
			Send(packet);
		}

		public void SendClusterSendIMExPacket(ClusterId clusterId, Fragments fragments, ushort messageId, string message, bool bold, bool italic, bool underline, byte fontSize, RGB rgb, IMEncoding encoding, string fontName)
		{
			ClusterCommandPacket packet = new ClusterCommandPacket(user);
			packet.ClusterId = clusterId;
			packet.Fragments = fragments;
			packet.MessageId = messageId;
			packet.Encoding = encoding;
			packet.IM.Message = message;
			packet.IM.Rgb = rgb;
			Describe(packet.IM, bold, italic, underline, fontSize, fontName);
			Send(packet);
		}

		/// <summary>
		/// Refuses a file the peer offered, as a message of the refusal type through the server.
		/// </summary>
		public void RejectSendFile(uint receiver, ushort sessionSequence, bool udp)
		{
			SendIMPacket packet = new SendIMPacket(user);
			packet.Receiver = receiver;
			packet.Type = udp ? SendIMPacket.REJECT_UDP_FILE : SendIMPacket.REJECT_TCP_FILE;
			// A refusal goes as one fragment (total 1, index 0) with empty text; ReplyType and
			// Encoding keep their defaults.
			packet.Fragments = new Fragments(1, 0);
			packet.MessageId = sessionSequence;
			packet.IM.Message = string.Empty;
			Send(packet);
		}

		private void OnConnect(ClientSelector sender)
		{
			upper.SocketConnected();
		}

		private void OnError(ClientSelector sender)
		{
			// If LastError is null, the upper layer still gets an exception, with the generic
			// SocketError code.
			upper.SocketError(this, sender.LastError ?? new SocketException((int)System.Net.Sockets.SocketError.SocketError));
		}

		private void OnSend(ClientSelector sender)
		{
		}

		/// <summary>
		/// A UDP datagram is one packet; TCP bytes are gathered until whole frames are there. No
		/// bytes at all means the server closed the connection.
		/// </summary>
		private void OnReceive(ClientSelector sender)
		{
			ByteBuffer received = sender.Receive();
			if (!received.HasRemaining)
			{
				Stop();
				upper.SocketError(this, new SocketException((int)System.Net.Sockets.SocketError.ConnectionReset));
				return;
			}
			if (user.Udp)
			{
				Process(received);
				return;
			}
			// Appends the new bytes after any leftover partial frame; Flip then exposes leftover
			// and new bytes as one readable range.
			pending.Put(received.Buffer, 0, received.Size);
			pending.Flip();
			// A frame is whole when its length, which counts its own two-byte prefix, fits in what
			// is held. For example, with 150 bytes held and a length of 100, one frame is
			// processed and 50 bytes remain.
			while (pending.Size >= 2 && pending.GetUShort(pending.Offset) <= pending.Size)
			{
				// A zero length would never move the read position forward, so everything held is
				// dropped to leave the loop.
				if (pending.GetUShort(pending.Offset) == 0)
				{
					pending.Offset = pending.Offset + pending.Size;
					break;
				}
				// end is taken before parsing because Process moves Offset; setting Offset to it
				// afterwards keeps the next frame aligned even when parsing fails.
				int end = pending.Offset + pending.GetUShort(pending.Offset);
				Process(pending);
				pending.Offset = end;
			}
			// Moves the unread tail (a partial frame, or nothing) to the start, so the next
			// receive appends after it.
			byte[] rest = pending.ToArray();
			pending.Clear();
			pending.Put(rest);
		}

		private void Process(ByteBuffer buf)
		{
			InPacket packet;
			try
			{
				// Every QQClient parses through this one lock, so only one packet is parsed at a
				// time.
				lock (typeof(PacketHelper))
				{
					packet = PacketHelper.ProcessIn(buf, user, false);
				}
			}
			catch (PacketParseException e)
			{
				upper.PacketParserFail(this, e);
				return;
			}
			// A null result from ProcessIn is dropped without any report.
			if (packet != null)
			{
				Dispatch(packet);
			}
		}

		private void Dispatch(InPacket packet)
		{
			if (packet is RequestLoginTokenReplyPacket tokenReply)
			{
				user.LoginToken = tokenReply.Token;
				// The token is stored first because the LoginPacket constructor copies LoginToken
				// from the user.
				Send(new LoginPacket(user));
			}
			else if (packet is LoginReplyPacket loginReply)
			{
				if (loginReply.ReplyCode == ReplyPacket.OK)
				{
					user.LocalIP = loginReply.IP;
					user.LocalPort = loginReply.Port;
					upper.AdapterReady();
				}
				else
				{
					upper.LoginReply_PasswordError(loginReply.Message);
				}
			}
			else if (packet is GetFriendListReplyPacket friendList)
			{
				foreach (QQFriend friend in friendList.Friends)
				{
					cache.AllFriends.Add(friend);
				}
				// Each page's friends are appended to the cache; until NextPosition is LAST, the
				// next page is requested from NextPosition, so GotAllFriendList comes after the
				// last reply.
				if (friendList.NextPosition == GetFriendListReplyPacket.LAST)
				{
					upper.GotAllFriendList();
				}
				else
				{
					GetFriendList(friendList.NextPosition);
				}
			}
			else if (packet is GroupDataOpReplyPacket groupNames)
			{
				// Group names and cluster ids are replaced wholesale, while FriendGroups is merged
				// key by key and keeps entries the reply lacks.
				cache.GroupNames.Clear();
				cache.GroupNames.AddRange(groupNames.GroupNames);
				upper.GroupNamesGot();
			}
			else if (packet is DownloadGroupFriendReplyPacket grouping)
			{
				foreach (System.Collections.DictionaryEntry entry in grouping.FriendGroups)
				{
					cache.FriendGroups[entry.Key] = entry.Value;
				}
				cache.ClusterIds.Clear();
				cache.ClusterIds.AddRange(grouping.ClusterIds);
				upper.GotAllFriendGrouping();
			}
			else if (packet is GetUserInfoReplyPacket userInfo)
			{
				// Only a reply about the user's own number updates user.ContactInfo; the QQ field
				// is compared with UIN as a decimal string.
				if (userInfo.ContactInfo.infos[ContactInfo.QQ] == user.UIN.ToString())
				{
					user.ContactInfo = userInfo.ContactInfo;
				}
				upper.GetUserInfoReply(userInfo.ContactInfo);
			}
			else if (packet is ReceiveIMPacket im)
			{
				// Every message is acknowledged, duplicates included, by echoing back its sequence
				// and header.
				ReceiveIMReplyPacket reply = new ReceiveIMReplyPacket(user);
				reply.Sequence = im.Sequence;
				reply.Header = im.Header;
				Send(reply);
				// A message sent again is answered but shown once.
				if (!im.Duplicated && im.Header.Type == ReceiveIMHeader.CLUSTER)
				{
					upper.IMReceive_ClusterIM0(im.Header, im.ClusterIM);
				}
				else if (!im.Duplicated)
				{
					upper.IMReceive_Normal0(im.Header, im.NormalHeader, im.NormalIM);
				}
			}
			else if (packet is UnknownInPacket)
			{
				// Unknown commands are reported with their command as parse failures, and the
				// session goes on.
				upper.PacketParserFail(this, new PacketParseException("unknown packet, command " + packet.Command));
			}
		}
	}

	/// <summary>
	/// The program's name for the network client: it is the QQClient of its user.
	/// </summary>
	public class NetworkLayerAdapt : QQClient
	{
		public NetworkLayerAdapt(QQUser user, UpperLayerAdapterBase upper)
			: base(user, upper)
		{
		}
	}
}
