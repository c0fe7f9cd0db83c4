/*
 * Runs the receiving side of a UDP file transfer. Start marks the transfer as negotiating and runs
 * Run on a new thread, which waits on the selector and passes each datagram in the shared buffer
 * to FileReceiverPacketProcessor. startMajorPort and startMinorPort open the two candidate
 * sockets, each registered with a flag saying which one it is. selectPort then picks one of them
 * as dc from the network condition, sends an acknowledgement and switches to receiving; after
 * that, datagrams arriving on the other socket close it.
 */
#region Using Directives

using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using miviNor;
using miviNor.QQCore;
using miviNor.QQCore.Bean;
using miviNor.QQCore.Misc;

#endregion

namespace miviNor.QQCore.Network.FileTransfer
{
	public sealed class FileReceiver : FileWatcher
	{

		private Socket dcMinor;
		private Socket dcMajor;
		private Socket dc;
		private FileReceiverPacketProcessor processor;

		public FileReceiver(QQClient client) : base(client)
		{
			processor = new FileReceiverPacketProcessor(this);
			selector = Selector.Open();
		}


		public override void Start()
		{
			fileTransferStatus = FT_NEGOTIATING;
			new Thread(new ThreadStart(Run)).Start();
		}


		public void selectPort()
		{
			this.CheckCondition();
			switch(condition)
			{
				case TransferPolicy.SameLan:
					useUdp = true;
					major = false;
					break;
				case TransferPolicy.Wan:
				case TransferPolicy.In:
				case TransferPolicy.Out:
					useUdp = true;
					major = true;
					break;
			}
			// AllBehind is not listed, so in that case useUdp and major keep their earlier values.
			dc = major ? dcMajor : dcMinor;

			
			fcp.Command = FileCommand.NotifyIPAck;
			// The acknowledgement goes out on the dc just chosen, before the status moves to
			// receiving, which stops reads from the other socket.
			fcp.Fill(buffer);
			buffer.Flip();
			send();
			fileTransferStatus = FT_RECEIVING;
		}


		public void startMajorPort()
		{
			try
			{
				dcMajor = Open();
				myMajorPort = Util.RandomPort();
				try
				{
					// Binds to the Internet address first and falls back to the local one on
					// SocketException. Any other failure is swallowed, which can leave dcMajor
					// unregistered.
					dcMajor.Bind(new IPEndPoint(new IPAddress(myInternetIp), myMajorPort));
				}
				catch(SocketException)
				{
					dcMajor.Bind(new IPEndPoint(new IPAddress(myLocalIp), myMajorPort));
				}
				dcMajor.Connect(new IPEndPoint(new IPAddress(hisInternetIp), hisMajorPort));
				// The attachment true marks this as the major socket for processSelectedKeys;
				// startMinorPort registers false.
				selector.Register(dcMajor, SelectionOP.Read, true);
			}
			catch(Exception){}
		}

			

		public void startMinorPort()
		{
			try
			{
				dcMinor = Open();
				this.myMinorPort = Util.RandomPort();
				dcMinor.Bind(new IPEndPoint(new IPAddress(myLocalIp), myMinorPort));
				dcMinor.Connect(new IPEndPoint(new IPAddress(hisLocalIp), hisMinorPort));
				selector.Register(dcMinor, SelectionOP.Read, false);
			}
			catch(Exception){}
		}
		
		public void Run()
		{
			while(true)
			{
				try
				{
					if (selector.Select() > 0)
					{
						processSelectedKeys();
					}
					// Shutdown sets this flag and then calls WakeUp, so the flag is tested once
					// Select returns.
					if (shutdown)
					{
						selector.Close();
						// Both sockets are closed, whether or not selectPort chose one of them as dc.
						if (dcMajor != null)
							dcMajor.Close();
						if (dcMinor != null)
							dcMinor.Close();
						break;
					}
				}
				catch(IOException)
				{
				}
			}
		}

