/*
 * Tests a FileReceiver built over a loopback client in two ways. As a whole, FilePeer sends it a
 * temp file. In pieces, the tests cover the Selector over UDP sockets, the bounds saveFragment
 * keeps, FileDataPacket's fill and parse, and the TransferPolicy chosen from four addresses.
 * Transfer sets the receiver's peer addresses and ports by hand, opens its ports and starts it. It
 * then blocks in FilePeer.Send, which waits for each ack, and waits for FileFinished before
 * comparing bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using miviNor.QQCore.Misc;
using miviNor.QQCore.Network;
using miviNor.QQCore.Network.FileTransfer;
using miviNor.Stubs;
using Xunit;

namespace miviNor.Tests
{
	/// <summary>
	/// Receiving a file directly over loopback UDP from the stand-in sending peer, and the pieces
	/// the receiver is made of.
	/// </summary>
	public class FileTransferTests
	{
		/// <summary>
		/// IPv4 loopback as the four bytes that the address fields of a watcher take.
		/// </summary>
		private static readonly byte[] Loopback = { 127, 0, 0, 1 };

		/// <summary>
		/// Sends size bytes in fragments of 1024; true when they arrived unchanged. Counts the events.
		/// </summary>
		private static bool Transfer(int size, bool repeat, out int finished, out int inProgress)
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			string source = Path.Combine(dir, "source.bin");
			byte[] data = new byte[size];
			// Seeding Random with the size gives the same bytes for a given size on every run.
			new Random(size).NextBytes(data);
			File.WriteAllBytes(source, data);
			FilePeer peer = new FilePeer(10002, 10001);
			FileReceiver receiver = new FileReceiver(FilePeer.LoopbackClient(10001));
			int f = 0, p = 0;
			ManualResetEvent done = new ManualResetEvent(false);
			try
			{
				// The handlers are attached before anything is sent, so no event can be missed.
				receiver.FileFinished += (s, e) => { Interlocked.Increment(ref f); done.Set(); };
				receiver.FileInProgress += (s, e) => Interlocked.Increment(ref p);
				receiver.HisQQ = 10002;
				receiver.MyLocalIp = receiver.HisLocalIp = receiver.HisInternetIp = Loopback;
				receiver.HisMajorPort = receiver.HisMinorPort = peer.Port;
				receiver.LocalFileName = Path.Combine(dir, "received.bin");
				receiver.startMajorPort();
				receiver.startMinorPort();
				receiver.Start();
				peer.RepeatFragments = repeat;
				peer.Send(source, receiver.MyMinorPort, 1024);
				// Send returns once the EOF is acked, but FileFinished may be raised after that,
				// hence the wait of up to a minute.
				Assert.True(done.WaitOne(60000));
				finished = f;
				inProgress = p;
				return File.ReadAllBytes(receiver.LocalFileName).SequenceEqual(data);
			}
			finally
			{
				receiver.Shutdown();
				peer.Shutdown();
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// FilePeer makes size/1024+1 fragments. 300 bytes is one fragment, and 3*1024+517 = 3589
		/// bytes is 3589/1024+1 = 4 fragments, the last of 517 bytes. One FileInProgress is
		/// expected per fragment.
		/// </summary>
		[Theory]
		[InlineData(300)]
		[InlineData(3 * 1024 + 517)]
		public void WholeFileArrivesAndFinishesOnce(int size)
		{
			int finished, inProgress;
			Assert.True(Transfer(size, false, out finished, out inProgress));
			Assert.Equal(1, finished);
			Assert.Equal(size / 1024 + 1, inProgress);
		}

		/// <summary>
		/// 2500 bytes makes 2500/1024+1 = 3 fragments, each sent twice. A count of three shows the
		/// repeat raises no second FileInProgress, and the byte check shows the file is still
		/// right.
		/// </summary>
		[Fact]
		public void RepeatedFragmentIsWrittenOnce()
		{
			int finished, inProgress;
			Assert.True(Transfer(2500, true, out finished, out inProgress));
			Assert.Equal(1, finished);
			Assert.Equal(3, inProgress);
		}

		/// <summary>
		/// The peer is gone once the port is chosen, so the abort's notice fails to go out; with no
		/// handler subscribed the abort still ends the transfer.
		/// </summary>
		[Fact]
		public void AbortWhenThePeerIsGoneEndsTheTransfer()
		{
			// Binds a socket and closes it at once, to get a port on which nothing listens.
			Socket gone = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			gone.Bind(new IPEndPoint(IPAddress.Loopback, 0));
			int port = ((IPEndPoint)gone.LocalEndPoint).Port;
			gone.Close();
			FileReceiver receiver = new FileReceiver(FilePeer.LoopbackClient(10001));
			receiver.MyLocalIp = receiver.HisLocalIp = receiver.HisInternetIp = Loopback;
			receiver.HisMajorPort = receiver.HisMinorPort = port;
			receiver.startMinorPort();
			receiver.selectPort();
			Assert.Equal(FileWatcher.FT_RECEIVING, receiver.FileTransferStatus);
			receiver.Abort();
		}

		/// <summary>
		/// Both sockets are registered for reading with different attachments. Only one gets a
		/// datagram, sent from itself, so Select must report one key, and its attachment is true.
		/// </summary>
		[Fact]
		public void SelectorReportsOnlyTheReadySocket()
		{
			Socket quiet = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			Socket ready = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			quiet.Bind(new IPEndPoint(IPAddress.Loopback, 0));
			ready.Bind(new IPEndPoint(IPAddress.Loopback, 0));
			Selector selector = Selector.Open();
			selector.Register(quiet, SelectionOP.Read, false);
			selector.Register(ready, SelectionOP.Read, true);
			ready.SendTo(new byte[] { 1 }, ready.LocalEndPoint);
			Assert.Equal(1, selector.Select(5000000));
			Assert.Equal(new object[] { true }, selector.SelectedKeys.Cast<SelectionKey>().Select(k => k.attachment));
			quiet.Close();
			ready.Close();
		}

		/// <summary>
		/// The file is 10 bytes. Offset 0 with length 10 fills it, and 4+6 ends exactly at 10. 5+6
		/// would end at 11, offset 10 starts at the end, and -1 starts before it. Only a fragment
		/// wholly inside is expected to be written, and the file keeps its 10 bytes in every case.
		/// </summary>
		[Theory]
		[InlineData(0, 10, true)]
		[InlineData(4, 6, true)]
		[InlineData(5, 6, false)]
		[InlineData(10, 1, false)]
		[InlineData(-1, 2, false)]
		public void FragmentOutsideTheFileIsNotWritten(long offset, int length, bool written)
		{
			string name = Path.GetTempFileName();
			FileReceiver receiver = new FileReceiver(FilePeer.LoopbackClient(10001));
			receiver.FileSize = 10;
			receiver.LocalFileName = name;
			Assert.True(receiver.OpenLocalFile());
			receiver.saveFragment(Enumerable.Repeat((byte)7, length).ToArray(), offset);
			receiver.Shutdown();
			byte[] saved = File.ReadAllBytes(name);
			File.Delete(name);
			Assert.Equal(10, saved.Length);
			Assert.Equal(written ? length : 0, saved.Count(b => b == 7));
		}

		/// <summary>
		/// Fills a packet whose fields are all set and parses it into a fresh one over the same
		/// watcher. Beyond equality, each row checks the fields its kind carries: the file
		/// description for a BasicInfo op, the fragment index for any Data packet, and the offset
		/// and data for a Data op.
		/// </summary>
		[Theory]
		[InlineData(FileCommand.FileOp, FileInfos.BasicInfo, 0)]
		[InlineData(FileCommand.FileOp, FileInfos.Data, 3)]
		[InlineData(FileCommand.FileOp, FileInfos.EOF, 6)]
		[InlineData(FileCommand.FileOpAck, FileInfos.BasicInfo, 0)]
		[InlineData(FileCommand.FileOpAck, FileInfos.Data, 3)]
		[InlineData(FileCommand.FileOpAck, FileInfos.EOF, 6)]
		[InlineData(FileCommand.HeartBeat, FileInfos.BasicInfo, 0)]
		[InlineData(FileCommand.HeartBeatAck, FileInfos.BasicInfo, 0)]
		[InlineData(FileCommand.TransferFinished, FileInfos.BasicInfo, 0)]
		public void DataPacketParsesWhatItFills(FileCommand command, FileInfos infoType, uint packetIndex)
		{
			// A BasicInfo packet carries these watcher fields, so each is given a value of its own
			// and can be told apart after parsing.
			FileReceiver w = new FileReceiver(FilePeer.LoopbackClient(10002));
			w.FileName = "a.txt";
			w.FileSize = 5000;
			w.MaxFragmentSize = 1024;
			w.Fragments = 5;
			w.FileMD5 = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
			w.FileNameMD5 = Enumerable.Range(21, 16).Select(i => (byte)i).ToArray();
			FileDataPacket sent = new FileDataPacket(w);
			sent.Command = command;
			sent.InfoType = infoType;
			sent.PacketIndex = packetIndex;
			sent.FragmentIndex = 2;
			sent.FragmentOffset = 2048;
			sent.FragmentLength = 3;
			sent.FragmentData = new byte[] { 1, 2, 3 };
			// TransferFinished sends zeroed fields.
			sent.HeartBeatSequence = command == FileCommand.TransferFinished ? (ushort)0 : (ushort)7;
			ByteBuffer buf = ByteBuffer.Allocate(1000);
			sent.fill(buf);
			buf.Flip();
			FileDataPacket got = new FileDataPacket(w);
			got.parse(buf);
			Assert.Equal(sent, got);
			if (command == FileCommand.FileOp && infoType == FileInfos.BasicInfo)
			{
				Assert.Equal(new object[] { "a.txt", 5000u, 5u, 1024u }, new object[] { got.FileName, got.FileSize, got.Fragments, got.FragmentMaxSize });
				Assert.Equal(w.FileMD5.Concat(w.FileNameMD5), got.FileMD5.Concat(got.FileNameMD5));
			}
			if (infoType == FileInfos.Data)
				Assert.Equal(2u, got.FragmentIndex);
			if (command == FileCommand.FileOp && infoType == FileInfos.Data)
			{
				Assert.Equal(2048u, got.FragmentOffset);
				Assert.Equal(sent.FragmentData, got.FragmentData);
			}
		}

		/// <summary>
		/// Each row gives my internet and local address, then his. In the rows, a side whose two
		/// addresses are equal is not behind a router. A shared internet address gives SameLan,
		/// both open gives Wan, only me behind gives In, only him behind gives Out, and both behind
		/// gives AllBehind.
		/// </summary>
		[Theory]
		[InlineData("1.1.1.1", "10.0.0.1", "1.1.1.1", "10.0.0.2", TransferPolicy.SameLan)]
		[InlineData("1.1.1.1", "1.1.1.1", "2.2.2.2", "2.2.2.2", TransferPolicy.Wan)]
		[InlineData("1.1.1.1", "10.0.0.1", "2.2.2.2", "2.2.2.2", TransferPolicy.In)]
		[InlineData("1.1.1.1", "1.1.1.1", "2.2.2.2", "10.0.0.2", TransferPolicy.Out)]
		[InlineData("1.1.1.1", "10.0.0.1", "2.2.2.2", "10.0.0.2", TransferPolicy.AllBehind)]
		public void PolicyFollowsTheAddresses(string myInternet, string myLocal, string hisInternet, string hisLocal, TransferPolicy policy)
		{
			FileReceiver w = new FileReceiver(FilePeer.LoopbackClient(10001));
			w.MyInternetIp = Util.GetIpByteArrayFromString(myInternet);
			w.MyLocalIp = Util.GetIpByteArrayFromString(myLocal);
			w.HisInternetIp = Util.GetIpByteArrayFromString(hisInternet);
			w.HisLocalIp = Util.GetIpByteArrayFromString(hisLocal);
			w.CheckCondition();
			Assert.Equal(policy, w.Condition);
		}
	}
}
