using System.Collections;

namespace miviNor.QQCore.Network.Packet
{
	/// <summary>
	/// Recognises one packet framing. Accept looks at the packet at the buffer's position; the
	/// other members speak of the packet last accepted.
	/// </summary>
	public interface IParser
	{
		int Length
		{
			get;
		}

		bool DuplicatedNeedReply
		{
			get;
		}

		bool Accept(ByteBuffer buf);

		int GetHash(ByteBuffer buf);

		bool IsIncoming(ByteBuffer buf);

		bool IsUdp(ByteBuffer buf);

		bool IsDuplicated(ByteBuffer buf);

		InPacket ParseIncoming(ByteBuffer buf, int length, QQUser user);

		OutPacket ParseOutcoming(ByteBuffer buf, int length, QQUser user);
	}

	/// <summary>
	/// Remembers the keys of recently received packets, so a packet sent again is known. The
	/// oldest half is forgotten when the list is full.
	/// </summary>
	public sealed class PacketMonitor
	{
		private const int THRESHOLD = 1000;

		public static readonly PacketMonitor Instance = new PacketMonitor();

		private readonly Hashtable seen = new Hashtable();

		private readonly Queue order = new Queue();

		private PacketMonitor()
		{
		}

		/// <summary>
		/// True when the key was seen before; add records it.
		/// </summary>
		public bool Check(ref int key, bool add)
		{
			lock (seen)
			{
				if (seen.ContainsKey(key))
				{
					return true;
				}
				if (add)
				{
					seen[key] = key;
					order.Enqueue(key);
					if (order.Count >= THRESHOLD)
					{
						for (int i = 0; i < THRESHOLD / 2; i++)
						{
							seen.Remove(order.Dequeue());
						}
					}
				}
				return false;
			}
		}
	}

	/// <summary>
	/// The framing that starts with the tag 5, a version and a two-byte length of the whole
	/// packet, then the command and sequence, ending with 3. None of its commands is handled, so
	/// every packet it accepts is unknown.
	/// </summary>
	public sealed class _05Parser : IParser
	{
		private int offset;

		private int length;

		public int Length
		{
			get
			{
				return length;
			}
		}

		public bool DuplicatedNeedReply
		{
			get
			{
				return false;
			}
		}

		public bool Accept(ByteBuffer buf)
		{
			offset = buf.Offset;
			if (buf.Size < 10 || buf.Get(offset) != (byte)PacketHeader.Cluster05)
			{
				return false;
			}
			length = buf.GetUShort(offset + 3);
			return length >= 10 && length <= buf.Size && buf.Get(offset + length - 1) == (byte)PacketHeader.Tail;
		}

		public int GetHash(ByteBuffer buf)
		{
			return buf.GetUShort(offset + 5) | buf.GetUShort(offset + 7) << 16;
		}

		public bool IsIncoming(ByteBuffer buf)
		{
			return (ClientVersion)buf.GetUShort(offset + 1) != ClientVersion.Client0C21;
		}

		public bool IsUdp(ByteBuffer buf)
		{
			return true;
		}

		public bool IsDuplicated(ByteBuffer buf)
		{
			int key = GetHash(buf);
			return PacketMonitor.Instance.Check(ref key, true);
		}

		public InPacket ParseIncoming(ByteBuffer buf, int length, QQUser user)
		{
			return new In.UnknownInPacket(buf, length, user);
		}

		public OutPacket ParseOutcoming(ByteBuffer buf, int length, QQUser user)
		{
			return new Out.UnknownOutPacket(buf, length, user);
		}
	}
}
