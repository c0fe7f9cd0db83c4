#region Using Directives

using System.IO;

#endregion

namespace miviNor.QQCore.Network.FileTransfer
{
	/// <summary>
	/// Handles each datagram the receiver reads: selects the port on the peer's first NotifyIP,
	/// then acks each file operation and heartbeat.
	/// </summary>
	public sealed class FileReceiverPacketProcessor
	{
		private FileReceiver receiver;

		public FileReceiverPacketProcessor(FileReceiver receiver)
		{
			this.receiver = receiver;
		}

		/// <summary>
		/// The command after the header and its zero byte tells a control packet from a data
		/// packet.
		/// </summary>
		public void processSelectedKeys(ByteBuffer buffer)
		{
			FileCommand command = (FileCommand)buffer.GetUShort(buffer.Offset + FilePacket.HEADER_LENGTH + 1);
			if (command == FileCommand.NotifyIP)
			{
				if (receiver.FileTransferStatus == FileWatcher.FT_NEGOTIATING)
					receiver.selectPort();
				return;
			}
			FileDataPacket fdp = receiver.fdp;
			fdp.parse(buffer);
			switch(fdp.Command)
			{
				case FileCommand.FileOp:
					processFileOp(fdp, buffer);
					break;
				case FileCommand.HeartBeat:
					fdp.Command = FileCommand.HeartBeatAck;
					send(fdp, buffer);
					break;
				case FileCommand.TransferFinished:
					receiver.Abort();
					break;
			}
		}

		/// <summary>
		/// A repeated operation is acked again but not done again, so a lost ack costs only a
		/// resend.
		/// </summary>
		private void processFileOp(FileDataPacket fdp, ByteBuffer buffer)
		{
			bool fresh = !receiver.monitor.checkDuplicate(fdp);
			if (fresh && fdp.InfoType == FileInfos.BasicInfo && !openLocalFile(fdp))
			{
				receiver.Abort();
				return;
			}
			if (fresh && fdp.InfoType == FileInfos.Data)
				receiver.saveFragment(fdp.FragmentData, fdp.FragmentOffset);
			fdp.Command = FileCommand.FileOpAck;
			send(fdp, buffer);
			if (!fresh)
				return;
			if (fdp.InfoType == FileInfos.Data)
				receiver.FireFileInProgressEvent();
			else if (fdp.InfoType == FileInfos.EOF)
				receiver.Finish();
		}

		/// <summary>
		/// Takes the announced file. The data goes to LocalFileName if set, else to the announced
		/// name, without its directories, in the current directory.
		/// </summary>
		private bool openLocalFile(FileDataPacket fdp)
		{
			receiver.FileSize = fdp.FileSize;
			receiver.Fragments = fdp.Fragments;
			receiver.MaxFragmentSize = fdp.FragmentMaxSize;
			receiver.FileMD5 = fdp.FileMD5;
			receiver.FileNameMD5 = fdp.FileNameMD5;
			receiver.FileName = fdp.FileName;
			if (receiver.LocalFileName == null)
				receiver.LocalFileName = Path.GetFileName(fdp.FileName);
			return receiver.OpenLocalFile();
		}

		private void send(FileDataPacket fdp, ByteBuffer buffer)
		{
			buffer.Clear();
			fdp.fill(buffer);
			buffer.Flip();
			receiver.send(buffer);
		}
	}
}
