/*
 * Lays out a login form on a Panel: a number box that keeps only digits, a masked password box,
 * and three save options that are enabled only while saving the number is checked. When the
 * password box validates, Util.QQPassword turns the typed text into bytes kept in currentPassword.
 * The visible text is then swapped for same-length filler, which is cleared again when the box
 * regains focus. The constructor builds every control, and Initialize must then be called with the
 * host form. The login button's handler here only records the number, with or without the stored
 * password, in the combo box list.
 */
namespace DALDENO.UI.Panels {
    using System;
    using System.Windows.Forms;
    using System.Text;
    using System.ComponentModel;

    using DALDENO.UI.Beans;
    using DALDENO.UI.Dialogs;

    /// <summary>
    /// 登录界面
    /// </summary>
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
        /// 当前密码
        /// </summary>
        private byte[] currentPassword;
        /// <summary>
        /// QQ号
        /// </summary>
        public uint UIN {
            // Parses the box text on every read. An empty box throws FormatException and a value
            // above 4294967295 throws OverflowException, because TextChanged keeps only digits but
            // limits neither length nor emptiness.
            get { return Convert.ToUInt32(textBoxUIN.Text); }
        }
        /// <summary>
        /// 当前密码
        /// </summary>
        public byte[] CurrentPassword {
            // Null until the password box has validated at least once. After that it holds
            // Util.QQPassword of the last validated text, even once that text has been replaced by
            // filler.
            get { return currentPassword; }
        }
        /// <summary>
        /// QQ号输入框标签
        /// </summary>
        public Label LabelUIN {
            get { return labelUIN; }
        }
        /// <summary>
        /// 密码输入框标签
        /// </summary>
        public Label LabelPassword {
            get { return labelPassword; }
        }
        /// <summary>
        /// QQ号输入框
        /// </summary>
        public ComboBox TextBoxUIN {
            get { return textBoxUIN; }
        }
        /// <summary>
        /// 密码输入框
        /// </summary>
        public TextBox TextBoxPassword {
            get { return textBoxPassword; }
        }
        /// <summary>
        /// 保存我的QQ号
        /// </summary>
        public CheckBox SaveMyUIN {
            get { return saveMyUIN; }
        }
        /// <summary>
        /// 删除我的信息
        /// </summary>
        public LinkLabel DeleteMyInfomations {
            get { return deleteMyInfomations; }
        }
        /// <summary>
        /// 保存密码
        /// </summary>
        public CheckBox SaveMyPassword {
            get { return saveMyPassword; }
        }
        /// <summary>
        /// 自动登录
        /// </summary>
        public CheckBox AutoLogin {
            get { return autoLogin; }
        }
        /// <summary>
        /// 登录按钮
        /// </summary>
        public Button ButtonLogin {
            get { return buttonLogin; }
        }
        /// <summary>
        /// 高级
        /// </summary>
        public LinkLabel Advanced {
            get { return advanced; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public LoginPanel() {
            // All controls exist once this returns, so the public properties do not return null;
            // Initialize still has to be called separately with the host form.
            InitializeOnce();
        }
        /// <summary>
        /// 只初始化一次
        /// </summary>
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

            // Layout is suspended while the ten controls are positioned, and resumed at the end
            // without forcing a layout pass.
            this.SuspendLayout();

            this.labelUIN.AutoSize = true;
            this.labelUIN.FlatStyle = FlatStyle.System;
            this.labelUIN.Location = new System.Drawing.Point(0, 0);
            this.labelUIN.Name = "labelUIN";
            // TabIndex 256 on both labels places them after the input controls, which use 0 to 7,
            // in tab order.
            this.labelUIN.TabIndex = 256;
            this.labelUIN.Text = "QQ号: (Alt+U)";

            this.labelPassword.AutoSize = true;
            this.labelPassword.FlatStyle = FlatStyle.System;
            this.labelPassword.Location = new System.Drawing.Point(0, 48);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.TabIndex = 256;
            this.labelPassword.Text = "密码: (Alt+P)";

            this.textBoxUIN.Location = new System.Drawing.Point(0, 24);
            this.textBoxUIN.Name = "textBoxUIN";
            this.textBoxUIN.Size = new System.Drawing.Size(200, 22);
            this.textBoxUIN.TabIndex = 0;
            this.textBoxUIN.Text = "123456789";
            // Subscribed after the preset text is assigned, so the digit filter first runs on
            // later edits.
            this.textBoxUIN.TextChanged += new System.EventHandler(this.textBoxUIN_TextChanged);

            this.textBoxPassword.BorderStyle = BorderStyle.Fixed3D;
            this.textBoxPassword.Location = new System.Drawing.Point(0, 72);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(200, 22);
            this.textBoxPassword.TabIndex = 1;
            this.textBoxPassword.Text = "";
            // Validating and Validated both compute currentPassword, and Validated then overwrites
            // the text with filler.
            this.textBoxPassword.Validating += new CancelEventHandler(textBoxPassword_Validating);
            this.textBoxPassword.Validated += new EventHandler(textBoxPassword_Validated);
            // Clearing on focus makes the user retype the whole password instead of editing the
            // filler.
            this.textBoxPassword.GotFocus += new EventHandler(textBoxPassword_GotFocus);

            this.saveMyUIN.FlatStyle = FlatStyle.System;
            this.saveMyUIN.Location = new System.Drawing.Point(20, 100);
            this.saveMyUIN.Name = "saveMyUIN";
            this.saveMyUIN.Size = new System.Drawing.Size(120, 22);
            this.saveMyUIN.TabIndex = 2;
            this.saveMyUIN.Text = "保存我的QQ号(&U)";
            this.saveMyUIN.CheckedChanged += new EventHandler(saveMyUIN_CheckedChanged);

            // This control and the next two start disabled, and saveMyUIN_CheckedChanged enables
            // them only while saveMyUIN is checked.
            this.deleteMyInfomations.Enabled = false;
            this.deleteMyInfomations.FlatStyle = FlatStyle.System;
            this.deleteMyInfomations.Location = new System.Drawing.Point(120, 150);
            this.deleteMyInfomations.Name = "deleteMyInfomations";
            this.deleteMyInfomations.Size = new System.Drawing.Size(120, 22);
            this.deleteMyInfomations.TabIndex = 5;
            this.deleteMyInfomations.Text = "删除我的信息";
            this.deleteMyInfomations.LinkClicked += new LinkLabelLinkClickedEventHandler(deleteMyInfomations_LinkClicked);

            this.saveMyPassword.Enabled = false;
            this.saveMyPassword.FlatStyle = FlatStyle.System;
            this.saveMyPassword.Location = new System.Drawing.Point(20, 120);
            this.saveMyPassword.Name = "saveMyPassword";
            this.saveMyPassword.Size = new System.Drawing.Size(120, 22);
            this.saveMyPassword.TabIndex = 3;
            this.saveMyPassword.Text = "保存我的密码(&R)";
            this.saveMyPassword.CheckedChanged += new EventHandler(saveMyPassword_CheckedChanged);

            this.autoLogin.Enabled = false;
            this.autoLogin.FlatStyle = FlatStyle.System;
            this.autoLogin.Location = new System.Drawing.Point(20, 140);
            this.autoLogin.Name = "autoLogin";
            this.autoLogin.Size = new System.Drawing.Size(120, 22);
            this.autoLogin.TabIndex = 4;
            this.autoLogin.Text = "自动登录(&N)";
            this.autoLogin.CheckedChanged += new EventHandler(autoLogin_CheckedChanged);

            this.buttonLogin.FlatStyle = FlatStyle.System;
            this.buttonLogin.Location = new System.Drawing.Point(60, 190);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.TabIndex = 6;
            this.buttonLogin.Text = "登录";
            this.buttonLogin.Click += new EventHandler(buttonLogin_Click);

            this.advanced.AutoSize = true;
            this.advanced.FlatStyle = FlatStyle.System;
            this.advanced.Location = new System.Drawing.Point(140, 240);
            this.advanced.Name = "advanced";
            this.advanced.Size = new System.Drawing.Size(49, 18);
            this.advanced.TabIndex = 7;
            this.advanced.TabStop = true;
            this.advanced.Text = "配置(&C)";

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
            this.ResumeLayout(false);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="container"></param>
        public void Initialize(Form container) {
            // Pressing Enter on the host form clicks the login button.
            container.AcceptButton = this.buttonLogin;
            // Centres the panel from the host's current size, so the host should already have its
            // final size when this is called.
            this.Location = Util.CalculateForMiddleAlign(container.Size, this.Size);
            // Using the host's TransparencyKey as the background makes the panel's own background
            // see-through on a form that uses that key.
            this.BackColor = container.TransparencyKey;
        }

        private void textBoxUIN_TextChanged(object sender, EventArgs e) {
            ComboBox textBox = (ComboBox)sender;
            // Non-digit text is replaced with Util.HeadingDigits of it. Assigning Text raises this
            // handler again, and that nested call returns without change if the new text passes
            // IsAllDigit.
            if (!Util.IsAllDigit(textBox.Text)) {
                textBox.Text = Util.HeadingDigits(textBox.Text);
                // Places the caret after the last character so that typing continues at the end.
                textBox.Select(textBox.Text.Length, 0);
                return;
            }
        }

        private void saveMyUIN_CheckedChanged(object sender, EventArgs e) {
            CheckBox checkBox = (CheckBox)sender;

            // Unchecking disables the three dependants but leaves their Checked state as it is, so
            // a checked saveMyPassword keeps the password box disabled.
            this.saveMyPassword.Enabled = checkBox.Checked;
            this.autoLogin.Enabled = checkBox.Checked;
            this.deleteMyInfomations.Enabled = checkBox.Checked;
        }

        private void deleteMyInfomations_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
        }

        private void saveMyPassword_CheckedChanged(object sender, EventArgs e) {
            CheckBox checkBox = (CheckBox)sender;
            // Checking freezes the box with its current filler. Unchecking re-enables and empties
            // it, but currentPassword is not cleared and still holds the last computed value.
            if (checkBox.Checked) {
                this.textBoxPassword.Enabled = false;
            } else {
                this.textBoxPassword.Enabled = true;
                this.textBoxPassword.Text = null;
            }
        }

        private void autoLogin_CheckedChanged(object sender, EventArgs e) {
        }

        private void buttonLogin_Click(object sender, EventArgs e) {
            // With saveMyUIN unchecked, nothing is recorded; this handler does no more than add to
            // the remembered-number list.
            if (!this.saveMyUIN.Checked) {
                return;
            }
            string uinStr = this.textBoxUIN.Text;
            // If the password box has never validated, currentPassword is null and null is stored
            // in place of a base64 string.
            if (this.saveMyPassword.Checked) {
                // Each click adds a new entry, so the same number can appear in the list more than
                // once.
                // The box holds only filler by now, so the hashed password is kept, in base64.
                textBoxUIN.Items.Add(new Password(uinStr, currentPassword == null ? null : Convert.ToBase64String(currentPassword)));
            } else {
                // When the password is not being saved, only the number string is passed.
                textBoxUIN.Items.Add(new Password(uinStr));
            }
        }

        private void textBoxPassword_Validated(object sender, EventArgs e) {
            TextBox textBox = (TextBox)sender;
            // Computed again even though Validating already did so; both run on the same typed
            // text, before that text is replaced.
            currentPassword = Util.QQPassword(textBox.Text);
            StringBuilder builder = new StringBuilder();
            // Builds the filler by repeating "password" until it is long enough, then trims it to
            // the typed length. For 11 characters the builder reaches 16 ("passwordpassword"), and
            // Remove(11, 5) leaves "passwordpas". An empty box skips the loop and stays empty.
            while (builder.Length < textBox.Text.Length) {
                builder.Append("password");
            }
            builder.Remove(textBox.Text.Length, builder.Length - textBox.Text.Length);
            textBox.Text = builder.ToString();
        }

        private void textBoxPassword_GotFocus(object sender, EventArgs e) {
            TextBox textBox = (TextBox)sender;
            // Leaving the box again without typing makes the next validation compute
            // currentPassword from an empty string.
            textBox.Text = null;
        }

        private void textBoxPassword_Validating(object sender, CancelEventArgs e) {
            TextBox textBox = (TextBox)sender;
            // Sets currentPassword but never cancels, so focus can always leave the box.
            currentPassword = Util.QQPassword(textBox.Text);
        }
    }
}
