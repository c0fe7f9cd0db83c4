using System.Collections;

namespace miviNor.QQCore.Misc
{
	/// <summary>
	/// One entry of the friend list.
	/// </summary>
	public class QQFriend
	{
		public Uin Uin;

		public string Nick;

		public byte Face;

		public QQFriend(Uin uin, string nick, byte face)
		{
			Uin = uin;
			Nick = nick;
			Face = face;
		}
	}

	/// <summary>
	/// The friends by number, in the order the server listed them. Filled on the network thread,
	/// read on the UI thread.
	/// </summary>
	public class QQFriends
	{
		private readonly Hashtable friends = Hashtable.Synchronized(new Hashtable());

		private readonly ArrayList uins = ArrayList.Synchronized(new ArrayList());

		public bool IsEmpty
		{
			get
			{
				return uins.Count == 0;
			}
		}

		public ICollection Uins
		{
			get
			{
				return uins;
			}
		}

		public QQFriend this[Uin uin]
		{
			get
			{
				return (QQFriend)friends[uin];
			}
		}

		public bool Contains(Uin uin)
		{
			return friends.Contains(uin);
		}

		public void Add(QQFriend friend)
		{
			if (!friends.Contains(friend.Uin))
			{
				uins.Add(friend.Uin);
			}
			friends[friend.Uin] = friend;
		}
	}

	/// <summary>
	/// What the client knows after login: friends, group names, the group of each friend, the
	/// clusters and its own details.
	/// </summary>
	public class QQCache
	{
		public readonly QQFriends AllFriends = new QQFriends();

		public readonly ArrayList GroupNames = ArrayList.Synchronized(new ArrayList());

		public readonly Hashtable FriendGroups = Hashtable.Synchronized(new Hashtable());

		public readonly ArrayList ClusterIds = ArrayList.Synchronized(new ArrayList());

		private ContactInfo selfInfo;

		public ContactInfo SelfInfo
		{
			get
			{
				return selfInfo;
			}
			set
			{
				selfInfo = value;
			}
		}
	}
}
