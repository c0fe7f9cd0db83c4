/*
 * Drives the GUI adapter, contacts panel and chat forms of clients logged in to a QQServer that
 * each test gets from Client.Server and stops at its end. Replies come over the network after a
 * call returns, so each test waits on a condition with Client.Wait before it asserts.
 * FramingRoundTripsThroughBasicParser is the only test that needs no server: it fills one packet
 * and parses it back through PacketHelper.ProcessOut.
 */
using System.Linq;
using System.Windows.Forms;
using miviNor.QQCore;
using miviNor.QQCore.Misc;
using miviNor.QQCore.Network;
using miviNor.QQCore.Network.Packet;
using miviNor.QQCore.Network.Packet.In;
using miviNor.QQCore.Network.Packet.Out;
using miviNor.Stubs;
using miviNor.UI;
using miviNor.UI.Forms;
using miviNor.UI.Panels;
using Xunit;

namespace miviNor.Tests
{
	/// <summary>
	/// Logging in, the contacts panel and chatting, through the program's adapter and network
	/// layer against the stand-in server.
	/// </summary>
	public class ClientTests
	{
		/// <summary>
		/// Logs in as 10001 with the key of a wrong password and keeps the error text that the
		/// login reply hands to LoginReply_PasswordError, so the test can compare it.
		/// </summary>
		private class RefusedAdapter : GuiAdapter
		{
			public string Message;

			public RefusedAdapter(ContactsPanel panel)
				: base(10001u, miviNor.UI.Util.QQPassword("wrong"), false, panel)
			{
			}

			public override void LoginReply_PasswordError(string errorMessage)
			{
				Message = errorMessage;
			}
		}

		/// <summary>
		/// Two connections use the same number. The first, with the right password, gets its
		/// address from the login reply. The second builds its adapter through the lambda given to
		/// Client and expects the password error and no address.
		/// </summary>
		[Fact]
		public void LoginSucceedsWithTheRightPasswordOnly()
		{
			QQServer server = Client.Server(out int port);
			RefusedAdapter refused = null;
			using (Client alice = new Client(10001, "pass1", port))
			using (new Client(10001, null, port, panel => refused = new RefusedAdapter(panel)))
			{
				Assert.True(Client.Wait(() => alice.Adapter.User.LocalIP != null && refused.Message != null));
				Assert.Equal(new byte[] { 127, 0, 0, 1 }, alice.Adapter.User.LocalIP);
				Assert.NotEqual(0, alice.Adapter.User.LocalPort);
				Assert.Equal("密码错误", refused.Message);
				Assert.Null(refused.User.LocalIP);
			}
			server.Stop();
		}

		/// <summary>
		/// Runs with Udp false and with Udp true. In both, the filled packet must parse back with
		/// the same user to the same command, sequence and number.
		/// </summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void FramingRoundTripsThroughBasicParser(bool udp)
		{
			QQUser user = new QQUser(10001, "pass1") { Udp = udp };
			GetUserInfoPacket packet = new GetUserInfoPacket(user) { Uin = 10002 };
			ByteBuffer buf = ByteBuffer.Allocate(100);
			packet.Fill(buf);
			buf.Flip();
			GetUserInfoPacket parsed = (GetUserInfoPacket)PacketHelper.ProcessOut(buf, user);
			Assert.Equal(Command.GetUserInfo, parsed.Command);
			Assert.Equal(packet.Sequence, parsed.Sequence);
			Assert.Equal(10002u, parsed.Uin);
			// No bytes may be left, which shows the parser took exactly the frame that Fill wrote.
			Assert.False(buf.HasRemaining);
		}

		/// <summary>
		/// The server sends FRIENDS_PER_PAGE, two, friends a page, so three friends take two
		/// requests: start 0 gives friends 0 and 1 with next position 2, and start 2 gives friend 2
		/// with LAST.
		/// </summary>
		[Fact]
		public void ContactsPanelListsAllFriendPagesAndClusters()
		{
			QQServer server = Client.Server(out int port);
			using (Client alice = new Client(10001, "pass1", port))
			{
				ContactsPanel panel = alice.Panel;
				Assert.True(Client.Wait(() => panel.Clusters.Nodes.Count > 0 && alice.Adapter.Cache.SelfInfo != null));
				Assert.Equal(new[] { "Bob(10002)", "Carol(10003)", "Dave(10004)" }, panel.AllFriends.Nodes.Cast<TreeNode>().Select(n => n.Text));
				// The server walks a Hashtable for clusters, so their order is not fixed and the
				// names are sorted before they are compared.
				Assert.Equal(new[] { "20001", "20002" }, panel.Clusters.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));
				Assert.Equal("Alice", alice.Adapter.User.ContactInfo.infos[ContactInfo.NICK]);

				// Refreshing from the cache must rebuild the nodes rather than add to them, so the
				// counts stay three and two.
				panel.RefreshAll(alice.Adapter.Cache);
				Assert.Equal(3, panel.AllFriends.Nodes.Count);
				Assert.Equal(2, panel.Clusters.Nodes.Count);

				// In a window too small for the whole tree the last node can still be scrolled to.
				panel.Size = new System.Drawing.Size(150, 60);
				// ExpandAll makes the cluster nodes part of the shown tree, so EnsureVisible has
				// to scroll, and DoEvents lets that happen before IsVisible is read.
				panel.Groupings.ExpandAll();
				TreeNode last = panel.Clusters.LastNode;
				last.EnsureVisible();
				Application.DoEvents();
				Assert.True(last.IsVisible);
			}
			server.Stop();
		}

