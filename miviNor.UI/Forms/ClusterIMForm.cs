/*
 * A chat window for one cluster. Incoming messages go into a queue through Enqueue, from any
 * thread. The refresh timer's Tick calls Maintain, which shows each queued message with
 * ShowClusterIM. ShowClusterIM builds the history text from AppendTextWithFormat runs and
 * InsertLink links. The send button hands the input text to the GuiAdapter. Three Resize handlers
 * place the controls inside their containers using border and the button size.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using miviNor.QQCore.Bean;
using miviNor.QQCore.Misc;
using miviNor.UI.Beans;
using miviNor.UI.Controls;

namespace miviNor.UI.Forms {
  /// <summary>
  /// Messages may be queued from any thread; the timer drains and shows them on the UI thread.
  /// </summary>
  public class ClusterIMForm : Form, ChatingForm {
    /// <summary>
    /// Owns the refresh timer, so disposing it in Dispose also stops the ticks.
    /// </summary>
    private IContainer components;
    /// <summary>
    /// The form's own font: the history box uses it, sent text goes out in it, and it becomes the
    /// caret font again after each formatted run; Dispose releases it.
    /// </summary>
    private readonly Font font = new Font("宋体", 9, GraphicsUnit.Point);
    /// <summary>
    /// Wrapped as synchronized because Enqueue can be called off the UI thread while the timer tick
    /// dequeues.
    /// </summary>
    private readonly Queue queue = Queue.Synchronized(new Queue());
    private Timer refreshTimer;
    private ContainerControl rightContainer;
    private ContainerControl leftContainer;
    private ContainerControl messageHistoryContainer;
    private RichTextBoxEx messageHistoryBox;
    private ContainerControl inputContainer;
    private Button sendButton;
    private RichTextBox inputBox;
    private Splitter inputSplitter;
    /// <summary>
    /// Supplies the friend cache used when showing senders and carries out the cluster send.
    /// </summary>
    private readonly GuiAdapter adapter;
    /// <summary>
    /// Margin in pixels used by all three layout methods.
    /// </summary>
    private int border = 10;
    private int inputHeight = 40;
    private int buttonWidth = 75;
    private int buttonHeight = 20;
    private ContainerControl announcementContainer;
    private Splitter announcementSplitter;
    private RichTextBox announcement;
    private Label announcementCaption;
    private ListView members;
    private bool hideOnClosing;

    /// <summary>
    /// A new value takes effect only at the next Resize of each container.
    /// </summary>
    public int Border {
      get { return border; }
      set { border = value; }
    }
    public int InputHeight {
      get { return inputHeight; }
      set { inputHeight = value; }
    }
    public bool HideOnClosing {
      get { return hideOnClosing; }
      set { hideOnClosing = value; }
    }

    protected GuiAdapter Adapter {
      get { return adapter; }
    }
    protected RichTextBoxEx MessageHistoryBox {
      get { return messageHistoryBox; }
    }
    protected Font TextFont {
      get { return font; }
    }

    /// <summary>
    /// The three layouts run after InitializeComponent because they size controls that it creates.
    /// </summary>
    public ClusterIMForm(GuiAdapter adapter) {
      this.adapter = adapter;
      InitializeComponent();
      messageHistoryBox.Font = font;
      ResizeInputContainer(inputContainer);
      ResizeMessageHistroyContainer(messageHistoryContainer);
      ResizeAnnouncementContainer(announcementContainer);
    }

    #region Windows Forms 设计器生成的代码
    /// <summary>
    /// 设计器支持所需的方法 - 不要使用代码编辑器修改
    /// 此方法的内容。
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.refreshTimer = new System.Windows.Forms.Timer(this.components);
      this.leftContainer = new System.Windows.Forms.ContainerControl();
      this.inputSplitter = new System.Windows.Forms.Splitter();
      this.inputContainer = new System.Windows.Forms.ContainerControl();
      this.sendButton = new System.Windows.Forms.Button();
      this.inputBox = new System.Windows.Forms.RichTextBox();
      this.messageHistoryContainer = new System.Windows.Forms.ContainerControl();
      this.messageHistoryBox = new miviNor.UI.Controls.RichTextBoxEx();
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
      this.inputSplitter.Location = new System.Drawing.Point(0, 243);
      this.inputSplitter.Name = "inputSplitter";
      this.inputSplitter.Size = new System.Drawing.Size(504, 8);
      this.inputSplitter.TabIndex = 10;
      this.inputSplitter.TabStop = false;
      // 
      // inputContainer
      // 
      this.inputContainer.BackColor = System.Drawing.SystemColors.Control;
      this.inputContainer.Controls.Add(this.sendButton);
      this.inputContainer.Controls.Add(this.inputBox);
      this.inputContainer.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.inputContainer.Location = new System.Drawing.Point(0, 251);
      this.inputContainer.Name = "inputContainer";
      this.inputContainer.Size = new System.Drawing.Size(504, 88);
      this.inputContainer.TabIndex = 9;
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
      this.messageHistoryBox.Location = new System.Drawing.Point(8, 8);
      this.messageHistoryBox.Name = "messageHistoryBox";
      this.messageHistoryBox.Size = new System.Drawing.Size(104, 96);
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
      this.members.Location = new System.Drawing.Point(0, 123);
      this.members.Name = "members";
      this.members.Size = new System.Drawing.Size(160, 216);
      this.members.TabIndex = 2;
      // 
      // announcementSplitter
      // 
      this.announcementSplitter.Dock = System.Windows.Forms.DockStyle.Top;
      this.announcementSplitter.Location = new System.Drawing.Point(0, 120);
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
      this.announcementContainer.Size = new System.Drawing.Size(160, 120);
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
      this.announcementCaption.Size = new System.Drawing.Size(160, 23);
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
      this.announcement.Location = new System.Drawing.Point(32, 32);
      this.announcement.Name = "announcement";
      this.announcement.ReadOnly = true;
      this.announcement.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
      this.announcement.Size = new System.Drawing.Size(80, 60);
      this.announcement.TabIndex = 0;
      this.announcement.Text = "announcement";
      // 
      // ClusterIMForm
      // 
      this.AcceptButton = this.sendButton;
      this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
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
    #endregion

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      // The font is released only on an explicit dispose, after the components.
      if (disposing) font.Dispose();
      base.Dispose(disposing);
    }

    protected override void OnClosed(EventArgs e) {
      // The window takes itself off the adapter's list once it has really closed.
      if (Adapter != null) Adapter.Remove(this);
      base.OnClosed(e);
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
      // With HideOnClosing set, closing is always cancelled and the window is hidden instead, so
      // OnClosed never runs and the adapter keeps this window.
      e.Cancel = hideOnClosing;
      if (hideOnClosing) Hide();
      base.OnClosing(e);
    }

    /// <summary>
    /// Safe to call off the UI thread; the message shows on a later timer tick.
    /// </summary>
    public void Enqueue(ClusterIMStruct im) { queue.Enqueue(im); }
    /// <summary>
    /// Queue.Dequeue throws on an empty queue, so callers check IsEmpty first, as Maintain does.
    /// </summary>
    public ClusterIMStruct Dequeue() { return (ClusterIMStruct)queue.Dequeue(); }
    protected bool IsEmpty { get { return queue.Count == 0; } }

    /// <summary>
    /// Resets the font at the caret after each run, so text typed or appended next does not inherit
    /// this run's font.
    /// </summary>
    protected void AppendTextWithFormat(string text, Font font, Color color) {
      // Nested Begin/EndUpdate calls count up and down, so only the outermost EndUpdate lays the
      // box out again.
      messageHistoryBox.BeginUpdate();
      int start = messageHistoryBox.TextLength;
      messageHistoryBox.AppendText(text);
      // Measured from TextLength rather than text.Length so the selection covers what the box
      // actually stored; for example, appending "abc" to 10 characters gives start 10 and length
      // 3.
      int length = messageHistoryBox.TextLength - start;
      messageHistoryBox.Select(start, length);
      messageHistoryBox.SelectionFont = font;
      messageHistoryBox.SelectionColor = color;
      // An empty selection at the end makes the next append land after this run.
      messageHistoryBox.Select(messageHistoryBox.TextLength, 0);
      messageHistoryBox.SelectionFont = this.font;
      messageHistoryBox.EndUpdate();
    }

    /// <summary>
    /// Shows every queued message; on an empty queue it does nothing.
    /// </summary>
    protected void Maintain() {
      while (!IsEmpty) ShowClusterIM(Dequeue());
    }

    /// <summary>
    /// Writes a blue header line with the sender and local send time, then the message text on its
    /// own line.
    /// </summary>
    private void ShowClusterIM(ClusterIMStruct im) {
      // Senders in the friend cache are shown as nick followed by a uin link in full-width
      // brackets; others get only the uin link.
      if (Adapter.Cache.AllFriends.Contains(im.IM.Sender)) {
        AppendTextWithFormat(string.Format("{0}（", Adapter.Cache.AllFriends[im.IM.Sender].Nick), TextFont, RGB.Blue);
        // InsertLink writes at the caret, which the AppendTextWithFormat just before it left at
        // the end; for sender 12345 the shown text is "12345" and the link is "Uin:12345".
        MessageHistoryBox.InsertLink(Convert.ToString(im.IM.Sender), string.Format("Uin:{0}", im.IM.Sender));
        AppendTextWithFormat(string.Format("） {0}\r\n", im.IM.SendTime.ToLocalTime()), TextFont, RGB.Blue);
      } else {
        MessageHistoryBox.InsertLink(Convert.ToString(im.IM.Sender), string.Format("Uin:{0}", im.IM.Sender));
        AppendTextWithFormat(string.Format(" {0}\r\n", im.IM.SendTime.ToLocalTime()), TextFont, RGB.Blue);
      }
      // The message keeps the sender's font, as built by Util.GetFont, and the sender's colour.
      AppendTextWithFormat(string.Format("{0}\r\n", im.IM.Message), Util.GetFont(im.IM), im.IM.Rgb);
      // Keeps the newest message in view.
      MessageHistoryBox.ScrollToCaret();
    }

    /// <summary>
    /// Also runs on Enter, since the form's AcceptButton is this button; empty input sends nothing.
    /// </summary>
    private void sendButton_Click(object sender, EventArgs e) {
      if (inputBox.TextLength == 0) return;
      // Passes this window, the form's font and black along with the text.
      adapter.SendClusterIM(this, font, Color.Black, inputBox.Text);
      // Clears the box right after handing the text to the adapter, whatever the send outcome.
      inputBox.Text = null;
    }

    private void messageHistoryBox_LinkClicked(object sender, LinkClickedEventArgs e) {
      // Shows the link behind the clicked text, such as "Uin:12345".
      MessageBox.Show(e.LinkText);
    }

    /// <summary>
    /// The timer is enabled in InitializeComponent, so draining starts as soon as the form is
    /// built.
    /// </summary>
    private void refreshTimer_Tick(object sender, EventArgs e) {
      Maintain();
    }

    private void messageHistoryContainer_Resize(object sender, EventArgs e) {
      ResizeMessageHistroyContainer((ContainerControl)sender);
    }

    private void ResizeMessageHistroyContainer(ContainerControl container) {
      int h = container.ClientSize.Height;
      int w = container.ClientSize.Width;
      messageHistoryBox.Top = border;
      messageHistoryBox.Left = border;
      // Only the top border is subtracted from the height, so the box reaches the bottom edge.
      messageHistoryBox.Height = h - border;
      // With border 10 and width 504, the box is 484 wide and starts 10 in from the left.
      MessageHistoryBox.Width = w - (border << 1);
    }

    private void inputContainer_Resize(object sender, EventArgs e) {
      ResizeInputContainer((ContainerControl)sender);
    }

    private void ResizeInputContainer(ContainerControl container) {
      int h = container.ClientSize.Height;
      int w = container.ClientSize.Width;
      inputBox.Top = 0;
      inputBox.Left = border;
      // Leaves border as a bottom margin; a height of 88 gives 78.
      inputBox.Height = h - border;
      // The width leaves a border on both sides and room for the button; with border 10, button 75
      // and width 504 this gives 409.
      inputBox.Width = w - (border << 1) - buttonWidth;
      // Centres the button in the height above the bottom border; with height 88 this gives
      // (88-10-20)/2 = 29.
      sendButton.Top = (h - border - buttonHeight) >> 1;
      // Puts the button's right edge border from the container's edge; with width 504 its left is
      // 419.
      sendButton.Left = w - border - buttonWidth;
      sendButton.Height = buttonHeight;
      sendButton.Width = buttonWidth;
    }

    private void announcementContainer_Resize(object sender, EventArgs e) {
      ResizeAnnouncementContainer((ContainerControl)sender);
    }

    private void ResizeAnnouncementContainer(ContainerControl container) {
      int h = container.ClientSize.Height;
      int w = container.ClientSize.Width;
      // The text sits below the caption and fills the rest of the container.
      announcement.Top = announcementCaption.Height;
      announcement.Left = 0;
      // With the container 120 high and the caption 23, the text gets 97.
      announcement.Height = h - announcementCaption.Height;
      announcement.Width = w;
    }
  }
}
