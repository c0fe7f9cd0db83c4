using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using miviNor.QQCore;
using miviNor.Stubs;
using miviNor.UI;
using miviNor.UI.Panels;

namespace miviNor.Tests
{
	/// <summary>
	/// A user logged in as the program logs in: a window holding the contacts panel, a GuiAdapter
	/// and the network layer built over it, connected to a stand-in server.
	/// </summary>
	public class Client : IDisposable
	{
		public readonly Form Form = new Form();

		public readonly ContactsPanel Panel;

		public readonly GuiAdapter Adapter;

		public readonly NetworkLayerAdapt Network;

		/// <summary>
		/// The adapter is made by the given function, when one is given.
		/// </summary>
		public Client(uint uin, string password, int port, Func<ContactsPanel, GuiAdapter> make = null)
		{
			Panel = new ContactsPanel(Form);
			Adapter = make != null ? make(Panel) : new GuiAdapter(uin, miviNor.UI.Util.QQPassword(password), false, Panel);
			Form.Controls.Add(Panel);
			Form.Show();
			Panel.Adapter = Adapter;
			Network = new NetworkLayerAdapt(Adapter.User, Adapter);
			Network.Connect("127.0.0.1", port);
		}

		public void Dispose()
		{
			Network.Stop();
			Form.Dispose();
		}

		/// <summary>
		/// Runs the window's messages until the condition holds; false if it never does in time.
		/// </summary>
		public static bool Wait(Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed > TimeSpan.FromSeconds(20))
					return false;
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return true;
		}

		public static QQServer Server(out int port)
		{
			QQServer server = new QQServer(Path.Combine(Path.GetDirectoryName(typeof(Client).Assembly.Location), "accounts.txt"));
			port = server.Start(0);
			return server;
		}
	}
}
