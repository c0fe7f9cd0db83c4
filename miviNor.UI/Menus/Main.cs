/*
 * Builds the main window's menu bar. Main creates five top-level menus and adds them in a fixed
 * order; File and Contacts are defined here, and Action, Tools and Help are other MenuItem types
 * it also creates. File and Contacts each create, order and caption their own items and expose
 * them through read-only properties. No Click handlers are attached here, so the code that owns
 * the menu bar must wire behavior through those properties. The separator items stay private.
 */
using System;
using System.Windows.Forms;

namespace miviNor.UI.Menus
{
	/// <summary>
	/// 主菜单
	/// </summary>
	public class Main : System.Windows.Forms.MainMenu
	{
		/// <summary>
		/// Each field is assigned once in the constructor and never replaced, so the getters below
		/// keep returning the same items.
		/// </summary>
		private File file;
		private Contacts contacts;
		private Action action;
		private Tools tools;
		private Help help;

		public File File
		{
			get
			{
				return file;
			}
		}

		public Contacts Contacts
		{
			get
			{
				return contacts;
			}
		}

		public Action Action
		{
			get
			{
				return action;
			}
		}

		public Tools Tools
		{
			get
			{
				return tools;
			}
		}

		public Help Help
		{
			get
			{
				return help;
			}
		}

		public Main()
		{
			file = new File();
			contacts = new Contacts();
			action = new Action();
			tools = new Tools();
			help = new Help();
			
			// The array order sets the left-to-right order in the bar; File and Contacts also set
			// their own Index to 0 and 1, matching their slots.
			this.MenuItems.AddRange(new MenuItem[]{file, contacts, action, tools, help});
		}
	}

	/// <summary>
	/// 文件菜单
	/// </summary>
	public class File : System.Windows.Forms.MenuItem
	{
		/// <summary>
		/// Only login is a DynamicMenuItem; the other items are plain MenuItems with fixed
		/// captions.
		/// </summary>
		private DynamicMenuItem login;
		private System.Windows.Forms.MenuItem logout;
		/// <summary>
		/// menuItem3, menuItem6 and menuItem10 are separators and have no getters.
		/// </summary>
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem myStatus;
		private System.Windows.Forms.MenuItem goTo;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem sendFileOrPicture;
		private System.Windows.Forms.MenuItem openReceivedFiles;
		private System.Windows.Forms.MenuItem viewMessageHistory;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem close;

		public DynamicMenuItem Login
		{
			get
			{
				return login;
			}
		}

		public System.Windows.Forms.MenuItem Logout
		{
			get
			{
				return logout;
			}
		}

		public System.Windows.Forms.MenuItem MyStatus
		{
			get
			{
				return myStatus;
			}
		}

		public System.Windows.Forms.MenuItem GoTo
		{
			get
			{
				return goTo;
			}
		}
		
		public System.Windows.Forms.MenuItem SendFileOrPicture
		{
			get
			{
				return sendFileOrPicture;
			}
		}

		public System.Windows.Forms.MenuItem OpenReceivedFiles
		{
			get
			{
				return openReceivedFiles;
			}
		}

		public System.Windows.Forms.MenuItem ViewMessageHistory
		{
			get
			{
				return viewMessageHistory;
			}
		}

		public System.Windows.Forms.MenuItem Close
		{
			get
			{
				return close;
			}
		}

		/// <summary>
		/// The items are created first, then added to this menu in display order, then captioned.
		/// Each Index set below equals the item's position in the AddRange array, so reordering the
		/// array means updating those values too.
		/// </summary>
		public File()
		{
			this.login = new DynamicMenuItem();
			this.logout = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.myStatus = new System.Windows.Forms.MenuItem();
			this.goTo = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.sendFileOrPicture = new System.Windows.Forms.MenuItem();
			this.openReceivedFiles = new System.Windows.Forms.MenuItem();
			this.viewMessageHistory = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.close = new System.Windows.Forms.MenuItem();

			//
			// 文件菜单 (&F)
			//
			this.Index = 0;
			// The ampersand in a caption marks the keyboard mnemonic, so this menu opens with
			// Alt+F.
			this.MenuItems.AddRange(new MenuItem[]{login, logout, menuItem3, myStatus, goTo, menuItem6, sendFileOrPicture, openReceivedFiles, viewMessageHistory, menuItem10, close});
			this.Text = "文件(&F)";

			// "作为{0}登录" 菜单
			this.login.Index = 0;
			// This item gets a Format string with a {0} placeholder instead of fixed Text;
			// DynamicMenuItem decides how the placeholder is filled.
			this.login.Format = "作为 {0} 登录(&S)";

			// 注销 菜单
			this.logout.Index = 1;
			this.logout.Text = "注销(&N)";

			// -
			this.menuItem3.Index = 2;
			// A caption of a single hyphen makes Windows Forms draw a separator line instead of a
			// clickable item.
			this.menuItem3.Text = "-";

			// 我的状态
			this.myStatus.Index = 3;
			this.myStatus.Text = "我的状态(&M)";

			// 转到
			this.goTo.Index = 4;
			this.goTo.Text = "转到(&G)";

			// -
			this.menuItem6.Index = 5;
			this.menuItem6.Text = "-";

			// 发送文件和照片
			this.sendFileOrPicture.Index = 6;
			this.sendFileOrPicture.Text = "发送文件和照片(&F)...";

			// 打开接收的文件或照片
			this.openReceivedFiles.Index = 7;
			this.openReceivedFiles.Text = "打开接收的文件或照片(&O)...";

			// 查看消息历史记录
			this.viewMessageHistory.Index = 8;
			this.viewMessageHistory.Text = "查看消息历史记录(&H)...";

			// -
			this.menuItem10.Index = 9;
			this.menuItem10.Text = "-";

			// 关闭
			this.close.Index = 10;
			// This is only a menu item; nothing here closes the window, so the owner must attach a
			// handler through the Close property.
			this.close.Text = "关闭(&C)";
		}
	}

