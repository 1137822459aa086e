using System;
using System.Drawing;
using System.Windows.Forms;
namespace Init.AI
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new FMain());
		}
	}

	/// <summary>
	/// The main window: one tab for each page. Nothing signs a user in, so the pages get user 0.
	/// </summary>
	public class FMain : Sunny.UI.UIForm
	{
		public FMain()
		{
			MainCLASS.UIForms = this;
			Text = "Init.AI";
			ClientSize = new Size(1000, 680);
			TabControl tabs = new TabControl { Dock = DockStyle.Fill };
			foreach (Sunny.UI.UIPage page in new Sunny.UI.UIPage[] { new FText(0), new Fsound(0) })
			{
				TabPage tab = new TabPage(page.Text);
				tab.Controls.Add(page);
				tabs.TabPages.Add(tab);
				page.Show();
			}
			Controls.Add(tabs);
		}
	}
}
