// A stand-in for the QQ server, which is outside code: it signs users in from accounts.txt,
// answers friend, group, cluster and user-info requests from that file, and passes messages
// between the users connected to it. It speaks the client's own TCP framing, with no encryption,
// and keeps nothing on disk.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using miviNor.QQCore;
using miviNor.QQCore.Bean;
using miviNor.QQCore.Misc;
using miviNor.QQCore.Network;
using miviNor.QQCore.Network.Packet;
using miviNor.QQCore.Network.Packet.In;
using miviNor.QQCore.Network.Packet.Out;

namespace miviNor.Stubs
{
	public class QQServer
	{
		/// <summary>
		/// Friends in one page of the friend list.
		/// </summary>
		public const int FRIENDS_PER_PAGE = 2;

		private class Account
		{
			public uint Uin;

			public string Password;

			public string Nick;

			public string Face;

			public readonly ArrayList GroupNames = new ArrayList();

			public readonly ArrayList Friends = new ArrayList();

			public readonly Hashtable FriendGroups = new Hashtable();
		}

		private class Session
		{
			public Socket Socket;

			public QQUser User = new QQUser(0, new byte[16]);

			public Account Account;

			public byte[] Token;

			public bool Online;
		}

		private readonly Hashtable accounts = new Hashtable();

		private readonly Hashtable clusters = new Hashtable();

		private readonly Hashtable online = Hashtable.Synchronized(new Hashtable());

		private static ushort nextSequence = (ushort)Util.Random(0x10000);

		private TcpListener listener;

