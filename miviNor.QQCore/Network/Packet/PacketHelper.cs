/*
 * Turns a buffer into a packet object through the first parser whose Accept takes it, trying
 * BasicParser before _05Parser. The choice sits in one static field that findParser fills only
 * when it is empty, so an entry point and the overload it calls share a single Accept. Every
 * finishing path clears the field and sets the buffer offset to the frame start plus length,
 * whether parsing returned or threw. If no parser accepts, null is returned and the offset is left
 * alone. The field is shared by all callers.
 */
using miviNor.QQCore.Bean;

namespace miviNor.QQCore.Network.Packet
{
	public sealed class PacketHelper
	{
		private const int PARSER_COUNT = 2;

		private static IParser parser;

		private static IParser[] parsers;

		static PacketHelper()
		{
			parsers = new IParser[PARSER_COUNT];
			parsers[0] = new BasicParser();
			parsers[1] = new _05Parser();
		}

		public static InPacket ProcessIn(ByteBuffer buf, QQUser user, bool debug)
		{
			if (!findParser(buf))
			{
				return null;
			}
			return ProcessIn(buf, parser.Length, user, debug);
		}

		private static bool findParser(ByteBuffer buf)
		{
			if (parser == null)
			{
				for (int i = 0; i < PARSER_COUNT; i++)
				{
					if (parsers[i].Accept(buf))
					{
						parser = parsers[i];
						break;
					}
				}
			}
			return parser != null;
		}

		public static InPacket ProcessIn(ByteBuffer buf, int length, QQUser user, bool debug)
		{
			if (!findParser(buf))
			{
				return null;
			}
			int offset = buf.Offset;
			bool duplicated = parser.IsDuplicated(buf);
			bool duplicatedNeedReply = parser.DuplicatedNeedReply;
			// A repeat is skipped without parsing unless it is a RecvIM frame or debug is set;
			// repeats that are parsed are marked through Duplicated.
			if (duplicated && !duplicatedNeedReply && !debug)
			{
				buf.Offset = offset + length;
				parser = null;
				return null;
			}
			try
			{
				InPacket inPacket = parser.ParseIncoming(buf, length, user);
				inPacket.Duplicated = duplicated;
				return inPacket;
			}
			catch (PacketParseException arg)
			{
				throw arg;
			}
			finally
			{
				buf.Offset = offset + length;
				parser = null;
			}
		}

		public static Packet Process(ByteBuffer buf, QQUser user, bool debug)
		{
			if (!findParser(buf))
			{
				return null;
			}
			if (parser.IsIncoming(buf))
			{
				return ProcessIn(buf, user, debug);
			}
			return ProcessOut(buf, user);
		}

		public static OutPacket ProcessOut(ByteBuffer buf, QQUser user)
		{
			if (!findParser(buf))
			{
				return null;
			}
			return ProcessOut(buf, parser.Length, user);
		}

		private static OutPacket ProcessOut(ByteBuffer buf, int length, QQUser user)
		{
			if (!findParser(buf))
			{
				return null;
			}
			int offset = buf.Offset;
			try
			{
				return parser.ParseOutcoming(buf, length, user);
			}
			catch (PacketParseException arg)
			{
				throw arg;
			}
			finally
			{
				buf.Offset = offset + length;
				parser = null;
			}
		}
	}
}
