// Starts the stand-ins of stubs/: see README.md.
using System;
using System.IO;

namespace miviNor.Stubs
{
	public static class Program
	{
		/// <summary>
		/// miviNor.Stubs.exe [port] [accounts file]: the stand-in QQ server on 127.0.0.1, by
		/// default on port 8000 with the accounts.txt beside the program, until Enter or the end of
		/// the input.
		/// </summary>
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8000;
			string accounts = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.txt");
			QQServer server = new QQServer(accounts);
			Console.WriteLine("[stand-in server] listening on 127.0.0.1:{0}", server.Start(port));
			if (Console.ReadLine() == null)
			{
				System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			}
			server.Stop();
		}
	}
}
