using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace SQLSrvGUI.Tests
{
	public class BackupTests : IClassFixture<StubServer>
	{
		private readonly StubServer server;

		public BackupTests(StubServer server)
		{
			this.server = server;
		}

		/// <summary>Opens FormBackup from FormMain's focused database and goes through the pages to the summary.</summary>
		internal static FormBackup WizardToSummary(FormMain main, Action<FormBackup, int> onPage)
		{
			FormBackup fb = new FormBackup(main);
			fb.Show();
			TabControl steps = Ui.Get<TabControl>(fb, "tabControlSteps");
			while (steps.SelectedIndex < 6)
			{
				int page = steps.SelectedIndex;
				if (onPage != null)
					onPage(fb, page);
				Ui.Click(fb, "btnNext");
				if (steps.SelectedIndex == page)
					break;
			}
			return fb;
		}

		internal static FormActivity Finish(FormMain main, FormBackup fb)
		{
			FormActivity last = main.LastActivityForm;
			Ui.Click(fb, "btnFinish");
			Ui.WaitFor(() => main.LastActivityForm != last && Ui.Get<Button>(main.LastActivityForm, "btnClose").Enabled);
			Ui.WaitFor(() => main.TreeListDB.Nodes.Count > 0);
			return main.LastActivityForm;
		}

		[Fact]
		public void BackUpNowWritesTheFileAndUpdatesLastFullBackup()
		{
			Ui.Run(delegate
			{
				FormMain main = Ui.StartMain("Sales");
				FormBackup fb = WizardToSummary(main, null);
				Assert.Equal(6, Ui.Get<TabControl>(fb, "tabControlSteps").SelectedIndex);
				FormActivity fa = Finish(main, fb);
				string log = Ui.Get<TextBox>(fa, "txtLog").Text;
				Assert.True(Ui.Get<Label>(fa, "lblResult").Text == "作业成功完成。", log);
				string dir = server.HostPath(@"C:\Program Files\Microsoft SQL Server\MSSQL.1\MSSQL\Backup");
				Assert.Single(Directory.GetFiles(dir, "*Sales*.vbf"));
				ServerInfo si = (ServerInfo)main.TreeListDB.Nodes[0].Tag;
				Assert.False(si.TableDBInfo.Rows.Find("Sales").IsNull("LastFullBackup"));
			});
		}
	}
}
