/*
 * Checks the main window's starting layout, how dynamic menu items render their text, and how the
 * login panel filters the number, hashes the password and fills its remembered list. Each test
 * builds real WinForms controls and shows them before asserting. Where a result depends on focus
 * leaving the password box, the test moves focus and pumps pending messages with
 * Application.DoEvents first.
 */
using System.Linq;
using System.Windows.Forms;
using miviNor.UI.Forms;
using miviNor.UI.Menus;
using miviNor.UI.Panels;
using Xunit;

namespace miviNor.Tests
{
	public class MainWindowTests
	{
		[Fact]
		public void MainWindowHasLoginPanelAndMenus()
		{
			using (MainForm form = new MainForm())
			{
				form.Show();
				LoginPanel login = form.Controls.OfType<LoginPanel>().Single();
				Assert.Equal("miviNor", form.Text);
				Assert.True(login.Visible);
				Assert.False(form.Controls.OfType<ContactsPanel>().Single().Visible);
				Assert.Equal(new[] { "文件(&F)", "联系人(&C)", "操作(&A)", "工具(&T)", "帮助(&H)" }, form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
				// On a fresh window the item has no number to fill in, so its format renders with
				// empty content; the doubled space is the same result as the null-content case
				// below.
				Assert.Equal("作为  登录(&S)", ((Main)form.Menu).File.Login.Text);
			}
		}

		/// <summary>
		/// A null content fills the placeholder with nothing, and a null format leaves the content
		/// on its own: ("作为 {0} 登录", null) gives "作为  登录", and (null, "10001") gives "10001".
		/// </summary>
		[Theory]
		[InlineData("作为 {0} 登录", "10001", "作为 10001 登录")]
		[InlineData("作为 {0} 登录", null, "作为  登录")]
		[InlineData(null, "10001", "10001")]
		public void DynamicMenuItemRendersFormatAndContent(string format, string content, string text)
		{
			Assert.Equal(text, new DynamicMenuItem(format, content).Text);
		}

		[Fact]
		public void LoginPanelKeepsLeadingDigitsAndHashesPassword()
		{
			using (Form form = new Form())
			{
				LoginPanel login = new LoginPanel();
				form.Controls.Add(login);
				form.Show();
				// Everything from the first non-digit onward is dropped, so the trailing "34" goes
				// as well as the letter.
				login.TextBoxUIN.Text = "12a34";
				Assert.Equal("12", login.TextBoxUIN.Text);

				login.TextBoxPassword.Focus();
				login.TextBoxPassword.Text = "secret";
				// The hash and the filler text are asserted only after focus leaves the box and
				// the queued messages have run.
				login.ButtonLogin.Focus();
				Application.DoEvents();
				Assert.Equal(miviNor.UI.Util.QQPassword("secret"), login.CurrentPassword);
				Assert.Equal("passwo", login.TextBoxPassword.Text);
			}
		}

		[Fact]
		public void SaveMyNumberEnablesOptionsAndLoginRemembersNumber()
		{
			using (Form form = new Form())
			{
				LoginPanel login = new LoginPanel();
				form.Controls.Add(login);
				form.Show();
				login.TextBoxUIN.Text = "10001";
				login.ButtonLogin.PerformClick();
				// With SaveMyUIN unchecked, a login click adds nothing to the list.
				Assert.Empty(login.TextBoxUIN.Items);

				login.SaveMyUIN.Checked = true;
				Assert.True(login.SaveMyPassword.Enabled && login.AutoLogin.Enabled && login.DeleteMyInfomations.Enabled);
				login.ButtonLogin.PerformClick();
				Assert.Equal("10001", login.TextBoxUIN.Items.Cast<object>().Single().ToString());

				// The password box holds filler once it has lost focus; the hashed password is kept.
				login.TextBoxPassword.Focus();
				login.TextBoxPassword.Text = "secret";
				login.SaveMyUIN.Focus();
				Application.DoEvents();
				login.SaveMyPassword.Checked = true;
				login.ButtonLogin.PerformClick();
				// Index 1 holds the password entry, because the entry from the earlier click stays
				// at index 0.
				Assert.Equal(miviNor.UI.Util.QQPassword("secret"), ((miviNor.UI.Beans.Password)login.TextBoxUIN.Items[1]).Base64Bytes);
			}
		}

		[Fact]
		public void LoginFormOpens()
		{
			using (LoginForm form = new LoginForm())
			{
				form.Show();
				Assert.Equal("登录", form.Text);
			}
		}
	}
}