	/// <summary>
	/// 联系人菜单
	/// </summary>
	public class Contacts : System.Windows.Forms.MenuItem
	{
		/// <summary>
		/// The separators menuItem15, menuItem17 and menuItem21 split the list into groups; only
		/// the other nine items have getters.
		/// </summary>
		private System.Windows.Forms.MenuItem add;
		private System.Windows.Forms.MenuItem search;
		private System.Windows.Forms.MenuItem goToMyContacts;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem viewMyDisplayPicture;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem manage;
		private System.Windows.Forms.MenuItem manageGroupings;
		private System.Windows.Forms.MenuItem manageOrderings;
		private System.Windows.Forms.MenuItem menuItem21;
		private System.Windows.Forms.MenuItem export;
		private System.Windows.Forms.MenuItem import;

		public System.Windows.Forms.MenuItem Add
		{
			get
			{
				return add;
			}
		}

		public System.Windows.Forms.MenuItem Search
		{
			get
			{
				return search;
			}
		}

		public System.Windows.Forms.MenuItem GoToMyContacts
		{
			get
			{
				return goToMyContacts;
			}
		}

		public System.Windows.Forms.MenuItem ViewMyDisplayPicture
		{
			get
			{
				return viewMyDisplayPicture;
			}
		}

		public System.Windows.Forms.MenuItem Manage
		{
			get
			{
				return manage;
			}
		}

		public System.Windows.Forms.MenuItem ManageGroupings
		{
			get
			{
				return manageGroupings;
			}
		}

		public System.Windows.Forms.MenuItem ManageOrderings
		{
			get
			{
				return manageOrderings;
			}
		}

		public System.Windows.Forms.MenuItem Export
		{
			get
			{
				return export;
			}
		}

		public System.Windows.Forms.MenuItem Import
		{
			get
			{
				return import;
			}
		}

		/// <summary>
		/// Follows the same pattern as File: create the items, add them in order, then caption
		/// them, with Index values equal to array positions 0 to 11.
		/// </summary>
		public Contacts()
		{
			this.add = new System.Windows.Forms.MenuItem();
			this.search = new System.Windows.Forms.MenuItem();
			this.goToMyContacts = new System.Windows.Forms.MenuItem();
			this.menuItem15 = new System.Windows.Forms.MenuItem();
			this.viewMyDisplayPicture = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.manage = new System.Windows.Forms.MenuItem();
			this.manageGroupings = new System.Windows.Forms.MenuItem();
			this.manageOrderings = new System.Windows.Forms.MenuItem();
			this.menuItem21 = new System.Windows.Forms.MenuItem();
			this.export = new System.Windows.Forms.MenuItem();
			this.import = new System.Windows.Forms.MenuItem();

			//
			// Contacts
			//
			this.Index = 1;
			// Twelve items in display order, three of which are separators; Index 1 set above
			// places this menu second in the bar, after File.
			this.MenuItems.AddRange(new MenuItem[]{add, search, goToMyContacts, menuItem15, viewMyDisplayPicture, menuItem17, manage, manageGroupings, manageOrderings, menuItem21, export, import});
			this.Text = "联系人(&C)";

			// 添加联系人
			this.add.Index = 0;
			this.add.Text = "添加联系人(&A)...";

			// 搜索联系人
			this.search.Index = 1;
			this.search.Text = "搜索联系人(&S)";

			// 转到我的通讯簿
			this.goToMyContacts.Index = 2;
			this.goToMyContacts.Text = "转到我的通讯簿(&B)";

			// -
			this.menuItem15.Index = 3;
			this.menuItem15.Text = "-";

			// 查看显示图片
			this.viewMyDisplayPicture.Index = 4;
			this.viewMyDisplayPicture.Text = "查看显示图片(&D)";

			// -
			this.menuItem17.Index = 5;
			this.menuItem17.Text = "-";

			// 管理联系人
			this.manage.Index = 6;
			// The manage, grouping and ordering items sit together between two separators, and
			// each one is exposed so it can get its own handler.
			this.manage.Text = "管理联系人(&M)";

			// 管理分组
			this.manageGroupings.Index = 7;
			this.manageGroupings.Text = "管理分组(&G)";

			// 对联系人进行排序
			this.manageOrderings.Index = 8;
			this.manageOrderings.Text = "对联系人进行排序(&C)";

			// -
			this.menuItem21.Index = 9;
			this.menuItem21.Text = "-";

			// 保存联系人名单
			this.export.Index = 10;
			// Export and import form the last group, after the separator at index 9.
			this.export.Text = "保存联系人名单(&L)";

			// 从文件中导入联系人
			this.import.Index = 11;
			// This is the last item, at index 11. Adding an item after it takes a new field, a
			// getter, an entry at the end of the AddRange array and Index 12.
			this.import.Text = "从文件中导入联系人(&P)";
		}
	}
}
