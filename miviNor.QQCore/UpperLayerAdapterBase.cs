using miviNor.QQCore.Bean;
using miviNor.QQCore.Misc;
using miviNor.QQCore.Network.Packet;

namespace miviNor.QQCore
{
	/// <summary>
	/// What the network layer tells the layer above it. Each event does nothing until overridden.
	/// Adapter is the network layer, set when that layer is built over this adapter.
	/// </summary>
	public abstract class UpperLayerAdapterBase
	{
		private QQClient adapter;

		public QQClient Adapter
		{
			get
			{
				return adapter;
			}
			internal set
			{
				adapter = value;
			}
		}

		public virtual void SocketConnected()
		{
		}

		public virtual void SocketError(object sender, System.Exception ex)
		{
		}

		public virtual void PacketParserFail(object sender, PacketParseException e)
		{
		}

		public virtual void LoginReply_PasswordError(string errorMessage)
		{
		}

		public virtual void AdapterReady()
		{
		}

		public virtual void GotAllFriendList()
		{
		}

		public virtual void GotAllFriendOnline()
		{
		}

		public virtual void GroupNamesGot()
		{
		}

		public virtual void GroupNamesSent()
		{
		}

		public virtual void GotAllFriendGrouping()
		{
		}

		public virtual void GetUserInfoReply(ContactInfo contactInfo)
		{
		}

		public virtual void IMReceive_Normal0(ReceiveIMHeader header, NormalIMHeader normalHeader, NormalIM normalIM)
		{
		}

		public virtual void IMReceive_ClusterIM0(ReceiveIMHeader header, ClusterIM clusterIM)
		{
		}
	}
}
