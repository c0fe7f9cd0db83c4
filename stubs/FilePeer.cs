// A stand-in for another QQ client's file sender (outside code). It sends one file to a
// FileReceiver over loopback UDP with the project's own FileControlPacket and FileDataPacket, and
// checks each ack; the tests drive it.

#region Using Directives

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using miviNor.QQCore;
using miviNor.QQCore.Misc;
using miviNor.QQCore.Network;
using miviNor.QQCore.Network.FileTransfer;

#endregion

namespace miviNor.Stubs
{
	/// <summary>
	/// Sends from one UDP port on 127.0.0.1 (Port): NotifyIP, basic info, each fragment, EOF, one
	/// at a time, each waiting for its ack. A wrong ack throws InvalidDataException, a missing one
	/// SocketException.
	/// </summary>
	public sealed class FilePeer : FileWatcher
	{
		private Socket socket;
		private EndPoint his;
		private ByteBuffer ack = ByteBuffer.Allocate(65535);
		private FileDataPacket ackPacket;
		private bool repeatFragments;

		public FilePeer(uint myQQ, uint receiverQQ) : base(LoopbackClient(myQQ))
		{
			hisQQ = receiverQQ;
			myLocalIp = IPAddress.Loopback.GetAddressBytes();
			ackPacket = new FileDataPacket(this);
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
			socket.ReceiveTimeout = 20000;
			myMajorPort = myMinorPort = Port;
		}

		/// <summary>
		/// A client, never connected, whose user sits on 127.0.0.1, as a FileWatcher needs.
		/// </summary>
		public static QQClient LoopbackClient(uint qq)
		{
			QQUser user = new QQUser(qq, new byte[16]);
			user.LocalIP = IPAddress.Loopback.GetAddressBytes();
			user.ContactInfo = new ContactInfo(new string[] { qq.ToString(), "Peer", "0" });
			return new QQClient(user, new Upper());
		}

		public int Port
		{
			get
			{
				return ((IPEndPoint)socket.LocalEndPoint).Port;
			}
		}

		/// <summary>
		/// Sends each fragment twice; the receiver acks both.
		/// </summary>
		public bool RepeatFragments
		{
			get
			{
				return repeatFragments;
			}
			set
			{
				repeatFragments = value;
			}
		}

		/// <summary>
		/// NotifyIP goes to receiverPort; the rest goes to the port its ack came from.
		/// </summary>
		public void Send(string path, int receiverPort, uint maxFragmentSize)
		{
			byte[] data = File.ReadAllBytes(path);
			FileName = Path.GetFileName(path);
			FileSize = (uint)data.Length;
			MaxFragmentSize = maxFragmentSize;
			Fragments = FileSize / maxFragmentSize + 1;
			using (MD5 md5 = MD5.Create())
			{
				FileMD5 = md5.ComputeHash(data);
				FileNameMD5 = md5.ComputeHash(Util.GetBytes(FileName));
			}
			his = new IPEndPoint(IPAddress.Loopback, receiverPort);
			fcp.Command = FileCommand.NotifyIP;
			buffer.Clear();
			fcp.Fill(buffer);
			send();
			fcp.Parse(receive());
			Check(fcp.Command == FileCommand.NotifyIPAck);
			SendOp(FileInfos.BasicInfo, 0);
			for (uint i = 0; i < Fragments; i++)
			{
				fdp.FragmentIndex = i;
				fdp.FragmentOffset = i * maxFragmentSize;
				fdp.FragmentLength = Math.Min(maxFragmentSize, FileSize - fdp.FragmentOffset);
				fdp.FragmentData = new byte[fdp.FragmentLength];
				Array.Copy(data, fdp.FragmentOffset, fdp.FragmentData, 0, fdp.FragmentLength);
				SendOp(FileInfos.Data, i + 1);
				if (repeatFragments)
					SendOp(FileInfos.Data, i + 1);
			}
			SendOp(FileInfos.EOF, Fragments + 1);
		}

		private void SendOp(FileInfos infoType, uint packetIndex)
		{
			fdp.Command = FileCommand.FileOp;
			fdp.InfoType = infoType;
			fdp.PacketIndex = packetIndex;
			buffer.Clear();
			fdp.fill(buffer);
			send();
			ackPacket.parse(receive());
			Check(ackPacket.Command == FileCommand.FileOpAck && ackPacket.InfoType == infoType
				&& ackPacket.PacketIndex == packetIndex
				&& (infoType != FileInfos.Data || ackPacket.FragmentIndex == fdp.FragmentIndex));
		}

		private void send()
		{
			buffer.Flip();
			socket.SendTo(buffer.Buffer, buffer.Offset, buffer.Size, SocketFlags.None, his);
		}

		/// <summary>
		/// The next datagram, ready for reading; its sender becomes the destination.
		/// </summary>
		private ByteBuffer receive()
		{
			ack.Clear();
			ack.Offset = socket.ReceiveFrom(ack.Buffer, ref his);
			ack.Flip();
			return ack;
		}

		private static void Check(bool ok)
		{
			if (!ok)
				throw new InvalidDataException("unexpected ack");
		}

		public override void Shutdown()
		{
			socket.Close();
		}

		public override void Abort()
		{
		}

		public override void Finish()
		{
		}

		public override bool OpenLocalFile()
		{
			return false;
		}

		public override void Start()
		{
		}

		private sealed class Upper : UpperLayerAdapterBase
		{
		}
	}
}
