/*
 * Lays out a login panel with a number combo box, a masked password box, three check boxes, a
 * login button and two links. Typing non-digits into the number box replaces its text with
 * Util.HeadingDigits' result. Leaving the password box stores Util.QQPassword's result in
 * currentPassword and replaces the visible text with filler of the same length, which is cleared
 * again on focus. The save-password check box, the auto-login check box and the delete link are
 * enabled only while the save-number box is ticked. After construction the owner calls Initialize
 * with its form, and UIN and CurrentPassword expose the entered values.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;

using miviNor.UI.Beans;

namespace miviNor.UI.Panels
{
	public class LoginPanel : Panel {
		private Label labelUIN;
		private Label labelPassword;
		private ComboBox textBoxUIN;
		private TextBox textBoxPassword;
		private CheckBox saveMyUIN;
		private LinkLabel deleteMyInfomations;
		private CheckBox saveMyPassword;
		private CheckBox autoLogin;
		private Button buttonLogin;
		private LinkLabel advanced;

		/// <summary>
		/// Parses the combo text on every read: empty text throws FormatException, and a number
		/// above uint.MaxValue throws OverflowException.
		/// </summary>
		public uint UIN {
			get {
				return Convert.ToUInt32(this.textBoxUIN.Text);
			}
		}

		/// <summary>
		/// Set by both password validation handlers; it stays null until the password box has been
		/// validated at least once.
		/// </summary>
		private byte[] currentPassword;
		public byte[] CurrentPassword {
			get {
				return this.currentPassword;
			}
		}

		public Label LabelUIN
		{
			get
			{
				return this.labelUIN;
			}
		}

		public Label LabelPassword
		{
			get
			{
				return this.labelPassword;
			}
		}

		public ComboBox TextBoxUIN
		{
			get
			{
				return this.textBoxUIN;
			}
		}

		public TextBox TextBoxPassword
		{
			get
			{
				return this.textBoxPassword;
			}
		}

		public CheckBox SaveMyUIN
		{
			get
			{
				return this.saveMyUIN;
			}
		}

		public LinkLabel DeleteMyInfomations
		{
			get
			{
				return this.deleteMyInfomations;
			}
		}

		public CheckBox SaveMyPassword
		{
			get
			{
				return this.saveMyPassword;
			}
		}

		public CheckBox AutoLogin
		{
			get
			{
				return this.autoLogin;
			}
		}

		public Button ButtonLogin
		{
			get
			{
				return this.buttonLogin;
			}
		}

		public LinkLabel Advanced
		{
			get
			{
				return this.advanced;
			}
		}

		public LoginPanel() {
			InitializeOnce();
		}
		
		private void InitializeOnce() {
			this.labelUIN = new Label();
			this.labelPassword = new Label();
			this.textBoxUIN = new ComboBox();
			this.textBoxPassword = new TextBox();
			this.saveMyUIN = new CheckBox();
			this.deleteMyInfomations = new LinkLabel();
			this.saveMyPassword = new CheckBox();
			this.autoLogin = new CheckBox();
			this.buttonLogin = new Button();
			this.advanced = new LinkLabel();

			this.SuspendLayout();
			this.labelUIN.AutoSize = true;
			this.labelUIN.FlatStyle = FlatStyle.System;
			this.labelUIN.Location = new System.Drawing.Point(0, 0);
			this.labelUIN.Name = "labelUIN";
			// TabIndex 256 puts both labels after every input control in the tab order.
			this.labelUIN.TabIndex = 256;
			this.labelUIN.Text = "QQ号: (Alt+U)";
			this.labelPassword.AutoSize = true;
			this.labelPassword.FlatStyle = FlatStyle.System;
			this.labelPassword.Location = new System.Drawing.Point(0, 48);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.TabIndex = 256;
			this.labelPassword.Text = "密码: (Alt+P)";
			this.textBoxUIN.Location = new System.Drawing.Point(0, 23 + 1);
			this.textBoxUIN.Name = "textBoxUIN";
			this.textBoxUIN.Size = new System.Drawing.Size(200, 22);
			this.textBoxUIN.TabIndex = 0;
			this.textBoxUIN.Text = "";
			this.textBoxUIN.TextChanged += new EventHandler(this.textBoxUIN_TextChanged);
			this.textBoxPassword.BorderStyle = BorderStyle.Fixed3D;
			this.textBoxPassword.Location = new System.Drawing.Point(0, 72);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(200, 22);
			this.textBoxPassword.TabIndex = 1;
			this.textBoxPassword.Text = "";
			this.textBoxPassword.Validating += new System.ComponentModel.CancelEventHandler(this.textBoxPassword_Validating);
			this.textBoxPassword.Validated += new EventHandler(this.textBoxPassword_Validated);
			this.textBoxPassword.GotFocus += new System.EventHandler(this.textBoxPassword_GotFocus);
			this.saveMyUIN.FlatStyle = FlatStyle.System;
			this.saveMyUIN.Location = new System.Drawing.Point(20, 100);
			this.saveMyUIN.Name = "saveMyUIN";
			this.saveMyUIN.Size = new System.Drawing.Size(120, 22);
			this.saveMyUIN.TabIndex = 2;
			this.saveMyUIN.Text = "保存我的QQ号(&U)";
			this.saveMyUIN.CheckedChanged += new EventHandler(this.saveMyUIN_CheckedChanged);
			// These three start disabled; saveMyUIN_CheckedChanged enables them together with the
			// save-number box.
			this.deleteMyInfomations.Enabled = false;
			this.deleteMyInfomations.FlatStyle = FlatStyle.System;
			this.deleteMyInfomations.Location = new System.Drawing.Point(120, 150);
			this.deleteMyInfomations.Name = "deleteMyInfomations";
			this.deleteMyInfomations.Size = new System.Drawing.Size(120, 22);
			this.deleteMyInfomations.TabIndex = 5;
			this.deleteMyInfomations.Text = "删除我的信息";
			this.deleteMyInfomations.LinkClicked += new LinkLabelLinkClickedEventHandler(this.deleteMyInfomations_LinkClicked);
			this.saveMyPassword.Enabled = false;
			this.saveMyPassword.FlatStyle = FlatStyle.System;
			this.saveMyPassword.Location = new System.Drawing.Point(20, 120);
			this.saveMyPassword.Name = "saveMyPassword";
			this.saveMyPassword.Size = new System.Drawing.Size(120, 22);
			this.saveMyPassword.TabIndex = 3;
			this.saveMyPassword.Text = "保存我的密码(&R)";
			this.saveMyPassword.CheckedChanged += new EventHandler(this.saveMyPassword_CheckedChanged);
			this.autoLogin.Enabled = false;
			this.autoLogin.FlatStyle = FlatStyle.System;
			this.autoLogin.Location = new System.Drawing.Point(20, 140);
			this.autoLogin.Name = "autoLogin";
			this.autoLogin.Size = new System.Drawing.Size(120, 22);
			this.autoLogin.TabIndex = 4;
			this.autoLogin.Text = "自动登录(&N)";
			this.autoLogin.CheckedChanged += new EventHandler(this.autoLogin_CheckedChanged);
			this.buttonLogin.FlatStyle = FlatStyle.System;
			this.buttonLogin.Location = new System.Drawing.Point(60, 190);
			this.buttonLogin.Name = "buttonLogin";
			this.buttonLogin.TabIndex = 6;
			this.buttonLogin.Text = "登录";
			this.buttonLogin.Click += new EventHandler(this.buttonLogin_Click);
			this.advanced.AutoSize = true;
			this.advanced.FlatStyle = FlatStyle.System;
			this.advanced.Location = new System.Drawing.Point(200 - 60, 240);
			this.advanced.Name = "advanced";
			this.advanced.Size = new System.Drawing.Size(49, 18);
			this.advanced.TabIndex = 7;
			this.advanced.TabStop = true;
			this.advanced.Text = "配置(&C)";
			// The 200-pixel width matches the input boxes; Initialize later centers the panel
			// using its Size.
			this.ClientSize = new System.Drawing.Size(200, 270);
			this.Controls.Add(this.labelUIN);
			this.Controls.Add(this.textBoxUIN);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.saveMyUIN);
			this.Controls.Add(this.deleteMyInfomations);
			this.Controls.Add(this.saveMyPassword);
			this.Controls.Add(this.autoLogin);
			this.Controls.Add(this.buttonLogin);
			this.Controls.Add(this.advanced);
			this.Name = "LoginPanel";
			this.Text = "登录";
			// Passing false does not force the pending layout to run now.
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Call once the panel is built. It makes the login button the container's Enter-key button
		/// and places the panel at Util.CalculateForMiddleAlign of the two sizes. It also paints
		/// the panel background in the container's TransparencyKey colour, so that area becomes
		/// see-through if the form uses that key.
		/// </summary>
		public void Initialize(Form container) {
			container.AcceptButton = this.buttonLogin;
			this.Location = Util.CalculateForMiddleAlign(container.Size, this.Size);
			this.BackColor = container.TransparencyKey;
		}

		/// <summary>
		/// Setting combo.Text raises TextChanged again, so the check reruns on the corrected text;
		/// the caret is then moved to the end of the new text.
		/// </summary>
		private void textBoxUIN_TextChanged(object sender, EventArgs e) {
			ComboBox combo = (ComboBox) sender;
			if (!Util.IsAllDigit(combo.Text)) {
				combo.Text = Util.HeadingDigits(combo.Text);
				combo.Select(combo.Text.Length, 0);
			}
		}

		/// <summary>
		/// Disabling does not clear their Checked state, so a ticked save-password box keeps the
		/// password box disabled even after save-number is unticked.
		/// </summary>
		private void saveMyUIN_CheckedChanged(object sender, EventArgs e) {
			CheckBox checkbox = (CheckBox) sender;
			this.saveMyPassword.Enabled = checkbox.Checked;
			this.autoLogin.Enabled = checkbox.Checked;
			this.deleteMyInfomations.Enabled = checkbox.Checked;
		}

		private void deleteMyInfomations_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
		}

		/// <summary>
		/// Ticking locks the password box with its current text. Unticking unlocks and clears it,
		/// so a new password must be typed and validated again.
		/// </summary>
		private void saveMyPassword_CheckedChanged(object sender, EventArgs e) {
			CheckBox checkbox = (CheckBox) sender;
			if (checkbox.Checked)
				this.textBoxPassword.Enabled = false;
			else {
				this.textBoxPassword.Enabled = true;
				this.textBoxPassword.Text = null;
			}
		}

		private void autoLogin_CheckedChanged(object sender, EventArgs e) {
		}

		/// <summary>
		/// Nothing is recorded unless "save my number" is ticked. The password, as Util.QQPassword
		/// gives it, is stored in base64 only when "save my password" is also ticked; the box holds
		/// only filler by then.
		/// </summary>
		private void buttonLogin_Click(object sender, EventArgs e) {
			// Items.Add does not look for an existing entry, so each click adds another item, even
			// for the same number.
			if (!this.saveMyUIN.Checked)
				return;
			string uin = this.textBoxUIN.Text;
			if (this.saveMyPassword.Checked)
				this.textBoxUIN.Items.Add(new Password(uin, this.currentPassword == null ? null : Convert.ToBase64String(this.currentPassword)));
			else
				this.textBoxUIN.Items.Add(new Password(uin));
		}

		private void textBoxPassword_Validated(object sender, EventArgs e) {
			TextBox pass = (TextBox) sender;
			// Computed before the text is replaced, so currentPassword comes from the typed text
			// and not from the filler.
			this.currentPassword = Util.QQPassword(pass.Text);
			StringBuilder passDisplay = new StringBuilder();
			// Repeats "password" until the builder is long enough, then trims the excess. For
			// example, 11 typed characters give "passwordpas" (16 built, 5 removed), and empty
			// text stays empty.
			while(passDisplay.Length < pass.Text.Length) {
				passDisplay.Append("password");
			}
			passDisplay.Remove(pass.Text.Length, passDisplay.Length - pass.Text.Length);
			pass.Text = passDisplay.ToString();
		}

		private void textBoxPassword_GotFocus(object sender, System.EventArgs e) {
			TextBox pass = (TextBox) sender;
			// Clearing on focus discards the filler, so the next validation works from newly typed
			// text; leaving without typing computes from empty text.
			pass.Text = null;
		}

		/// <summary>
		/// Runs before Validated on the same text and never cancels, so both handlers produce the
		/// same currentPassword.
		/// </summary>
		private void textBoxPassword_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
			TextBox pass = (TextBox) sender;
			this.currentPassword = Util.QQPassword(pass.Text);
		}
	}
}
