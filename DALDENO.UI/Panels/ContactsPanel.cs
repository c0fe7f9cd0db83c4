/*
 * Shows a panel filled by a tree view with two root nodes, one for friends and one for clusters.
 * The public RefreshAll delegate runs RefreshAll0, which copies entries from a QQCache under each
 * root that is still empty. Each friend node keeps its QQFriend in Tag, and each cluster node
 * keeps its ClusterId. On a double click, the type of the selected node's Tag decides which form
 * the adapter's FormCollection opens, so Adapter must be set before the user double-clicks.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using DALDENO.UI.Forms;
using RalleRo.QQCore.Bean;
using RalleRo.QQCore.Misc;

namespace DALDENO.UI.Panels
{
	/// <summary>
	/// 联系人Panel
	/// </summary>
	public class ContactsPanel : Panel
	{

		private System.Windows.Forms.TreeView groupings;
		private System.Windows.Forms.TreeNode allFriends;
		private System.Windows.Forms.TreeNode clusters;
		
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
				return allFriends;
			}
		}

		public TreeNode Clusters
		{
			get
			{
				return clusters;
			}
		}

		
		
		private GuiAdapter adapter;
		public GuiAdapter Adapter
		{
			set
			{
				this.adapter = value;
			}
		}
		
		public readonly RefreshAll RefreshAll;
		
		private readonly Form ownerForm;
		
		public Form OwnerForm
		{
			get
			{
				return ownerForm;
			}
		}
		
		public ContactsPanel(Form ownerForm) : base()
		{
			this.ownerForm = ownerForm;
			// The delegate is bound to the private RefreshAll0 so that other code can pass it
			// around and call it with a cache without reaching the method itself.
			this.RefreshAll = new RefreshAll(RefreshAll0);
			InitializeOnce();
		}


		private void InitializeOnce()
		{
			// 设置联系人组群
			groupings = new TreeView();
			allFriends = new TreeNode();
			clusters = new TreeNode();
			
			this.Controls.Add(groupings);
			groupings.Nodes.Add(this.allFriends);
			groupings.Nodes.Add(this.clusters);
			
			groupings.Scrollable = true;
			
			// 设置联系人settings
			this.SuspendLayout();
			groupings.Location = new Point(0, 0);
			groupings.Name = "groups";
			groupings.Dock = System.Windows.Forms.DockStyle.Fill;
			groupings.DoubleClick += new System.EventHandler(groupings_DoubleClick);  


			allFriends.Text = "我的好友";
			clusters.Text = "我得群";
			

			
			this.ResumeLayout();
		}
		
		private void RefreshAll0(QQCache cache)
		{
			// 刷新所有好友
			if(this.AllFriends.Nodes.Count==0)
				if(!cache.AllFriends.IsEmpty)
				{
					foreach(Uin uin in cache.AllFriends.Uins)
					{
						// Node text is the nick followed by the numeric uin in parentheses, so
						// nick Tom with uin 10001 is shown as Tom(10001).
						TreeNode friendNode = new TreeNode(
						        string.Format("{0}({1})", cache.AllFriends[uin].Nick,
						                      Convert.ToString((uint)uin)));
						friendNode.Tag = cache.AllFriends[uin];
						this.AllFriends.Nodes.Add(friendNode);
					}
				}
			
			// 刷新所有活跃讨论组
			if(this.Clusters.Nodes.Count==0)
				if(cache.ClusterIds.Count!=0)
				{
					foreach(ClusterId clusterId in cache.ClusterIds)
					{
						TreeNode clusterNode = new TreeNode(Convert.ToString(clusterId));
						clusterNode.Tag = clusterId;
						this.Clusters.Nodes.Add(clusterNode);
					}
				}
		}
		
		private void groupings_DoubleClick(object sender, System.EventArgs e)
		{
			TreeView groupings = (TreeView) sender;
			TreeNode node = groupings.SelectedNode;
			
			// 如果是单个用户
			if( node.Tag is QQFriend)
			{	
				QQFriend friend = (QQFriend) node.Tag;
				NormalIMForm contactForm = adapter.FormCollection.GetContactForm(friend.Uin);
				contactForm.Show();
				
			}
			else
				if (node.Tag is ClusterId)
			{	
					ClusterId cid = (ClusterId) node.Tag;
					ClusterIMForm cif =	adapter.FormCollection.GetClusterForm(cid);
					cif.Show();
					return;
			}
		}
	}
}
