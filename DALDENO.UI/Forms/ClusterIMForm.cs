/*
 * Shows a group chat window with a member list and an announcement panel. Incoming messages may be
 * enqueued from any thread, and the refresh timer drains them on the UI thread. Each message is
 * written into the history box as sender, link and time, then its styled text. The send button
 * hands the typed text to the adapter. Child layout is computed by hand in the Resize methods from
 * border and the button size fields. Closing either hides the form or unregisters it from the
 * adapter.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System;
using RalleRo.QQCore.Bean;

using DALDENO.UI.Controls;
using DALDENO.UI.Beans;
using RalleRo.QQCore.Misc;

namespace DALDENO.UI.Forms
{
	/// <summary>
	/// 群 加 其他人聊天窗口
	/// </summary>
	public class ClusterIMForm : Form, ChatingForm
	{
		/// <summary>
		/// Drives the display: each tick drains the queue on the UI thread, so incoming messages
		/// appear only on ticks, at the default interval unless one is set elsewhere.
		/// </summary>
		private System.Windows.Forms.Timer refreshTimer;
		private System.Windows.Forms.ContainerControl rightContainer;
		private System.Windows.Forms.ContainerControl leftContainer;
		private System.Windows.Forms.ContainerControl messageHistoryContainer;
		private DALDENO.UI.Controls.RichTextBoxEx messageHistoryBox;
		private System.Windows.Forms.ContainerControl inputContainer;
		private System.Windows.Forms.Button sendButton;
		private System.Windows.Forms.RichTextBox inputBox;
		private System.Windows.Forms.Splitter inputSplitter;
		/// <summary>
		/// Used for the friend cache, for sending and for unregistering on close; only OnClosed
		/// checks it for null.
		/// </summary>
		private readonly GuiAdapter adapter;
		private System.Windows.Forms.ContainerControl announcementContainer;
		private System.Windows.Forms.Splitter announcementSplitter;
		private System.Windows.Forms.RichTextBox announcement;
		private System.Windows.Forms.Label announcementCaption;
		private System.Windows.Forms.ListView members;
		/// <summary>
		/// Synchronized so Enqueue can be called from threads other than the UI thread, while
		/// Maintain dequeues on the UI thread.
		/// </summary>
		private readonly System.Collections.Queue queue = System.Collections.Queue.Synchronized(new System.Collections.Queue() );

	    /// <summary>
	    /// Owned by the form and disposed in Dispose. It is the default history font, the header
	    /// font and the font handed to the adapter when sending.
	    /// </summary>
	    private readonly System.Drawing.Font font =  new Font("宋体", 9, GraphicsUnit.Point);

		
		/// <summary>
		/// Pixel margin used by the history and input layouts, not by the announcement layout.
		/// </summary>
		private int border = 10;

		public int Border
		{
			get
			{
				return border;
			}
			set
			{
				// Changing it does not lay out again; the new value takes effect on the next
				// container resize.
				border = value;
			}
		}


		
		private int inputHeight = 40;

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

		/// <summary>
		/// Applied in ResizeInputContainer, so it overrides the designer's 75 by 22 button size;
		/// the height becomes 20.
		/// </summary>
		private int buttonWidth = 75;
		private int buttonHeight = 20;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Read by OnClosing to choose between hiding the form and really closing it.
		/// </summary>
		private bool hideOnClosing;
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

		protected DALDENO.UI.Controls.RichTextBoxEx MessageHistoryBox
		{
			get
			{
				return messageHistoryBox;
			}
		}

		protected System.Drawing.Font TextFont
		{
			get
			{
				return font;
			}
		}

		public ClusterIMForm(GuiAdapter adapter)
        {
            // Set before InitializeComponent, so the adapter is already there when the timer,
            // which starts enabled, first ticks.
            this.adapter = adapter;

			InitializeComponent();
			
			// Set after InitializeComponent, so it replaces the designer's default font.
			messageHistoryBox.Font = font;

			// Layout is applied once here because the Resize handlers fire only when a container's
			// size later changes.
			ResizeInputContainer(inputContainer);
			ResizeMessageHistroyContainer(messageHistoryContainer);
			ResizeAnnouncementContainer(announcementContainer);
		}

		private void InitializeComponent()
		{
        	this.components = new System.ComponentModel.Container();
        	this.refreshTimer = new System.Windows.Forms.Timer(components);
        	this.leftContainer = new System.Windows.Forms.ContainerControl();
        	this.inputSplitter = new System.Windows.Forms.Splitter();
        	this.inputContainer = new System.Windows.Forms.ContainerControl();
        	this.sendButton = new System.Windows.Forms.Button();
        	this.inputBox = new System.Windows.Forms.RichTextBox();
        	this.messageHistoryContainer = new System.Windows.Forms.ContainerControl();
        	this.messageHistoryBox = new DALDENO.UI.Controls.RichTextBoxEx();
        	this.rightContainer = new System.Windows.Forms.ContainerControl();
        	this.members = new System.Windows.Forms.ListView();
        	this.announcementSplitter = new System.Windows.Forms.Splitter();
        	this.announcementContainer = new System.Windows.Forms.ContainerControl();
        	this.announcementCaption = new System.Windows.Forms.Label();
        	this.announcement = new System.Windows.Forms.RichTextBox();
        	this.leftContainer.SuspendLayout();
        	this.inputContainer.SuspendLayout();
        	this.messageHistoryContainer.SuspendLayout();
        	this.rightContainer.SuspendLayout();
        	this.announcementContainer.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// refreshTimer
        	// 
        	this.refreshTimer.Enabled = true;
        	this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
        	// 
        	// leftContainer
        	// 
        	this.leftContainer.BackColor = System.Drawing.Color.Blue;
        	this.leftContainer.Controls.Add(this.inputSplitter);
        	this.leftContainer.Controls.Add(this.inputContainer);
        	this.leftContainer.Controls.Add(this.messageHistoryContainer);
        	this.leftContainer.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.leftContainer.Location = new System.Drawing.Point(0, 0);
        	this.leftContainer.Name = "leftContainer";
        	this.leftContainer.Size = new System.Drawing.Size(504, 339);
        	this.leftContainer.TabIndex = 10;
        	this.leftContainer.Text = "containerControl1";
        	// 
        	// inputSplitter
        	// 
        	this.inputSplitter.BackColor = System.Drawing.SystemColors.Control;
        	this.inputSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
        	this.inputSplitter.Location = new System.Drawing.Point(0, 250);
        	this.inputSplitter.Name = "inputSplitter";
        	this.inputSplitter.Size = new System.Drawing.Size(504, 7);
        	this.inputSplitter.TabIndex = 10;
        	this.inputSplitter.TabStop = false;
        	// 
        	// inputContainer
        	// 
        	this.inputContainer.BackColor = System.Drawing.SystemColors.Control;
        	this.inputContainer.Controls.Add(this.sendButton);
        	this.inputContainer.Controls.Add(this.inputBox);
        	this.inputContainer.Dock = System.Windows.Forms.DockStyle.Bottom;
        	this.inputContainer.Location = new System.Drawing.Point(0, 257);
        	this.inputContainer.Name = "inputContainer";
        	this.inputContainer.Size = new System.Drawing.Size(504, 82);
        	this.inputContainer.TabIndex = 9;
        	this.inputContainer.Resize += new System.EventHandler(this.inputContainer_Resize);
        	// 
        	// sendButton
        	// 
        	this.sendButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
        	this.sendButton.Location = new System.Drawing.Point(208, 36);
        	this.sendButton.Name = "sendButton";
        	this.sendButton.Size = new System.Drawing.Size(75, 22);
        	this.sendButton.TabIndex = 4;
        	this.sendButton.Text = "发送";
        	this.sendButton.Click += new System.EventHandler(this.sendButton_Click);
        	// 
        	// inputBox
        	// 
        	this.inputBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
        	this.inputBox.DetectUrls = false;
        	this.inputBox.Location = new System.Drawing.Point(8, 37);
        	this.inputBox.Name = "inputBox";
        	this.inputBox.Size = new System.Drawing.Size(160, 21);
        	this.inputBox.TabIndex = 3;
        	this.inputBox.Text = "";
        	// 
        	// messageHistoryContainer
        	// 
        	this.messageHistoryContainer.BackColor = System.Drawing.SystemColors.Control;
        	this.messageHistoryContainer.Controls.Add(this.messageHistoryBox);
        	this.messageHistoryContainer.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.messageHistoryContainer.Location = new System.Drawing.Point(0, 0);
        	this.messageHistoryContainer.Name = "messageHistoryContainer";
        	this.messageHistoryContainer.Size = new System.Drawing.Size(504, 339);
        	this.messageHistoryContainer.TabIndex = 8;
        	this.messageHistoryContainer.Resize += new System.EventHandler(this.messageHistoryContainer_Resize);
        	// 
        	// messageHistoryBox
        	// 
        	this.messageHistoryBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
        	this.messageHistoryBox.Location = new System.Drawing.Point(8, 7);
        	this.messageHistoryBox.Name = "messageHistoryBox";
        	this.messageHistoryBox.Size = new System.Drawing.Size(104, 90);
        	this.messageHistoryBox.TabIndex = 1;
        	this.messageHistoryBox.Text = "test";
        	this.messageHistoryBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.messageHistoryBox_LinkClicked);
        	// 
        	// rightContainer
        	// 
        	this.rightContainer.BackColor = System.Drawing.SystemColors.Control;
        	this.rightContainer.Controls.Add(this.members);
        	this.rightContainer.Controls.Add(this.announcementSplitter);
        	this.rightContainer.Controls.Add(this.announcementContainer);
        	this.rightContainer.Dock = System.Windows.Forms.DockStyle.Right;
        	this.rightContainer.Location = new System.Drawing.Point(504, 0);
        	this.rightContainer.Name = "rightContainer";
        	this.rightContainer.Size = new System.Drawing.Size(160, 339);
        	this.rightContainer.TabIndex = 9;
        	this.rightContainer.Text = "containerControl1";
        	// 
        	// members
        	// 
        	this.members.Location = new System.Drawing.Point(0, 115);
        	this.members.Name = "members";
        	this.members.Size = new System.Drawing.Size(160, 201);
        	this.members.TabIndex = 2;
        	this.members.UseCompatibleStateImageBehavior = false;
        	// 
        	// announcementSplitter
        	// 
        	this.announcementSplitter.Dock = System.Windows.Forms.DockStyle.Top;
        	this.announcementSplitter.Location = new System.Drawing.Point(0, 112);
        	this.announcementSplitter.Name = "announcementSplitter";
        	this.announcementSplitter.Size = new System.Drawing.Size(160, 3);
        	this.announcementSplitter.TabIndex = 1;
        	this.announcementSplitter.TabStop = false;
        	// 
        	// announcementContainer
        	// 
        	this.announcementContainer.Controls.Add(this.announcementCaption);
        	this.announcementContainer.Controls.Add(this.announcement);
        	this.announcementContainer.Dock = System.Windows.Forms.DockStyle.Top;
        	this.announcementContainer.Location = new System.Drawing.Point(0, 0);
        	this.announcementContainer.Name = "announcementContainer";
        	this.announcementContainer.Size = new System.Drawing.Size(160, 112);
        	this.announcementContainer.TabIndex = 0;
        	this.announcementContainer.Text = "containerControl1";
        	this.announcementContainer.Resize += new System.EventHandler(this.announcementContainer_Resize);
        	// 
        	// announcementCaption
        	// 
        	this.announcementCaption.Dock = System.Windows.Forms.DockStyle.Top;
        	this.announcementCaption.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
        	this.announcementCaption.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        	this.announcementCaption.Location = new System.Drawing.Point(0, 0);
        	this.announcementCaption.Name = "announcementCaption";
        	this.announcementCaption.Size = new System.Drawing.Size(160, 21);
        	this.announcementCaption.TabIndex = 1;
        	this.announcementCaption.Text = "caption";
        	this.announcementCaption.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        	// 
        	// announcement
        	// 
        	this.announcement.AutoWordSelection = true;
        	this.announcement.BackColor = System.Drawing.SystemColors.Control;
        	this.announcement.BorderStyle = System.Windows.Forms.BorderStyle.None;
        	this.announcement.CausesValidation = false;
        	this.announcement.Location = new System.Drawing.Point(32, 30);
        	this.announcement.Name = "announcement";
        	this.announcement.ReadOnly = true;
        	this.announcement.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
        	this.announcement.Size = new System.Drawing.Size(80, 56);
        	this.announcement.TabIndex = 0;
        	this.announcement.Text = "announcement";
        	// 
        	// ClusterIMForm
        	// 
        	this.AcceptButton = this.sendButton;
        	this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
        	this.ClientSize = new System.Drawing.Size(664, 339);
        	this.Controls.Add(this.leftContainer);
        	this.Controls.Add(this.rightContainer);
        	this.Name = "ClusterIMForm";
        	this.Text = "ChatingForm";
        	this.leftContainer.ResumeLayout(false);
        	this.inputContainer.ResumeLayout(false);
        	this.messageHistoryContainer.ResumeLayout(false);
        	this.rightContainer.ResumeLayout(false);
        	this.announcementContainer.ResumeLayout(false);
        	this.ResumeLayout(false);
		}
		
		/// <summary>
		/// The font is disposed here too, so the font returned by TextFont must not be used after
		/// the form is disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				font.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnClosed(System.EventArgs e)
		{
			// Unregisters the form only on a real close; a cancelled, hidden close never reaches
			// this.
			if(adapter!=null)
				adapter.Remove(this);
			base.OnClosed(e);
		}
		/// <summary>
		/// When hideOnClosing is true the close is cancelled and the form is hidden instead, so
		/// OnClosed never runs and the form stays registered with the adapter.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Cancel is set before base.OnClosing raises the Closing event, so subscribers see the
			// decision and can still change it.
			e.Cancel = hideOnClosing;
			if(hideOnClosing)
				Hide();
			base.OnClosing(e);
		}
		public void Enqueue(ClusterIMStruct im)
		{
			queue.Enqueue(im);
		}
		
		public ClusterIMStruct Dequeue()
		{
			// Queue.Dequeue throws InvalidOperationException when the queue is empty, so callers
			// check IsEmpty first, as Maintain does.
			return (ClusterIMStruct) queue.Dequeue();	
		}
		
		protected bool IsEmpty
		{
			get
			{
				return queue.Count == 0;
			}
		}
		
		/// <summary>
		/// Appends text styled with its own font and colour, then moves the caret to the end with
		/// the form's default font so later text does not inherit that style.
		/// </summary>
		protected void AppendTextWithFormat(string text, System.Drawing.Font font,
		                                    System.Drawing.Color color)
		{
			messageHistoryBox.BeginUpdate();
            
			int start = messageHistoryBox.TextLength;
			messageHistoryBox.AppendText(text);
			// Length of the appended run, for example 10 characters before and 13 after gives
			// Select(10, 3).
			int length = checked (messageHistoryBox.TextLength - start);
			messageHistoryBox.Select(start, length);
			
			messageHistoryBox.SelectionFont = font;
			messageHistoryBox.SelectionColor = color;
			
			// Collapses the selection at the end, so the next append lands after the styled run
			// and is not styled with it.
			messageHistoryBox.Select(messageHistoryBox.TextLength, 0);
			messageHistoryBox.SelectionFont = this.font;
			
			messageHistoryBox.EndUpdate();
		}
		
		/// <summary>
		/// Empties the queue completely each call; messages queued while it runs are shown in the
		/// same pass.
		/// </summary>
		protected void Maintain()
		{
			while(!IsEmpty)
			{
				ShowClusterIM(Dequeue());
			}
		}
		
		
		/// <summary>
		/// Known friends are shown with their nick before the link; unknown senders get only the
		/// numeric link and the time.
		/// </summary>
		private void ShowClusterIM(ClusterIMStruct im)
		{
			// 显示消息用户信息
			if(Adapter.Cache.AllFriends.Contains(im.IM.Sender))
			{
				// The friend lookup uses the sender number as key; the nick comes from the cached
				// friend entry.
				AppendTextWithFormat(
				string.Format("ccc{0}（", Adapter.Cache.AllFriends[im.IM.Sender].Nick),
				TextFont, RGB.Blue);
				
				// 显示超链接
				MessageHistoryBox.InsertLink(Convert.ToString((uint)im.IM.Sender),
				                             string.Format("ccUin:{0}", im.IM.Sender));

				// 显示时间
				AppendTextWithFormat(
				string.Format("） {0}\r\n", im.IM.SendTime.ToLocalTime()), TextFont, RGB.Blue);				
			}
			else
			{
				
				// 显示超链接
				MessageHistoryBox.InsertLink(Convert.ToString((uint)im.IM.Sender),
				                   string.Format("ccUin:{0}", im.IM.Sender));

				// 显示时间
				AppendTextWithFormat(
				string.Format(" cc{0}\r\n", im.IM.SendTime.ToLocalTime()), 
				TextFont, RGB.Blue);
			}
			
			// The body takes its font from Util.GetFont and its colour from the message itself,
			// not from the form's defaults.
			AppendTextWithFormat(
			string.Format("cc{0}\r\n", im.IM.Message), Util.GetFont(im.IM),
			im.IM.Rgb);
			
			// Keeps the newest message in view after each one is appended.
			MessageHistoryBox.ScrollToCaret();
		}

		void sendButton_Click(object sender, System.EventArgs e)
		{
			// The form passes itself, so the adapter can tell which chat the text belongs to.
			adapter.SendClusterIM(
			                this,
			                font,
			                System.Drawing.Color.Black,
			              "sdf" + inputBox.Text);
			// The box is cleared right after handing the text to the adapter, without waiting for
			// the send result.
			inputBox.Text = null;
		}

		void messageHistoryBox_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
		{
			// Shows the clicked link's text, for example the "ccUin:" text built in ShowClusterIM.
			MessageBox.Show(e.LinkText);
		}

		void refreshTimer_Tick(object sender, System.EventArgs e)
		{
			Maintain();
		}

		void messageHistoryContainer_Resize(object sender, System.EventArgs e)
		{
			// The sender is always messageHistoryContainer, the only control wired to this
			// handler.
			ResizeMessageHistroyContainer((ContainerControl) sender);
		}
		
		/// <summary>
		/// Box sits border pixels from the top and from each side, and takes the rest of the
		/// height.
		/// </summary>
		void ResizeMessageHistroyContainer(System.Windows.Forms.ContainerControl container)
		{
			int height = container.ClientSize.Height, width = container.ClientSize.Width;
			
			messageHistoryBox.Top = border;
			messageHistoryBox.Left = border;
			// The box starts border pixels down, so height minus border ends it at the container's
			// bottom edge. For example, 339 high with border 10 gives top 10 and height 329, and
			// 504 wide gives width 484.
			messageHistoryBox.Height = checked (height - border);
			MessageHistoryBox.Width = checked (width - (border<<1));
		}

		void inputContainer_Resize(object sender, System.EventArgs e)
		{
			ResizeInputContainer((ContainerControl) sender);
		}


		void ResizeInputContainer(System.Windows.Forms.ContainerControl container)
		{
			int height = container.ClientSize.Height, width = container.ClientSize.Width;
			
			// Unlike the history box, the input box starts at the very top and leaves a border
			// only at the bottom. For example, 82 - 10 gives height 72.
			inputBox.Top = 0;
			inputBox.Left = border;
			inputBox.Height = checked (height - border);
			// Leaves room for both side borders and the button, for example 504 - 20 - 75 = 409.
			inputBox.Width = checked (width - (border<<1) - buttonWidth);
			
			// Centres the button in the space above the bottom border, for example (82 - 10 - 20)
			// >> 1 = 26.
			sendButton.Top = checked (height - border - buttonHeight) >> 1;
			// Right-aligned with one border of margin, for example 504 - 10 - 75 = 419.
			sendButton.Left = checked(width - border - buttonWidth);
			sendButton.Height = buttonHeight;
			sendButton.Width = buttonWidth;
		}

		void announcementContainer_Resize(object sender, System.EventArgs e)
		{
			ResizeAnnouncementContainer((ContainerControl) sender);
		}
		
		void ResizeAnnouncementContainer(System.Windows.Forms.ContainerControl container)
		{
			int height = container.ClientSize.Height, width = container.ClientSize.Width;
			
			// Fills the area under the docked caption label.
			announcement.Top = announcementCaption.Height;
			announcement.Left = 0;
			
			// For example, a container 112 high with a 21-pixel caption gives the announcement a
			// height of 91.
			announcement.Height = checked (height - announcementCaption.Height);
			announcement.Width = width;
		}
	}
}
