using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace miviNor.UI.Controls
{
	/// <summary>
	/// A RichTextBox that holds links of its own: InsertLink shows a text as a link, and a click on
	/// it raises LinkClicked with the link behind it. BeginUpdate and EndUpdate bracket a run of
	/// changes, which are laid out once at the end.
	/// </summary>
	public class RichTextBoxEx : RichTextBox
	{
		/// <summary>
		/// Start, length and link of each link; text is only ever added after them.
		/// </summary>
		private readonly ArrayList links = new ArrayList();

		private int updating;

		public void BeginUpdate()
		{
			if (updating++ == 0)
				SuspendLayout();
		}

		public void EndUpdate()
		{
			if (--updating == 0)
			{
				ResumeLayout();
				Invalidate();
			}
		}

		/// <summary>
		/// Inserts the text at the caret, blue and underlined, and leaves the caret after it.
		/// </summary>
		public void InsertLink(string text, string hyperlink)
		{
			int start = SelectionStart;
			Font font = SelectionFont ?? Font;
			SelectedText = text;
			Select(start, text.Length);
			SelectionColor = Color.Blue;
			SelectionFont = new Font(font, font.Style | FontStyle.Underline);
			Select(start + text.Length, 0);
			links.Add(new object[] { start, text.Length, hyperlink });
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			int index = GetCharIndexFromPosition(e.Location);
			foreach (object[] link in links)
			{
				if (index >= (int)link[0] && index < (int)link[0] + (int)link[1])
				{
					OnLinkClicked(new LinkClickedEventArgs((string)link[2]));
					return;
				}
			}
		}
	}
}