		/// <summary>
		/// Single fails the test if the form has no control of that name or more than one.
		/// </summary>
		private static string History(Form form)
		{
			return form.Controls.Find("messageHistoryBox", true).Single().Text;
		}

		/// <summary>
		/// Button.PerformClick acts only on a control that can be selected, so the form is shown
		/// before the click.
		/// </summary>
		private static void Send(Form form, string text)
		{
			form.Show();
			form.Controls.Find("inputBox", true).Single().Text = text;
			((Button)form.Controls.Find("sendButton", true).Single()).PerformClick();
		}

		/// <summary>
		/// The expected head of the history differs: 10001, whose nick the receiver has, is shown
		/// as nick and number in full-width parentheses, and 10005 as its bare number.
		/// </summary>
		[Fact]
		public void MessagesReachTheReceiversWindowWithSenderShown()
		{
			QQServer server = Client.Server(out int port);
			using (Client alice = new Client(10001, "pass1", port))
			using (Client bob = new Client(10002, "pass2", port))
			using (Client eve = new Client(10005, "pass5", port))
			{
				Assert.True(Client.Wait(() => alice.Panel.AllFriends.Nodes.Count == 3 && bob.Panel.AllFriends.Nodes.Count == 1 && eve.Adapter.User.ContactInfo != null));
				NormalIMForm toBob = alice.Adapter.FormCollection.GetContactForm(10002u);
				Send(toBob, "你好 hello");
				// A send empties the input box.
				Assert.Equal("", toBob.Controls.Find("inputBox", true).Single().Text);
				NormalIMForm atBob = bob.Adapter.FormCollection.GetContactForm(10001u);
				atBob.Show();
				Assert.True(Client.Wait(() => History(atBob).Contains("你好 hello")));
				Assert.StartsWith("Alice（10001） ", History(atBob));

				Send(eve.Adapter.FormCollection.GetContactForm(10002u), "hi");
				NormalIMForm atBobFromEve = bob.Adapter.FormCollection.GetContactForm(10005u);
				Assert.True(Client.Wait(() => History(atBobFromEve).Contains("hi")));
				Assert.StartsWith("10005 ", History(atBobFromEve));

				// Closing a one-to-one window drops it from FormCollection, so asking again builds
				// a new form.
				atBob.Close();
				Assert.NotSame(atBob, bob.Adapter.FormCollection.GetContactForm(10001u));
			}
			server.Stop();
		}

		/// <summary>
		/// 10003 sends first to 20001, which it does not belong to, then to 20002. Once 10001 sees
		/// the second message, the server has handled the first.
		/// </summary>
		[Fact]
		public void ClusterMessageReachesOtherMembersAndNonMemberIsRefused()
		{
			QQServer server = Client.Server(out int port);
			using (Client alice = new Client(10001, "pass1", port))
			using (Client bob = new Client(10002, "pass2", port))
			using (Client eve = new Client(10005, "pass5", port))
			using (Client carol = new Client(10003, "pass3", port))
			{
				Assert.True(Client.Wait(() => new[] { alice, bob, eve, carol }.All(c => c.Panel.Clusters.Nodes.Count > 0)));
				// Carol is not in 20001; her later message to 20002 shows the server has dealt with
				// the first, and anything relayed to Bob would reach him before Alice's.
				Send(carol.Adapter.FormCollection.GetClusterForm(20001u), "不是成员");
				Send(carol.Adapter.FormCollection.GetClusterForm(20002u), "carol here");
				Assert.True(Client.Wait(() => History(alice.Adapter.FormCollection.GetClusterForm(20002u)).Contains("carol here")));
				Send(alice.Adapter.FormCollection.GetClusterForm(20001u), "大家好");
				ClusterIMForm atBob = bob.Adapter.FormCollection.GetClusterForm(20001u);
				ClusterIMForm atEve = eve.Adapter.FormCollection.GetClusterForm(20001u);
				Assert.True(Client.Wait(() => History(atBob).Contains("大家好") && History(atEve).Contains("大家好")));
				Assert.Contains("Alice（10001） ", History(atBob));
				// 10005 shows 10001 by number only, without the nick.
				Assert.DoesNotContain("Alice", History(atEve));
				Assert.Contains("10001", History(atEve));
				// The refused message from 10003 must not have reached 10002.
				Assert.DoesNotContain("不是成员", History(atBob));

				// With HideOnClosing set, Close only hides the form, and FormCollection keeps
				// handing out that same form.
				atBob.Show();
				atBob.HideOnClosing = true;
				atBob.Close();
				Assert.False(atBob.Visible);
				Assert.Same(atBob, bob.Adapter.FormCollection.GetClusterForm(20001u));
			}
			server.Stop();
		}
	}
}
