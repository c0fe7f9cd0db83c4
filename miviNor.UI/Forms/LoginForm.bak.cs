/*
 * Defines a fixed-size, always-on-top login dialog with a user-number combo box, a masked password
 * box, a login button and a configuration link, and can run as an application on its own.
 * InitializeComponent builds and places the controls and wires their events. The only handler with
 * logic is the number check, which runs when the combo box loses focus.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace miviNor.UI.Forms
{
	/// <summary>
	/// 登录窗口
	/// </summary>
	public class LoginForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelUIN;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Button buttonOK;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.LinkLabel advanced;
		private System.Windows.Forms.ComboBox textBoxUIN;

		public static void Main(string[] args)
		{
			Application.Run(new LoginForm());
		}

		public LoginForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);		
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LoginForm));
			this.labelUIN = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.advanced = new System.Windows.Forms.LinkLabel();
			this.textBoxUIN = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// labelUIN
			// 
			this.labelUIN.AutoSize = true;
			this.labelUIN.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelUIN.Location = new System.Drawing.Point(32, 0);
			this.labelUIN.Name = "labelUIN";
			this.labelUIN.Size = new System.Drawing.Size(45, 18);
			this.labelUIN.TabIndex = 255;
			this.labelUIN.Text = "用户名";
			// 
			// labelPassword
			// 
			this.labelPassword.AutoSize = true;
			this.labelPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelPassword.Location = new System.Drawing.Point(32, 70);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(39, 18);
			this.labelPassword.TabIndex = 255;
			this.labelPassword.Text = "密  码";
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(32, 103);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '@';
			this.textBoxPassword.TabIndex = 1;
			this.textBoxPassword.Text = "";
			// 
			// buttonOK
			// 
			this.buttonOK.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonOK.BackgroundImage")));
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
			this.buttonOK.Location = new System.Drawing.Point(40, 208);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "登录";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// advanced
			// 
			this.advanced.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.advanced.AutoSize = true;
			this.advanced.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.advanced.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.advanced.Location = new System.Drawing.Point(232, 240);
			this.advanced.Name = "advanced";
			this.advanced.Size = new System.Drawing.Size(51, 21);
			this.advanced.TabIndex = 4;
			this.advanced.TabStop = true;
			this.advanced.Text = "配置(&C)";
			this.advanced.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.advanced_LinkClicked);
			// 
			// textBoxUIN
			// 
			this.textBoxUIN.Location = new System.Drawing.Point(40, 40);
			this.textBoxUIN.Name = "textBoxUIN";
			this.textBoxUIN.TabIndex = 256;
			this.textBoxUIN.Validating += new CancelEventHandler(textBoxUIN_Validating);
			// 
			// LoginForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(292, 270);
			this.Controls.Add(this.textBoxUIN);
			this.Controls.Add(this.advanced);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.labelUIN);
			this.Controls.Add(this.buttonOK);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LoginForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "登录";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// When the text has any non-digit character, this shows a warning owned by this form and
		/// then clears the field; e.Cancel stays false, so focus still moves on.
		/// </summary>
		private void textBoxUIN_Validating(object sender, CancelEventArgs e)
		{
			ComboBox tb_UIN = (ComboBox)sender;
			if(!IsAllDigit(tb_UIN.Text))
			{
				MessageBox.Show(this,"请输入格式正确的QQ号（仅有数字）","QQ号格式错误",MessageBoxButtons.OK,MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1);
				tb_UIN.Text=null;
			}
		}
		
		/// <summary>
		/// Returns true for an empty string because the loop never runs, so an empty field passes
		/// the check.
		/// </summary>
		private static bool IsAllDigit(string s)
		{
			for(int i=0;i<s.Length;++i)
				if(!char.IsDigit(s,i))
					return false;
			return true;
		}

		// QQ 登录
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
		}
		
		// quit
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		// advanced control
		private void advanced_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}

	}
}
