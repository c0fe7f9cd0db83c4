/*
 * Builds the fourth top-level menu. Seven children, two of them separators, are created, added in
 * a single AddRange call and labelled afterwards. The five non-separator items are exposed
 * read-only for outside code to wire up. Nothing here toggles state, so this class gives even the
 * always-on-top item no Checked handling.
 */
namespace DALDENO.UI.Menus {
    using System;
    using System.Windows.Forms;
    using OverredQQ.QQCore.Bean;
    public class Tools : MenuItem {
        /// <summary>
        /// Exposed as AlwaysOnTop; its Checked state and effect are left entirely to callers.
        /// </summary>
        private MenuItem alwaysOnTop;
        private MenuItem menuItem27;
        private MenuItem myEmotions;
        private MenuItem myBackgrouds;
        private MenuItem changeDisplayPicture;
        private MenuItem menuItem31;
        private MenuItem options;

        public MenuItem AlwaysOnTop {
            get { return alwaysOnTop; }
        }
        public MenuItem MyEmotions {
            get { return myEmotions; }
        }
        public MenuItem MyBackgrouds {
            get { return myBackgrouds; }
        }
        public MenuItem ChangeDisplayPicture {
            get { return changeDisplayPicture; }
        }
        public MenuItem Options {
            get { return options; }
        }
        public Tools () {
            this.alwaysOnTop = new MenuItem();
            this.menuItem27 = new MenuItem();
            this.myEmotions = new MenuItem();
            this.myBackgrouds = new MenuItem();
            this.changeDisplayPicture = new MenuItem();
            this.menuItem31 = new MenuItem();
            this.options = new MenuItem();

            // Index 3 matches this menu's fourth place in Main's AddRange list.
            this.Index = 3;

            // The order of this array is the display order, and the Index values below repeat it
            // from 0 to 6.
            this.MenuItems.AddRange(
                new MenuItem[] {
                    this.alwaysOnTop,
                    this.menuItem27,
                    this.myEmotions,
                    this.myBackgrouds,
                    this.changeDisplayPicture,
                    this.menuItem31,
                    this.options,
                }
            );

            this.Text = "工具(&T)";

            this.alwaysOnTop.Index = 0;
            this.alwaysOnTop.Text = "总在最前面(&N)";

            // A lone hyphen as Text renders this slot as a separator under the always-on-top item.
            this.menuItem27.Index = 1;
            this.menuItem27.Text = "-";

            this.myEmotions.Index = 2;
            this.myEmotions.Text = "我的表情(&M)...";

            this.myBackgrouds.Index = 3;
            this.myBackgrouds.Text = "我的背景(&U)...";

            this.changeDisplayPicture.Index = 4;
            this.changeDisplayPicture.Text = "更改显示图片(&Y)...";

            // Second separator, setting Options apart from the appearance items above it.
            this.menuItem31.Index = 5;
            this.menuItem31.Text = "-";

            this.options.Index = 6;
            this.options.Text = "选项(&O)...";
        }
    }
}
