/*
 * Builds a fixed submenu at Index 4 holding a single item, exposed read-only through About so the
 * owner can attach its click handler.
 */
using System;
using System.Windows.Forms;

namespace miviNor.UI.Menus
{
	public class Help : MenuItem {
		private MenuItem about;

		public MenuItem About
		{
			get
			{
				return this.about;
			}
		}

		public Help() {
			this.about = new MenuItem();
			
			this.Index = 4;
			this.MenuItems.AddRange(new MenuItem[] {
													   this.about
												   });
			this.Text = "帮助(&H)";
			
			this.about.Index = 0;
			this.about.Text = "关于 miviNor";
		}
	}
}
