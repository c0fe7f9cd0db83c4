/*
 * Builds a fixed submenu with two child items, exposed read-only so the owner can attach click
 * handlers; Index 2 sets its slot among its parent's items, and "&" marks each mnemonic key.
 */
using System;
using System.Windows.Forms;

namespace miviNor.UI.Menus
{
	public class Action : MenuItem {
		private MenuItem send;
		private MenuItem sendOthers;

		public MenuItem Send
		{
			get
			{
				return this.send;
			}
		}

		public MenuItem SendOthers
		{
			get
			{
				return this.sendOthers;
			}
		}

		public Action() {
			this.send = new MenuItem();
			this.sendOthers = new MenuItem();

			this.Index = 2;
			this.MenuItems.AddRange(new MenuItem[] {
				this.send,
				this.sendOthers
			});
			this.Text = "操作(&A)";
			
			this.send.Index = 0;
			this.send.Text = "发送即时消息(&S)...";
			
			this.sendOthers.Index = 1;
			this.sendOthers.Text = "发送其他内容(&O)";
		}
	}
}
