/*
 * Filters out repeated packets by hash code. It remembers recent codes in a set, plus a list kept
 * in arrival order so the oldest can be dropped.
 */
#region Using Directives

using System;
using System.Collections;

#endregion

namespace miviNor.QQCore.Network.FileTransfer
{

	public sealed class FilePacketMonitor
	{
		private const int THRESHOLD = 100;
		private Hashtable hash;
		private ArrayList list;

		public FilePacketMonitor()
		{
			hash = Hashtable.Synchronized(new Hashtable());
			list = new ArrayList();
		}



		public bool checkDuplicate(FileControlPacket fcp)
		{
			int h = fcp.GetHashCode();
			return checkDuplicate(ref h);
		}

		
		public bool checkDuplicate(FileDataPacket fdp)
		{
			int h = fdp.GetHashCode();
			return checkDuplicate(ref h);
		}

		public bool checkDuplicate(FileAgentPacket fap)
		{
			int h = fap.GetHashCode();
			return checkDuplicate(ref h);
		}

		/// <summary>
		/// Returns true for a known code and otherwise records it. When the list reaches 100 codes,
		/// the oldest 50 are removed, so after the 100th new code only 50 remain and evicted
		/// packets count as new again.
		/// </summary>
		private bool checkDuplicate(ref int h)
		{
			if (hash.ContainsKey(h))
				return true;
			hash[h] = h;
			list.Insert(list.Count, h);
			if (list.Count >= THRESHOLD)
				for (int i = 0; i < THRESHOLD / 2; i++)
				{
					object key = list[0];
					list.RemoveAt(0);
					hash.Remove(key);
				}
			return false;
		}


	}

}
