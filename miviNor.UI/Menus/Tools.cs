/*
 * Builds a fixed submenu at Index 3 with seven children. Five are exposed read-only so the owner
 * can wire their handlers, and two are kept private as separators. Each child's Index matches its
 * position in the AddRange array, so the listed order is the displayed order.
 */
using System;
using System.Windows.Forms;

namespace miviNor.UI.Menus
{
	public class Tools : MenuItem {
		private MenuItem alwaysOnTop;
		/// <summary>
		/// Kept private; its "-" text makes it a separator line between the first item and the next
		/// three.
		/// </summary>
		private MenuItem menuItem27;
		private MenuItem myEmotions;
		private MenuItem myBackgrouds;
		private MenuItem changeDisplayPicture;
		private MenuItem menuItem31;
		private MenuItem options;

		public MenuItem AlwaysOnTop
		{
			get
			{
				return this.alwaysOnTop;
			}
		}

		public MenuItem MyEmotions
		{
			get
			{
				return this.myEmotions;
			}
		}

		public MenuItem MyBackgrouds
		{
			get
			{
				return this.myBackgrouds;
			}
		}

		public MenuItem ChangeDisplayPicture
		{
			get
			{
				return this.changeDisplayPicture;
			}
		}

		public MenuItem Options
		{
			get
			{
				return this.options;
			}
		}

		public Tools() {
			this.alwaysOnTop = new MenuItem();
			this.menuItem27 = new MenuItem();
			this.myEmotions = new MenuItem();
			this.myBackgrouds = new MenuItem();
			this.changeDisplayPicture = new MenuItem();
			this.menuItem31 = new MenuItem();
			this.options = new MenuItem();
			
			this.Index = 3;
			// Setting Index on a child moves it within this collection, so the Index values below
			// must match this array or the displayed order changes.
			this.MenuItems.AddRange(new MenuItem[] {
				this.alwaysOnTop,
				this.menuItem27,
				this.myEmotions,
				this.myBackgrouds,
				this.changeDisplayPicture,
				this.menuItem31,
				this.options
			});
			this.Text = "工具(&T)";
			
			this.alwaysOnTop.Index = 0;
			this.alwaysOnTop.Text = "总在最前面(&N)";
			
			this.menuItem27.Index = 1;
			this.menuItem27.Text = "-";
			
			this.myEmotions.Index = 2;
			this.myEmotions.Text = "我的表情(&M)...";
			
			this.myBackgrouds.Index = 3;
			this.myBackgrouds.Text = "我的背景(&U)...";
			
			this.changeDisplayPicture.Index = 4;
			this.changeDisplayPicture.Text = "更改显示图片(&Y)...";
			
			this.menuItem31.Index = 5;
			this.menuItem31.Text = "-";
			
			this.options.Index = 6;
			this.options.Text = "选项(&O)...";
		}
	}
}
