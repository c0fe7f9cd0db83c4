/*
 * Encodes and decodes the packets on a file transfer's data channel: heartbeats and their acks,
 * the transfer-finished notice, and file operations with their acks. A file operation carries
 * basic file information, a data fragment or an end-of-file marker. To send, Fill writes the
 * inherited header and putBody then writes a zero byte, the command and a body that depends on the
 * command. parse reads in the same order: the header, then the skipped byte, then the command,
 * then the matching body. Basic information and the EOF index come from the owning watcher when
 * sending, while parsed values land in this packet's own fields.
 */
#region Using Directives

using miviNor;
using miviNor.QQCore.Bean;
using miviNor.QQCore.Misc;

#endregion

namespace miviNor.QQCore.Network.FileTransfer
{
	public sealed class FileDataPacket : FilePacket
	{
		private FileCommand command;
		private FileInfos infoType;
		private uint fileSize;
		private uint fragments;
		private string fileName;
		private uint packetIndex;
		private uint fragmentIndex;
		private uint fragmentOffset;
		private uint fragmentLength;
		private uint fragmentMaxSize;
		private byte[] fileMD5;
		private byte[] fileNameMD5;
		private byte[] fragmentData;
		private ushort heartBeatSequence;

		public uint FileSize
		{
			get
			{
				return fileSize;
			}

			set
			{
				fileSize = value;
				// Recomputes the fragment count from the watcher's maximum fragment size. With
				// 1000 bytes and 400 per fragment, 1000/400+1 = 3, and an exact multiple such as
				// 800 also gives 3. A zero maximum throws DivideByZeroException.
				fragments = (value / watcher.MaxFragmentSize) + 1;
			}
		}

		public string FileName
		{
			get
			{
				return fileName;
			}

			set
			{
				fileName = value;
			}
		}

		public uint PacketIndex
		{
			get
			{
				return packetIndex;
			}

			set
			{
				packetIndex = value;
			}
		}

		public uint FragmentOffset
		{
			get
			{
				return fragmentOffset;
			}

			set
			{
				fragmentOffset = value;
			}
		}

		public uint FragmentLength
		{
			get
			{
				return fragmentLength;
			}

			set
			{
				fragmentLength = value;
			}
		}
		
		public byte[] FragmentData
		{
			get
			{
				return fragmentData;
			}

			set
			{
				fragmentData = value;
			}
		}

		public FileInfos InfoType
		{

			get
			{
				return infoType;
			}

			set
			{
				infoType = value;
			}
		}

		/// <summary>
		/// Has no setter; it changes only through the FileSize setter or when parseBasicInfo reads
		/// the count from the wire.
		/// </summary>
		public uint Fragments
		{
			get
			{
				return fragments;
			}

		}

		public uint FragmentIndex
		{
			get
			{
				return fragmentIndex;
			}

			set
			{
				fragmentIndex = value;
			}
		}

		public ushort HeartBeatSequence
		{
			get
			{
				return heartBeatSequence;
			}

			set
			{
				heartBeatSequence = value;
			}
		}

		public byte[] FileMD5
		{
			get
			{
				return fileMD5;
			}

			set
			{
				fileMD5 = value;
			}
		}

		public uint FragmentMaxSize
		{
			get
			{
				return fragmentMaxSize;
			}

			set
			{
				fragmentMaxSize = value;
			}
		}

		public byte[] FileNameMD5
		{
			get
			{
				return fileNameMD5;
			}

			set
			{
				fileNameMD5 = value;
			}
		}

		public FileCommand Command
		{
			get
			{
				return command;
			}

			set
			{
				command = value;
			}
		}


		public FileDataPacket(FileWatcher watcher) : base(watcher)
		{
		}

		/// <summary>
		/// The body layout depends on Command and, for file operations, on InfoType, so both must
		/// be set before calling this.
		/// </summary>
		internal void fill(ByteBuffer out_)
		{
			this.Fill(out_);
			putBody(out_);
		}


		internal void fill(ByteBuffer out_, int from)
		{
			this.Fill(out_, from);
			putBody(out_);
		}

