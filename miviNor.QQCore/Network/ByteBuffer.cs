namespace miviNor.QQCore.Network
{
	/// <summary>
	/// A big-endian byte buffer in the style of Java NIO: Offset is the position, Size what is left
	/// up to the limit. Relative reads and writes move the position; Get(int) and GetUShort(int)
	/// read at an absolute index and leave it.
	/// </summary>
	public class ByteBuffer
	{
		private readonly byte[] buffer;

		private int position;

		private int limit;

		private ByteBuffer(byte[] buffer)
		{
			this.buffer = buffer;
			limit = buffer.Length;
		}

		public static ByteBuffer Allocate(int capacity)
		{
			return new ByteBuffer(new byte[capacity]);
		}

		/// <summary>
		/// Reads over the given bytes without copying them.
		/// </summary>
		public static ByteBuffer Wrap(byte[] bytes)
		{
			return new ByteBuffer(bytes);
		}

		public byte[] Buffer
		{
			get
			{
				return buffer;
			}
		}

		public int Offset
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		public int Size
		{
			get
			{
				return limit - position;
			}
		}

		public bool HasRemaining
		{
			get
			{
				return position < limit;
			}
		}

		public void Flip()
		{
			limit = position;
			position = 0;
		}

		public void Clear()
		{
			position = 0;
			limit = buffer.Length;
		}

		public void Rewind()
		{
			position = 0;
		}

		/// <summary>
		/// The bytes from the position up to the limit, copied.
		/// </summary>
		public byte[] ToArray()
		{
			byte[] bytes = new byte[Size];
			System.Array.Copy(buffer, position, bytes, 0, bytes.Length);
			return bytes;
		}

		private int Move(int count)
		{
			if (count > Size)
			{
				throw new System.IndexOutOfRangeException("buffer underflow or overflow");
			}
			position += count;
			return position - count;
		}

		public byte Get()
		{
			return buffer[Move(1)];
		}

		public byte Get(int index)
		{
			return buffer[index];
		}

		public void Get(byte[] dst)
		{
			System.Array.Copy(buffer, Move(dst.Length), dst, 0, dst.Length);
		}

		public ushort GetUShort()
		{
			return GetUShort(Move(2));
		}

		public ushort GetUShort(int index)
		{
			return (ushort)(buffer[index] << 8 | buffer[index + 1]);
		}

		public uint GetUInt()
		{
			int index = Move(4);
			return (uint)(buffer[index] << 24 | buffer[index + 1] << 16 | buffer[index + 2] << 8 | buffer[index + 3]);
		}

		public long GetLong()
		{
			return (long)((ulong)GetUInt() << 32 | GetUInt());
		}

		public void Put(byte b)
		{
			buffer[Move(1)] = b;
		}

		public void Put(byte[] src)
		{
			Put(src, 0, src.Length);
		}

		public void Put(byte[] src, int offset, int length)
		{
			System.Array.Copy(src, offset, buffer, Move(length), length);
		}

		public void PutUShort(ushort value)
		{
			Put((byte)(value >> 8));
			Put((byte)value);
		}

		/// <summary>
		/// Writes a ushort at an absolute index, as the length prefix of a frame once its size is
		/// known.
		/// </summary>
		public void PutUShort(int index, ushort value)
		{
			buffer[index] = (byte)(value >> 8);
			buffer[index + 1] = (byte)value;
		}

		public void PutUInt(uint value)
		{
			PutUShort((ushort)(value >> 16));
			PutUShort((ushort)value);
		}

		public void PutLong(long value)
		{
			PutUInt((uint)((ulong)value >> 32));
			PutUInt((uint)value);
		}
	}
}
