/*
 * Assembles the menu bar from the five submenu classes. Each is created once and added in the
 * order File, Contacts, Action, Tools, Help, which matches the Index each submenu sets for itself.
 * The properties hand out these same instances, so callers can reach any item to attach handlers.
 */
namespace DALDENO.UI.Menus {
    using System;
    using System.Windows.Forms;
    using OverredQQ.QQCore.Bean;
    public class Main : MainMenu {
        private File file;
        private Contacts contacts;
        private Action action;
        private Tools tools;
        private Help help;

        public File File {
            get { return file; }
        }
        public Contacts Contacts {
            get { return contacts; }
        }
        public Action Action {
            get { return action; }
        }
        public Tools Tools {
            get { return tools; }
        }
        public Help Help {
            get { return help; }
        }

        public Main () {
            file = new File();
            contacts = new Contacts();
            action = new Action();
            tools = new Tools();
            this.help = new Help();

            this.MenuItems.AddRange(
                new MenuItem[] { this.file, this.contacts, this.action, this.tools, this.help });
        }
    }
}
