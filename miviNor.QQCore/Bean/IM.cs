using System;
using miviNor.QQCore.Misc;
using miviNor.QQCore.Network;

namespace miviNor.QQCore.Bean
{
	/// <summary>
	/// The part every received message starts with: who sent it, to whom, and which kind it is.
	/// </summary>
	public class ReceiveIMHeader
	{
		public const byte NORMAL = 0x09;

		public const byte CLUSTER = 0x2B;

		public Uin Sender;

		public Uin Receiver;

		public uint Sequence;

		public byte Type;

		public void Read(ByteBuffer buf)
		{
			Sender = buf.GetUInt();
			Receiver = buf.GetUInt();
			Sequence = buf.GetUInt();
			Type = buf.Get();
		}

		public void Write(ByteBuffer buf)
		{
			buf.PutUInt((uint)Sender);
			buf.PutUInt((uint)Receiver);
			buf.PutUInt(Sequence);
			buf.Put(Type);
		}
	}

	/// <summary>
	/// A one-to-one message's own header: the sender and when the server took the message.
	/// </summary>
	public class NormalIMHeader
	{
		public Uin Sender;

		public DateTime SendTime;

		public void Read(ByteBuffer buf)
		{
			Sender = buf.GetUInt();
			SendTime = IMCodec.ToTime(buf.GetUInt());
		}

		public void Write(ByteBuffer buf)
		{
			buf.PutUInt((uint)Sender);
			buf.PutUInt(IMCodec.FromTime(SendTime));
		}
	}

	public class NormalIM : FontDescription
	{
		public string Message;

		public RGB Rgb;
	}

	public class ClusterIM : FontDescription
	{
		public ClusterId ExternalId;

		public Uin Sender;

		public DateTime SendTime;

		public string Message;

		public RGB Rgb;
	}

	/// <summary>
	/// Reads and writes what the send and receive packets share: the time as seconds since 1970,
	/// and a message's text with its font and colour (text, then flags, size, colour, encoding,
	/// font name).
	/// </summary>
	public sealed class IMCodec
	{
		private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime ToTime(uint seconds)
		{
			return epoch.AddSeconds(seconds);
		}

		public static uint FromTime(DateTime time)
		{
			return (uint)(time.ToUniversalTime() - epoch).TotalSeconds;
		}

		public static void PutString(ByteBuffer buf, string s)
		{
			byte[] bytes = Util.GetBytes(s);
			buf.PutUShort((ushort)bytes.Length);
			buf.Put(bytes);
		}

		public static string GetString(ByteBuffer buf)
		{
			byte[] bytes = new byte[buf.GetUShort()];
			buf.Get(bytes);
			return Util.GetString(bytes);
		}

		public static void Write(ByteBuffer buf, string message, FontDescription font, RGB rgb, IMEncoding encoding)
		{
			PutString(buf, message);
			buf.Put((byte)((font.Bold ? 1 : 0) | (font.Italic ? 2 : 0) | (font.Underline ? 4 : 0)));
			buf.Put(font.FontSize);
			buf.Put(rgb.R);
			buf.Put(rgb.G);
			buf.Put(rgb.B);
			buf.PutUShort((ushort)encoding);
			PutString(buf, font.FontName);
		}

		/// <summary>
		/// Fills the font and colour and gives the text back.
		/// </summary>
		public static string Read(ByteBuffer buf, FontDescription font, out RGB rgb, out IMEncoding encoding)
		{
			string message = GetString(buf);
			byte flags = buf.Get();
			font.Bold = (flags & 1) != 0;
			font.Italic = (flags & 2) != 0;
			font.Underline = (flags & 4) != 0;
			font.FontSize = buf.Get();
			rgb = new RGB(buf.Get(), buf.Get(), buf.Get());
			encoding = (IMEncoding)buf.GetUShort();
			font.FontName = GetString(buf);
			return message;
		}
	}
}
