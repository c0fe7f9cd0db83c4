/*
 * A menu item whose Text is rebuilt from a composite format string and one content value. Setting
 * either property, or using the two-argument constructor, re-renders the caption immediately.
 */
namespace DALDENO.UI.Menus {
    using System;
    using System.Windows.Forms;
    using OverredQQ.QQCore.Bean;
    public class DynamicMenuItem : MenuItem {
        private string format;
        private string content;
        public string Format {
            get { return this.format; }
            set {
                this.format = value;
                this.Render();
            }
        }
        public string Content {
            get { return this.content; }
            set {
                this.content = value;
                this.Render();
            }
        }

        /// <summary>
        /// Leaves Text untouched until Format or Content is first assigned.
        /// </summary>
        public DynamicMenuItem () {
        }
        public DynamicMenuItem (string format, string content) {
            this.format = format;
            this.content = content;
            this.Render();
        }

        /// <summary>
        /// For example, format "作为 {0} 登录(&amp;S)" with content "10001" gives "作为 10001
        /// 登录(&amp;S)". Null content fills the slot with an empty string, and with no format the
        /// content becomes the whole caption. If both are null, Text is left as it was.
        /// </summary>
        private void Render () {
            if (format != null) {
                if (content != null) {
                    this.Text = String.Format(format, this.content);
                } else {
                    this.Text = String.Format(format, String.Empty);
                }
            } else {
                if (content != null) {
                    this.Text = content;
                }
            }
        }
    }
}
