namespace miviNor.QQCore.Network.FileTransfer
{
	/// <summary>
	/// The command after the common header. FileDataPacket carries the file operations and
	/// heartbeats, FileControlPacket the address notices.
	/// </summary>
	public enum FileCommand : ushort
	{
		FileOp = 0x0001,
		FileOpAck = 0x0002,
		HeartBeat = 0x0003,
		HeartBeatAck = 0x0004,
		TransferFinished = 0x0005,
		NotifyIP = 0x0006,
		NotifyIPAck = 0x0007,
		YesIAmBehindFirewall = 0x0008
	}

	/// <summary>
	/// What a FileOp or FileOpAck is about.
	/// </summary>
	public enum FileInfos : byte
	{
		BasicInfo = 0x01,
		Data = 0x02,
		EOF = 0x03
	}

	/// <summary>
	/// Where the two peers sit, from FileWatcher.CheckCondition.
	/// </summary>
	public enum TransferPolicy
	{
		SameLan,
		Wan,
		In,
		Out,
		AllBehind
	}
}
