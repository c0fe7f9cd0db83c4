/*
 * An in-packet that carries only an error code and a port name; it reads no bytes, because both
 * body parsers are empty.
 */
using miviNor.QQCore.Bean;

namespace miviNor.QQCore.Network.Packet
{
	public sealed class ErrorPacket : BasicInPacket
	{
		public const int ERROR_REMOTE_CLOSED = 0;

		public int errorCode;

		public string portName;

		public ErrorPacket(int errorCode, QQUser user)
			: base((Command)65535, user)
		{
			this.errorCode = errorCode;
		}

		internal void parseBody(ByteBuffer buf)
		{
		}

		protected internal override void ParseBody(ByteBuffer buf)
		{
		}
	}
}
