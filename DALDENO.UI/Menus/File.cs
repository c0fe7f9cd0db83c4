/*
 * Builds the first top-level menu. Eleven children, three of them separators, are created, added
 * in order and then labelled. The first child is a DynamicMenuItem, so its caption can show a
 * value supplied later through Login.Content; the rest have fixed text. Only the eight
 * non-separator items are exposed, and no click handlers are attached in this class.
 */
namespace DALDENO.UI.Menus {
    using System;
    using System.Windows.Forms;
    using OverredQQ.QQCore.Bean;
    public class File : MenuItem {
        /// <summary>
        /// Typed as DynamicMenuItem rather than MenuItem so that callers of the Login property can
        /// set Content and have the caption re-render.
        /// </summary>
        private DynamicMenuItem login;
        private MenuItem logout;
        private MenuItem menuItem3;
        private MenuItem myStatus;
        private MenuItem goTo;
        private MenuItem menuItem6;
        private MenuItem sendFileOrPicture;
        private MenuItem openReceivedFiles;
        private MenuItem viewMessageHistory;
        private MenuItem menuItem10;
        private MenuItem close;
        public DynamicMenuItem Login {
            get { return login; }
        }
        public MenuItem Logout {
            get { return logout; }
        }
        public MenuItem MyStatus {
            get { return myStatus; }
        }
        public MenuItem GoTo {
            get { return goTo; }
        }
        public MenuItem SendFileOrPicture {
            get { return sendFileOrPicture; }
        }
        public MenuItem OpenReceivedFiles {
            get { return openReceivedFiles; }
        }
        public MenuItem ViewMessageHistory {
            get { return viewMessageHistory; }
        }
        public MenuItem Close {
            get { return close; }
        }

        public File () {
            this.login = new DynamicMenuItem();
            this.logout = new MenuItem();
            this.menuItem3 = new MenuItem();
            this.myStatus = new MenuItem();
            this.goTo = new MenuItem();
            this.menuItem6 = new MenuItem();
            this.sendFileOrPicture = new MenuItem();
            this.openReceivedFiles = new MenuItem();
            this.viewMessageHistory = new MenuItem();
            this.menuItem10 = new MenuItem();
            this.close = new MenuItem();

            // Index 0 puts this menu first on the bar, matching Main's AddRange order.
            this.Index = 0;

            this.MenuItems.AddRange(
                new MenuItem[] {
                    this.login,
                    this.logout,
                    this.menuItem3,
                    this.myStatus,
                    this.goTo,
                    this.menuItem6,
                    this.sendFileOrPicture,
                    this.openReceivedFiles,
                    this.viewMessageHistory,
                    this.menuItem10,
                    this.close,
                }
            );

            this.Text = "文件(&F)";

            this.login.Index = 0;
            // Setting Format renders the caption at once. Content is still null here, so the
            // caption reads "作为  登录(&S)", with an empty placeholder, until Content is assigned.
            this.login.Format = "作为 {0} 登录(&S)";

            this.logout.Index = 1;
            this.logout.Text = "注销(&N)";

            this.menuItem3.Index = 2;
            // Hyphen text makes this slot a separator after the sign-in and sign-out pair.
            this.menuItem3.Text = "-";

            this.myStatus.Index = 3;
            this.myStatus.Text = "我的状态(&M)";

            this.goTo.Index = 4;
            this.goTo.Text = "转到(&G)";

            this.menuItem6.Index = 5;
            // Separator between the status and navigation items and the file and history items.
            this.menuItem6.Text = "-";

            this.sendFileOrPicture.Index = 6;
            this.sendFileOrPicture.Text = "发送文件和照片(&F)...";

            this.openReceivedFiles.Index = 7;
            this.openReceivedFiles.Text = "打开接收的文件或照片(&O)...";

            this.viewMessageHistory.Index = 8;
            this.viewMessageHistory.Text = "查看消息历史记录(&H)...";

            this.menuItem10.Index = 9;
            // Separator that sets Close apart at the bottom of the menu.
            this.menuItem10.Text = "-";

            this.close.Index = 10;
            this.close.Text = "关闭(&C)";
        }
    }
}
