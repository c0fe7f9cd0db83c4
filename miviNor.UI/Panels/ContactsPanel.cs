/*
 * Shows a tree with two fixed top nodes, one for friends and one for groups, filled from a QQCache
 * when the owner invokes the public RefreshAll delegate. Each child node carries its source object
 * in Tag. A double-click on a child reads that Tag, fetches an IM form from the adapter's form
 * collection and shows it. The adapter must be set through the write-only Adapter property before
 * any child node is double-clicked.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using miviNor.QQCore;
using miviNor.QQCore.Bean;
using miviNor.QQCore.Misc;

using miviNor.UI.Forms;

namespace miviNor.UI.Panels
{
	public class ContactsPanel : Panel {
		/// <summary>
		/// Bound to RefreshAll0 in the constructor, so callers outside the panel can trigger a
		/// refresh by passing a cache.
		/// </summary>
		public readonly RefreshAll RefreshAll;

		private TreeView groupings;
		private TreeNode allFriends;
		private TreeNode clusters;

		private GuiAdapter adapter;

		private readonly Form ownerForm;

		public TreeView Groupings
		{
			get
			{
				return this.groupings;
			}
		}

		public TreeNode AllFriends
		{
			get
			{
				return this.allFriends;
			}
		}

		public TreeNode Clusters
		{
			get
			{
				return this.clusters;
			}
		}

		public GuiAdapter Adapter
		{
			set
			{
				this.adapter = value;
			}
		}

		public Form OwnerForm
		{
			get
			{
				return this.ownerForm;
			}
		}

		public ContactsPanel(Form ownerForm) {
			this.ownerForm = ownerForm;

			this.RefreshAll = new RefreshAll(RefreshAll0);
			
			InitializeOnce();
		}

		private void InitializeOnce() {
			this.groupings = new TreeView();
			this.allFriends = new TreeNode();
			this.clusters = new TreeNode();

			Controls.Add(this.groupings);
			this.groupings.Nodes.Add(this.allFriends);
			this.groupings.Nodes.Add(this.clusters);
			// Scrolling is on, so nodes past the visible area can be scrolled to.
			this.groupings.Scrollable = true;

			this.SuspendLayout();
			this.groupings.Location = new System.Drawing.Point(0, 0);
			this.groupings.Name = "groups";
			this.groupings.Dock = DockStyle.Fill;
			this.groupings.DoubleClick += new System.EventHandler(this.groupings_DoubleClick);

			this.allFriends.Text = "所有好友";
			
			this.clusters.Text = "群";

			this.ResumeLayout();
		}

		private void RefreshAll0(QQCache cache) {
			// Each list is filled only while its node is empty, so repeated calls add no
			// duplicates and leave an already-filled list as it is.
			if (this.AllFriends.Nodes.Count == 0 && !cache.AllFriends.IsEmpty) {
				foreach (Uin uinkey in cache.AllFriends.Uins) {
					// A friend with nick "Ann" and number 10001 shows as "Ann(10001)"; Tag keeps
					// the friend object for the double-click handler.
					TreeNode node = new TreeNode(string.Format("{0}({1})", cache.AllFriends[uinkey].Nick, Convert.ToString((uint) uinkey)));
					node.Tag = cache.AllFriends[uinkey];
					this.AllFriends.Nodes.Add(node);
				}
			}

			if (this.Clusters.Nodes.Count == 0 && cache.ClusterIds.Count != 0) {
				foreach (ClusterId clusterid in cache.ClusterIds) {
					TreeNode node = new TreeNode(Convert.ToString(clusterid));
					node.Tag = clusterid;
					this.Clusters.Nodes.Add(node);
				}
			}
		}

		private void groupings_DoubleClick(object sender, EventArgs e) {
			TreeView groupings = (TreeView) sender;
			TreeNode selectedNode = groupings.SelectedNode;
			if (selectedNode == null)
				return;
			// The two top nodes have no Tag, so double-clicking them does nothing.
			if (selectedNode.Tag is QQFriend ) {
				QQFriend friend = (QQFriend) selectedNode.Tag;
				NormalIMForm normalIM = adapter.FormCollection.GetContactForm(friend.Uin);
				normalIM.Show();
			}
			else if (selectedNode.Tag is ClusterId) {
				ClusterIMForm clusterIMForm = adapter.FormCollection.GetClusterForm((ClusterId) selectedNode.Tag);
				clusterIMForm.Show();
			}
		}
	}
}