		private void processSelectedKeys()
		{
			bool isMajor;
			foreach(SelectionKey key in selector.SelectedKeys)
			{
				try
				{
					isMajor = (bool)key.attachment;
					// While negotiating either socket is read. After that, datagrams on the socket
					// not chosen by selectPort close and cancel that socket.
					if (isMajor == major || fileTransferStatus == FT_NEGOTIATING)
					{
						buffer.Clear();
						// Stores the received byte count as the buffer offset before Flip, then
						// the processor parses that one datagram.
						buffer.Offset = key.socket.Receive(buffer.Buffer, buffer.Offset, buffer.Size, SocketFlags.None);
						buffer.Flip();
						processor.processSelectedKeys(buffer);

					}
					else
					{

						key.Cancel();
						key.socket.Close();
					}

				}
				catch(Exception){}
			}
		}


		public override void Shutdown()
		{
			if (localFile != null)
			{
				try
				{
					localFile.Close();
				}
				catch(IOException){}
			}
			shutdown = true;
			if (selector != null)
				selector.WakeUp();
		}


		public override void Abort()
		{
			if (fileTransferStatus == FT_NONE)
				return;
			if (fileTransferStatus == FT_NEGOTIATING)
			{
				// Before a channel is chosen, the abort goes through the client as a rejection.
				// Afterwards the peer is sent a TransferFinished packet on dc.
				client.RejectSendFile(hisQQ, sessionSequence, true);
			}
			else
			{
				fdp.Command = FileCommand.TransferFinished;
				buffer.Clear();
				fdp.fill(buffer);
				buffer.Flip();
				try
				{
					if (useUdp)
						dc.Send(buffer.Buffer, buffer.Offset, buffer.Size, SocketFlags.None);
				}
				catch(SocketException){}
			}
			// Shutdown runs before the event, so handlers see the file already closed.
			Shutdown();
			FireFileAbortedEvent();
		}



		public override void Finish()
		{
			Shutdown();
			this.FileTransferStatus = FT_NONE;
			FireFileFinishedEvent();
		}


		public void saveFragment(byte[] buf, long offset)
		{
			// Rejects writes that would fall outside the file. With fileSize 1000, offset 900 and
			// 200 bytes, 200 > 1000 - 900, so nothing is written. The subtraction form cannot
			// overflow.
			if (buf == null || offset < 0 || offset > fileSize || buf.Length > fileSize - offset)
				return;
			try
			{
				localFile.Seek(offset, SeekOrigin.Begin);
				localFile.Write(buf, 0, buf.Length);
				
			}
			catch(IOException){}
			
		}


		public void saveFragment(byte[] buf, int from, int len, long offset)
		{
			// Written as from > Length - len so that computing from + len can never overflow.
			if (buf == null || from < 0 || len < 0 || from > buf.Length - len)
				return;
			if (offset < 0 || offset > fileSize || len > fileSize - offset)
				return;
			try
			{
				localFile.Seek(offset, SeekOrigin.Begin);
				localFile.Write(buf, from, len);
				
			}
			catch(IOException){}
			
		}

		public override bool OpenLocalFile()
		{
			try
			{
				localFile = new FileStream(localFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);
				// Setting the length to fileSize extends or cuts an existing file, so fragments
				// can be written at any offset within it.
				localFile.SetLength(fileSize);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}
	
		public void send()
		{
			send(buffer);
		}


		public void send(ByteBuffer buffer)
		{
			try
			{
				// Nothing is sent unless useUdp is set, and socket errors are dropped.
				if (useUdp)
					dc.Send(buffer.Buffer, buffer.Offset, buffer.Size, SocketFlags.None);
			}
			catch(SocketException){}
		}


		public void notifyNATPort()
		{
			// Uses its own buffer and packet, so the shared buffer and fcp keep their contents.
			ByteBuffer buffer = ByteBuffer.Allocate(200);
			FileControlPacket fcp = new FileControlPacket(this);
			fcp.Command = FileCommand.YesIAmBehindFirewall;
			fcp.Fill(buffer);
			buffer.Flip();
			send(buffer);
			// Rewind lets the same bytes go out a second time.
			buffer.Rewind();
			send(buffer);
		}
	}
}
