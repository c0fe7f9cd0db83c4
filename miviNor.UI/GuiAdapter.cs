/*
 * Bridges the protocol layer's callbacks to the contact panel and chat windows. After the socket
 * connects it asks for a login token. Once the adapter is ready it requests the friend list, the
 * user's own info and a status change. The friend-list and grouping callbacks then redraw the
 * panel from the shared cache through panel.Invoke. Incoming messages are routed to the window for
 * their sender or group, and outgoing ones take their target id from the FormCollection built
 * here.
 */
using System.Windows.Forms;
using miviNor.UI.Beans;
using miviNor.UI.Forms;
using miviNor.UI.Panels;
using miviNor.QQCore.Misc;
using miviNor.QQCore.Bean;
using miviNor.QQCore;

namespace miviNor.UI
{

	public class GuiAdapter:UpperLayerAdapterBase
	{

		public QQUser User{
			get{return user;}
		}

		public QQCache Cache{
			get{return base.Adapter.Cache;}
		}

		public FormCollection FormCollection{
			get{ return collection;}
		}

		/// <summary>
		/// Both public constructors run the private one first, so the panel and window collection
		/// exist before the user is created.
		/// </summary>
		public GuiAdapter(uint uin,byte[] password,bool udp,ContactsPanel panel):this(udp,panel)
		{
			user=new QQUser(uin,password);
			user.Udp=udp;
		}

		public GuiAdapter(uint uin,string password,bool udp,ContactsPanel panel):this(udp,panel)
		{
			user=new QQUser(uin,password);
			user.Udp=udp;
		}

		private GuiAdapter(bool udp,ContactsPanel panel)
		{
			this.panel=panel;
			collection=new FormCollection(this,panel.OwnerForm);
		}

		/// <summary>
		/// Static, so it is shared by every instance and every send. It is a ushort, so
		/// incrementing past 0xFFFF wraps to 0.
		/// </summary>
		private static ushort messageId=0xABCD;

		public void Remove(ChatingForm form){
			collection.Remove(form);
		}

		public void SendNormalIM(NormalIMForm form,System.Drawing.Font font,System.Drawing.Color color,string text){
			Uin uin=collection.GetUin(form);
			// Sends the current messageId, then increments it. The font size is cut to a byte, so
			// 10.5 pt goes out as 10.
			base.Adapter.SendSendNormalIMPacket(uin,new Fragments(1,0),messageId++,IMReplyType.ToSB,text,
				font.Bold,font.Italic,font.Underline,(byte)font.SizeInPoints,new RGB(color),IMEncoding.GB_800C,font.FontFamily.Name);
		}

		public void SendClusterIM(ClusterIMForm form,System.Drawing.Font font,System.Drawing.Color color,string text){
			ClusterId clusterId=collection.GetClusterId(form);
			// Same format as SendNormalIM, addressed to the group id registered for this window.
			base.Adapter.SendClusterSendIMExPacket(clusterId,new Fragments(1,0),messageId++,text,
				font.Bold,font.Italic,font.Underline,(byte)font.SizeInPoints,new RGB(color),IMEncoding.GB_800C,font.FontFamily.Name);
		}

		public override void IMReceive_Normal0(ReceiveIMHeader header, NormalIMHeader normalHeader, NormalIM normalIM)
		{
			// The first message from a sender creates that sender's window; later ones reuse it. The
			// window and its timer must belong to the panel's thread, so it is got there.
			NormalIMForm form=(NormalIMForm)panel.Invoke(new System.Func<Uin,NormalIMForm>(collection.GetContactForm),header.Sender);
			form.Enqueue(new NormalIMStruct(header,normalHeader,normalIM));
		}

		
		public override void IMReceive_ClusterIM0(ReceiveIMHeader header, ClusterIM clusterIM)
		{
			// Group windows are keyed by the message's ExternalId, the same value GetClusterForm
			// stores.
			ClusterIMForm form=(ClusterIMForm)panel.Invoke(new System.Func<ClusterId,ClusterIMForm>(collection.GetClusterForm),clusterIM.ExternalId);
			form.Enqueue(new ClusterIMStruct(header,clusterIM));

		}

		/// <summary>
		/// Group names and grouping are requested before this first redraw. GotAllFriendGrouping
		/// redraws again once grouping arrives.
		/// </summary>
		public override void GotAllFriendList()
		{
				base.Adapter.DownloadGroupNames();
				base.Adapter.DownloadFriendGrouping();
				// Invoke blocks this callback until the panel's thread has finished RefreshAll.
				panel.Invoke(new RefreshAll(panel.RefreshAll),base.Adapter.Cache);
		}

		public override void GotAllFriendOnline()
		{
		}

		public override void AdapterReady()
		{
			base.Adapter.GetFriendList();
			base.Adapter.SendGetUserInfoPacket(User.Uin);
			base.Adapter.SendChangeStatusPacket(false);

		}

		public override void SocketConnected()
		{
			base.Adapter.SendRequestLoginTokenPacket();
		}

		public override void LoginReply_PasswordError(string errorMessage)
		{
			// Shown on the callback's own thread, not marshalled to the panel.
			MessageBox.Show(errorMessage);

		}

		public override void GotAllFriendGrouping()
		{
			panel.Invoke(new RefreshAll(panel.RefreshAll),base.Adapter.Cache);
		}

		public override void GroupNamesGot()
		{
		}

		public override void GroupNamesSent()
		{
		}

		public override void GetUserInfoReply(ContactInfo contactInfo)
		{
			// Stores the reply as the user's own info, which AdapterReady requests for User.Uin.
			Cache.SelfInfo=contactInfo;
		}
		
		public override void PacketParserFail(object sender, miviNor.QQCore.Network.Packet.PacketParseException e)
		{
			MessageBox.Show(e.ToString());
		}
		
		public override void SocketError(object sender, System.Exception ex)
		{
			MessageBox.Show(ex.ToString());
		}

		
		readonly private ContactsPanel panel;
		readonly private QQUser user;
		readonly private FormCollection collection;
	}
}