		public QQServer(string accountsFile)
		{
			foreach (string line in File.ReadAllLines(accountsFile))
			{
				string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0].StartsWith("#"))
				{
					continue;
				}
				if (words[0] == "account")
				{
					Account account = new Account { Uin = uint.Parse(words[1]), Password = words[2], Nick = words[3], Face = words[4] };
					accounts[account.Uin] = account;
				}
				else if (words[0] == "group")
				{
					Account account = (Account)accounts[uint.Parse(words[1])];
					for (int i = 3; i < words.Length; i++)
					{
						account.Friends.Add(uint.Parse(words[i]));
						account.FriendGroups[uint.Parse(words[i])] = (byte)account.GroupNames.Count;
					}
					account.GroupNames.Add(words[2]);
				}
				else if (words[0] == "cluster")
				{
					ArrayList members = new ArrayList();
					for (int i = 2; i < words.Length; i++)
					{
						members.Add(uint.Parse(words[i]));
					}
					clusters[uint.Parse(words[1])] = members;
				}
			}
		}

		/// <summary>
		/// Listens on 127.0.0.1 at the port (0 for any free one) and gives the port back.
		/// </summary>
		public int Start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Accept) { IsBackground = true }.Start();
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		public void Stop()
		{
			listener.Stop();
			ArrayList sessions;
			lock (online.SyncRoot)
			{
				sessions = new ArrayList(online.Values);
			}
			foreach (Session session in sessions)
			{
				session.Socket.Close();
			}
		}

		private static void Log(string format, params object[] args)
		{
			Console.WriteLine("[stand-in server] " + format, args);
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					Session session = new Session { Socket = listener.AcceptSocket() };
					new Thread(() => Serve(session)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// Reads whole frames off the connection and answers each, until the client goes.
		/// </summary>
		private void Serve(Session session)
		{
			ByteBuffer pending = ByteBuffer.Allocate(65535 * 2);
			byte[] chunk = new byte[8192];
			try
			{
				int count;
				while ((count = session.Socket.Receive(chunk)) > 0)
				{
					pending.Put(chunk, 0, count);
					pending.Flip();
					while (pending.Size >= 2 && pending.GetUShort(pending.Offset) <= pending.Size)
					{
						OutPacket packet;
						int start = pending.Offset;
						lock (typeof(PacketHelper))
						{
							packet = PacketHelper.ProcessOut(pending, session.User);
						}
						if (pending.Offset == start)
						{
							// Not a frame of this protocol: what is left is dropped.
							pending.Offset += pending.Size;
						}
						else if (packet != null)
						{
							Handle(session, packet);
						}
					}
					byte[] rest = pending.ToArray();
					pending.Clear();
					pending.Put(rest);
				}
			}
			catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is PacketParseException)
			{
				Log("connection ended: {0}", e.Message);
			}
			if (session.Account != null && online[session.Account.Uin] == session)
			{
				online.Remove(session.Account.Uin);
				Log("{0} went offline", session.Account.Uin);
			}
			session.Socket.Close();
		}

		private void Reply(Session session, InPacket reply, ushort sequence)
		{
			reply.Sequence = sequence;
			ByteBuffer buf = ByteBuffer.Allocate(65535);
			reply.Fill(buf);
			buf.Flip();
			lock (session)
			{
				session.Socket.Send(buf.Buffer, buf.Size, SocketFlags.None);
			}
		}

		private void Push(Session session, InPacket packet)
		{
			ushort sequence;
			lock (typeof(QQServer))
			{
				sequence = nextSequence++;
			}
			Reply(session, packet, sequence);
		}

		private void Handle(Session session, OutPacket packet)
		{
			if (packet is RequestLoginTokenPacket tokenRequest)
			{
				session.Token = new byte[8];
				new Random().NextBytes(session.Token);
				Reply(session, new RequestLoginTokenReplyPacket(session.User) { Token = session.Token }, packet.Sequence);
			}
			else if (packet is LoginPacket login)
			{
				Login(session, login);
			}
			else if (session.Account == null)
			{
				Log("{0} before login, ignored", packet.Command);
			}
			else if (packet is GetFriendListPacket friendList)
			{
				GetFriendListReplyPacket reply = new GetFriendListReplyPacket(session.User);
				ArrayList friends = session.Account.Friends;
				int end = Math.Min(friends.Count, friendList.StartPosition + FRIENDS_PER_PAGE);
				for (int i = friendList.StartPosition; i < end; i++)
				{
					Account friend = (Account)accounts[friends[i]];
					reply.Friends.Add(new QQFriend(friend.Uin, friend.Nick, Util.GetByte(friend.Face, 0)));
				}
				reply.NextPosition = end < friends.Count ? (ushort)end : GetFriendListReplyPacket.LAST;
				Reply(session, reply, packet.Sequence);
			}
			else if (packet is GroupDataOpPacket groupData)
			{
				GroupDataOpReplyPacket reply = new GroupDataOpReplyPacket(session.User) { SubCommand = groupData.SubCommand };
				reply.GroupNames.AddRange(session.Account.GroupNames);
				Reply(session, reply, packet.Sequence);
			}
			else if (packet is DownloadGroupFriendPacket)
			{
				DownloadGroupFriendReplyPacket reply = new DownloadGroupFriendReplyPacket(session.User);
				foreach (uint friend in session.Account.Friends)
				{
					reply.FriendGroups[(Uin)friend] = session.Account.FriendGroups[friend];
				}
				foreach (DictionaryEntry cluster in clusters)
				{
					if (((ArrayList)cluster.Value).Contains(session.Account.Uin))
					{
						reply.ClusterIds.Add((ClusterId)(uint)cluster.Key);
					}
				}
				Reply(session, reply, packet.Sequence);
			}
			else if (packet is GetUserInfoPacket userInfo)
			{
				Account account = (Account)accounts[userInfo.Uin];
				string[] infos = account == null ? new string[] { userInfo.Uin.ToString(), "", "0" } : new string[] { account.Uin.ToString(), account.Nick, account.Face };
				Reply(session, new GetUserInfoReplyPacket(session.User) { ContactInfo = new ContactInfo(infos) }, packet.Sequence);
			}
			else if (packet is ChangeStatusPacket status)
			{
				session.Online = status.Status == ChangeStatusPacket.ONLINE;
				Log("{0} is {1}", session.Account.Uin, session.Online ? "online" : "hidden");
				Reply(session, new ChangeStatusReplyPacket(session.User), packet.Sequence);
			}
			else if (packet is SendIMPacket im)
			{
				SendIM(session, im);
			}
			else if (packet is ClusterCommandPacket clusterCommand)
			{
				SendClusterIM(session, clusterCommand);
			}
		}

		private void Login(Session session, LoginPacket login)
		{
			Account account = (Account)accounts[login.Uin];
			LoginReplyPacket reply = new LoginReplyPacket(session.User);
			if (account == null || session.Token == null || !Util.IsIpEquals(login.Token, session.Token))
			{
				reply.ReplyCode = ReplyPacket.FAILED;
				reply.Message = "QQ号码不存在";
			}
			else if (!Util.IsIpEquals(login.PasswordKey, Util.QQPassword(account.Password)))
			{
				reply.ReplyCode = ReplyPacket.FAILED;
				reply.Message = "密码错误";
			}
			else
			{
				IPEndPoint remote = (IPEndPoint)session.Socket.RemoteEndPoint;
				reply.IP = remote.Address.GetAddressBytes();
				reply.Port = (ushort)remote.Port;
				session.Account = account;
				online[account.Uin] = session;
			}
			Log("login of {0}: {1}", login.Uin, reply.ReplyCode == ReplyPacket.OK ? "accepted from " + session.Socket.RemoteEndPoint : "refused, " + reply.Message);
			Reply(session, reply, login.Sequence);
		}

		/// <summary>
		/// A text goes on to the receiver when online; a file refusal is only logged.
		/// </summary>
		private void SendIM(Session session, SendIMPacket im)
		{
			Session receiver = (Session)online[(uint)im.Receiver];
			if (im.Type != SendIMPacket.TEXT)
			{
				Log("{0} refused the file of {1}, session {2}", session.Account.Uin, im.Receiver, im.MessageId);
			}
			else if (receiver != null && receiver.Online)
			{
				ReceiveIMPacket relay = new ReceiveIMPacket(receiver.User);
				relay.Header.Sender = session.Account.Uin;
				relay.Header.Receiver = im.Receiver;
				relay.Header.Type = ReceiveIMHeader.NORMAL;
				relay.NormalHeader = new NormalIMHeader { Sender = session.Account.Uin, SendTime = DateTime.Now };
				relay.NormalIM = im.IM;
				Push(receiver, relay);
				Log("message from {0} to {1}", session.Account.Uin, im.Receiver);
			}
			else
			{
				Log("message from {0} to {1}: not online, dropped", session.Account.Uin, im.Receiver);
			}
			Reply(session, new SendIMReplyPacket(session.User), im.Sequence);
		}

		/// <summary>
		/// A member's message goes to every other online member; anyone else is refused.
		/// </summary>
		private void SendClusterIM(Session session, ClusterCommandPacket command)
		{
			ArrayList members = (ArrayList)clusters[(uint)command.ClusterId];
			ClusterCommandReplyPacket reply = new ClusterCommandReplyPacket(session.User) { SubCommand = command.SubCommand, ClusterId = command.ClusterId };
			if (members == null || !members.Contains(session.Account.Uin))
			{
				reply.ReplyCode = ReplyPacket.FAILED;
				reply.Message = "你不是该群的成员";
				Log("{0} is not a member of cluster {1}, refused", session.Account.Uin, command.ClusterId);
			}
			else
			{
				command.IM.ExternalId = command.ClusterId;
				command.IM.Sender = session.Account.Uin;
				command.IM.SendTime = DateTime.Now;
				foreach (uint member in members)
				{
					Session receiver = (Session)online[member];
					if (member != session.Account.Uin && receiver != null && receiver.Online)
					{
						ReceiveIMPacket relay = new ReceiveIMPacket(receiver.User) { ClusterIM = command.IM };
						relay.Header.Sender = session.Account.Uin;
						relay.Header.Receiver = member;
						relay.Header.Type = ReceiveIMHeader.CLUSTER;
						Push(receiver, relay);
					}
				}
				Log("cluster {0}: message from {1}", command.ClusterId, session.Account.Uin);
			}
			Reply(session, reply, command.Sequence);
		}
	}
}