		private void putBody(ByteBuffer out_)
		{
			// The leading zero byte is the one parse skips before reading the command.
			out_.Put(0);
			out_.PutUShort((ushort)command);
			// A command outside these five writes nothing after the command, and an info type
			// other than the three handled writes no body for FileOp or FileOpAck.
			switch(command)
			{
				case FileCommand.FileOp:
					if (infoType == FileInfos.BasicInfo)
						initBasicInfo(out_);
					else if (infoType == FileInfos.Data)
						initDataInfo(out_);
					else if (infoType == FileInfos.EOF)
						initEOFInfo(out_);
					break;
				case FileCommand.FileOpAck:
					if (infoType == FileInfos.BasicInfo)
						initBasicInfoAck(out_);
					else if (infoType == FileInfos.Data)
						initDataInfoAck(out_);
					else if (infoType == FileInfos.EOF)
						initEOFInfoAck(out_);
					break;
				case FileCommand.HeartBeat:
					out_.PutUShort(heartBeatSequence);
					out_.Put(0);
					break;
				case FileCommand.HeartBeatAck:
					out_.PutUShort(heartBeatSequence);
					out_.Put(0);
					break;
				case FileCommand.TransferFinished:
					out_.PutUShort(0);
					out_.Put(0);
					break;
			}
			
		}


		private void initEOFInfoAck(ByteBuffer out_)
		{
			out_.PutUShort((ushort)packetIndex);
			out_.Put((byte)infoType);
			out_.PutUInt(0);
		}

		/// <summary>
		/// Acks echo the packet index and info type. The data ack adds the fragment index, which
		/// parseDataInfoAck reads back, and the EOF ack pads with a zero uint.
		/// </summary>
		private void initDataInfoAck(ByteBuffer out_)
		{
			out_.PutUShort((ushort)packetIndex);
			out_.Put((byte)infoType);
			out_.PutUInt(fragmentIndex);
		}

		private void initBasicInfoAck(ByteBuffer out_)
		{
			out_.PutUShort(0);
			out_.Put((byte)infoType);
			out_.PutUInt(0);
		}


		private void initEOFInfo(ByteBuffer out_)
		{
			// The EOF index is one past the watcher's fragment count, cut to 16 bits like every
			// packet index on the wire.
			out_.PutUShort((ushort)(watcher.Fragments + 1));
			out_.Put((byte)infoType);
		}

		private void initDataInfo(ByteBuffer out_)
		{
			// fragmentLength is cut to 16 bits, so it must match fragmentData's length for
			// parseDataInfo to read exactly these bytes.
			out_.PutUShort((ushort)packetIndex);
			out_.Put((byte)infoType);
			out_.PutUInt(fragmentIndex);
			out_.PutUInt(fragmentOffset);
			out_.PutUShort((ushort)fragmentLength);
			out_.Put(fragmentData);
		}

		private void initBasicInfo(ByteBuffer out_)
		{
			// Every value here comes from the watcher, not from this packet's fields. The count
			// uses the same formula as FileSize. Both MD5 arrays are written at their own length,
			// while parseBasicInfo reads 16 bytes for each.
			out_.PutUShort(0);
			out_.Put((byte)infoType);
			out_.PutUInt(watcher.FileSize);
			out_.PutUInt((watcher.FileSize / watcher.MaxFragmentSize) + 1);
			out_.PutUInt(watcher.MaxFragmentSize);
			out_.Put(watcher.FileMD5);
			out_.Put(watcher.FileNameMD5);
			byte[] nameBytes = Util.GetBytes(watcher.FileName);
			// The name length goes before an eight-byte zero field, so the reader knows it before
			// skipping that field and reading the name.
			out_.PutUShort((ushort)nameBytes.Length);	
			out_.PutLong(0);
			out_.Put(nameBytes);
		}

		/// <summary>
		/// An unknown command reads nothing more and leaves every body field as it was.
		/// </summary>
		internal void parse(ByteBuffer in_)
		{
			this.Parse(in_);
			in_.Get();
			command = (FileCommand)in_.GetUShort();
			switch(command)
			{
				case FileCommand.FileOp:
					parseFileOp(in_);
					break;
				case FileCommand.FileOpAck:
					parseFileOpAck(in_);
					break;
				case FileCommand.HeartBeat:
					parseHeartBeat(in_);
					break;
				case FileCommand.HeartBeatAck:
					parseHeartBeatAck(in_);
					break;
				case FileCommand.TransferFinished:
					parseTransferFinished(in_);
					break;
			}
		}

