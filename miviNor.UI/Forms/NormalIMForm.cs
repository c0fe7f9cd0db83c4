/*
 * Shows a chat window. Incoming messages go into a queue through Enqueue, and a timer on the UI
 * thread drains that queue into the history box. Each message appears as a blue header line (nick,
 * a sender link and the local send time) followed by the text in its own font and color. Sending
 * goes through the GuiAdapter given to the constructor, which also supplies the friend cache used
 * for nicknames. The history and input areas are laid out by hand from Border and the button size
 * whenever their containers resize.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using miviNor.UI.Controls;
using miviNor.UI.Beans;
using miviNor.QQCore.Misc;

namespace miviNor.UI.Forms
{
	public class NormalIMForm : System.Windows.Forms.Form, ChatingForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContainerControl inputContainer;
		private System.Windows.Forms.Button sendButton;
		private System.Windows.Forms.RichTextBox inputBox;
		private System.Windows.Forms.Splitter inputSplitter;
		private System.Windows.Forms.ContainerControl messageHistroyContainer;
		private RichTextBoxEx messageHistoryBox;
		private System.Windows.Forms.Timer refreshTimer;

		/// <summary>
		/// The setter only stores the value; the new margin takes effect at the next container
		/// resize.
		/// </summary>
		public int Border
		{
			get
			{
				return border;
			}
			set
			{
				border = value;
			}
		}

		public int InputHeight
		{
			get
			{
				return inputHeight;
			}
			set
			{
				inputHeight = value;
			}
		}

		public bool HideOnClosing
		{
			get
			{
				return hideOnClosing;
			}
			set
			{
				hideOnClosing = value;
			}
		}

		protected GuiAdapter Adapter
		{
			get
			{
				return adapter;
			}
		}

		protected RichTextBoxEx MessageHistoryBox
		{
			get
			{
				return messageHistoryBox;
			}
		}

		protected Font TextFont
		{
			get
			{
				return font;
			}
		}

		/// <summary>
		/// The queue is synchronized, so Enqueue may be called from threads other than the UI
		/// thread while the timer drains it.
		/// </summary>
		private readonly Queue queue = Queue.Synchronized(new Queue());
		/// <summary>
		/// This is the default text font, disposed with the form; the caret returns to it after
		/// each formatted append, and it is passed along when sending.
		/// </summary>
		private readonly Font font = new Font("宋体", 9.0f, GraphicsUnit.Point);
		private int border = 10;
		private int inputHeight = 40;
		private int buttonWidth = 75;
		private int buttonHeight = 20;
		private readonly GuiAdapter adapter;
		private bool hideOnClosing;

		public NormalIMForm(GuiAdapter adapter)
		{
			this.adapter = adapter;
			InitializeComponent();
			messageHistoryBox.Font = font;
			ResizeInputContainer(inputContainer);
			ResizeMessageHistroyContainer(messageHistroyContainer);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.refreshTimer = new System.Windows.Forms.Timer(this.components);
			this.inputContainer = new System.Windows.Forms.ContainerControl();
			this.sendButton = new System.Windows.Forms.Button();
			this.inputBox = new System.Windows.Forms.RichTextBox();
			this.inputSplitter = new System.Windows.Forms.Splitter();
			this.messageHistroyContainer = new System.Windows.Forms.ContainerControl();
			this.messageHistoryBox = new miviNor.UI.Controls.RichTextBoxEx();
			this.inputContainer.SuspendLayout();
			this.messageHistroyContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// refreshTimer
			// 
			this.refreshTimer.Enabled = true;
			this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
			// 
			// inputContainer
			// 
			this.inputContainer.BackColor = System.Drawing.SystemColors.Control;
			this.inputContainer.Controls.Add(this.sendButton);
			this.inputContainer.Controls.Add(this.inputBox);
			this.inputContainer.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.inputContainer.Location = new System.Drawing.Point(0, 170);
			this.inputContainer.Name = "inputContainer";
			this.inputContainer.Size = new System.Drawing.Size(292, 100);
			this.inputContainer.TabIndex = 3;
			this.inputContainer.Resize += new System.EventHandler(this.inputContainer_Resize);
			// 
			// sendButton
			// 
			this.sendButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.sendButton.Location = new System.Drawing.Point(208, 39);
			this.sendButton.Name = "sendButton";
			this.sendButton.TabIndex = 4;
			this.sendButton.Text = "发送";
			this.sendButton.Click += new System.EventHandler(this.sendButton_Click);
			// 
			// inputBox
			// 
			this.inputBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.inputBox.DetectUrls = false;
			this.inputBox.Location = new System.Drawing.Point(8, 40);
			this.inputBox.Name = "inputBox";
			this.inputBox.Size = new System.Drawing.Size(160, 22);
			this.inputBox.TabIndex = 3;
			this.inputBox.Text = "";
			// 
			// inputSplitter
			// 
			this.inputSplitter.CausesValidation = false;
			this.inputSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.inputSplitter.Location = new System.Drawing.Point(0, 167);
			this.inputSplitter.MinExtra = 80;
			this.inputSplitter.MinSize = 40;
			this.inputSplitter.Name = "inputSplitter";
			this.inputSplitter.Size = new System.Drawing.Size(292, 3);
			this.inputSplitter.TabIndex = 5;
			this.inputSplitter.TabStop = false;
			// 
			// messageHistroyContainer
			// 
			this.messageHistroyContainer.Controls.Add(this.messageHistoryBox);
			this.messageHistroyContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.messageHistroyContainer.Location = new System.Drawing.Point(0, 0);
			this.messageHistroyContainer.Name = "messageHistroyContainer";
			this.messageHistroyContainer.Size = new System.Drawing.Size(292, 167);
			this.messageHistroyContainer.TabIndex = 6;
			this.messageHistroyContainer.Resize += new System.EventHandler(this.messageHistroyContainer_Resize);
			// 
			// messageHistoryBox
			// 
			this.messageHistoryBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.messageHistoryBox.Location = new System.Drawing.Point(0, 0);
			this.messageHistoryBox.Name = "messageHistoryBox";
			this.messageHistoryBox.Size = new System.Drawing.Size(292, 162);
			this.messageHistoryBox.TabIndex = 1;
			this.messageHistoryBox.Text = "";
			this.messageHistoryBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.messageHistoryBox_LinkClicked);
			// 
			// NormalIMForm
			// 
			this.AcceptButton = this.sendButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(292, 270);
			this.Controls.Add(this.messageHistroyContainer);
			this.Controls.Add(this.inputSplitter);
			this.Controls.Add(this.inputContainer);
			this.Name = "NormalIMForm";
			this.Text = "ChatingForm";
			this.inputContainer.ResumeLayout(false);
			this.messageHistroyContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				font.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The form removes itself from the adapter so the adapter stops routing messages to a
		/// closed window.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			if(adapter != null)
				adapter.Remove(this);
			base.OnClosed(e);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// When HideOnClosing is true, every close request is cancelled and the form is hidden
			// instead, so OnClosed never runs and the form stays registered.
			e.Cancel = hideOnClosing;
			if(hideOnClosing)
				Hide();
			base.OnClosing(e);
		}

		public void Enqueue(NormalIMStruct im)
		{
			queue.Enqueue(im);
		}

		public NormalIMStruct Dequeue()
		{
			// Queue.Dequeue throws on an empty queue, so callers check IsEmpty first, as Maintain
			// does.
			return (NormalIMStruct) queue.Dequeue();
		}

		protected bool IsEmpty
		{
			get
			{
				return queue.Count == 0;
			}
		}

		/// <summary>
		/// Styles only the newly added text: with 10 characters already present and text "hi", it
		/// selects positions 10 to 12 and applies the font and color. It then moves the caret to
		/// the end and restores the default font, so later text is not styled.
		/// </summary>
		protected void AppendTextWithFormat(string text, Font font, Color color)
		{
			messageHistoryBox.BeginUpdate();
			int begin = messageHistoryBox.TextLength;
			messageHistoryBox.AppendText(text);
			int count = messageHistoryBox.TextLength - begin;
			messageHistoryBox.Select(begin, count);
			messageHistoryBox.SelectionFont = font;
			messageHistoryBox.SelectionColor = color;
			messageHistoryBox.Select(messageHistoryBox.TextLength, 0);
			messageHistoryBox.SelectionFont = this.font;
			messageHistoryBox.EndUpdate();
		}

		/// <summary>
		/// Drains every queued message; the Windows Forms timer ticks on the UI thread, so the
		/// history box is touched only there.
		/// </summary>
		protected void Maintain()
		{
			while(!IsEmpty)
				ShowNormalIM(Dequeue());
		}

		private void ShowNormalIM(NormalIMStruct im)
		{
			// A known friend gets the nick, then the sender number as a link inside full-width
			// brackets; an unknown sender gets only the link.
			if(Adapter.Cache.AllFriends.Contains(im.NormalHeader.Sender))
			{
				AppendTextWithFormat(string.Format("{0}（", Adapter.Cache.AllFriends[im.NormalHeader.Sender].Nick), TextFont, RGB.Blue);
				MessageHistoryBox.InsertLink(Convert.ToString((uint)im.NormalHeader.Sender), string.Format("Uin:{0}", im.NormalHeader.Sender));
				AppendTextWithFormat(string.Format("） {0}\r\n", im.NormalHeader.SendTime.ToLocalTime()), TextFont, RGB.Blue);
			}
			else
			{
				MessageHistoryBox.InsertLink(Convert.ToString((uint)im.NormalHeader.Sender), string.Format("Uin:{0}", im.NormalHeader.Sender));
				AppendTextWithFormat(string.Format(" {0}\r\n", im.NormalHeader.SendTime.ToLocalTime()), TextFont, RGB.Blue);
			}

			AppendTextWithFormat(string.Format("{0}\r\n", im.IM.Message), Util.GetFont(im.IM), im.IM.Rgb);
			// The caret was left at the end by the last append, so this scrolls to the newest
			// message.
			MessageHistoryBox.ScrollToCaret();
		}

		private void sendButton_Click(object sender, EventArgs e)
		{
			// The input is cleared right after the send call, whatever the result. Empty text is
			// not sent.
			if(inputBox.TextLength == 0)
				return;
			adapter.SendNormalIM(this, font, Color.Black, inputBox.Text);
			inputBox.Text = null;
		}

		private void messageHistoryBox_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			MessageBox.Show(e.LinkText);
		}
		
		private void refreshTimer_Tick(object sender, EventArgs e)
		{
			Maintain();
		}

		private void messageHistroyContainer_Resize(object sender, EventArgs e)
		{
			ResizeMessageHistroyContainer((ContainerControl)sender);
		}

		/// <summary>
		/// With a 292-wide container and Border 10, the box sits at (10, 10) and is 292 - 20 = 272
		/// wide; its height keeps only the top margin, so it reaches the bottom edge.
		/// </summary>
		private void ResizeMessageHistroyContainer(ContainerControl container)
		{
			int height = container.ClientSize.Height;
			int width = container.ClientSize.Width;
			messageHistoryBox.Top = border;
			messageHistoryBox.Left = border;
			messageHistoryBox.Height = height - border;
			MessageHistoryBox.Width = width - (border << 1);
		}

		private void inputContainer_Resize(object sender, EventArgs e)
		{
			ResizeInputContainer((ContainerControl)sender);
		}

		/// <summary>
		/// For a 292 by 100 container with Border 10, the input box is 292 - 20 - 75 = 197 wide and
		/// 90 high; the button goes at left 292 - 10 - 75 = 207 and top (100 - 10 - 20) &gt;&gt; 1
		/// = 35.
		/// </summary>
		private void ResizeInputContainer(ContainerControl container)
		{
			int height = container.ClientSize.Height;
			int width = container.ClientSize.Width;

			inputBox.Top = 0;
			inputBox.Left = border;
			inputBox.Height = height - border;
			inputBox.Width = width - (border << 1) - buttonWidth;

			sendButton.Top = (height - border - buttonHeight) >> 1;
			sendButton.Left = width - border - buttonWidth;
			sendButton.Height = buttonHeight;
			sendButton.Width = buttonWidth;
		}
	}
}
