/*
 * Builds the second top-level menu of the menu bar. Twelve child items, three of them separators,
 * are created, added in a single AddRange call and then given their text and index. Only the nine
 * non-separator items are exposed through read-only properties, and the separators stay private.
 * No click handlers are attached here, so the items do nothing until outside code wires them up
 * through those properties.
 */
namespace DALDENO.UI.Menus {
    using System;
    using System.Windows.Forms;
    using OverredQQ.QQCore.Bean;
    public class Contacts : MenuItem {
        private MenuItem add;
        private MenuItem search;
        private MenuItem goToMyContacts;
        /// <summary>
        /// Separator slot: its Text is set to a lone hyphen below, which Windows Forms draws as a
        /// divider line.
        /// </summary>
        private MenuItem menuItem15;
        private MenuItem viewMyDisplayPicture;
        private MenuItem menuItem17;
        private MenuItem manage;
        private MenuItem manageGroupings;
        private MenuItem manageOrderings;
        private MenuItem menuItem21;
        private MenuItem export;
        private MenuItem import;

        public MenuItem Add {
            get { return add; }
        }
        public MenuItem Search {
            get { return search; }
        }
        public MenuItem GoToMyContacts {
            get { return goToMyContacts; }
        }
        public MenuItem ViewMyDisplayPicture {
            get { return viewMyDisplayPicture; }
        }
        public MenuItem Manage {
            get { return manage; }
        }
        public MenuItem ManageGroupings {
            get { return manageGroupings; }
        }
        public MenuItem ManageOrderings {
            get { return manageOrderings; }
        }
        public MenuItem Export {
            get { return export; } 
        }
        public MenuItem Import {
            get { return import; }
        }

        /// <summary>
        /// Every child must exist before AddRange, because the array is built from these fields.
        /// AddRange fixes the on-screen order, and each Index set below repeats that same position,
        /// so the two must be changed together.
        /// </summary>
        public Contacts () {
            this.add = new MenuItem();
            this.search = new MenuItem();
            this.goToMyContacts = new MenuItem();
            this.menuItem15 = new MenuItem();
            this.viewMyDisplayPicture = new MenuItem();
            this.menuItem17 = new MenuItem();
            this.manage = new MenuItem();
            this.manageGroupings = new MenuItem();
            this.manageOrderings = new MenuItem();
            this.menuItem21 = new MenuItem();
            this.export = new MenuItem();
            this.import = new MenuItem();

            // Index 1 places this menu second, matching its position in Main's AddRange list after
            // File.
            this.Index = 1;

            this.MenuItems.AddRange(
                new MenuItem[] {
                    this.add,
                    this.search,
                    this.goToMyContacts,
                    this.menuItem15,
                    this.viewMyDisplayPicture,
                    this.menuItem17,
                    this.manage,
                    this.manageGroupings,
                    this.manageOrderings,
                    this.menuItem21,
                    this.export,
                    this.import,
                }
            );

            this.Text = "联系人(&C)";

            this.add.Index = 0;
            this.add.Text = "添加联系人(&A)...";

            this.search.Index = 1;
            this.search.Text = "搜索联系人(&S)";

            this.goToMyContacts.Index = 2;
            this.goToMyContacts.Text = "转到我的通讯簿(&B)";

            // A Text of "-" turns this item into a separator between the lookup items and the
            // display-picture item.
            this.menuItem15.Index = 3;
            this.menuItem15.Text = "-";

            this.viewMyDisplayPicture.Index = 4;
            this.viewMyDisplayPicture.Text = "查看显示图片(&D)";

            this.menuItem17.Index = 5;
            this.menuItem17.Text = "-";

            this.manage.Index = 6;
            this.manage.Text = "管理联系人(&M)";

            this.manageGroupings.Index = 7;
            this.manageGroupings.Text = "管理分组(&G)";

            this.manageOrderings.Index = 8;
            this.manageOrderings.Text = "对联系人进行排序(&C)";

            // Separator before the two list-transfer items, export and import.
            this.menuItem21.Index = 9;
            this.menuItem21.Text = "-";

            this.export.Index = 10;
            this.export.Text = "保存联系人名单(&L)";

            this.import.Index = 11;
            this.import.Text = "从文件中导入联系人(&P)";
        }
    }
}