		private void parseFileOpAck(ByteBuffer in_)
		{
			packetIndex = in_.GetUShort();
			infoType = (FileInfos)in_.Get();
			if (infoType == FileInfos.BasicInfo)
				parseBasicInfoAck(in_);
			else if (infoType == FileInfos.Data)
				parseDataInfoAck(in_);
			else if (infoType == FileInfos.EOF)
				parseFileEOFAck(in_);
		}

		private void parseFileOp(ByteBuffer in_)
		{
			// An EOF operation carries only the index and type, as initEOFInfo writes, so nothing
			// more is read for it.
			packetIndex = in_.GetUShort();
			infoType = (FileInfos)in_.Get();
			if (infoType == FileInfos.BasicInfo)
				parseBasicInfo(in_);
			else if (infoType == FileInfos.Data)
				parseDataInfo(in_);
		}

		private void parseTransferFinished(ByteBuffer in_)
		{
		}

		private void parseHeartBeatAck(ByteBuffer in_)
		{
			heartBeatSequence = in_.GetUShort();
		}

		private void parseHeartBeat(ByteBuffer in_)
		{
			heartBeatSequence = in_.GetUShort();
		}

		private void parseFileEOFAck(ByteBuffer in_)
		{

		}

		private void parseDataInfoAck(ByteBuffer in_)
		{
			fragmentIndex = in_.GetUInt();
		}

		private void parseBasicInfoAck(ByteBuffer in_)
		{
		}

		private void parseDataInfo(ByteBuffer in_)
		{
			fragmentIndex = in_.GetUInt();
			fragmentOffset = in_.GetUInt();
			fragmentLength = in_.GetUShort();
			// The array is sized from the 16-bit length just read, so a fragment holds at most
			// 65535 bytes.
			fragmentData = new byte[fragmentLength];
			in_.Get(fragmentData);
		}

		private void parseBasicInfo(ByteBuffer in_)
		{
			// Assigns the fields directly, bypassing the FileSize setter, so the fragment count is
			// the sender's value rather than one derived from this side's maximum size.
			fileSize = in_.GetUInt();
			fragments = in_.GetUInt();
			fragmentMaxSize = in_.GetUInt();
			fileMD5 = new byte[16];
			in_.Get(fileMD5);
			fileNameMD5 = new byte[16];
			in_.Get(fileNameMD5);
			int len = in_.GetUShort();
			// Skips the eight-byte field that initBasicInfo writes as zero.
			in_.GetLong();
			byte[] nameBytes = new byte[len];
			in_.Get(nameBytes);
			fileName = Util.GetString(nameBytes);
		}

		/// <summary>
		/// Takes sender and receiver from the watcher's MyQQ and HisQQ as they are when this runs.
		/// </summary>
		protected internal override void InitFixedFields()
		{
			tag = PacketHeader.Unknown03;
			source = ClientVersion.Client0C21;
			refreshKey();
			sender = watcher.MyQQ;
			receiver = watcher.HisQQ;
		}
		/// <summary>
		/// Puts the command in the top byte. For a file operation, command 2, type 1 and index 5
		/// would give 0x02010005; other commands combine the command with the heartbeat sequence.
		/// FilePacketMonitor keys on this value.
		/// </summary>
		public override int GetHashCode() 
		{
			if (command == FileCommand.FileOp || command == FileCommand.FileOpAck)
				return (((int)command << 24) | ((int)infoType << 16) | (int)packetIndex);
			else
				return ((int)command << 24) | heartBeatSequence;
		}
		/// <summary>
		/// The branch is picked from the other packet's command, but both branches also require
		/// equal commands, so the result does not depend on which side picks it.
		/// </summary>
		public override bool Equals(object obj) 
		{
			if (!(obj is FileDataPacket))
				return false;
			FileDataPacket that = (FileDataPacket)obj;
			if (that.command == FileCommand.FileOp || that.command == FileCommand.FileOpAck)
				return that.command == command && that.infoType == infoType && that.packetIndex == packetIndex;
			else
				return that.command == command && that.heartBeatSequence == heartBeatSequence;
		}
	}
}
