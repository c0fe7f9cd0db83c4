/*
 * Hosts the main window: the constructor installs the menu bar, adds a login panel and adds a
 * hidden, fill-docked contacts panel. A login click that passes Check hides the login panel and
 * builds a GuiAdapter from the entered number and password. It then gives that adapter to the
 * contacts panel, opens the connection through a NetworkLayerAdapt to the host and port from app
 * settings, and shows the contacts panel. Dispose stops that network layer if a login created one.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Configuration;
using System.Windows.Forms;
using miviNor.UI.Menus;
using miviNor.UI.Panels;
using miviNor.QQCore;

namespace miviNor.UI.Forms
{
	public class MainForm : System.Windows.Forms.Form
	{
		private miviNor.UI.Menus.Main main;
		private readonly LoginPanel loginPanel;
		private readonly ContactsPanel contactsPanel;
		private GuiAdapter guiAdapter;
		private NetworkLayerAdapt networkLayerAdapter;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			main = new miviNor.UI.Menus.Main();
			Menu = main;

			loginPanel = new LoginPanel();
			Controls.Add(loginPanel);
			loginPanel.ButtonLogin.Click += new EventHandler(ButtonLogin_Click);
			// The panel receives the form so it can lay itself out against it; MainForm_Resize
			// calls Initialize again on every resize while the panel is still in Controls.
			loginPanel.Initialize(this);

			contactsPanel = new ContactsPanel(this);
			Controls.Add(contactsPanel);
			contactsPanel.Dock = DockStyle.Fill;
			contactsPanel.Hide();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			// This sits outside the disposing check, so the network layer is stopped on both
			// dispose paths.
			if(networkLayerAdapter != null)
				networkLayerAdapter.Stop();

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// Form
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(322, 421);
			this.MinimumSize = new Size(330, 450);
			this.Name = "MainForm";
			this.Text = "miviNor";
			this.Resize += new EventHandler(MainForm_Resize);
		}
		#endregion

		private void MainForm_Resize(object sender, EventArgs e)
		{
			if(loginPanel != null && Controls.Contains(loginPanel))
				loginPanel.Initialize(this);

			if(contactsPanel != null && Controls.Contains(contactsPanel))
			{
			}
		}

		private void ButtonLogin_Click(object sender,EventArgs e)
		{
			if(Check())
			{
				loginPanel.Hide();
				// The adapter receives the contacts panel, and the panel receives the adapter,
				// before any connection exists.
				guiAdapter = new GuiAdapter(loginPanel.UIN, loginPanel.CurrentPassword, true, contactsPanel);
				contactsPanel.Adapter = guiAdapter;
				guiAdapter.User.Udp = false;
				// The user object has Udp turned off before the network layer is built from it;
				// int.Parse below throws if the ServerPort setting is not a number.
				networkLayerAdapter = new NetworkLayerAdapt(guiAdapter.User, guiAdapter);
				// 连接服务器端口 (TCP); the settings ServerHost and ServerPort name another server
				networkLayerAdapter.Connect(ConfigurationManager.AppSettings["ServerHost"] ?? "218.17.209.23",
					int.Parse(ConfigurationManager.AppSettings["ServerPort"] ?? "443"));
				contactsPanel.Show();
			}
		}
		

		/// <summary>
		/// Only a null password fails; an empty string passes.
		/// </summary>
		private bool Check()
		{
			if(loginPanel.CurrentPassword == null)
				return false;
			return true;
		}

	}
}
