using System;
using System.Net;
using System.Security.Cryptography;

namespace miviNor.QQCore.Misc
{
	/// <summary>
	/// Helpers shared by the core: text and address conversions, the password key, ports.
	/// </summary>
	public sealed class Util
	{
		private static readonly Random random = new Random();

		/// <summary>
		/// The key the server checks: MD5 applied twice to the password's bytes.
		/// </summary>
		public static byte[] QQPassword(string password)
		{
			using (MD5 md5 = MD5.Create())
			{
				return md5.ComputeHash(md5.ComputeHash(System.Text.Encoding.Default.GetBytes(password)));
			}
		}

		public static byte[] GetBytes(string s)
		{
			return System.Text.Encoding.UTF8.GetBytes(s ?? string.Empty);
		}

		public static string GetString(byte[] b)
		{
			return System.Text.Encoding.UTF8.GetString(b);
		}

		/// <summary>
		/// "127.0.0.1" gives { 127, 0, 0, 1 }.
		/// </summary>
		public static byte[] GetIpByteArrayFromString(string ip)
		{
			return IPAddress.Parse(ip).GetAddressBytes();
		}

		public static byte GetByte(string s, byte defaultValue)
		{
			byte b;
			return byte.TryParse(s, out b) ? b : defaultValue;
		}

		public static bool IsIpEquals(byte[] ip1, byte[] ip2)
		{
			if (ip1 == null || ip2 == null || ip1.Length != ip2.Length)
			{
				return false;
			}
			for (int i = 0; i < ip1.Length; i++)
			{
				if (ip1[i] != ip2[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A port in the dynamic range, 49152 to 65535.
		/// </summary>
		public static int RandomPort()
		{
			lock (random)
			{
				return random.Next(49152, 65536);
			}
		}

		public static int Random(int maxValue)
		{
			lock (random)
			{
				return random.Next(maxValue);
			}
		}
	}
}
