/*
 * Builds the last top-level menu, at Index 4, with a single item exposed as About for outside code
 * to attach behaviour to.
 */
namespace DALDENO.UI.Menus {
    using System;
    using System.Windows.Forms;
    using OverredQQ.QQCore.Bean;
    public class Help : MenuItem {
        private MenuItem about;

        public MenuItem About {
            get { return about; }
        }

        public Help () {
            this.about = new MenuItem();

            this.Index = 4;

            this.MenuItems.AddRange(
                new MenuItem[] { this.about }
            );

            this.Text = "帮助(&H)";

            this.about.Index = 0;
            this.about.Text = "关于 DALDENO";
        }
    }
}
