/*
 * Builds the third top-level menu with two child items, exposed read-only through Send and
 * SendOthers. No click handlers are wired here, so any action must be attached by the code that
 * holds the menu.
 */
namespace DALDENO.UI.Menus {
    using System;
    using System.Windows.Forms;
    using OverredQQ.QQCore.Bean;
    public class Action : MenuItem {
        private MenuItem send;
        private MenuItem sendOthers;

        public MenuItem Send {
            get { return send; }
        }
        public MenuItem SendOthers {
            get { return sendOthers; }
        }

        public Action () {
            this.send = new MenuItem();
            this.sendOthers = new MenuItem();

            // Index 2 matches this menu's third place in Main's AddRange list.
            this.Index = 2;

            this.MenuItems.AddRange(
                new MenuItem[] { this.send, this.sendOthers }
            );

            this.Text = "操作(&A)";

            this.send.Index = 0;
            this.send.Text = "发送即时消息(&S)...";

            this.sendOthers.Index = 1;
            this.sendOthers.Text = "发送其他内容(&O)";
        }
    }
}
