/*
 * A menu item that recomputes its Text from a format string and a content string each time either
 * one is set, or once in the two-argument constructor.
 */
using System.Windows.Forms;

namespace miviNor.UI.Menus
{
	public class DynamicMenuItem : MenuItem {
		private string format;
		private string content;

		public string Format
		{
			get
			{
				return this.format;
			}
			set
			{
				this.format = value;
				Render();
			}
		}

		public string Content
		{
			get
			{
				return this.content;
			}
			set
			{
				this.content = value;
				Render();
			}
		}

		public DynamicMenuItem() {}

		public DynamicMenuItem(string format, string content) {
			this.format = format;
			this.content = content;
			this.Render();
		} 

		/// <summary>
		/// Format "Chat {0}" with content "Ann" gives "Chat Ann"; null content gives "Chat "; a
		/// null format with null content leaves Text unchanged.
		/// </summary>
		private void Render() {
			if (this.format != null) {
				if (this.content != null)
					this.Text = string.Format(this.format, this.content);
				else
					this.Text = string.Format(this.format, string.Empty);
			} else {
				if (this.content != null)
					this.Text = this.content;
			}
		}
	}
}
